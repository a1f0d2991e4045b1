/*
 * Abstract offer base with SC and HC caps, spender and non-spender flags, and an item resolved
 * from itemId after the base caching step.
 */
namespace Game
{
    public abstract class OfferRef : EntityRef
    {
        public int SC_cap;
        public int HC_cap;
        public string itemId;
        public ItemRef item;
        public bool activeForNonSpenders;
        public bool activeForSpenders;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            item = reference.Get<ItemRef>(itemId);
        }
    }
}
