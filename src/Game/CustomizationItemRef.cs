/*
 * Single-slot customization that can carry a custom texture limited to certain vehicles, plus hue,
 * saturation and value adjustments. CacheReference resolves the allowed vehicle ids, and
 * GetCustomTexture uses the resolved list to decide whether the texture applies.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class CustomizationItemRef : CustomizationRef
    {
        public CustomizationSlot type;
        public int bonusSC;
        public string customTexture;

        public float HUEOffset;
        public float SaturationScale;
        public float ValueScale;

        public List<string> decallsAllowedForVehicleIDs;
        public List<VehicleRef> decallsAllowedForVehicle;

        public override CustomizationType GetCustomizationType()
        {
            return CustomizationType.Item;
        }

        /// <summary>
        /// Returns an empty texture name, if the provided vehicle is not in the vehicles list for this decall
        /// </summary>
        public string GetCustomTexture(VehicleRef vehref)
        {
            // No restriction list means the texture applies to every vehicle. With a list holding
            // only vehicle A, A gets customTexture and any other vehicle gets an empty string.
            if (decallsAllowedForVehicle == null || decallsAllowedForVehicle.Count <= 0)
            {
                return customTexture;
            }

            return decallsAllowedForVehicle.Contains(vehref) ? customTexture : string.Empty;
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // Without ids the list is left untouched, and GetCustomTexture treats a null list as
            // unrestricted.
            if (decallsAllowedForVehicleIDs != null && decallsAllowedForVehicleIDs.Count > 0)
            {
                decallsAllowedForVehicle = new List<VehicleRef>(decallsAllowedForVehicleIDs.Capacity);
                foreach (string id in decallsAllowedForVehicleIDs)
                    decallsAllowedForVehicle.Add(reference.Get<VehicleRef>(id));
            }
        }
    }
}
