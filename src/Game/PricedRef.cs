/*
 * Holds store pricing for an entity in soft and hard currency, with sale prices, offer prices and
 * delivery cost. Most getters pass the field name and value to GetOverrideOrDefault, so a value
 * stored under that key takes the place of the serialized field. get_price_SC and get_price_HC
 * then pick the sale or the original price from the effective isOnSale flag.
 */
namespace Game
{
    public class PricedRef : EntityRef
    {
        public int price_SC;
        public int price_HC;
        public int deliveryTime_Mins;
        public int deliveryPrice_HC;
        public int offerprice_SC;
        public int offerprice_HC;
        public bool inStore = true;
        public bool isOnSale;
        public string saleTextId;
        public string saleBadge;
        public int saleprice_SC;
        public int saleprice_HC;

        public string get_saleTextId()
        {
            // The string key must match the field name exactly because it is the override lookup
            // key, and the cast assumes the override holds the same type as the field.
            return ((string) GetOverrideOrDefault("saleTextId", saleTextId));
        }

        public int get_originalprice_SC()
        {
            return (int) GetOverrideOrDefault("price_SC", price_SC);
        }

        public int get_originalprice_HC()
        {
            return (int) GetOverrideOrDefault("price_HC", price_HC);
        }

        public bool get_inStore()
        {
            return (bool) GetOverrideOrDefault("inStore", inStore);
        }

        public void set_inStore(bool inStore)
        {
            // Changes only the field, which get_inStore passes as its fallback value.
            this.inStore = inStore;
        }

        public bool get_isOnSale()
        {
            return (bool) GetOverrideOrDefault("isOnSale", isOnSale);
        }

        public int get_saleprice_SC()
        {
            return (int) GetOverrideOrDefault("saleprice_SC", saleprice_SC);
        }

        public int get_saleprice_HC()
        {
            return (int) GetOverrideOrDefault("saleprice_HC", saleprice_HC);
        }

        public int get_price_SC()
        {
            // The flag and each price are looked up separately. For example, with no overrides,
            // isOnSale true, saleprice_SC 80 and price_SC 100 give 80, while isOnSale false gives
            // 100.
            return get_isOnSale() ? get_saleprice_SC() : get_originalprice_SC();
        }

        public int get_price_HC()
        {
            return get_isOnSale() ? get_saleprice_HC() : get_originalprice_HC();
        }

        public int get_offerprice_SC()
        {
            // Offer prices ignore isOnSale, unlike get_price_SC and get_price_HC.
            return (int) GetOverrideOrDefault("offerprice_SC", offerprice_SC);
        }

        public int get_offerprice_HC()
        {
            return (int) GetOverrideOrDefault("offerprice_HC", offerprice_HC);
        }
    }
}
