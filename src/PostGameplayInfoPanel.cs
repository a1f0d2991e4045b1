/*
 * Animates the post-race reward breakdown as a chain of rows, each revealed from the previous
 * row's Show callback. FillSelf resets the shared cursors and branches on the runtime type of the
 * result: PVE walks race, course perfection, trick perfection, sponsorship and judges rows, while
 * PVP walks two status labels and then race rewards, win streak, tier and bike bonuses. A null row
 * is skipped by calling the next step at once. Every chain ends in a total line whose finish
 * callback is the one passed to FillSelf, and rows stack downward from currentY.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PostGameplayInfoPanel : MonoBehaviour
{
    /// <summary>
    /// Cursors into Lines and Totals plus the running vertical offset; each row step advances them
    /// and FillSelf resets all three before a new chain.
    /// </summary>
    private int currentLineNum;
    private int currentTotalNum;
    private float currentY;
    public List<ResultLine> Lines;
    public List<TotalLine> Totals;
    public List<SpawnedStr> SimpleLabels;

    /// <summary>
    /// Static, so it is shared by every panel and read by TotalOneLine.Update to speed up the
    /// count-up.
    /// </summary>
    public static float TimeScale = 1f;

    /// <summary>
    /// Starts as a no-op so invoking it before FillSelf stores a callback does nothing.
    /// </summary>
    private Action _onAnimationFinish = () => {   };

    /// <summary>
    /// At 60 fps a counter's progress grows by about 0.0167 * 0.5 * 10000, roughly 83 per frame,
    /// far past the end value 1, so running totals finish on their next frame; the next FillSelf
    /// sets the scale back to 1.
    /// </summary>
    public void ShowImmediate()
    {
        PostGameplayInfoPanel.TimeScale = 10000f;
    }

    public void FillSelf(GameplayResultCurrency grCurrencyData, Action onAnimationFinish)
    {
        TimeScale = 1f;
        this._onAnimationFinish = onAnimationFinish;
        this.currentLineNum = 0;
        this.currentTotalNum = 0;
        this.currentY = 0f;
        // Any result that is not a GameplayPVPResult takes the PVE chain.
        if (grCurrencyData is GameplayPVPResult)
        {
            this.FillSelfForPVP(grCurrencyData as GameplayPVPResult);
        }
        else
        {
            this.FillSelfForPVE(grCurrencyData as GameplayPVEResult);
        }
    }

    /// <summary>
    /// Rows appear in the order race, course perfection, trick perfection, sponsorship, judges,
    /// total, whatever order the methods are declared in.
    /// </summary>
    private void FillSelfForPVE(GameplayPVEResult data)
    {
        this.FillSelfForPVE_WinLose(data);
    }

    private void FillSelfForPVE_CoursePerfection(GameplayPVEResult data)
    {
        if (data.CoursePerfection == null)
        {
            this.FillSelfForPVE_TricksPerfection(data);
        }
        else
        {
            List<string> Labels = new List<string>
            {
                Zenmetor.Localization.Strings.GetParticularString("Postrace info", "COURCE PERFECTION:"),
                Zenmetor.Localization.Strings.GetParticularString("Postrace info", "Good:"),
                Zenmetor.Localization.Strings.GetParticularString("Postrace info", "Perfect:")
            };
            // One row with three label/value pairs: the currency earned, then good and perfect
            // hits as count/total, for example 4/6.
            List<string> Values = new List<string> { data.CoursePerfection.CurrencyValue.ToString(), data.CoursePerfection.GoodCount.ToString() + "/" + data.CoursePerfection.GoodTotal.ToString(), data.CoursePerfection.PerfectCount.ToString() + "/" + data.CoursePerfection.PerfectTotal.ToString() };
            // The row is placed at the current y before the cursor moves, and the next row starts
            // 65 units lower; the post-increment below hands this entry to Show and points at the
            // next free one, so Lines needs an entry for each row shown.
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            // The lambda continues the chain only when this row's animation reports done, which
            // keeps rows appearing one at a time.
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.CoursePerfection.CurrencyType, () => this.FillSelfForPVE_TricksPerfection(data));
        }
    }

    private void FillSelfForPVE_JudgesCurrency(GameplayPVEResult data)
    {
        if (data.JudgesCurrency == null)
        {
            this.FillSelfForPVE_Total(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "JUDGES:") };
            List<string> Values = new List<string> { data.JudgesCurrency.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.JudgesCurrency.CurrencyType, () => this.FillSelfForPVE_Total(data));
        }
    }

    private void FillSelfForPVE_Sponsorship(GameplayPVEResult data)
    {
        if (data.Sponsorship == null)
        {
            this.FillSelfForPVE_JudgesCurrency(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "SPONSORSHIP:") };
            List<string> Values = new List<string> { data.Sponsorship.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.Sponsorship.CurrencyType, () => this.FillSelfForPVE_JudgesCurrency(data));
        }
    }

    private void FillSelfForPVE_Total(GameplayPVEResult data)
    {
        // The total sits 30 units below the last row and reserves 220 units beneath itself.
        TotalLine Total = this.Totals[this.currentTotalNum++];
        this.currentY -= 30f;
        Total.SetY(this.currentY);
        this.currentY -= 220f;
        int? ammount1 = data.TotalSCCurrencyValue;
        GameplayResultData.CurrencyType? currencyType = GameplayResultData.CurrencyType.SoftCurrency;
        int? ammount2 = data.TotalHCCurrencyValue;
        GameplayResultData.CurrencyType? currencyType2 = GameplayResultData.CurrencyType.HardCurrency;
        // Collapses zero amounts so the first slot is never an empty one. Example: soft 0 and hard
        // 25 gives 25 hard currency in slot one with slot two hidden; soft 120 and hard 0 keeps
        // 120 soft and hides slot two; both 0 shows 0 hard currency alone.
        int? checkedAmmount = ammount1;
        if ((checkedAmmount.GetValueOrDefault() == 0) && (checkedAmmount != null))
        {
            ammount1 = ammount2;
            ammount2 = null;
            currencyType = currencyType2;
            currencyType2 = null;
        }
        checkedAmmount = ammount2;
        if ((checkedAmmount.GetValueOrDefault() == 0) && (checkedAmmount != null))
        {
            ammount2 = null;
            currencyType2 = null;
        }
        Total.Show(ammount1.Value, currencyType.Value, ammount2, currencyType2, _onAnimationFinish);
    }

    private void FillSelfForPVE_TricksPerfection(GameplayPVEResult data)
    {
        if (data.TrickPerfection == null)
        {
            this.FillSelfForPVE_Sponsorship(data);
        }
        else
        {
            // One to four label/value pairs: the header with the currency earned, then a pair for
            // each trick whose name is neither null nor empty.
            List<string> Labels = new List<string>();
            List<string> Values = new List<string>();
            Labels.Add(Zenmetor.Localization.Strings.GetParticularString("Postrace info", "TRICK PERFECTION:"));
            Values.Add(data.TrickPerfection.CurrencyValue.ToString());
            if (!string.IsNullOrEmpty(data.TrickPerfection.Trick1Name))
            {
                Labels.Add(data.TrickPerfection.Trick1Name);
                Values.Add(data.TrickPerfection.Trick1Rating);
            }
            if (!string.IsNullOrEmpty(data.TrickPerfection.Trick2Name))
            {
                Labels.Add(data.TrickPerfection.Trick2Name);
                Values.Add(data.TrickPerfection.Trick2Rating);
            }
            if (!string.IsNullOrEmpty(data.TrickPerfection.Trick3Name))
            {
                Labels.Add(data.TrickPerfection.Trick3Name);
                Values.Add(data.TrickPerfection.Trick3Rating);
            }
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.TrickPerfection.CurrencyType, () => this.FillSelfForPVE_Sponsorship(data));
        }
    }

    private void FillSelfForPVE_WinLose(GameplayPVEResult data)
    {
        if (data.WinLose == null)
        {
            this.FillSelfForPVE_CoursePerfection(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "RACE:") };
            List<string> Values = new List<string> { data.WinLose.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.WinLose.CurrencyType, () => this.FillSelfForPVE_CoursePerfection(data));
        }
    }

    private void FillSelfForPVP(GameplayPVPResult data)
    {
        this.FillSelfForPVP_CurrentWinStreak(data);
    }

    private void FillSelfForPVP_BikeBonus(GameplayPVPResult data)
    {
        if (data.BikeBonus == null)
        {
            this.FillSelfForPVP_TotalValue(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "BIKE BONUS:") };
            List<string> Values = new List<string> { data.BikeBonus.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.BikeBonus.CurrencyType, () => this.FillSelfForPVP_TotalValue(data));
        }
    }

    private void FillSelfForPVP_CurrentWinStreak(GameplayPVPResult data)
    {
        // Red when the streak is zero, green otherwise; SimpleLabels needs at least two entries,
        // index 0 here and index 1 for the next-tier label.
        SimpleLabels[0].SetColor((data.CurrentWinStreak == 0) ? Color.red : Color.green);
        string Str = Zenmetor.Localization.Strings.GetParticularString("Postrace PVP info", "CURRENT WIN STREAK: {0}");
        Str = string.Format(Str, data.CurrentWinStreak);
        SimpleLabels[0].SetY(this.currentY);
        this.currentY -= 65f;
        SimpleLabels[0].ShowString(Str, delegate {
            this.FillSelfForPVP_NextTier(data);
        });
    }

    private void FillSelfForPVP_NextTier(GameplayPVPResult data)
    {
        string Str = string.Empty;
        // A newly unlocked tier takes priority over a finished streak, and only when neither holds
        // are the wins to the next tier shown.
        if (data.NewTierUnlocked)
        {
            this.SimpleLabels[1].SetColor(Color.green);
            Str = Zenmetor.Localization.Strings.GetParticularString("Postrace PVP info", "NEW WIN STREAK TIER");
        }
        else if (data.WinStreakOver)
        {
            this.SimpleLabels[1].SetColor(Color.red);
            Str = Zenmetor.Localization.Strings.GetParticularString("Postrace PVP info", "WIN STREAK OVER");
        }
        else
        {
            this.SimpleLabels[1].SetColor(Color.white);
            Str = Zenmetor.Localization.Strings.GetParticularString("Postrace PVP info", "WINS TO NEXT TIER: {0}");
            Str = string.Format(Str, data.WinsToNextTier);
        }
        this.SimpleLabels[1].SetY(this.currentY);
        this.currentY -= 65f;
        this.SimpleLabels[1].ShowString(Str, delegate {
            this.FillSelfForPVP_RaceRewards(data);
        });
    }

    private void FillSelfForPVP_RaceRewards(GameplayPVPResult data)
    {
        if (data.RaceRewards == null)
        {
            this.FillSelfForPVP_WinStreakBonus(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "RACE REWARDS:") };
            List<string> Values = new List<string> { data.RaceRewards.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.RaceRewards.CurrencyType, () => this.FillSelfForPVP_WinStreakBonus(data));
        }
    }

    private void FillSelfForPVP_TierBonus(GameplayPVPResult data)
    {
        if (data.TierBonus == null)
        {
            this.FillSelfForPVP_BikeBonus(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "TIER BONUS:") };
            List<string> Values = new List<string> { data.TierBonus.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.TierBonus.CurrencyType, () => this.FillSelfForPVP_BikeBonus(data));
        }
    }

    private void FillSelfForPVP_TotalValue(GameplayPVPResult data)
    {
        // Unlike the bonus rows, TotalValue is read directly, so a PVP result needs it set; null
        // as the second amount hides slot two.
        TotalLine Line = this.Totals[this.currentTotalNum++];
        this.currentY -= 30f;
        Line.SetY(this.currentY);
        this.currentY -= 220f;
        int? ammount1 = data.TotalValue.Value;
        GameplayResultData.CurrencyType? currencyType = data.TotalValue.CurrencyType;
        Line.Show(ammount1.Value, currencyType.Value, null, null, _onAnimationFinish);
    }

    /// <summary>
    /// Runs after race rewards and before the tier bonus, so the PVP order on screen is race
    /// rewards, win streak bonus, tier bonus, bike bonus, total.
    /// </summary>
    private void FillSelfForPVP_WinStreakBonus(GameplayPVPResult data)
    {
        if (data.WinStreakBonus == null)
        {
            this.FillSelfForPVP_TierBonus(data);
        }
        else
        {
            List<string> Labels = new List<string> { Zenmetor.Localization.Strings.GetParticularString("Postrace info", "WIN STREAK BONUS:") };
            List<string> Values = new List<string> { data.WinStreakBonus.Value.ToString() };
            this.Lines[this.currentLineNum].SetY(this.currentY);
            this.currentY -= 65f;
            this.Lines[this.currentLineNum++].Show(Labels, Values, data.WinStreakBonus.CurrencyType, () => this.FillSelfForPVP_TierBonus(data));
        }
    }
}
