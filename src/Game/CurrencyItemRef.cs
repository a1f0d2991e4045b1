/*
 * Currency item whose display name is built from its amount and currency type, and whose category
 * separates tokens from the other currencies.
 */
using Zenmetor.Localization;

namespace Game
{
    public class CurrencyItemRef : ItemRef
    {
        public override string name
        {
            get
            {
                // The amount's text goes through UIUtils.AddCommasToCountStr, followed by a space
                // and the localized label: Gold for HC, Cash for SC, Token for Token; any other
                // type throws.
                switch (currencyType)
                {
                    case CurrencyType.HC:
                        return UIUtils.AddCommasToCountStr(amount.ToString()) + " " + Strings.GetParticularString("Item name", "Gold");
                    case CurrencyType.SC:
                        return UIUtils.AddCommasToCountStr(amount.ToString()) + " " + Strings.GetParticularString("Item name", "Cash");
                    case CurrencyType.Token:
                        return UIUtils.AddCommasToCountStr(amount.ToString()) + " " + Strings.GetParticularString("Item name", "Token");
                    default:
                        throw new System.Exception("Unhandled state");
                }
            }
        }

        public int amount;
        public CurrencyType currencyType;

        public override ItemCategory GetItemCategory()
        {
            // Only Token maps to the token category; HC and SC both report currency.
            if (currencyType == CurrencyType.Token)
            {
                return ItemCategory.token;
            }

            return ItemCategory.currency;
        }
    }
}
