/*
 * Describes a vehicle with its tier, model, default colours and one list of part ids for each
 * upgradeable part. CacheReference resolves each list into part objects in the same order and
 * resolves the customization kit when one is named. It then builds upgradeChainsByCategory, which
 * maps each part kind to its list as base VehiclePartRef entries. These lists and the map are
 * filled only after that call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class VehicleRef : ItemRef
    {
        public int tier;
        public string model;
        public VehicleType vehType;
        public string defaultDecalsId;
        public float defaultColorHueOffset;
        public float defaultColorSaturationScale;
        public float defaultColorValueScale;
        public List<string> bodiesIds;
        public List<VehicleBodyRef> bodies;
        public List<string> enginesIds;
        public List<VehicleEngineRef> engines;
        public List<string> brakesIds;
        public List<VehicleBrakesRef> brakes;
        public List<string> intakesIds;
        public List<VehicleIntakeRef> intakes;
        public List<string> wheelsIds;
        public List<VehicleWheelsRef> wheels;
        public List<string> suspensionsIds;
        public List<VehicleSuspensionRef> suspensions;
        public string kitId;
        public CustomizationKitRef kit;
        public int rankBonus;
        public VehicleBanner banner;

        /// <summary>
        /// Each value is a new list built by ToList from the typed list, so changing one does not
        /// change the other.
        /// </summary>
        public Dictionary<VehiclePart, List<VehiclePartRef>> upgradeChainsByCategory;

        /** METHODS **/
        
        public int get_grant_rankBonus()
        {
            // Reads rankBonus through the override lookup under the key "rankBonus", with the
            // field as the fallback value.
            return (int) GetOverrideOrDefault("rankBonus", rankBonus);
        }

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.vehicle;
        }
        
        public override void CacheReference(IReference reference)
        {
            // Every id list must be non-null or Select throws ArgumentNullException; an empty list
            // just gives an empty chain.
            bodies = bodiesIds.Select(id => reference.Get<VehicleBodyRef>(id)).ToList();
            engines = enginesIds.Select(id => reference.Get<VehicleEngineRef>(id)).ToList();
            brakes = brakesIds.Select(id => reference.Get<VehicleBrakesRef>(id)).ToList();
            intakes = intakesIds.Select(id => reference.Get<VehicleIntakeRef>(id)).ToList();
            wheels = wheelsIds.Select(id => reference.Get<VehicleWheelsRef>(id)).ToList();
            suspensions = suspensionsIds.Select(id => reference.Get<VehicleSuspensionRef>(id)).ToList();

            // kitId is optional, and when it is null or empty, kit is left with whatever value it
            // already had.
            if (!string.IsNullOrEmpty(kitId))
            {
                kit = reference.Get<CustomizationKitRef>(kitId);
            }

            // A new dictionary is created on each call, so calling CacheReference again rebuilds
            // the map instead of failing on Add with duplicate keys.
            upgradeChainsByCategory = new Dictionary<VehiclePart, List<VehiclePartRef>>();
            // Casting each list to the base type lets callers walk every part kind in the same
            // way. Only these six kinds get an entry, so the customization parts have no chain
            // here.
            upgradeChainsByCategory.Add(VehiclePart.Body, bodies.Cast<VehiclePartRef>().ToList());
            upgradeChainsByCategory.Add(VehiclePart.Engine, engines.Cast<VehiclePartRef>().ToList());
            upgradeChainsByCategory.Add(VehiclePart.Brakes, brakes.Cast<VehiclePartRef>().ToList());
            upgradeChainsByCategory.Add(VehiclePart.Intake, intakes.Cast<VehiclePartRef>().ToList());
            upgradeChainsByCategory.Add(VehiclePart.Wheels, wheels.Cast<VehiclePartRef>().ToList());
            upgradeChainsByCategory.Add(VehiclePart.Suspension, suspensions.Cast<VehiclePartRef>().ToList());
        }
    }
}
