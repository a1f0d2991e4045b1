/*
 * Defines the vehicle parts that can be upgraded: body, brakes, engine, intake, suspension,
 * wheels, and the bike, helmet, jersey, pants and kit customizations. All of them share the
 * abstract VehiclePartRef, which holds the part category and reports the upgrade item category.
 * Each subclass only adds the tuning or appearance values for its own part.
 */
namespace Game
{
    public abstract class VehiclePartRef : VehicleBuffRef
    {
        /// <summary>
        /// VehicleRef keys its upgrade chains by VehiclePart values, but it builds them from its
        /// own lists rather than from this field.
        /// </summary>
        public VehiclePart category;

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.upgrade;
        }
    }

    public class VehicleBodyRef : VehiclePartRef
    {
        public float mass;
        public float cx;
    }

    public class VehicleBrakesRef : VehiclePartRef
    {
        public float breakForce;
    }

    public class VehicleCustomizationBikeRef : VehiclePartRef
    {
        public float hue;
        public float sat;
        public float val;
    }

    public class VehicleCustomizationHelmetRef : VehiclePartRef
    {
        public string textureId;
    }

    public class VehicleCustomizationJerseyRef : VehiclePartRef
    {
        public string textureId;
    }

    /// <summary>
    /// Bundles one texture per garment with a bike colour, combining the values that the separate
    /// helmet, jersey, pants and bike customizations each carry.
    /// </summary>
    public class VehicleCustomizationKitRef : VehiclePartRef
    {
        public string helmetTextureId;
        public string jerseyTextureId;
        public string pantsTextureId;
        public float bikeHue;
        public float bikeSat;
        public float bikeVal;
    }

    public class VehicleCustomizationPantsRef : VehiclePartRef
    {
        public string textureId;
    }

    public class VehicleEngineRef : VehiclePartRef
    {
        public float minRpm;
        public float maxRpm;
        public float revUpRpmDelta;
        public float revDownRpmDelta;
        public float maxTorque;
        public float critRpmZoneLength;       
        public string torqueCurve;
        public float transmission_coef;
        public float perfectBlinkZoneLength;
        public float perfectZoneLength;
        public float ready3ZoneLength;
        public float ready2ZoneLength;
        public float ready1ZoneLength;
        public float timeInPerfectZone;
    }

    /// <summary>
    /// Adds no fields, yet it still fills the Intake upgrade chain in VehicleRef.
    /// </summary>
    public class VehicleIntakeRef : VehiclePartRef
    {
    }
    
    public class VehicleSuspensionRef : VehiclePartRef
    {
        public float accelerationBoost;
        public float decelerationBoost;
    }

    public class VehicleWheelsRef : VehiclePartRef
    {
        public float radius;
        public float friction;
    }
}
