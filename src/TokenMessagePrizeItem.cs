/*
 * Fills one prize slot of the season pop-up. Init first hides every optional element. For currency
 * prizes it then shows the matching currency icon and the total amount. For other items it shows
 * the icon from the first atlas that holds it. It writes the token price, as a range when an upper
 * bound is given and differs. When a season end date is given, it also fills the main-prize
 * details from the vehicle: end-date text, description, name, tier, power rating, tier color and
 * the owned stamp.
 */
using Game;
using UnityEngine;

public class TokenMessagePrizeItem : MonoBehaviour
{
    public UISprite BikeIcon;
    public UISprite PrizeIcon;
    public UISprite HCIcon;
    public UISprite SCIcon;
    public UILabel MoneysCount;

    public UILabel TokensPriceLabel;
    public UILabel EndOfSeasonDateLabel;
    
    public UILabel MainPrizeDescription;
    public UILabel MainPrizeName;
    public UILabel MainPrizeTier;
    public UILabel MainPrizePower;
    public UISprite MainPrizePowerBackground;
    public GameObject BikeOwnedStamp;

    public void Init(SeasonPrizeRef prize, int? upperTokenPrice, System.DateTime? seasonenddate, string pricePostfix)
    {
        BikeIcon.gameObject.SetActive(false);
        PrizeIcon.gameObject.SetActive(false);
        HCIcon.gameObject.SetActive(false);
        SCIcon.gameObject.SetActive(false);
        MoneysCount.gameObject.SetActive(false);
        // These labels may be unassigned and are null-checked here. The date branch below uses
        // them without checks, so a date should only be passed to a slot that has them.
        if (null != EndOfSeasonDateLabel) 
            EndOfSeasonDateLabel.gameObject.SetActive(false);
        if (null != MainPrizeDescription) 
            MainPrizeDescription.gameObject.SetActive(false);
        if (null != MainPrizeName) 
            MainPrizeName.gameObject.SetActive(false);
        if (null != MainPrizeTier) 
            MainPrizeTier.gameObject.SetActive(false);
        if (null != MainPrizePower) 
            MainPrizePower.gameObject.SetActive(false);
        if (null != MainPrizePowerBackground) 
            MainPrizePowerBackground.gameObject.SetActive(false);

        CurrencyItemRef moneys = prize.item as CurrencyItemRef;
        if (moneys != null)
        {
            // Currency types other than HC and SC show the amount with no icon.
            switch (moneys.currencyType)
            {
                case CurrencyType.HC:
                    HCIcon.gameObject.SetActive(true);
                    break;

                case CurrencyType.SC:
                    SCIcon.gameObject.SetActive(true);
                    break;
            }

            // The total is the per-item amount times the item count, for example 500 x 3 = 1500,
            // formatted with commas by UIUtils.
            MoneysCount.text = UIUtils.AddCommasToCountStr((moneys.amount * prize.itemsAmount).ToString());
            MoneysCount.gameObject.SetActive(true);
        }
        else
        {
            // The prize atlas is tried before the bike atlas. If neither holds the icon, no icon
            // is shown.
            if (PrizeIcon.atlas.GetSprite(prize.item.icon) != null)
            {
                PrizeIcon.spriteName = prize.item.icon;
                PrizeIcon.gameObject.SetActive(true);
            }
            else if (BikeIcon.atlas.GetSprite(prize.item.icon) != null)
            {
                BikeIcon.spriteName = prize.item.icon;
                BikeIcon.gameObject.SetActive(true);
            }
        }

        // With upper 19 and required 10 the text is "19-10" plus the postfix. A missing or equal
        // upper bound shows only the required count.
        if (upperTokenPrice.HasValue && upperTokenPrice.Value != prize.tokensRequired)
        {
            this.TokensPriceLabel.text = upperTokenPrice.ToString() + "-" + prize.tokensRequired.ToString() + pricePostfix;
        }
        else
        {
            this.TokensPriceLabel.text = prize.tokensRequired.ToString() + pricePostfix;
        }

        // Date mode treats the item as a VehicleRef. Its name, rank bonus and kit name fill the
        // description.
        if (seasonenddate.HasValue)
        {
            string datetimeFormatedStr = Zenmetor.Localization.Strings.GetParticularString("Tokens UI", "Collect Keys by [FAB707]{0}[FFFFFF] to unlock these great prizes!*");
            EndOfSeasonDateLabel.text = string.Format(datetimeFormatedStr, UIUtils.DateTimeToStr(seasonenddate.Value));
            EndOfSeasonDateLabel.gameObject.SetActive(true);

            VehicleRef veh = prize.item as VehicleRef;
            datetimeFormatedStr = Zenmetor.Localization.Strings.GetParticularString("Tokens UI", "Win the exclusive [FAB707]{0}[FFFFFF] that gives [FAB707]+{1} bonus RP[FFFFFF] in PVP races and {2} customization kit");
            datetimeFormatedStr = string.Format(datetimeFormatedStr, veh.name, veh.rankBonus, veh.kit.name);
            MainPrizeDescription.text = datetimeFormatedStr;
            MainPrizeDescription.gameObject.SetActive(true);

            MainPrizeName.text = prize.item.name;
            MainPrizeName.gameObject.SetActive(true);

            VehicleRef vcr = prize.item as VehicleRef;
            MainPrizeTier.text = UIUtils.GetTierName(vcr.tier, false);
            MainPrizeTier.gameObject.SetActive(true);

            // Power is the UI stats rating of the vehicle's default state, rounded to the nearest
            // integer.
            VehicleStats stats = Env.play.info.GetVehicleStats(Env.play.info.GetDefaultVehicleState(vcr), StatsContext.UI);
            MainPrizePower.text = Mathf.RoundToInt(stats.Rating).ToString();
            MainPrizePower.gameObject.SetActive(true);

            MainPrizePowerBackground.color = UIUtils.GetTierColor(vcr.tier);
            MainPrizePowerBackground.gameObject.SetActive(true);

            // When the purchase state is anything but Purchased, the description is hidden and the
            // stamp shown. When it is Purchased, the description is shown and the stamp hidden.
            if (Env.play.info.GetVehiclePurchaseState(vcr) != PurchaseState.Purchased)
            {
                MainPrizeDescription.gameObject.SetActive(false);
                if (null != BikeOwnedStamp)
                {
                    BikeOwnedStamp.SetActive(true);
                }
            }
            else
            {
                MainPrizeDescription.gameObject.SetActive(true);
                if (null != BikeOwnedStamp)
                {
                    BikeOwnedStamp.SetActive(false);
                }
            }
        }
        else if (null != BikeOwnedStamp)
        {
            BikeOwnedStamp.SetActive(false);
        }
    }
}
