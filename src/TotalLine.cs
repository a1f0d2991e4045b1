/*
 * Positions a two-slot total and starts its counters: slot one always animates and carries
 * onFinish, while slot two runs with a no-op callback or is hidden when value2 is null, so
 * completion is reported by slot one alone.
 */
using System;

public class TotalLine : UnityEngine.MonoBehaviour
{
    public TotalOneLine Line1;
    public TotalOneLine Line2;

    public void SetY(float Y)
    {
        base.transform.localPosition = new UnityEngine.Vector3(base.transform.localPosition.x, Y, base.transform.localPosition.z);
    }

    public void Show(int value1, GameplayResultData.CurrencyType valute1, int? value2, GameplayResultData.CurrencyType? valute2, Action onFinish)
    {
        Line1.Init(valute1);
        Line1.Show(value1, onFinish);
        if (value2.HasValue)
        {
            Line2.Init(valute2.Value);
            Line2.Show(value2.Value, () => {  });
        }
        else
        {
            Line2.Hide();
        }
        base.gameObject.SetActive(true);
    }
}
