/*
 * Base for customizations offered in the shop: it resolves the vehicles they are available for and
 * fills in a shop order when none is set.
 */
using System.Collections.Generic;

namespace Game
{
    public class CustomizationRef : ItemRef
    {
        public int tierRequired;
        public int shopOrder;
        public List<string> availableForVehicleIDs;
        public List<VehicleRef> availableForVehicles;

        public virtual CustomizationType GetCustomizationType()
        {
            return CustomizationType.Undefined;
        }

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.customization;
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // availableForVehicleIDs must be non-null here; each id is resolved in order.
            availableForVehicles = new List<VehicleRef>(availableForVehicleIDs.Capacity);
            foreach (string id in availableForVehicleIDs)
                availableForVehicles.Add(reference.Get<VehicleRef>(id));

            // A zero shopOrder is replaced by this entry's index in GetAll, so the fourth
            // customization gets 3 while the first keeps 0.
            if (shopOrder == 0)
                shopOrder = reference.GetAll<CustomizationRef>().IndexOf(this);
        }
    }
}
