/*
 * Abstract item that holds vehicle modifiers: rpm limits and deltas, torque, mass, Cx, friction,
 * break force, tap timing effects, and the power, grip and control stats.
 */
namespace Game
{
    public abstract class VehicleBuffRef : ItemRef
    {
        public float modMaxRpm;
        public float modRevUpRpmDelta;
        public float modRevDownRpmDelta;
        public float modMaxTorque;
        public float modMass;
        public float modCx;
        public float modFriction;
        public float modBreakForce;
        public float modPerfectZone;
        public float modTapPenalty;
        public float modTapBoost;
        public float modPower;
        public float modGrip;
        public float modControl;
    }
}
