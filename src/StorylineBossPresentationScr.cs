/*
 * Shows one character's card (name, description, full picture and its shadow over a coloured
 * rainbow) after a fade in from black. After DIALOGUE_DURATION seconds, or on a skip click, it
 * fades back to black and hides. Update drives the timer that Show starts, and Hide frees both
 * pictures and fires the callback given to Show.
 */
using System;
using UnityEngine;

public class StorylineBossPresentationScr : MonoBehaviour {
	private const float DIALOGUE_DURATION = 5;
	public StorylineRainbow Rainbow;
	public UILabel BossNameLabel;
	public UILabel BossDescriptionLabel;
	public StorylineCharacterLoader BossPictureLoader;
	public StorylineCharacterLoader BossShadowPictureLoader;
	public ButtonHelper ButtonSkipAll;
	/// <summary>
	/// Null means no countdown is running. Show sets it to 0, and Update clears it once it passes
	/// five seconds so the timeout finishes only once.
	/// </summary>
	private float? _Timer;

	public Action _onFinish = () => { };

	void Awake() {
		ButtonSkipAll.SetOnClickDelegate(OnButtonSkipAllClick);
	}

	public void Show(StorylinePersonePresentation presentationInfo, Action onFinish) {
		_onFinish = onFinish;
		BossNameLabel.text = presentationInfo.Persone.Name;
		BossDescriptionLabel.text = presentationInfo.Persone.Description;
		BossPictureLoader.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.Persone.FullImagePath);
		BossShadowPictureLoader.ShowImage(StorylineDialogue.STORYLINE_ImagesPrePath + presentationInfo.Persone.FullImageShadowPath);
		// Текущий фон.
		Rainbow.Show(presentationInfo.TeamColors.Colors);
		// Activation comes after the labels and pictures are filled, so the first visible frame
		// already holds the new character.
		gameObject.SetActive(true);
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1, 0, 0.2f, false, null);

		_Timer = 0;
	}

	private void OnButtonSkipAllClick() {
		FinishPresentation();
	}

	public void Hide() {
		BossPictureLoader.HideAndDestroy();
		BossShadowPictureLoader.HideAndDestroy();
		gameObject.SetActive(false);
		// The callback is swapped for a no-op before it runs, so a later Hide does not fire it
		// again, and a callback that calls Show at once keeps its new callback.
		var action = _onFinish;
		_onFinish = () => { };
		action();
	}

	private void FinishPresentation() {
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(0, 1, 0.2f, false, Hide);
	}

	void Update() {
		if (!_Timer.HasValue) {
			return;
		}
		_Timer += Time.deltaTime;
		if (_Timer > DIALOGUE_DURATION) {
			_Timer = null;
			FinishPresentation();
		}
	}
}
