/*
 * Draws a horizontal bar from two NGUI sliced sprites, a background and a fill line, sized through
 * localScale. Awake finds or builds both sprites. Setting Value clamps it to 0..1 and rescales the
 * fill line to that fraction of the inner width, which is Width less a border on each side. The
 * background size is only applied in Awake.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
    public UISlicedSprite Background;
    public UISlicedSprite ProgressLine;

    public float Width;
    public float Height;
    public float Border;

    float _value = 0;

    public float Value
    {
        get { return _value; }
        // The setter copies the clamped value into testValue and redraws the line right away.
        set { _value = Mathf.Clamp01(value); testValue = _value; UpdateProgressLine(); }
    }
    public float testValue;

    void Awake()
    {
        if (Background == null)
        {
            // Any leftover child with the same name is removed before a new one is built, so
            // repeated Awake calls in edit mode do not stack duplicates.
            Transform b = transform.FindChild("Background");
            if (b != null)
                DestroyImmediate(b.gameObject);

            GameObject bObj = NGUITools.AddChild(gameObject);
            Background = bObj.AddComponent<UISlicedSprite>();
            b = bObj.transform;
            bObj.name = "Background";
            UIUtils.AddChild(b, transform);

            Background.color = Color.white;
        }

        Background.transform.localScale = new Vector3(Width ,Height, 1.0f);

        if (null == ProgressLine)
        {
            Transform p = transform.FindChild("ProgressLine");
            if (p)
                DestroyImmediate(p.gameObject);

            GameObject pObj = NGUITools.AddChild(gameObject);
            ProgressLine = pObj.AddComponent<UISlicedSprite>();
            p = pObj.transform;
            pObj.name = "ProgressLine";
            UIUtils.AddChild(p, transform);

            ProgressLine.color = Color.blue;
        }

        // Drawing the line one depth above the background keeps the fill visible on top of it.
        ProgressLine.depth = Background.depth + 1;
    }
        
    void Start()
    {
        Value = 0;
    }

    /// <summary>
    /// Holds the last value drawn; null means nothing has been drawn yet, so the first call always
    /// draws.
    /// </summary>
    private Nullable<float> _oldValue = null;
    private void UpdateProgressLine()
    {
        _value = Mathf.Clamp01(_value);
        if (_oldValue != null && Mathf.Approximately(_oldValue.Value, _value))
            return;

        _oldValue = _value;
        // Values near zero hide the line instead of scaling it to zero width.
        if (_value < 0.0001f)
        {
            ProgressLine.gameObject.SetActive(false);
            return;
        }
        ProgressLine.gameObject.SetActive(true);
        // For example, Width 200, Height 20, Border 2 and value 0.5 give a scale of (98, 16, 1).
        ProgressLine.transform.localScale = new Vector3((Width - Border * 2.0f) * _value , Height - Border * 2.0f, 1.0f);
    }
}
