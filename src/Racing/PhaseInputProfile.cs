/*
 * Serializable per-phase input settings: the tap scenario that applies and, for each of up to two
 * taps, a distance to the perfect point and the width of the tap area.
 */
using System;
using UnityEngine;

namespace Racing
{
    [Serializable]
    public class PhaseInputProfile
    {
        public enum TapScenario
        {
            Empty,
            SimpleTap,
            TapAndHold,
            TapAndHoldEndless
        }

        public TapScenario tapScenario;

        public float distanceToPerfect1Tap;
        public float distanceToPerfect2Tap;

        public float taps1AreaWidth;
        public float taps2AreaWidth;
    }
}
