/*
 * Tuning values for race inputs, grouped by jump, turn, mogul, start and step-up. Most groups hold
 * one value per timing outcome (EARLY, NORMAL, PERFECT and LATE) next to a tap area width or an
 * effect duration. No logic lives here, so the meaning of each number depends on the code that
 * reads it.
 */
namespace Game
{
    public class RacePenaltiesRef : EntityRef
    {
        public float jump_TapAreaWidth;
        public float jump_SpeedPenaly_EARLY;
        public float jump_SpeedPenaly_NORMAL;
        public float jump_SpeedPenaly_PERFECT;
        public float jump_SpeedPenaly_LATE;
        public float jump_ScorePenaly_EARLY;
        public float jump_ScorePenaly_NORMAL;
        public float jump_ScorePenaly_PERFECT;
        public float jump_ScorePenaly_LATE;

        /// <summary>
        /// Turn also has a failure slowdown, given as a coefficient and a distance, and a single
        /// LATE break penalty.
        /// </summary>
        public float turn_TapAreaWidth;
        public float turn_FailPenalty_SpeeddownCoef;
        public float turn_FailPenalty_SpeeddownDist;
        public float turn_BreakPenalty_LATE;
        public float turn_AccelerateBoost_EARLY;
        public float turn_AccelerateBoost_NORMAL;
        public float turn_AccelerateBoost_PERFECT;
        public float turn_AccelerateBoost_LATE;
        public float turn_AccelerateBoostDuration;
        
        public float mogul_TapAreaWidth;
        public float mogul_AccelerateBoost_EARLY;
        public float mogul_AccelerateBoost_NORMAL;
        public float mogul_AccelerateBoost_PERFECT;
        public float mogul_AccelerateBoost_LATE;
        public float mogul_AccelerateBoostDuration;

        public float start_frictionPenalty_EARLY;
        public float start_frictionPenalty_NORMAL;
        public float start_frictionPenalty_PERFECT;
        public float start_frictionPenalty_LATE;
        public float start_frictionPenalty_Duration;

        /// <summary>
        /// Step-up has two outcome sets, Boost and StartBoost, each covering all four timings.
        /// </summary>
        public float stepup_Boost_EARLY;
        public float stepup_Boost_NORMAL;
        public float stepup_Boost_PERFECT;
        public float stepup_Boost_LATE;
        
        public float stepup_TapAreaWidth;
        public float stepup_StartBoost_EARLY;
        public float stepup_StartBoost_NORMAL;
        public float stepup_StartBoost_PERFECT;
        public float stepup_StartBoost_LATE;
    }
}
