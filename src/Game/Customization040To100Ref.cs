/*
 * Links a list of source customizations to one target customization, with HC and SC refund
 * amounts. CacheReference runs the base step first, then resolves fromIds in their order into
 * from, and toId into to.
 */
using System.Linq;
using System.Collections.Generic;

namespace Game
{
    public class Customization040to100Ref : EntityRef
    {
        public List<string> fromIds;
        public List<CustomizationRef> from;

        public string toId;
        public CustomizationRef to;

        public int refund_HC;
        public int refund_SC;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            from = fromIds.Select(i => reference.Get<CustomizationRef>(i)).ToList();
            to = reference.Get<CustomizationRef>(toId);
        }
    }
}
