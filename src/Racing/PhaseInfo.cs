/*
 * Serializable pair of a phase and the path milestone it is tied to.
 */
using System;

namespace Racing
{
    [Serializable]
    public class PhaseInfo
    {
        public Phase phase;
        public float milestone;
    }
}
