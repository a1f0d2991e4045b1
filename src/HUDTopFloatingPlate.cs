/*
 * Animates a floating "lead" plate that grows and shrinks along x. Show formats and fits the text,
 * sizes the background and sets the direction to +1; Hide sets it to -1. Update moves _showState
 * at SHOW_SPEED per second, and _setShowState applies it as the x scale. Updates stop when the
 * plate is fully shown, and the object is deactivated when it is nearly hidden.
 */
using Zenmetor.Localization;
using UnityEngine;

public class HUDTopFloatingPlate : MonoBehaviour
{
    private const float SHOW_SPEED = 7.0f;

    public UILabel Label;
    public UISprite BackgroundSprite;

    private float _showState = 0.0f;
    private float _showVector = 0.0f;
    private Transform _labelTransform;
    private Transform _backgroundTransform;

    void Awake()
    {
        _labelTransform = Label.transform;
        _backgroundTransform = BackgroundSprite.transform;

        HideImmediate();
    }

    public void HideImmediate()
    {
        _showState = 0.0f;
        _showVector = 0.0f;
        _setShowState();
    }

    public void Hide()
    {
        _showState = Mathf.Clamp01(_showState);
        _showVector = -1.0f;
        enabled = true;
    }

    public void Show(string text)
    {
        // The label shrinks to fit 195 units. E.g. relativeSize.x 5 gives width 225, then 195/225
        // ≈ 0.867, so scale 39; narrower text keeps scale 45. The background is the fitted width
        // plus 45.
        var showLabel = string.Format(Strings.GetParticularString("HUD", "LEAD: {0}"), text);

        Label.text = showLabel;
        var labelWidth = Label.relativeSize.x * 45.0f;
        var labelScale = Mathf.Clamp01(195.0f / labelWidth) * 45.0f;
        _labelTransform.localScale = new Vector3(labelScale, labelScale, labelScale);

        labelWidth = Label.relativeSize.x * labelScale;
        var backWidth = labelWidth + 45.0f;

        _backgroundTransform.localScale = new Vector3(backWidth, _backgroundTransform.localScale.y,
                                                      _backgroundTransform.localScale.z);

        // Clamping lets an animation that overshot past 0 or 1 restart from the edge instead of
        // from beyond it.
        _showState = Mathf.Clamp01(_showState);
        _showVector = 1.0f;
        gameObject.SetActive(true);
        enabled = true;
    }

    void Update()
    {
        _showState += _showVector * Time.deltaTime * SHOW_SPEED;
        _setShowState();
    }

    private void _setShowState()
    {
        // Below 0.005 the object is deactivated and Update stops; the state may have gone slightly
        // negative.
        if (_showState < 0.005f)
        {
            gameObject.SetActive(false);
            enabled = false;
            return;
        }

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        transform.localScale = new Vector3(Mathf.Clamp01(_showState), 1.0f, 1.0f);

        // Updates stop once the plate is fully shown; the state may pass 1 by one frame's step,
        // but the scale is clamped.
        if (_showState >= 1.0f)
            enabled = false;
    }
}
