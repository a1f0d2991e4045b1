/*
 * Fills the player and opponent columns of the top HUD plate. Each method picks a side by WhosData
 * and writes text cut to at most five characters. ShowDelta shows one side's floating plate and
 * hides the other, so only one lead plate is visible at a time. Clear empties every label and
 * hides both plates at once.
 */
using Zenmetor.Localization;
using UnityEngine;

public class HUDTopPlate : MonoBehaviour
{
    public enum WhosData
    {
        Player,
        Opponent
    }

    public UILabel PlayerInfoParameterNameLabel;
    public UILabel PlayerResulsInfoLabel;
    public UILabel[] PlayerInfoLabels;
    public HUDTopFloatingPlate PlayerDeltaInfo;
    public UILabel OpponentInfoParameterNameLabel;
    public UILabel OpponentResulsInfoLabel;
    public UILabel[] OpponentInfoLabels;
    public HUDTopFloatingPlate OpponentDeltaInfo;

    private SampleRater upiRater = new SampleRater(4);

    public void Clear()
    {
        PlayerInfoParameterNameLabel.text = string.Empty;
        PlayerResulsInfoLabel.text = string.Empty;
        foreach (var lbl in PlayerInfoLabels)
            lbl.text = string.Empty;
        PlayerDeltaInfo.HideImmediate();

        OpponentInfoParameterNameLabel.text = string.Empty;
        OpponentResulsInfoLabel.text = string.Empty;
        foreach (var lbl in OpponentInfoLabels)
            lbl.text = string.Empty;
        OpponentDeltaInfo.HideImmediate();
    }

    public void Init(string ParametersName)
    {
        PlayerInfoParameterNameLabel.text = ParametersName;
        OpponentInfoParameterNameLabel.text = ParametersName;
    }

    public void ShowResultInfo(WhosData whosData, Color color, string data)
    {
        if (whosData == WhosData.Player)
        {
            PlayerResulsInfoLabel.text = ExtractNLetters(data, 5);
            PlayerResulsInfoLabel.color = color;
        }
        else
        {
            OpponentResulsInfoLabel.text = ExtractNLetters(data, 5);
            OpponentResulsInfoLabel.color = color;
        }
    }

    public void ShowInfo(WhosData whosData, int plateNum, string info)
    {
        // plateNum indexes the label array directly, so a value outside the array throws
        // IndexOutOfRangeException.
        if (whosData == WhosData.Player)
            PlayerInfoLabels[plateNum].text = ExtractNLetters(info, 5);
        else
            OpponentInfoLabels[plateNum].text = ExtractNLetters(info, 5);
    }

    public void ShowDelta(WhosData whosData, string info)
    {
        if (whosData == WhosData.Player)
        {
            PlayerDeltaInfo.Show(ExtractNLetters(info, 5));
            OpponentDeltaInfo.Hide();
        }
        else
        {
            OpponentDeltaInfo.Show(ExtractNLetters(info, 5));
            PlayerDeltaInfo.Hide();
        }
    }

    public void HideDeltaPlates()
    {
        PlayerDeltaInfo.Hide();
        OpponentDeltaInfo.Hide();
    }

    private string ExtractNLetters(string str, int extractCount)
    {
        // Text longer than five characters becomes its first extractCount characters, e.g.
        // "12.345" becomes "12.34"; a null string throws.
        return str.Length > 5 ? str.Substring(0, extractCount) : str;
    }
}
