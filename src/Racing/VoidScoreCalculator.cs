/*
 * Score calculator that does nothing: GetScore always returns 0, and start and stop have no
 * effect.
 */
using Racing.Events;
using UnityEngine;

namespace Racing
{
    public class VoidScoreCalculator : ScoreCalculator
    {
        public override float GetScore()
        {
            return 0;
        }
        public override void StartCalculation()
        {
        }
        public override void StopCalculation()
        {
        }
    }
}
