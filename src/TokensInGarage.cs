/*
 * Garage offer plate advertising the ongoing season's token prizes. It counts as enabled only
 * while a season runs and PVP is not locked by rules. While enabled, every Update rewrites the
 * three offer texts, and a click while the plate is shown opens the token pop-up. The featured
 * prize is the season main prize when its vehicle is Purchased; otherwise it is the costliest
 * secondary prize.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;
using Zenmetor.Localization;

public class TokensInGarage : OfferPlate 
{
    public UISprite BikeIcon;
    public UISprite CustomizationIcon;

    public UILabel OfferText1Label;
    public UILabel OfferText2Label;
    public UILabel OfferText3Label;
    
    public ButtonHelper ownButton;

    private SeasonRef _currentSeason;
    
    protected override void Awake()
    {
        base.Awake();

        this.ownButton.SetOnClickDelegate(this.OnOfferClick);
    }

    /// <summary>
    /// Besides answering, this refreshes the cached season that UpdateContent reads for the expiry
    /// date.
    /// </summary>
    public override bool IsEnabled()
    {
        _currentSeason = Env.play.info.GetOngoingSeason();
        return _currentSeason != null && ! Env.play.info.IsPVPLockedByRules();
    }

    private void OnOfferClick()
    {
        // _showState comes from OfferPlate. The enabled check is repeated because the season or
        // lock may have changed since the last frame.
        if (_showState != OfferPlate.ShowState.Show)
            return;

        if (!IsEnabled())
            return;

        TokenMessageContent.TryToCreateTokenMessage();
    }

    protected override void Update()
    {
        base.Update();

        if (!IsEnabled())
            return;

        this.UpdateContent();
    }

    /// <summary>
    /// Returns the prize with the highest tokensRequired, keeping the first on ties. The list must
    /// not be empty.
    /// </summary>
    SeasonPrizeRef FindLastPrize(List<SeasonPrizeRef> prizes)
    {
        SeasonPrizeRef prize = prizes[0];

        for (int i = 1; i < prizes.Count; ++i)
        {
            if (prize.tokensRequired < prizes[i].tokensRequired)
                prize = prizes[i];
        }

        return prize;
    }

    private void UpdateContent()
    {
        SeasonPrizeRef mainPrize = Env.play.info.GetOngoingSeasonMainPrize();

        string offertext2str = string.Empty;

        VehicleRef vehic = mainPrize.item as VehicleRef;
        SeasonPrizeRef offerPrize = null;
        // A purchased main vehicle features the bike itself. Otherwise the top secondary prize is
        // featured with the customization icon.
        if(Env.play.info.GetVehiclePurchaseState(vehic) == PurchaseState.Purchased)
        {
            offerPrize = mainPrize;
            BikeIcon.spriteName = mainPrize.item.icon;
            BikeIcon.gameObject.SetActive(true);
            CustomizationIcon.gameObject.SetActive(false);
            offertext2str = Strings.GetParticularString("Tokens UI", "and get {0} bike for FREE!");
        }
        else
        {
            offerPrize = FindLastPrize(Env.play.info.GetOngoingSeasonSecondaryPrizes());
            BikeIcon.gameObject.SetActive(false);
            CustomizationIcon.spriteName = offerPrize.item.icon;
            CustomizationIcon.gameObject.SetActive(true);
            offertext2str = Strings.GetParticularString("Tokens UI", "and get {0} customization for FREE!");
        }
        
        string offertext1str = Strings.GetParticularString("Tokens UI", "Collect {0} Keys");
        OfferText1Label.text = string.Format(offertext1str, offerPrize.tokensRequired);

        OfferText2Label.text = string.Format(offertext2str, offerPrize.item.name);

        string offertext3str = Strings.GetParticularString("Tokens UI", "EXPIRES ON {0}");
        // Uses the season cached by the IsEnabled call made just before in Update.
        OfferText3Label.text = string.Format(offertext3str, UIUtils.DateTimeToStr(_currentSeason.dateEnding));
    }
}
