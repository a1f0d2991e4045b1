/*
 * Result of a hit check: whether the hit was correct, plus descriptive text.
 */
using Game;
using UnityEngine;

namespace Racing
{
    public struct HitPointInfo
    {
        public bool isCorrectHit;
        public string description;
    }
} // namespace Racing
