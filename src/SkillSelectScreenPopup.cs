/*
 * A popup for buying one trick. Show fills the name, icon, score and description, resets the state
 * to Unknown and activates the popup. Unity then calls Update each frame. Each call works out
 * whether the trick is owned, in delivery or available to buy, and on a change shows the buy plate
 * or the delivery plate, or hides the popup. The buy plate shows hard- and soft-currency prices.
 * The delivery plate shows the delivery price and a countdown. Because Hide deactivates the
 * object, Update stops until the next Show.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Popup on SkillSelectScreen
/// </summary>
public class SkillSelectScreenPopup : MonoBehaviour
{
    public ButtonHelper ButtonCancel;
    public GameObject BuyPlate;
    public GameObject DeliveryPlate;
    public ButtonHelper ButtonBuyByHardCurrency;
    public ButtonHelper ButtonBuyBySoftCurrency;
    public ButtonHelper ButtonDeliveryCurrency;    

    public UILabel TrickNameLabel;
    public UILabel TrickDescriptionLabel;
    public UILabel TrickScoreValueLabel;
    public UILabel HCPriceLabel;
    public UILabel SCPriceLabel;
    public UILabel DeliveryPriceLabel;

    public SelfCountdownLabel DeliveryTimeLabel;

    public UISprite TrickIcon;

    /// <summary>
    /// Null until the first Show, and Update does nothing while it is null.
    /// </summary>
    private Game.TrickRef _trick;

    enum TrickState
    {
        Unknown,            // Скилл-элемент только создан и тут нет ни одной знакомой кнопки, информации нет
        NoShowButtons,      // Скилл куплен и больше тебя не побеспокоят покупки скилла
        AvailToPurchase,    // Скилл еще никогда не приобретался, но вместе с тем и не приобретается - доступен для покупки
        InDelivery,         // Скилл в данный момент не доставлен, доставка запущена
    }

    /// <summary>
    /// Reset to Unknown in Show, which calculation never returns, so every Show picks a plate
    /// again.
    /// </summary>
    private TrickState _trickState;


    // ------------------------------------------------------------------------
    /// <summary>
    /// Показать попап для скилла
    /// </summary>
    public void Show(Game.TrickRef trick)
    {
        _trickState = TrickState.Unknown;
        _trick = trick;

        TrickNameLabel.text = trick.name;
        TrickIcon.spriteName = trick.icon;
        // Here the score is the trick's general score, not its score for an event as on the judge
        // element.
        TrickScoreValueLabel.text = Env.play.info.GetTrickScore(trick).ToString();
        TrickDescriptionLabel.text = trick.description;
        
        // Activating the object starts Update, which selects the plate on the first frame. A popup
        // shown for an owned trick closes itself on that frame.
        gameObject.SetActive(true);
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Убрать себя
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // ------------------------------------------------------------------------
	void Update()
	{
		if (_trick == null)
			return;

        TrickState newState = CalculateNewTrickState();
        UpdateButtonsByState(newState);
	}

	// ------------------------------------------------------------------------
	TrickState CalculateNewTrickState()
    {
        // Ownership is checked first, so an owned trick never shows the delivery plate.
        if (Env.play.info.GetOwnedTricks().Contains(_trick))
            return TrickState.NoShowButtons;

        Game.TrickGradeRef grade = Env.play.info.GetTrickCurrentOrDefaultGrade(_trick);
        Game.PurchaseState gradePurchaseState = Env.play.info.GetTrickGradePurchaseState(grade);

        // Only a Delivering state on the current-or-default grade leads to the delivery plate. Any
        // other state shows the buy plate.
        if (gradePurchaseState == Game.PurchaseState.Delivering)
            return TrickState.InDelivery;

        return TrickState.AvailToPurchase;
    }

	// ------------------------------------------------------------------------
	void UpdateButtonsByState(TrickState newState)
    {
        // The plates are switched only on a state change, so the price labels and countdown are
        // not reset every frame.
        if (_trickState == newState)
            return;

        _trickState = newState;

        switch (_trickState)
        {
        case TrickState.NoShowButtons:
			// Hiding deactivates the object, which stops Update. The popup stays closed until Show
			// is called again.
			Hide();
            break;
        case TrickState.AvailToPurchase:
            ShowBuyButtons();
            break;
        case TrickState.InDelivery:
            ShowDeliveryButtons();
            break;
        }
    }

    // ------------------------------------------------------------
    // Показать кнопки покупки в попапе
    // ------------------------------------------------------------
    void ShowBuyButtons()
    {
        Game.TrickGradeRef grade = Env.play.info.GetTrickCurrentOrDefaultGrade(_trick);

        // Both prices come from the current-or-default grade and are formatted by
        // UIUtils.AddCommasToCountStr.
        HCPriceLabel.text = UIUtils.AddCommasToCountStr(grade.price_HC.ToString());
        SCPriceLabel.text = UIUtils.AddCommasToCountStr(grade.price_SC.ToString());

        BuyPlate.SetActive(true);
        DeliveryPlate.SetActive(false);
    }

    // ------------------------------------------------------------
    // Показать кнопки доставки в попапе
    // ------------------------------------------------------------
    void ShowDeliveryButtons()
    {
        Game.TrickGradeRef grade = Env.play.info.GetTrickCurrentOrDefaultGrade(_trick);
        DeliveryPriceLabel.text = UIUtils.AddCommasToCountStr(grade.deliveryPrice_HC.ToString());

        Game.TrickGradeDelivery deliveryState = Env.play.info.GetTrickGradeDeliveryState(grade);
        // The countdown gets the delivery's finish value and a localized "Delivery at" format
        // string.
        DeliveryTimeLabel.Show(deliveryState.durableToBeFinished, Strings.GetParticularString("Skillshop screen", "Delivery at: {0}"));

        // The delivery plate replaces the buy plate, so only one set of purchase buttons is
        // visible.
        BuyPlate.SetActive(false);
        DeliveryPlate.SetActive(true);
    }
}
