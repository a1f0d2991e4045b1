/*
 * Holds the data for one in-app purchase offer. It records what the offer grants in two currencies
 * or as an item, its price and sale ratio, and separate visibility, badge and order values for
 * three audiences. The display name is resolved from nameId each time it is read.
 */
namespace Game
{
    public class IAPRef : EntityRef
    {
        public string nameId;
        public string productId;
        public string icon;
        public int gain_HC;
        public int gain_SC;
        public VGPItemType gain_itemType;
        public string gain_itemId;
        public float defaultPrice;
        public float saleRatio;
        public bool onSale;
        public bool isVisible;
        public bool isVisibleForPayers;
        public bool isVisibleForWhales;
        public IAPBadgeType badgeType;
        public IAPBadgeType badgeTypeForPayers;
        public IAPBadgeType badgeTypeForWhales;
        public int order;
        public int orderForPayers;
        public int orderForWhales;

        public bool validated = true;

        /** PROPERTIES **/

        public string name
        {
            get { return ResolveString(nameId); }
            // The empty setter throws away any assignment, so name always reflects nameId.
            private set { }
        }
    }
}
