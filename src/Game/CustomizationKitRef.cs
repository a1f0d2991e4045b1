/*
 * Groups four customization items, one per slot, into a kit. CacheReference must run before
 * GetCustomizationItem, because it creates the slot dictionary from the four ids.
 */
using System.Collections.Generic;

namespace Game
{
    public class CustomizationKitRef : CustomizationRef
    {
        public string helmetId;
        public string jerseyId;
        public string pantsId;
        public string bikeId;

        public Dictionary<CustomizationSlot, CustomizationItemRef> items;

        public CustomizationItemRef GetCustomizationItem(CustomizationSlot type)
        {
            CustomizationItemRef item = null;
            // Slots other than Bike, Helmet, Jersey and Pants are absent from the dictionary and
            // give null.
            if (items.TryGetValue(type, out item))
            {
                return item;
            }

            return null;
        }

        public override CustomizationType GetCustomizationType()
        {
            return CustomizationType.Kit;
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // A fresh dictionary is built on each call, so caching again replaces the entries
            // instead of adding to them.
            items = new Dictionary<CustomizationSlot, CustomizationItemRef>();
            items[CustomizationSlot.Bike] = reference.Get<CustomizationItemRef>(bikeId);
            items[CustomizationSlot.Helmet] = reference.Get<CustomizationItemRef>(helmetId);
            items[CustomizationSlot.Jersey] = reference.Get<CustomizationItemRef>(jerseyId);
            items[CustomizationSlot.Pants] = reference.Get<CustomizationItemRef>(pantsId);
        }
    }
}
