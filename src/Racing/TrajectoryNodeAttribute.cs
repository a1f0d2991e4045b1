/*
 * Attribute types attached to trajectory nodes, each holding one value copied from its editor
 * component. The base class is empty, and most subclasses return their value as text from
 * ToString.
 */
using UnityEngine;

using Game;

namespace Racing
{
    public class TrajectoryNodeAttribute
    {
    }

    class DrosselValueAttribute : TrajectoryNodeAttribute
    {
        public float drosselValue;
        public override string ToString()
        {
            // Uses the current culture's number format, so 0.5 may print as "0,5".
            return drosselValue.ToString();
        }
    }

    class SpecialCameraAttribute : TrajectoryNodeAttribute
    {
        public CameraBehaviorSettings specialCamera;
        public override string ToString()
        {
            // Shows "none" when no camera settings are assigned.
            return specialCamera != null ? specialCamera.name : "none";
        }
    }

    class SpecialAnimationAttribute : TrajectoryNodeAttribute
    {
        public SpecialAnimation specialAnimation;
        public override string ToString()
        {
            return "DELETE THIS";
        }
    }

    class TapZoneAttribute : TrajectoryNodeAttribute
    {
        public TapZone tapZone;
        public override string ToString()
        {
            return tapZone.ToString();
        }
    }

    public class MogulCountAttribute : TrajectoryNodeAttribute
    {
        public int mogulsCount;
        public override string ToString()
        {
            return mogulsCount.ToString();
        }
    }
}
