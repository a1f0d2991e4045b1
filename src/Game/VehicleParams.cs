/*
 * Plain data types for vehicles and races: enums for banners, vehicle parts, vehicle kinds and
 * race outcome, a VehicleParams struct of engine, physics and tap-timing tuning values, and a
 * VehicleStats struct with five stats, each paired with a min and a max. None of these types has
 * behaviour. Both records are structs, so they are copied on assignment, and changing a copy
 * leaves the source unchanged.
 */
using UnityEngine;

namespace Game
{
    public enum VehicleBanner
    {
	    NO_BANNER,
	    FREE_WITH_ANY_GOLD_PURCHASE,
	    BONUS_300_SC,
    };

    /// <summary>
    /// Explicit values pin each part's integer, so a cast to int gives the same number even if the
    /// members are reordered.
    /// </summary>
    public enum VehiclePart
    {
	    Body = 0,
	    Engine = 1,
	    Brakes = 2,
	    Intake = 3,
	    Suspension = 4,
	    Wheels = 5,
    };

    public enum VehicleType
    {
	    Cross = 0,
	    Quad = 1,
    };

    public enum WinLose
    {
	    Win,
	    Lose,
	    /// <summary>
	    /// The event has no outcome yet.
	    /// </summary>
	    Current
    };
	
    public struct VehicleParams
    {
	    public float maxRpm;
	    public float minRpm;
	    public string torqueCurve;
	    public float critRpmZoneLength;
	    public float revUpRpmDelta;
	    public float revDownRpmDelta;
	    public float maxTorque;
	    public float wheelRadius;
	    public float mass;
	    public float cx;
	    public float friction;
	    public float breakForce;
	    public float mg;
	    public float accelerationBoost;
	    public float decelerationBoost;
	    public float perfectZoneBoost;
	    public float engPerfectBlinkZoneLength;
	    public float engPerfectZoneLength;
	    public float engReady3ZoneLength;
	    public float engReady2ZoneLength;
	    public float engReady1ZoneLength;
	    public float engTimeInPerfectZone;
	    public float tapPenalty;
	    public float tapBoost;
    }

    public struct VehicleStats
    {
	    public float Rating;
	    public float RatingMin;
	    public float RatingMax;
	    public float Power;
	    public float PowerMin;
	    public float PowerMax;
	    public float Weight; 
	    public float WeightMin;
	    public float WeightMax;
	    public float Grip;
	    public float GripMin;
	    public float GripMax;
	    public float Suspension;
	    public float SuspensionMin;
	    public float SuspensionMax;
    }
}
