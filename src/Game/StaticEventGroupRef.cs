/*
 * Group of event chains with a localized name and description, tier and map position.
 * CacheReference resolves chainsIds, which must be non-null, in order into chains;
 * base.CacheReference is not invoked.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class StaticEventGroupRef : EntityRef
    {
        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        public string description
        {
            get { return ResolveString(descriptionId); }
            private set { }
        }

        public string nameId;
        public string descriptionId;
        public int tier;
        public string mapPositionId;

        public List<string> chainsIds;
        public List<StaticEventChainRef> chains;

        public override void CacheReference(IReference reference)
        {
            chains = chainsIds.Select(id => reference.Get<StaticEventChainRef>(id)).ToList();
        }
    }
}
