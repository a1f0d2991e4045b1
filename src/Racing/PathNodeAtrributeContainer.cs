/*
 * Inspector components that each hold one value for a path node and turn it into the matching
 * TrajectoryNodeAttribute. PathNodeEditor.GetAttributes calls GetAttribute on every such component
 * attached to the node's object. Each call builds a new attribute object that carries the field's
 * value at that moment.
 */
using UnityEngine;

using Game;

namespace Racing
{
    internal class DrosselValueEditor : PathNodeAttributeEditor
    {
        public float DrosselValue;

        public override TrajectoryNodeAttribute GetAttribute()
        {
            // The float is copied when GetAttribute runs, so later inspector edits do not change
            // an attribute that was already returned.
            return new DrosselValueAttribute
            {
                drosselValue = DrosselValue
            };
        }
    }

    public class MogulCountEditor : PathNodeAttributeEditor
    {
        public int MogulsCount;

        public override TrajectoryNodeAttribute GetAttribute()
        {
            return new MogulCountAttribute
            {
                mogulsCount = MogulsCount
            };
        }
    }

    internal class SpecialCameraEditor : PathNodeAttributeEditor
    {
        public CameraBehaviorSettings SpecialCamera;

        public override TrajectoryNodeAttribute GetAttribute()
        {
            return new SpecialCameraAttribute
            {
                specialCamera = SpecialCamera
            };
        }
    }

    internal class SpecialAnimationEditor : PathNodeAttributeEditor
    {
        public SpecialAnimation SpecialAnimation;

        public override TrajectoryNodeAttribute GetAttribute()
        {
            return new SpecialAnimationAttribute
            {
                specialAnimation = SpecialAnimation
            };
        }
    }

    internal class TapZoneEditor : PathNodeAttributeEditor
    {
        public TapZone TapZone;

        public override TrajectoryNodeAttribute GetAttribute()
        {
            return new TapZoneAttribute
            {
                tapZone = TapZone
            };
        }
    }
}
