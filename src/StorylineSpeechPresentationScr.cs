/*
 * Plays a two-character dialogue. Show loads both portraits and names, fades in from black and
 * starts taking speech lines from the front of presentationInfo.Texts. Each Update slides
 * _switchStep toward the speaker, so the speaking character grows and brightens while the other
 * shrinks and dims. When the list runs out or all lines are skipped, the screen fades to black,
 * and Hide destroys the images and calls the finish callback once.
 */
using UnityEngine;
using System;

public class StorylineSpeechPresentationScr : MonoBehaviour {
    private const float SWITCH_SPEED = 10f;

    public StorylineRainbow Rainbow;

    public Transform LeftPersCharacterOffset;
    public StorylineCharacterLoader LeftPersImage;
    public StorylineCharacterLoader LeftPersShadow;
    public UILabel LeftPersNameLabel;

    public Transform RightPersCharacterOffset;
    public StorylineCharacterLoader RightPersImage;
    public StorylineCharacterLoader RightPersShadow;
    public UILabel RightPersNameLabel;

    public UILabel SpeechTextLeft;
    public UILabel SpeechTextRight;

    public ButtonHelper ButtonSkip;
    public ButtonHelper ButtonSkipAllReplics;

    /// <summary>
    /// Never null. It is reset to a no-op after it runs, so it fires once.
    /// </summary>
    private Action _onFinish = () => { };

    private float _switchStep;
    private float _switchVector;
    private float _timer;

    private StorylineSpeech _presentationInfo;

    private bool _inWork = false;

    private void Awake() {
        ButtonSkip.SetOnClickDelegate(OnSkipClick);
        ButtonSkipAllReplics.SetOnClickDelegate(OnSkipAllReplicsClick);
    }

    private void SwitchPersByStep(float switchStep) {
        // switchStep -1 highlights the left character (scale 0.9, full white) and dims the right
        // one (scale 0.7, gray 0.5). A value of 0 gives both 0.8 and gray 0.75, and 1 is the
        // mirror.
        var step = -switchStep * 0.5f + 0.5f;
        var color = new Color(0.5f + step * 0.5f, 0.5f + step * 0.5f, 0.5f + step * 0.5f, 1f);
        LeftPersCharacterOffset.localScale = new Vector3(0.7f + step * 0.2f, 0.7f + step * 0.2f, 1.0f);
        LeftPersNameLabel.color = color;
        LeftPersImage.SetColor(color);
        LeftPersShadow.SetColor(color);

        var step2 = switchStep * 0.5f + 0.5f;
        var color2 = new Color(0.5f + step2 * 0.5f, 0.5f + step2 * 0.5f, 0.5f + step2 * 0.5f, 1f);
        RightPersCharacterOffset.localScale = new Vector3(0.7f + step2 * 0.2f, 0.7f + step2 * 0.2f, 1.0f);
        RightPersNameLabel.color = new Color(0.5f + step2 * 0.5f, 0.5f + step2 * 0.5f, 0.5f + step2 * 0.5f, 1f);
        RightPersImage.SetColor(color2);
        RightPersShadow.SetColor(color2);
    }

    public void Show(StorylineSpeech presentationInfo, Action onFinish) {
        _onFinish = onFinish;
        _presentationInfo = presentationInfo;

        LeftPersImage.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.LeftPersone.FullImagePath);
        LeftPersShadow.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.LeftPersone.FullImageShadowPath);
        LeftPersNameLabel.text = presentationInfo.LeftPersone.Name;
        var pos = LeftPersCharacterOffset.localPosition;
        // The offset is added to the current position, not assigned.
        pos.x += presentationInfo.LeftPersone.HorizontalOffset;
        LeftPersCharacterOffset.localPosition = pos;

        if (null == presentationInfo.RightPersone) {
            RightPersImage.gameObject.SetActive(false);
            RightPersShadow.gameObject.SetActive(false);
            RightPersNameLabel.gameObject.SetActive(false);
        } else {
            RightPersImage.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.RightPersone.FullImagePath);
            RightPersShadow.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.RightPersone.FullImageShadowPath);
            RightPersNameLabel.text = presentationInfo.RightPersone.Name;
            RightPersImage.gameObject.SetActive(true);
            RightPersShadow.gameObject.SetActive(true);
            RightPersNameLabel.gameObject.SetActive(true);
            var pos2 = RightPersCharacterOffset.localPosition;
            pos2.x += presentationInfo.RightPersone.HorizontalOffset;
            RightPersCharacterOffset.localPosition = pos2;
        }

        Rainbow.Show(presentationInfo.TeamColors.Colors);
        SpeechTextLeft.text = string.Empty;
        SpeechTextRight.text = string.Empty;

        _inWork = true;
        // -1 means the next line is taken on the next Update.
        _timer = -1f;
        SwitchPersByStep(0);
        gameObject.SetActive(true);

        UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(1f, 0f, 0.2f, false, null);
    }

    private void OnSkipClick() {
        if (!_inWork)
            return;

        // _timer is only set here, in Show and in SetText, and never counted down, so each skip
        // click advances one line.
        _timer = -1f;
    }

    private void OnSkipAllReplicsClick() {
        if (!_inWork)
            return;

        // Clearing _inWork first keeps Update from starting a second fade.
        _inWork = false;
        FadeToHide();
    }

    public void Update() {
        if (_inWork) {
            // Clamped to -1..1 so the highlight stops at full.
            _switchStep = Mathf.Clamp(_switchStep + _switchVector * Time.deltaTime, -1f, 1f);
            SwitchPersByStep(_switchStep);

            if (!CheckNextText()) {
                _inWork = false;

                FadeToHide();
            }
        }
    }

    private void FadeToHide() {
        UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(0f, 1f, 0.2f, false, Hide);
    }

    public void Hide() {
        LeftPersImage.HideAndDestroy();
        LeftPersShadow.HideAndDestroy();
        RightPersImage.HideAndDestroy();
        RightPersShadow.HideAndDestroy();

        gameObject.SetActive(false);
        _presentationInfo = null;

        // The callback is swapped out before it runs, so a Show called from inside it keeps its
        // own callback.
        var temp = _onFinish;
        _onFinish = () => { };
        temp();
    }

    private bool CheckNextText() {
        if (_timer < 0) {
            if (_presentationInfo.Texts.Count == 0)
                return false;

            SetText(_presentationInfo.Texts[0]);
            // Lines are removed from the caller's list, so a StorylineSpeech plays through once.
            _presentationInfo.Texts.RemoveRange(0, 1);
        }

        return true;
    }

    private void SetText(StorylineSpeechElement se) {
        _timer = 1f;
        if (se.Who == WhoTold.LeftPersonage) {
            SpeechTextLeft.text = se.Text;
            SpeechTextRight.text = string.Empty;
        } else {
            SpeechTextLeft.text = string.Empty;
            SpeechTextRight.text = se.Text;
        }

        // Sets the direction: a left speaker slides toward -1 and a right one toward 1, at 10 per
        // second, so a full switch takes 0.2 s.
        _switchVector = (se.Who == WhoTold.LeftPersonage ? -SWITCH_SPEED : SWITCH_SPEED);
    }
}
