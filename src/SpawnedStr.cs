using System;
using UnityEngine;

/// <summary>
/// A single line of text on the post-race info panel that fades in when shown and then tells its
/// caller, so the panel can go on to the next line. The fade runs faster by
/// PostGameplayInfoPanel.TimeScale.
/// </summary>
public class SpawnedStr : MonoBehaviour
{
    public UILabel Label;
    /// <summary>
    /// Seconds the fade-in takes at TimeScale 1.
    /// </summary>
    public float ShowTime = 0.5f;

    private Color _color = Color.white;
    private Action _onFinish = () => { };
    /// <summary>
    /// Fade progress from 0 to 1; null when no fade is running.
    /// </summary>
    private float? _step;

    public void SetY(float Y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, Y, transform.localPosition.z);
    }

    /// <summary>
    /// Colour of the text; the fade keeps it and only changes the alpha.
    /// </summary>
    public void SetColor(Color color)
    {
        _color = color;
        ApplyAlpha(_step.HasValue ? Mathf.Clamp01(_step.Value) : Label.alpha);
    }

    public void ShowString(string str, Action onFinish)
    {
        Label.text = str;
        _onFinish = onFinish ?? (() => { });
        _step = 0f;
        ApplyAlpha(0f);
        gameObject.SetActive(true);
    }

    private void ApplyAlpha(float alpha)
    {
        Label.color = new Color(_color.r, _color.g, _color.b, _color.a * alpha);
    }

    void Update()
    {
        if (!_step.HasValue)
            return;

        _step += (ShowTime > 0f ? Time.deltaTime / ShowTime : 1f) * PostGameplayInfoPanel.TimeScale;
        float R = Mathf.Clamp01(_step.Value);
        ApplyAlpha(R);
        if (_step.Value >= 1f)
        {
            // Cleared before the callback, which may show this line again.
            _step = null;
            _onFinish();
        }
    }
}
