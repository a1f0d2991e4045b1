using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One reward line of the post-race info panel: a caption with the reward in its currency, and up
/// to a few detail pairs beside it (Good: 3/5). Show fades the line in and then tells the caller,
/// so the panel can go on to the next line; the fade runs faster by PostGameplayInfoPanel.TimeScale.
/// </summary>
public class ResultLine : MonoBehaviour
{
    /// <summary>
    /// Label i shows labels[i]; the first is the line's caption. Labels without text are hidden.
    /// </summary>
    public List<UILabel> NameLabels;
    /// <summary>
    /// Value i shows values[i]; the first is the reward amount, written with thousands commas.
    /// </summary>
    public List<UILabel> ValueLabels;
    public GameObject SCIcon;
    public GameObject HCIcon;
    public GameObject RPIcon;
    /// <summary>
    /// Seconds the fade-in takes at TimeScale 1.
    /// </summary>
    public float ShowTime = 0.5f;

    private readonly List<UILabel> _shown = new List<UILabel>();
    private readonly List<Color> _colors = new List<Color>();
    private Action _onFinish = () => { };
    /// <summary>
    /// Fade progress from 0 to 1; null when no fade is running.
    /// </summary>
    private float? _step;

    public void SetY(float Y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, Y, transform.localPosition.z);
    }

    public void Show(List<string> labels, List<string> values, GameplayResultData.CurrencyType currency, Action onFinish)
    {
        _shown.Clear();
        _colors.Clear();

        SetRows(NameLabels, labels, false, currency);
        SetRows(ValueLabels, values, true, currency);

        if (null != SCIcon)
            SCIcon.SetActive(GameplayResultData.CurrencyType.SoftCurrency == currency);
        if (null != HCIcon)
            HCIcon.SetActive(GameplayResultData.CurrencyType.HardCurrency == currency);
        if (null != RPIcon)
            RPIcon.SetActive(GameplayResultData.CurrencyType.RankPoints == currency);

        _onFinish = onFinish ?? (() => { });
        _step = 0f;
        ApplyAlpha(0f);
        gameObject.SetActive(true);
    }

    private void SetRows(List<UILabel> rows, List<string> texts, bool isValue, GameplayResultData.CurrencyType currency)
    {
        if (null == rows)
            return;

        for (int i = 0; i < rows.Count; i++)
        {
            UILabel row = rows[i];
            if (null == row)
                continue;

            string text = (null != texts && i < texts.Count) ? texts[i] : null;
            if (string.IsNullOrEmpty(text))
            {
                row.gameObject.SetActive(false);
                continue;
            }

            if (isValue && 0 == i)
            {
                row.text = UIUtils.AddCommasToCountStr(text);
                row.color = GetCurrencyColor(currency);
            }
            else
            {
                row.text = text;
                row.color = new Color(row.color.r, row.color.g, row.color.b, 1f);
            }
            row.gameObject.SetActive(true);
            _shown.Add(row);
            _colors.Add(row.color);
        }
    }

    /// <summary>
    /// Same colours as the total lines: soft currency white, hard currency yellow, rank points
    /// orange.
    /// </summary>
    private static Color GetCurrencyColor(GameplayResultData.CurrencyType currency)
    {
        switch (currency)
        {
            case GameplayResultData.CurrencyType.HardCurrency:
                return new Color(1f, 1f, 0f, 1f);
            case GameplayResultData.CurrencyType.RankPoints:
                return new Color(1f, 0.75f, 0f, 1f);
            default:
                return new Color(1f, 1f, 1f, 1f);
        }
    }

    private void ApplyAlpha(float alpha)
    {
        for (int i = 0; i < _shown.Count; i++)
        {
            Color c = _colors[i];
            _shown[i].color = new Color(c.r, c.g, c.b, c.a * alpha);
        }
    }

    void Update()
    {
        if (!_step.HasValue)
            return;

        _step += (ShowTime > 0f ? Time.deltaTime / ShowTime : 1f) * PostGameplayInfoPanel.TimeScale;
        ApplyAlpha(Mathf.Clamp01(_step.Value));
        if (_step.Value >= 1f)
        {
            // Cleared before the callback, which starts the next line.
            _step = null;
            _onFinish();
        }
    }
}
