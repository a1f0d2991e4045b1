/*
 * Offer tied to one static event; it resolves evtId into evt after the OfferRef step that resolves
 * the item.
 */
namespace Game
{
    public class RaceLostOfferRef : OfferRef
    {
        public string evtId;
        public StaticEventRef evt;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            evt = reference.Get<StaticEventRef>(evtId);
        }
    }
}
