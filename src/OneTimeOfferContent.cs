/*
 * Fills a one-time discount offer dialog in one of two modes. The first shows a single show-me
 * button with an invitation naming the discount and item. In the leave-confirmation mode, a second
 * show-me button and a leave button appear with a warning text. Every button closes the owning box
 * before running its callback. The badge and texts use the larger of the hard- and soft-currency
 * discounts.
 */
using System;
using UnityEngine;

public class OneTimeOfferContent : MonoBehaviour
{
    public ButtonHelper ButtonShowMe;
    public ButtonHelper ButtonShowMe2;
    public ButtonHelper ButtonLeave;
    public UISprite ItemIcon;
    public UILabel RedBadgeText;
    public UILabel OfferText;

    /// <summary>
    /// Returns string like "75%"
    /// </summary>
    string GetOfferPercents(Game.ItemRef item)
    {
        // Each discount is (original - offer) / original and counts as 0 when the original price
        // is not positive. An original of 100 with an offer of 25 gives 0.75, rounded to "75%".
        float p1 = 0.0f;
        if (item.get_originalprice_HC() > 0)
        {
            p1 = ((float)item.get_originalprice_HC() - (float)item.offerprice_HC) / item.get_originalprice_HC();
        }

        float p2 = 0.0f;
        if (item.get_originalprice_SC() > 0)
        {
            p2 = ((float)item.get_originalprice_SC() - (float)item.offerprice_SC) / item.get_originalprice_SC();
        }
        float p = Mathf.Max(p1, p2);
        return ((Mathf.RoundToInt(p * 100.0f)).ToString() + "%");
    }

	public void Init(Game.ItemRef item, bool ConfirmLeave, Action onShowMeAction, Action onLeaveAction, MessageBox ownMBox)
    {
        ButtonShowMe.SetOnClickDelegate(() =>
        {
			ownMBox.Close();
            onShowMeAction();
        });

        ButtonShowMe2.SetOnClickDelegate(() =>
            {
                ownMBox.Close();
                onShowMeAction();
            });

        ButtonLeave.SetOnClickDelegate(() =>
        {
            ownMBox.Close();
            onLeaveAction();
        });

		string offPercents = GetOfferPercents(item);
		string redBadgeFormat = Zenmetor.Localization.Strings.GetParticularString("Onetime offer", "{0} OFF");
		this.RedBadgeText.text = string.Format(redBadgeFormat, offPercents);

        this.ItemIcon.spriteName = item.icon;

		// Exactly one mode's buttons are active, so the text always matches the visible buttons.
		if(ConfirmLeave == false)
		{
			((UnityEngine.Component)this.ButtonShowMe).gameObject.SetActive(true);
			((UnityEngine.Component)this.ButtonShowMe2).gameObject.SetActive(false);
			((UnityEngine.Component)this.ButtonLeave).gameObject.SetActive(false);
			string showMeText = Zenmetor.Localization.Strings.GetParticularString("Onetime offer","Hey! I've managet to get you {0} discount on this awesome {1} bike. Come check it out!");
			this.OfferText.text = string.Format(showMeText, offPercents, item.name);
		}
		else
		{
			((UnityEngine.Component)this.ButtonShowMe).gameObject.SetActive(false);
			((UnityEngine.Component)this.ButtonShowMe2).gameObject.SetActive(true);
			((UnityEngine.Component)this.ButtonLeave).gameObject.SetActive(true);
			string leaveText = Zenmetor.Localization.Strings.GetParticularString("Onetime offer","Are you sure? If you quit it, you won't get this discount again!");
			this.OfferText.text = leaveText;
		}
    }
}
