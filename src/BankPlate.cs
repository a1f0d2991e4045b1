/*
 * Renders one purchasable pack tile in the bank list. BankDialog instantiates it, calls Init with
 * a pack and badge text, and sets OnClickAction. Init fills in the badge, icons, amount, bonus
 * text and price, and hooks drag and press events on the plate's UIEventListener. A release with
 * no drag since the press counts as a click.
 */
using UnityEngine;
using System;
using Zenmetor.Plugins.AInAppPurchase;
using IAPs = Services.IAPs;

public class BankPlate : MonoBehaviour
{
    public UISprite SaleBadgeBackground;

    public UILabel SaleBadgeLabel;

    public UISprite BackGlow;

    public UISprite MostPopularSprite;

    public UILabel MostPopularLabel;

    public UISprite Icon;

    public UISprite IconGlow;

    public UISprite HCIcon;

    public UISprite SCIcon;

    public UILabel LabelValue;

    public UISprite OldPriceAcross;

    public UILabel LabelPrice;

    public UILabel LabelOldPrice;

    public ButtonHelper ButtonBuy;

    public UILabel LabelDescription;

    public System.Action OnClickAction = () => {};

    /// <summary>
    /// Set by any drag and cleared on every press change, so a drag between press and release
    /// suppresses the click.
    /// </summary>
    private bool wasMove = false;

    void Awake()
    {
    }

    public UIEventListener GetEventListener()
    {
        return gameObject.GetComponent<UIEventListener>();
    }

    public ButtonHelper GetButton()
    {
        return gameObject.GetComponent<ButtonHelper>();
    }

    public void Init(Game.IAPRef iap, string RecommendedText)
    {
        SaleBadgeBackground.gameObject.SetActive(false);
        SaleBadgeLabel.gameObject.SetActive(false);


        if (string.IsNullOrEmpty(RecommendedText))
        {
            MostPopularSprite.gameObject.SetActive(false);
            MostPopularLabel.gameObject.SetActive(false);
        }
        else
        {
            MostPopularSprite.gameObject.SetActive(true);
            MostPopularLabel.gameObject.SetActive(true);
            MostPopularLabel.text = RecommendedText;
        }
        Icon.spriteName = iap.icon;

        // Only the icon of the currency the pack grants is shown; the amount uses the gold gain
        // when nonzero, otherwise the cash gain.
        HCIcon.gameObject.SetActive(0 != iap.gain_HC);
        SCIcon.gameObject.SetActive(0 != iap.gain_SC);
        LabelValue.text = UIUtils.AddCommasToCountStr(((0 != iap.gain_HC) ? iap.gain_HC : iap.gain_SC).ToString());

        // saleRatio is truncated to a whole percentage. A value of 0 hides the bonus line;
        // otherwise, for example, 25 fills the localized "{0}% MORE FREE!" template with "25".
        var saleRatio = (int)iap.saleRatio;
        if (saleRatio == 0)
        {
            LabelDescription.gameObject.SetActive(false);
        }
        else
        {
            LabelDescription.gameObject.SetActive(true);
            var str = Zenmetor.Localization.Strings.GetParticularString("Bank screen", "{0}% MORE FREE!");
            var valueStr = saleRatio.ToString();
            str = string.Format(str, valueStr);
            LabelDescription.text = str;
        }
        
        OldPriceAcross.gameObject.SetActive(false);
        LabelOldPrice.gameObject.SetActive(false);
        // The old price is hidden and the price label moves halfway toward the old-price label;
        // the midpoint uses the current position, so a second Init on the same plate moves it
        // again.
        LabelPrice.transform.localPosition = (LabelPrice.transform.localPosition + LabelOldPrice.transform.localPosition)* 0.5f;

        LabelPrice.text = GetPriceAsString(iap);

        GetEventListener().onDrag = OnDragPlate;
        GetEventListener().onPress = OnPressToPlate;

    }

    private void OnDragPlate(GameObject go, Vector2 dragVector)
    {
        wasMove = true;
    }

    private void OnPressToPlate(GameObject go, bool isPressed)
    {
        // The glow turns cyan while pressed and returns to white on release.
        BackGlow.color = isPressed ? new Color(0f, 0.88f, 1f, 1f) : Color.white;
        
        if(!isPressed && !wasMove)
            OnClickAction();

        wasMove = false;
    }

    private void OnClickToPlate()
    {
    }

    public string GetPriceAsString(Game.IAPRef iap)
    {
        Zenmetor.Plugins.AInAppPurchase.ItemDescription description = null;
        if (null != Env.iaps.ItemsRecieved)
        {
            // Store prices are keyed by the product id, trimmed and lowercased.
            Env.iaps.ItemsRecieved.TryGetValue(iap.productId.Trim().ToLower(), out description);
        }

        // When IsSupported(StoreCapability.None) is true, the price label is left blank.
        if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSupported(StoreCapability.None))
            return string.Empty;

        // Falls back to a dollar sign plus the pack's default price when the store gave no price
        // for this product.
        if (null != description && false == string.IsNullOrEmpty(description.Price))
            return description.Price;
        else
            return "$" + iap.defaultPrice.ToString();
    }
}
