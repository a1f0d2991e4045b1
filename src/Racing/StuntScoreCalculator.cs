/*
 * Scores one vehicle's stunt through a small state machine. StartCalculation or Init puts it in
 * PRE_STUNT, and a successful tap input records the tap zone. The stunt-up event fixes the maximum
 * score, the penalty for that zone and the duration coefficient, then moves to STUNT, after which
 * Update recomputes the live score every frame. Releasing an endless hold broadcasts a final score
 * and moves to POST_STUNT. A landing during the stunt or a crash moves to CRASHED, where further
 * input is ignored.
 */
using System.Linq;
using UnityEngine;

using Game;

namespace Racing
{
    public class StuntScoreCalculator : ScoreCalculator
    {
        private Vehicle _vehicle;
        private VehicleHUD _vehicleHud;
        private ArbiterScore _arbiterScore;
        private VehicleNavigator _navigator;
        private VehiclePh _vehiclePh;

        private RacePenaltiesRef _penalties;

        private TrickStats _trickStats;
        private TapZone   _lastTappedZone;
        private PhaseInput _lastPhaseInput = PhaseInput.UNDEFINED;
        private float _currentScore;
        private State _state;

        private float _stuntStartTime;
        private float _stuntDuration;

        /// <summary>
        /// The maximum score for the current stunt
        /// </summary>
        private float _maxScore;
        /// <summary>
        /// The minimal score for the stunt
        /// </summary>
        private float _minScore = 0;

        /// <summary>
        /// Override the current score if ot is widely different than the one expected
        /// e.g. the player has tapped on THE wrong spot
        /// </summary>
        private float? _forceFinalScore;


        /// <summary>
        /// Tap window in path distance, set by Init.
        /// </summary>
        private float _tapStartMilestone;
        private float _tapEndMilestone;
        private float _perfectTapMilestone;
        /// <summary>
        /// Divides the progress fed into the score curve; it starts from the race rules and the
        /// stunt-up handler can only lower it.
        /// </summary>
        private float _scoreGainDurationCoef = 1.0f;

        /// <summary>
        /// These are e² (about 7.389) and 1/e (about 0.368), both used by the curve in
        /// GetScoreForStunt.
        /// </summary>
        private float _e_squared = Mathf.Exp(2);
        private float _e_inverted = Mathf.Exp(-1);

        /// <summary>
        /// Multiplies the progress fed into the score curve; it is chosen from the tap zone when
        /// the stunt begins.
        /// </summary>
        private float _tapPenalty = 1.0f;

        private void Awake()
        {
            _vehicle = GetComponent<Vehicle>();
            _vehicleHud = GetComponent<VehicleHUD>();
            _navigator = GetComponent<VehicleNavigator>();
            _vehiclePh = GetComponent<VehiclePh>();

            _arbiterScore = UnityUtils.GetComponentInscene<RaceSupervisor>().arbiterScore;
        }

        /// <summary>
        /// Sets the tap window; a start of 100 and width of 10 give an end of 110 and a perfect
        /// point of 105.
        /// </summary>
        public void Init(float startMilestone, float width)
        {
            _stuntDuration = 0;
            _maxScore = 0;

            _tapStartMilestone = startMilestone;
            _tapEndMilestone = _tapStartMilestone + width;
            _perfectTapMilestone = _tapStartMilestone + width * 0.5f;

            var supervisor = UnityUtils.GetComponentInscene<RaceSupervisor>();
            _penalties = supervisor.raceCfg.penalties;
            _scoreGainDurationCoef = supervisor.raceCfg.rules.scoreGainDurationCoef;

            _state = State.PRE_STUNT;
        }

        /// <summary>
        /// Lets outside code set the zone; a SUCCESS input before the stunt also sets it.
        /// </summary>
        public void SetTapZone(TapZone tapZone)
        {
            _lastTappedZone = tapZone;
        }

        private void UpdatePointsInStunt()
        {
            _currentScore = GetScoreForStunt();
        }

        private void OnPilotPerformStuntUp(Events.OnPilotPerformStuntUp msg)
        {
            // Only the first stunt-up event for this vehicle while in PRE_STUNT is handled.
            if (_vehicle != msg.vehicle ||
                _state != State.PRE_STUNT)
                return;

            VehicleMemory memory = _vehicle.GetComponent<VehicleMemory>();

            // The stats context is PvE for PvE events and PvP for every other event type.
            _trickStats = memory.pilotRules.GetTrickStats(
                msg.trickGrade,
                Env.play.currentEvent.evtType == EventProfile.Type.PVE
                    ?  StatsContext.PvE
                    : StatsContext.PvP
            );

            _maxScore = msg.trickScoring;

            // apply score penalty depending on the tap zone
            switch (_lastTappedZone)
            {
                case TapZone.EARLY:
                    _tapPenalty = _penalties.jump_ScorePenaly_EARLY;
                    break;
                case TapZone.NORMAL1:
                case TapZone.NORMAL2:
                case TapZone.NORMAL3:
                    _tapPenalty = _penalties.jump_ScorePenaly_NORMAL;
                    break;
                case TapZone.PERFECT:
                    _tapPenalty = _penalties.jump_ScorePenaly_PERFECT;
                    break;
                // No recorded tap, or a zone not listed here, is penalised like a late tap.
                case TapZone.UNDEFINED:
                    _tapPenalty = _penalties.jump_ScorePenaly_LATE;
                    break;
                case TapZone.LATE:
                    _tapPenalty = _penalties.jump_ScorePenaly_LATE;
                    break;
                default:
                    _tapPenalty = _penalties.jump_ScorePenaly_LATE;
                    break;
            }

            _stuntDuration = _vehiclePh.GetStuntDuration();

            // A 0.5 s landing in a 2.5 s stunt gives 0.9 - 0.2 = 0.7, which replaces a rules value
            // of 1.0; the smaller of the two values is kept.
            float foreseenScoreGainDurationCoef = 0.9f - msg.trick.landingDuration/_stuntDuration;
            if (foreseenScoreGainDurationCoef < _scoreGainDurationCoef)
                _scoreGainDurationCoef = foreseenScoreGainDurationCoef;

            _stuntStartTime = Time.time;
            _state = State.STUNT;
        }

        /// <summary>
        /// The score follows 1 + max - (max·e²)^(e^(-x) - 1/e), where x = penalty × progress /
        /// coefficient, clamped to [0, max]. With max 100 at x = 0, the exponent is about 0.632 and
        /// the score is about 36. At x = 1 the exponent is 0, so the score is exactly max, and any
        /// larger x is clamped to max.
        /// </summary>
        float GetScoreForStunt()
        {
            var x = _tapPenalty * _vehiclePh.GetStuntProgress()/_scoreGainDurationCoef;

            float score = 1 + _maxScore - Mathf.Pow(
                _maxScore * _e_squared,
                Mathf.Exp(-x) - _e_inverted
            );

            // With _maxScore at 0 the result is 0 whatever the progress.
            if (score < 0)  score = 0;
            if (score > _maxScore)  score = _maxScore;
            
            return score;
        }

        /// <summary>
        /// A landing during the stunt is handled like a crash: the live score stops updating and
        /// the release no longer broadcasts a score.
        /// </summary>
        void OnVehicleAnimPerformLandingDuringStunt(Events.OnVehicleAnimPerformLandingDuringStunt msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            _state = State.CRASHED;
        }

        private void OnVehicleDummyCrashBegins(Events.OnVehicleDummyCrashBegins msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            _state = State.CRASHED;
        }

        public void SetFinalScore(float finalScore)
        {
            _forceFinalScore = finalScore;
        }

        public void SetMinimalScore(float minScore)
        {
            _minScore = minScore;
        }

        /// <summary>
        /// Order matters here. The trick's minimal-score floor applies first, then the final bonus,
        /// then the perfect kick-off bonus. Last, a forced score replaces everything; otherwise the
        /// _minScore floor applies. For example, a live score of 40 with a minimum of 50 and a
        /// bonus of 10 gives 60.
        /// </summary>
        float GetFinalScoreForStunt(TrickStats stats)
        {
            float score = GetScoreForStunt();

            if (stats.MinimalTrickScore > 0 &&
                score < stats.MinimalTrickScore)
            {
                score = stats.MinimalTrickScore;
            }

            if(stats.FinalTrickScoreBonus > 0)
            {
                score += stats.FinalTrickScoreBonus;
            }

            if (stats.PerfectKickOffBonus > 0 &&
                _lastTappedZone == TapZone.PERFECT)
            {
                score += stats.PerfectKickOffBonus;
            }

            //
            // _forceFinalScore means that we have tapped on a wrong spot
            // so the score is final, no matter the value, and far far away
            // from the maximum available
            //
            if (_forceFinalScore.HasValue)
            {
                score = _forceFinalScore.Value;
            }
            else if (score < _minScore)
            {
                score = _minScore;
            }

            return score;
        }

        protected void OnPilotPerformInput(Events.OnPilotPerformInput msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            if (_state == State.CRASHED)
                return;

            // While this exclusion is active for the player, a release neither broadcasts a score
            // nor changes the state.
            bool shouldDisableScoreCount = Env.play.exclusions.Has<Race_DisableScoreCountControl>() && msg.vehicle.IsPlayer();

            if (msg.input == PhaseInput.RELEASE_FOR_ENDLESS && !shouldDisableScoreCount)
            {
                float finalScore = 0; // in case the player immediately releases the control after a TAP HOLD

                // Only a release in STUNT uses the live curve plus bonuses; otherwise the score
                // stays 0, except during the stunt tutorial step.
                if (_state == State.STUNT)
                {
                    finalScore = GetFinalScoreForStunt(_trickStats);
                }
                else if (Env.play.info.GetTutorialState() == TutorialState.RACING_RACE_8_EXPLAINING_STUNTS)
                {
                    // if during tutorial - return 50% + a little extra
                    finalScore = _trickStats.BaseTrickScore / 2 + 5;
                }

                Messager.BroadcastGlobalMessage(new Events.OnStuntScoreAcheived
                {
                    vehicle = _vehicle,
                    score = finalScore
                });

                _state = State.POST_STUNT;
            }

            // Only the first SUCCESS before the stunt is recorded, because _lastPhaseInput stays
            // set until StartCalculation resets it.
            if (_state == State.PRE_STUNT
                && msg.input == PhaseInput.SUCCESS)
            {
                if (_lastPhaseInput != PhaseInput.UNDEFINED)
                    return;

                _lastPhaseInput = msg.input;
                _lastTappedZone = msg.zone;
                
                float start = _navigator.GetDistanceTraveled();
                _stuntStartTime = Time.time;
            }
        }

        public float GetMaxTrickScoring()
        {
            // Before a stunt-up event sets a maximum, this falls back to the base score of the
            // current trick stats.
            return (_maxScore == 0) ? _trickStats.BaseTrickScore : _maxScore;
        }

        private void Update()
        {
            // The live score changes only in STUNT, so GetScore keeps returning the last value
            // after the stunt ends or the vehicle crashes.
            if (_state == State.STUNT)
            {
                UpdatePointsInStunt();
            }
        }

        public override float GetScore()
        {
            return _currentScore;
        }

        /// <summary>
        /// Resets the tap memory, score and state, but not the tap window, penalty or coefficient
        /// set by Init and the stunt-up handler.
        /// </summary>
        public override void StartCalculation()
        {
            _lastPhaseInput = PhaseInput.UNDEFINED;
            _lastTappedZone = TapZone.UNDEFINED;
            _currentScore = 0f;
            _state = State.PRE_STUNT;
        }

        public override void StopCalculation()
        {
            
        }

        private enum State
        {
            UNDEFINED,
            PRE_STUNT,
            STUNT,
            POST_STUNT,
            CRASHED,
        }
    }
}
