/*
 * Data handed from a finished race to the result screens. GameplayResultData holds both racers'
 * bike and name details, tap and trick counters, versus lines and a currency breakdown;
 * CreateClear gives it defaults and zeroed counters, and CalculateSelf then overwrites the vehicle
 * and name fields from the current event. The currency breakdown is one of two subclasses of an
 * empty base, and the info panel picks its PVE or PVP row chain by that runtime type. A null row
 * field in either subclass makes the panel skip that row.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayResultData
{
    public string PlayerCar;
    public int PlayerCarQuality;
    public int PlayerCarTier;
    public string PlayerCarIcon;
    public string PlayerName;
    public bool playerWin;
    public string OpponentCar;
    public int OpponentCarQuality;
    public int OpponentCarTier;
    public string OpponentCarIcon;
    public string OpponentName;
    public bool playerLeadingAllRace;
    public bool isOpponentOnline;
    public string onlineOpponentID;
    public int totalTaps;
    public bool isCrashed;
    public Game.StuntCrashReason crashReason;
    public Dictionary<Game.TapZone, int> tapsCount;
    public Dictionary<string, int> tricksRating;
    public Game.TapZone startTapZone;
    public GameplayResultCurrency CurrencyData;

    /// <summary>
    /// Created with each instance, so VersusData is set on any new object, not only those made by
    /// CreateClear.
    /// </summary>
    public GameplayResultVersusData VersusData = new GameplayResultVersusData();

    public static GameplayResultData CreateClear()
    {
        // Text fields start as the literal "no set" until CalculateSelf overwrites them;
        // PlayerName and both icon fields stay null here.
        GameplayResultData data = new GameplayResultData {
            isOpponentOnline = false,
            onlineOpponentID = "no set",
            PlayerCar = "no set",
            PlayerCarQuality = 0,
            PlayerCarTier = 0,
            OpponentName = "no set",
            OpponentCar = "no set",
            OpponentCarQuality = 0,
            OpponentCarTier = 0,
            isCrashed = false,
            tapsCount = new Dictionary<Game.TapZone, int>()
        };
        // Each tap zone starts at zero, so code can update these entries by key without adding
        // them first; UNDEFINED gets no entry.
        data.tapsCount.Add(Game.TapZone.EARLY, 0);
        data.tapsCount.Add(Game.TapZone.NORMAL1, 0);
        data.tapsCount.Add(Game.TapZone.PERFECT, 0);
        data.tapsCount.Add(Game.TapZone.LATE, 0);
        // Eight grades from A+ to D-, each starting at zero.
        data.tricksRating = new Dictionary<string, int>();
        data.tricksRating.Add("A+", 0);
        data.tricksRating.Add("A-", 0);
        data.tricksRating.Add("B+", 0);
        data.tricksRating.Add("B-", 0);
        data.tricksRating.Add("C+", 0);
        data.tricksRating.Add("C-", 0);
        data.tricksRating.Add("D+", 0);
        data.tricksRating.Add("D-", 0);
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "A+");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "A-");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "B+");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "B-");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "C+");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "C-");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "D+");
        Zenmetor.Localization.Strings.GetParticularString("trick_rating", "D-");
        data.startTapZone = Game.TapZone.UNDEFINED;
        return data;
    }

    /// <summary>
    /// Opponent fields come from usedOpponentVehicle, then the same local is reused for
    /// usedPlayerVehicle. Ratings are cast to int, which truncates, so 7.9 becomes 7.
    /// </summary>
    public void CalculateSelf()
    {
        Game.VehicleState nonPlayerVehicle = Env.play.currentEvent.usedOpponentVehicle;
        this.OpponentCar = nonPlayerVehicle.vehicle.name;
        this.OpponentCarTier = nonPlayerVehicle.vehicle.tier;
        this.OpponentCarIcon = nonPlayerVehicle.vehicle.icon;
        // PVE takes the name from the AI opponent reference and the rating from the PVE opponent
        // state; every other event type uses the PVP name and state.
        if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE)
        {
            this.OpponentName = Env.play.reference.Get<Game.OpponentRef>(Env.play.currentEvent.evt.aiOpponentId).opponent_name_Localized;
            this.OpponentCarQuality = (int) Env.play.currentEvent.pve_opponentState.GetVehicleStats(nonPlayerVehicle, Game.StatsContext.UI).Rating;
            // When the exclusions hold an override it replaces the computed PVE rating and is
            // rounded up, so 7.2 becomes 8.
            if (Env.play.exclusions.Has<Game.UI_OverrideOpponentBikeRating>())
            {
                this.OpponentCarQuality = Mathf.CeilToInt(Env.play.exclusions.Get<Game.UI_OverrideOpponentBikeRating>().Rating);
            }
        }
        else
        {
            this.OpponentName = Env.play.currentEvent.pvp_opponentName;
            this.OpponentCarQuality = (int) Env.play.currentEvent.pvp_opponentState.GetVehicleStats(nonPlayerVehicle, Game.StatsContext.UI).Rating;
        }
        nonPlayerVehicle = Env.play.currentEvent.usedPlayerVehicle;
        this.PlayerCar = nonPlayerVehicle.vehicle.name;
        this.PlayerCarTier = nonPlayerVehicle.vehicle.tier;
        this.PlayerCarIcon = nonPlayerVehicle.vehicle.icon;
        this.PlayerName = Env.play.info.GetNickname();
        this.PlayerCarQuality = (int) Env.play.info.GetVehicleStats(nonPlayerVehicle, Game.StatsContext.UI).Rating;
    }

    /// <summary>
    /// Shared by all reward rows and totals; TotalOneLine maps each value to its own icon, label
    /// color and sound.
    /// </summary>
    public enum CurrencyType
    {
        SoftCurrency,
        HardCurrency,
        RankPoints
    }
}

/// <summary>
/// One Total line plus a list of per-stage comparison lines, which starts empty.
/// </summary>
public class GameplayResultVersusData
{
    public GameplayResultVersusDataLine Total;
    public List<GameplayResultVersusDataLine> Lines = new List<GameplayResultVersusDataLine>();
}

public class GameplayResultVersusDataLine
{
    public string PlayerValue;
    public string OpponentValue;
    public string LineName;

    /// <summary>
    /// Values are stored as given; the name is a localized label chosen by lName, any value missing
    /// from the switch leaves LineName empty, and RACE_TIME is labelled with the SPEED string.
    /// </summary>
    public GameplayResultVersusDataLine(string playerValue, string opponentValue, VersusDataLineName lName)
    {
        this.PlayerValue = playerValue;
        this.OpponentValue = opponentValue;
        this.LineName = string.Empty;
        switch (lName)
        {
            case VersusDataLineName.JUMP1:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "JUMP 1");
                break;

            case VersusDataLineName.JUMP2:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "JUMP 2");
                break;

            case VersusDataLineName.JUMP3:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "JUMP 3");
                break;

            case VersusDataLineName.LAP1:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "LAP 1");
                break;

            case VersusDataLineName.LAP2:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "LAP 2");
                break;

            case VersusDataLineName.LAP3:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "LAP 3");
                break;

            case VersusDataLineName.STYLE:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "STYLE");
                break;

            case VersusDataLineName.RACE_TIME:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "SPEED");
                break;

            case VersusDataLineName.BEST_HEIGHT:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "BEST HEIGHT");
                break;

            case VersusDataLineName.FINAL_TIME:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "FINAL TIME");
                break;

            case VersusDataLineName.FINAL_SCORE:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "FINAL SCORE");
                break;

            case VersusDataLineName.BONUS_SCORE:
                this.LineName = Zenmetor.Localization.Strings.GetParticularString("Postrace info", "BONUS SCORE");
                break;
        }
    }
}

/// <summary>
/// Empty base used as a type marker; PostGameplayInfoPanel.FillSelf checks for GameplayPVPResult
/// and treats anything else as GameplayPVEResult.
/// </summary>
public class GameplayResultCurrency
{
}

/// <summary>
/// The streak fields feed the two status labels; the currency lines are rows skipped when null,
/// except TotalValue, which the panel reads every time.
/// </summary>
public class GameplayPVPResult : GameplayResultCurrency
{
    public int CurrentWinStreak;
    public bool NewTierUnlocked;
    public bool WinStreakOver;
    public int WinsToNextTier;
    public GameplayResultCurrencyLine RaceRewards;
    public GameplayResultCurrencyLine WinStreakBonus;
    public GameplayResultCurrencyLine TierBonus;
    public GameplayResultCurrencyLine BikeBonus;
    public GameplayResultCurrencyLine TotalValue;
}

/// <summary>
/// Totals are plain ints; the panel hides a zero amount and moves hard currency into the first slot
/// when soft is zero.
/// </summary>
public class GameplayPVEResult : GameplayResultCurrency
{
    public GameplayResultCurrencyLine WinLose;
    public GameplayResultCoursePerfection CoursePerfection;
    public GameplayResultTrickPerfection TrickPerfection;
    public GameplayResultCurrencyLine Sponsorship;
    public GameplayResultCurrencyLine JudgesCurrency;
    public int TotalSCCurrencyValue;
    public int TotalHCCurrencyValue;
}

public class GameplayResultCurrencyLine
{
    public GameplayResultData.CurrencyType CurrencyType;
    public int Value;
}

public class GameplayResultCoursePerfection
{
    public int CurrencyValue;
    public GameplayResultData.CurrencyType CurrencyType;
    public int GoodCount;
    public int GoodTotal;
    public int PerfectCount;
    public int PerfectTotal;
}

/// <summary>
/// Up to three tricks; a null or empty name leaves that trick out and the rating is shown as the
/// stored string.
/// </summary>
public class GameplayResultTrickPerfection
{
    public int CurrencyValue;
    public GameplayResultData.CurrencyType CurrencyType;
    public string Trick1Name;
    public string Trick1Rating;
    public string Trick2Name;
    public string Trick2Rating;
    public string Trick3Name;
    public string Trick3Rating;
}
