/*
 * Shows a first-time-buyer offer popup for one vehicle and one customization. CreateFTBMessage
 * builds a MessageBox, loads this component's prefab into it, calls Init and pushes the box onto
 * the message stack. Init stores the offer data, flow and owning box, then wires all three
 * buttons. It then lets InitForCases choose texts and visible buttons for the flow, and fills the
 * bike and customization plates. While the timer label is active, Update refreshes the countdown
 * every frame and closes the box once the offer is disabled or expired.
 */
using UnityEngine;
using System;
using Game;

public class FTBMessageContent : MonoBehaviour {
    /// <summary>
    /// Chooses the caption, description, visible buttons, timer, badge and close button that
    /// InitForCases sets up.
    /// </summary>
    public enum MsgFlow {
        WithTimerGoBank,
        ToEquip,
        ToEquipOrClose
    }

    public UILabel CaptionLabel;
    public UILabel DescriptionLabel;
    public UILabel RedBadgeLabel;
    public UISprite RedBadge;
    public ButtonHelper ButtonGoBank;
    public ButtonHelper ButtonOk;
    public ButtonHelper ButtonEquip;
    public UILabel TimerLabel;

    
    private FTBOfferData _ftbData;
    private MessageBox _ownMBox;
    private Action _onEquipAction;
    public TierNumAndCarQualityPlate bikeQualityPlate;
    public UISprite bikeIcon;
    public UILabel bikeNameLabel;
    public UILabel bikePriceLabel;
    public UISprite custIcon;
    public UILabel custPlusText;
    public UILabel custNameLabel;
    public UILabel custPriceLabel;
    private MsgFlow _flow;


    public static void CreateFTBMessage(FTBOfferData ftbData,
        MsgFlow flow) {
        // An empty action is passed so the Equip handler can call _onEquipAction without a null
        // check.
        CreateFTBMessage(ftbData, flow, () => {});
    }


    public static void CreateFTBMessage(FTBOfferData ftbData,
        MsgFlow flow, Action onEquipAction) {
        // The box starts with empty caption and text at 1500 by 1080, because all visible content
        // comes from the prefab added next.
        MessageBox msg = MessageBox.Create(string.Empty, string.Empty, 1500f, 1080f);
        Transform trOfMsg = msg.AddPrefabFromResources("Prefabs/Elements/FTBMessageContent").transform;
        FTBMessageContent content = trOfMsg.gameObject.GetComponent<FTBMessageContent>();
        
        // Init runs before the box is pushed onto the stack, so the box is fully configured before
        // it is added.
        content.Init(ftbData, flow, onEquipAction, msg);
        
        UIMessages.AddMessageBoxOnTopOfStack(msg);
    }


    public void Init(FTBOfferData ftbData, MsgFlow flow,
        Action onEquipAction, MessageBox ownMBox) {
        
        // These fields must be set before the delegates and InitForCases run, since both read
        // _ftbData, _flow and _ownMBox.
        _onEquipAction = onEquipAction;
        _flow = flow;
        _ftbData = ftbData;
        _ownMBox = ownMBox;
        
        RedBadgeLabel.text = Zenmetor.Localization.Strings.GetParticularString(
                "FirstTimeBuyerOffer", "$10 VALUE");
        
        // All three buttons get handlers whatever the flow, and InitForCases then hides the ones
        // the flow does not use.
        ButtonGoBank.SetOnClickDelegate(() => {
            _ownMBox.Close();
            BankDialog.CreateDialog();
        });
        
        ButtonOk.SetOnClickDelegate(() => {
            _ownMBox.Close();
        });

        ButtonEquip.SetOnClickDelegate(() => {
            
            // Equip selects the player's owned state of the offered vehicle, closes the box and
            // reloads the background bike model. The caller's action runs last, after the box is
            // closed.
            VehicleState ourVehicleState = Env.play.info.GetOwnedVehicleState(_ftbData.vehicle);
            Env.play.SelectVehicle(ourVehicleState);
            _ownMBox.Close();
            UIManager.GUIManager.Background3D.LoadPlayerBikeModel(false);
            _onEquipAction();
        });
        
        InitForCases();
        InitBikePlate();
        InitCustomizationPlate();
    }


    private void InitForCases() {
        switch (_flow) {
            case MsgFlow.WithTimerGoBank:
                string descriptionText = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                     "Purchase any gold pack and receive the {0} for FREE!");
                // The vehicle name fills the {0} slot of the localized text.
                descriptionText = string.Format(descriptionText, _ftbData.vehicle.name);
                DescriptionLabel.text = descriptionText;
                
                CaptionLabel.text = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                    "BIKE FREE WITH PURCHASE! (caption)");
                // An active timer label is what makes Update run the countdown, and only this flow
                // turns it on.
                TimerLabel.gameObject.SetActive(true);
                
                ButtonGoBank.gameObject.SetActive(true);
                
                ButtonOk.gameObject.SetActive(false);
                
                ButtonEquip.gameObject.SetActive(false);

                RedBadgeLabel.gameObject.SetActive(true);
                RedBadge.gameObject.SetActive(true);

                // The close button stays available so the player can dismiss the offer without
                // buying.
                _ownMBox.CloseButtonEnable = true; 
                break;
            case MsgFlow.ToEquip:
                descriptionText = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                     "Now you own {0} and a great customization set!");
                descriptionText = string.Format(descriptionText, _ftbData.vehicle.name);
                DescriptionLabel.text = descriptionText;
                
                CaptionLabel.text = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                    "Congratulations! (caption)");
                TimerLabel.gameObject.SetActive(false);
                
                ButtonGoBank.gameObject.SetActive(false);

                ButtonOk.gameObject.SetActive(false);

                ButtonEquip.gameObject.SetActive(true);
                // Equip moves to the midpoint between its own position and the hidden OK button.
                // For example, Equip at x=200 and OK at x=-200 ends at x=0, so the single button
                // sits centered.
                ButtonEquip.transform.localPosition = (ButtonEquip.transform.localPosition 
                        + ButtonOk.transform.localPosition) * 0.5f;
                
                RedBadgeLabel.gameObject.SetActive(false);
                RedBadge.gameObject.SetActive(false);

                // With no close button, Equip is the only button left on the panel.
                _ownMBox.CloseButtonEnable = false;
                break;
            case MsgFlow.ToEquipOrClose:
                descriptionText = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                     "Now you own {0} and a great customization set!");
                descriptionText = string.Format(descriptionText, _ftbData.vehicle.name);
                DescriptionLabel.text = descriptionText;
                
                CaptionLabel.text = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                    "Congratulations! (caption)");
                TimerLabel.gameObject.SetActive(false);
                
                ButtonGoBank.gameObject.SetActive(false);
                
                ButtonOk.gameObject.SetActive(true);
                
                ButtonEquip.gameObject.SetActive(true);
                
                RedBadgeLabel.gameObject.SetActive(false);
                RedBadge.gameObject.SetActive(false);

                _ownMBox.CloseButtonEnable = true;
                break;
        }
    }


    /// <summary>
    /// Returns at once unless the timer label is active, so the countdown only runs in the
    /// WithTimerGoBank flow.
    /// </summary>
    private void Update() {
        if (TimerLabel.gameObject.activeSelf == false) {
            return;
        }

        // The remaining time turns negative once the current UTC play time passes offerEndTime.
        TimeSpan time = _ftbData.offerEndTime - Env.playTime.UtcNow;
        
        // The box closes when the offer is switched off or its time has run out. The early return
        // skips writing a negative time to the label.
        if (FTBOfferData.CheckFTBOfferEnable() == false || time.TotalMilliseconds < 0) {
            _ownMBox.Close();
            return;
        }
       
        string timerText = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                                "ENDS IN: {0}");
        timerText = string.Format(timerText, UIUtils.TimeSpanToString(time));
        TimerLabel.text = timerText;
    }


    private void InitBikePlate() {
        // The quality plate shows the vehicle's default state, not the player's owned state.
        bikeQualityPlate.UpdateByCar(Env.play.info.GetDefaultVehicleState(_ftbData.vehicle));
        bikeIcon.spriteName = _ftbData.vehicle.icon;
        
        bikeNameLabel.text = _ftbData.vehicle.name;
        bikePriceLabel.text = _ftbData.vehicle.get_price_HC().ToString();
    }
    

    /// <summary>
    /// A single item returns its own bonusSC. Anything else is read as a kit, and the bonusSC of
    /// every CustomizationSlot value is summed, skipping slots with no item. For example, a kit
    /// with items worth 5 and 10 in two slots and the other slots empty returns 15.
    /// </summary>
    private int GetBonusValue(CustomizationRef cusRef) {
        if (cusRef is CustomizationItemRef) {
            return (cusRef as CustomizationItemRef).bonusSC;
        }
        
        CustomizationKitRef cusKit = cusRef as CustomizationKitRef;
        int result = 0;
        foreach (Game.CustomizationSlot slot in Enum.GetValues(typeof(Game.CustomizationSlot))) {
            CustomizationItemRef cusItemRef = cusKit.GetCustomizationItem(slot);
            if (cusItemRef != null) {
                result += cusItemRef.bonusSC;
            }
        }
        return result;
    }


    private void InitCustomizationPlate() {
        custIcon.spriteName = _ftbData.customization.icon;
    
        string plusText = Zenmetor.Localization.Strings.GetParticularString("FirstTimeBuyerOffer",
                              "{0} PER RACE");
        // The summed bonus fills the {0} in the per-race text.
        plusText = string.Format(plusText, GetBonusValue(_ftbData.customization));
        
        custPlusText.text = plusText;
        custNameLabel.text = _ftbData.customization.name;
        custPriceLabel.text = _ftbData.customization.get_price_HC().ToString();
    }
}
