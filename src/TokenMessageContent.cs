/*
 * Builds and drives a pop-up showing the current season's four prizes. TryToCreateTokenMessage
 * creates a message box, loads this component from a prefab into it, calls Init and pushes the
 * box. Init sorts the prizes by token price, fills three secondary slots with their price bounds,
 * puts the costliest prize in the main slot and wires the PVP button. Update closes the box once
 * the season end passes. The PVP button also closes it, then opens either PVP or a lock notice.
 */
using Zenmetor.Localization;
using Game;
using UnityEngine;

public class TokenMessageContent : MonoBehaviour
{
    public TokenMessagePrizeItem MainPrize;
    public TokenMessagePrizeItem SecondPrize1;
    public TokenMessagePrizeItem SecondPrize2;
    public TokenMessagePrizeItem SecondPrize3;
    
    public UILabel BonusRPLabel;

    public ButtonHelper ButtonPlayPVP;

    private SeasonRef _currentSeason;
    private System.DateTime _finishDateTime;

    private MessageBox _ownMBox;

    public static void TryToCreateTokenMessage()
    {
        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty, 1475, 1180);
        TokenMessageContent messageContent =
            mBox.AddPrefabFromResources("Prefabs/Elements/TokenMessageContent").gameObject.GetComponent<TokenMessageContent>();
        messageContent.Init(mBox);

        UIMessages.AddMessageBoxOnTopOfStack(mBox);
    }

    /// <summary>
    /// Selection sort by tokensRequired. Each pass takes the smallest remaining price and
    /// overwrites it with int.MaxValue so later passes pass over it; ties keep the earlier index.
    /// For example, prices 30, 10, 20 come out in the order 10, 20, 30.
    /// </summary>
    private System.Collections.Generic.List<SeasonPrizeRef> SortPrizesByTokensPrice(params SeasonPrizeRef[] prizes)
    {
        System.Collections.Generic.List<int> pricesList = new System.Collections.Generic.List<int>();
        int arrayLength = prizes.Length;
        for (int i = 0; i < arrayLength; ++i)
        {
            pricesList.Add(prizes[i].tokensRequired);
        }

        System.Collections.Generic.List<SeasonPrizeRef> sortedPrizes = new System.Collections.Generic.List<SeasonPrizeRef>();
        for (int j = 0; j < arrayLength; ++j)
        {
            int currentMin = int.MaxValue;
            int minIndex = 0;
            for (int idx = 0; idx < arrayLength; ++idx)
            {
                if (currentMin > pricesList[idx])
                {
                    currentMin = pricesList[idx];
                    minIndex = idx;
                }
            }

            sortedPrizes.Add(prizes[minIndex]);
            pricesList[minIndex] = int.MaxValue;
        }

        return sortedPrizes;
    }

    public void Init(MessageBox ownMBox)
    {
        _ownMBox = ownMBox;

        _currentSeason = Env.play.info.GetOngoingSeason();
        // With no ongoing season, the box closes at once and no slot is filled.
        if (_currentSeason == null)
        {
            _ownMBox.Close();
            return;
        }

        _finishDateTime = _currentSeason.dateEnding;

        System.Collections.Generic.List<SeasonPrizeRef> sortedPrizes =
            this.SortPrizesByTokensPrice(_currentSeason.prizes.ToArray());
        // Each secondary slot gets an upper bound one below the next prize's price. With prices
        // 10, 20, 30, 40, the first slot receives 19 and its own 10. Init needs at least four
        // prizes.
        this.SecondPrize1.Init(sortedPrizes[0], sortedPrizes[1].tokensRequired - 1, null, string.Empty);
        this.SecondPrize2.Init(sortedPrizes[1], sortedPrizes[2].tokensRequired - 1, null, string.Empty);
        this.SecondPrize3.Init(sortedPrizes[2], sortedPrizes[3].tokensRequired - 1, null, string.Empty);
        // The main slot gets no upper bound but the season end date, which switches
        // TokenMessagePrizeItem to main-prize mode, and the "+" postfix.
        this.MainPrize.Init(sortedPrizes[3], null , _currentSeason.dateEnding, "+");

        this.ButtonPlayPVP.SetOnClickDelegate(this.GoPlayPVP);

        // The bonus RP label is set only when the main prize is a vehicle.
        VehicleRef mainPrizeVeh = sortedPrizes[3].item as VehicleRef;
        if (mainPrizeVeh != null)
        {
            string rpString = Strings.GetParticularString("Tokens UI", "+{0} RP");
            BonusRPLabel.text = string.Format(rpString, mainPrizeVeh.rankBonus);
        }
    }

    void Update()
    {
        // This is checked every frame, so the pop-up closes itself once play time passes the
        // season end.
        if (_finishDateTime < Env.playTime.UtcNow)
            _ownMBox.Close();
    }

    private void GoPlayPVP()
    {
        _ownMBox.Close();
        if (Env.play.info.IsPVPLockedByThrottle())
        {
            UIMessages.CreatePVPIsTemporaryLockedMessage();
        }
        else
        {
            GUIManager.Instance.PVPMainScreen.Show();
        }
    }
}
