/*
 * Garage plate for the first-time buyer offer. IsEnabled fetches the offer data again on each call
 * and requires the tutorial to have reached SHOP_COMPLETE; while it holds, Update redraws the bike
 * icon and countdown each frame, and the plate hides itself once the offer is disabled or its end
 * time passes.
 */
using Game;
using Zenmetor.Localization;
using System;

public class FTBOffer_Garage : OfferPlate {
    public UISprite BikeIcon;
    public UILabel OfferText1Label;
    public UILabel OfferText2Label;
    public ButtonHelper ownButton;

    private FTBOfferData _offerData;
    private string _offerText;

    protected override void Awake() {
        base.Awake();

        ownButton.SetOnClickDelegate(OnOfferClick);
    }

    /// <summary>
    /// Besides answering, this call refreshes _offerData, which UpdateContent and OnOfferClick then
    /// read.
    /// </summary>
    public override bool IsEnabled() {
        _offerData = FTBOfferData.CheckFTBOffer();
        return (_offerData != null &&
                Env.play.info.GetTutorialState() >= TutorialState.SHOP_COMPLETE);
    }

    protected override void Update() {
        base.Update();

        if(!IsEnabled()) {
            return;
        }

        UpdateContent();
    }

    void UpdateContent() {
        TimeSpan timeLeft = _offerData.offerEndTime - Env.playTime.UtcNow;

        // time expire or FTB become disable then close the offer
        if(!FTBOfferData.CheckFTBOfferEnable() || timeLeft.TotalMilliseconds < 0) {
            gameObject.SetActive(false);
            return;
        }
        _offerText = Strings.GetParticularString("FirstTimeBuyerOffer", "Beginner's sale ends in: {0}");

        BikeIcon.spriteName = _offerData.vehicle.icon;
        OfferText2Label.text = Strings.GetParticularString("FirstTimeBuyerOffer", "FREE with Gold purchase");

        string offerText1 = string.Format(_offerText, UIUtils.TimeSpanToString(timeLeft));
        OfferText1Label.text = offerText1;
    }

    /// <summary>
    /// Opens the offer message only while the plate is in its default show state and the offer is
    /// still enabled.
    /// </summary>
    void OnOfferClick() {
        // already checkout
        if(_showState != default(OfferPlate.ShowState)) {
            return;
        }
        // already expire
        if(!IsEnabled()) {
            return;
        }
        FTBMessageContent.CreateFTBMessage(_offerData, FTBMessageContent.MsgFlow.WithTimerGoBank);
    }
}
