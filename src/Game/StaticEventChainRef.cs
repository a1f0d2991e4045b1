/*
 * Ordered chain of static events with a localized name and description, tier, map position, story,
 * replay and daily flags, and reward settings. CacheReference resolves eventsIds in order into
 * events and looks up the group the chain unlocks. StaticEventRef later searches chains by
 * eventsIds to find its parent.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class StaticEventChainRef : EntityRef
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

        public List<string> eventsIds;
        public List<StaticEventRef> events;

        public bool isStory;
        public bool isReplayable;
        public bool isDaily;

        public float reward_increase;
        public int reward_baseSC;

        public string unlockEventGroupId;
        public StaticEventGroupRef unlockEventGroup;
        public string icon;

        public override void CacheReference(IReference reference)
        {
            // base.CacheReference is not invoked here. eventsIds must be non-null, and the unlock
            // group is found with Find while events are resolved with Get.
            events = eventsIds.Select(id => reference.Get<StaticEventRef>(id)).ToList();
            unlockEventGroup = reference.Find<StaticEventGroupRef>(unlockEventGroupId);
        }
    }
}
