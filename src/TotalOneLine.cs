/*
 * Shows one currency amount counting up to a target. Init picks the icon and label color for a
 * currency type and must come before Show, which plays a sound by that type and starts a timed
 * interpolation. Update advances it each frame at a rate scaled by the panel's shared TimeScale
 * and calls the finish callback when it ends.
 */
using System;
using UnityEngine;

public class TotalOneLine : MonoBehaviour
{
    /// <summary>
    /// _value is the number on screen and persists between Show calls, so a second Show counts from
    /// the last shown amount rather than from zero.
    /// </summary>
    private float _val_from;
    private float _val_to;
    private float _value;
    public UILabel ValueLabel;
    private GameplayResultData.CurrencyType _valute;
    public GameObject SCIcon;
    public GameObject HCIcon;
    public GameObject RPIcon;

    private Action _onFinish = () => {   };
    /// <summary>
    /// Null while idle; otherwise the progress of the running count-up, finished at 1.
    /// </summary>
    private float? _step;

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }

    public void Init(GameplayResultData.CurrencyType valute)
    {
        this._valute = valute;
        // Each icon is enabled only for its own currency, so switching type hides the previous
        // icon.
        this.SCIcon.gameObject.SetActive(GameplayResultData.CurrencyType.SoftCurrency == valute);
        this.HCIcon.gameObject.SetActive(GameplayResultData.CurrencyType.HardCurrency == valute);
        this.RPIcon.gameObject.SetActive(GameplayResultData.CurrencyType.RankPoints == valute);
        if (valute == GameplayResultData.CurrencyType.SoftCurrency)
        {
            this.ValueLabel.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
        }
        if (valute == GameplayResultData.CurrencyType.HardCurrency)
        {
            this.ValueLabel.color = new UnityEngine.Color(1f, 1f, 0f, 1f);
        }
        if (valute == GameplayResultData.CurrencyType.RankPoints)
        {
            this.ValueLabel.color = new UnityEngine.Color(1f, 0.75f, 0f, 1f);
        }
    }

    public void Show(int Value, Action onFinish)
    {
        switch (this._valute)
        {
            case GameplayResultData.CurrencyType.HardCurrency:
                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.RecieveHC);
                break;

            case GameplayResultData.CurrencyType.SoftCurrency:
                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.RecieveSC);
                break;

            case GameplayResultData.CurrencyType.RankPoints:
                // Rank points reuse the hard-currency receive sound.
                MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.RecieveHC);
                break;
        }
        this._onFinish = onFinish;
        this._val_from = this._value;
        this._val_to = (float) Value;
        this._step = 0f;
        base.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (this._step.HasValue)
        {
            // At TimeScale 1 progress grows by half per second, so every count-up takes two
            // seconds whatever its size; from 0 to 1000, one second in shows 500.
            this._step += Time.deltaTime * 0.5f * PostGameplayInfoPanel.TimeScale;
            float R = Mathf.Clamp01(this._step.Value);
            this._value = (this._val_from * (1f - R)) + (this._val_to * R);
            this.ValueLabel.text = UIUtils.AddCommasToCountStr(Mathf.RoundToInt(this._value).ToString());
            // Clearing _step before the callback means a callback that calls Show again starts a
            // fresh count instead of having it cleared.
            if (this._step.Value >= 1f)
            {
                this._step = null;
                this._onFinish();
            }
        }
    }
}
