/*
 * One weighted entry of an item package; entries are grouped by packageTag. The get_ accessors
 * return override values when present, and get_item resolves the item again on each call from the
 * overridden id.
 */
namespace Game
{
    public class PackageItemRef : EntityRef
    {
        public string packageTag;
        public string itemId;
        public ItemRef item;
        public int quantity;
        public float weight;

        public string get_packageTag()
        {
            return (string)GetOverrideOrDefault("packageTag", packageTag);
        }

        public string get_itemId()
        {
            return (string)GetOverrideOrDefault("itemId", itemId);
        }

        /// <summary>
        /// The result can differ from the cached item field, which CacheReference resolves once
        /// from the raw itemId without overrides.
        /// </summary>
        public ItemRef get_item()
        {
            return reference.Get<ItemRef>(get_itemId());
        }

        public float get_weight()
        {
            return (float)GetOverrideOrDefault("weight", weight);
        }

        public int get_quantity()
        {
            return (int)GetOverrideOrDefault("quantity", quantity);
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            item = reference.Get<ItemRef>(itemId);
        }
    }
}
