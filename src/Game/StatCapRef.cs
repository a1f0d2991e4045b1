/*
 * Caps torque and speed for one tier.
 */
namespace Game
{
    public class StatCapRef : EntityRef
    {
        public int tier;
        public int maxTorque;
        public int maxSpeed;
    }
}
