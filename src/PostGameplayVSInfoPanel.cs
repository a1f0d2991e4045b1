/*
 * Fills the player-versus-opponent panel: the name, car, quality, tier name and tier colour for
 * each side, up to three comparison rows plus a total row, and green or red highlights for winner
 * and loser. FillSelf is the entry point, and FillLine fills or blanks one row. GetRandomData
 * builds a fixed placeholder result. Two private helpers format floats as times or as numbers with
 * two decimals.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor;


public class PostGameplayVSInfoPanel : MonoBehaviour
{
    public UILabel PlayerNameLabel;
    public UILabel PlayerCarLabel;
    public UILabel PlayerCarQualityLabel;
    public UILabel PlayerCarTierLabel;
    public UISprite PlayerCarTierBackground;

    public UILabel OpponentNameLabel;
    public UILabel OpponentCarLabel;
    public UILabel OpponentCarQualityLabel;
    public UILabel OpponentCarTierLabel;
    public UISprite OpponentCarTierBackground;

    public UISprite PlayerScoreGreenGlow;
    public UISprite PlayerScoreRedGlow;
    public UISprite OpponentScoreGreenGlow;
    public UISprite OpponentScoreRedGlow;

    public UILabel Str1NameLabel;
    public UILabel Str2NameLabel;
    public UILabel Str3NameLabel;
    public UILabel TotalNameLabel;
    public UILabel PlayerStr1Label;
    public UILabel PlayerStr2Label;
    public UILabel PlayerStr3Label;
    public UILabel PlayerTotalLabel;
    public UILabel OpponentStr1Label;
    public UILabel OpponentStr2Label;
    public UILabel OpponentStr3Label;
    public UILabel OpponentTotalLabel;

    /// <summary>
    /// Placeholder data: the player wins, with three jump rows and a best-height total, all using
    /// fixed strings and numbers.
    /// </summary>
    private GameplayResultData GetRandomData()
    {
        GameplayResultData data = new GameplayResultData();
        data.playerWin = true;
        data.isOpponentOnline = false;
        data.onlineOpponentID = "123";

        data.PlayerName = "player name";
        data.PlayerCar = "player car";
        data.PlayerCarIcon = string.Empty;
        data.PlayerCarQuality = 123;
        data.PlayerCarTier = 2;

        data.OpponentName = "opponent name";
        data.OpponentCar = "opponent car";
        data.OpponentCarIcon = string.Empty;
        data.OpponentCarQuality = 321;
        data.OpponentCarTier = 3;

        GameplayResultVersusDataLine d1 = new GameplayResultVersusDataLine("plVal1", "opVal1", VersusDataLineName.JUMP1);
        GameplayResultVersusDataLine d2 = new GameplayResultVersusDataLine("plVal2", "opVal2", VersusDataLineName.JUMP2);
        GameplayResultVersusDataLine d3 = new GameplayResultVersusDataLine("plVal3", "opVal3", VersusDataLineName.JUMP3);

        GameplayResultVersusDataLine tot = new GameplayResultVersusDataLine("plVal4", "opVal4", VersusDataLineName.BEST_HEIGHT);

        data.VersusData.Lines.Add(d1);
        data.VersusData.Lines.Add(d2);
        data.VersusData.Lines.Add(d3);
        data.VersusData.Total = tot;

        return data;
    }

    public void FillSelf(GameplayResultData grData)
    {
        PlayerNameLabel.text = grData.PlayerName;
        PlayerCarLabel.text = grData.PlayerCar;
        PlayerCarQualityLabel.text = grData.PlayerCarQuality.ToString();
        PlayerCarTierLabel.text = UIUtils.GetTierName(grData.PlayerCarTier, false);
        PlayerCarTierBackground.color = UIUtils.GetTierColor(grData.PlayerCarTier);

        OpponentNameLabel.text = grData.OpponentName;
        OpponentCarLabel.text = grData.OpponentCar;
        OpponentCarQualityLabel.text = grData.OpponentCarQuality.ToString();
        OpponentCarTierLabel.text = UIUtils.GetTierName(grData.OpponentCarTier, false);
        OpponentCarTierBackground.color = UIUtils.GetTierColor(grData.OpponentCarTier);


        var strWinner = Strings.GetParticularString("Postgameplay result", "Winner");
        var strLoser = Strings.GetParticularString("Postgameplay result", "Loser");

        // The winner's name is green and the loser's is red.
        PlayerNameLabel.color = grData.playerWin ? Color.green : Color.red;
        OpponentNameLabel.color = grData.playerWin ? Color.red : Color.green;

        // Rows beyond the available lines are passed as null and blanked: two lines fill rows one
        // and two and leave row three empty. Lines past the third are not shown.
        FillLine(Str1NameLabel,
                 PlayerStr1Label,
                 OpponentStr1Label,
                 (0 < grData.VersusData.Lines.Count) ? grData.VersusData.Lines[0] : null);

        FillLine(Str2NameLabel,
                 PlayerStr2Label,
                 OpponentStr2Label,
                 (1 < grData.VersusData.Lines.Count) ? grData.VersusData.Lines[1] : null);

        FillLine(Str3NameLabel,
                 PlayerStr3Label,
                 OpponentStr3Label,
                 (2 < grData.VersusData.Lines.Count) ? grData.VersusData.Lines[2] : null);

        // The total row is passed as is, so a null Total also blanks it.
        FillLine(TotalNameLabel,
                 PlayerTotalLabel,
                 OpponentTotalLabel,
                 grData.VersusData.Total);

        // The green glow marks the winner's score and the red glow the loser's; exactly one of
        // each pair is active.
        PlayerScoreGreenGlow.gameObject.SetActive(grData.playerWin);
        PlayerScoreRedGlow.gameObject.SetActive(!grData.playerWin);

        OpponentScoreGreenGlow.gameObject.SetActive(!grData.playerWin);
        OpponentScoreRedGlow.gameObject.SetActive(grData.playerWin);
    }

    private void FillLine(UILabel labelName,
                          UILabel playerValueLabel,
                          UILabel opponentValueLabel,
                          GameplayResultVersusDataLine dataLine)
    {
        // A missing line clears all three labels, so text from a previous fill does not remain.
        if (dataLine == null)
        {
            labelName.text = string.Empty;
            playerValueLabel.text = string.Empty;
            opponentValueLabel.text = string.Empty;
        }
        else
        {
            labelName.text = dataLine.LineName;
            playerValueLabel.text = dataLine.PlayerValue;
            opponentValueLabel.text = dataLine.OpponentValue;
        }
    }

    /// <summary>
    /// Formats seconds as h:mm:ss.ff, m:ss.ff or s.ff, depending on which leading parts are
    /// non-zero; the fraction is rounded to hundredths. For example, 3725.456 gives 1 hour, 2
    /// minutes, 5 seconds and 46 hundredths, so "1:02:05.46"; 65.3 gives "1:05.30"; 7.5 gives
    /// "7.50".
    /// </summary>
    private string FloatTimeToString(float time)
    {
        int sec = (int)time;
        float flt = time - (float)sec;

        int hours = sec / 3600;
        sec -= hours * 3600;

        int min = sec / 60;
        sec -= min * 60;

        int flt2 = Mathf.RoundToInt(flt * 100.0f);

        string result = string.Empty;

        if (hours != 0)
        {
            result += hours.ToString() + ":";
        }
    
        if (hours != 0 || min != 0)
        {
            if (hours != 0)
            {
                // Minutes are zero-padded only when an hours part precedes them.
                result += string.Format("{0:00}:", min);
            }
            else  // min != 0
            {
                result += min.ToString() + ":";
            }
        }
    
        if (hours != 0 || min != 0)
        {
            result += string.Format("{0:00}.", sec);
        }
        else
        {
            result += sec.ToString() + ".";
        }

        // Splits the hundredths into two digits, so a value of 5 prints as "05".
        int left = flt2 / 10;
        int right = flt2 - left * 10;
        result += left.ToString() + right.ToString();

        return result;
    }

    /// <summary>
    /// Formats a float as its whole part plus two truncated decimals: 3.257 gives "3.25", because
    /// 25.7 hundredths truncate to 25.
    /// </summary>
    private string FloatToString(float flt)
    {
        int left = (int)flt;
        flt -= left;

        // The clamp keeps the hundredths within 0 to 100 before they are split into two digits.
        int flt2 = Mathf.Clamp((int)(flt * 100.0f), 0, 100);
        int right = flt2 / 10;
        int right2 = flt2 - right * 10;

        var result = left.ToString() + "." + right.ToString() +  right2.ToString();

        return result;
    }
}
