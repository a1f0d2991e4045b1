/*
 * Opponent entry for matchmaking: Init stores the opponent id and race callback and shows the
 * name, and pressing GO passes that id to the callback.
 */
using UnityEngine;

public class MatchMakingPlate : MonoBehaviour 
{
    public UILabel NameLabel;
    public ButtonHelper ButtonGO;

    public delegate void OnRace(string id);

    private OnRace _onRaceDelegate;
    private string  _opponentId;

    public void Init(string opponentId, string opponentName, OnRace onRaceDelegate)
    {
        _opponentId = opponentId;
        _onRaceDelegate = onRaceDelegate;
        NameLabel.text = opponentName;
        ButtonGO.AddOnClickDelegate(OnButtonGOClick);
    }

    private void OnButtonGOClick()
    {
        // The callback is called without a null check, so Init has to run before GO can be
        // pressed.
        _onRaceDelegate(_opponentId);
    }

    public string GetID()
    {
        return _opponentId;
    }

    public void SetName(string name)
    {
        NameLabel.text = name;
    }

}
