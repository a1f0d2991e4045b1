/*
 * Runs a turn in two steps along the path. Crossing the SLOWDOWN node brakes the vehicle to a
 * fraction of its speed, and a single tap around the ACCELERATE node grants an acceleration boost
 * whose size depends on the tap zone. Update moves the state from SLOWDOWN to ACCELERATE, then
 * finishes the phase once the vehicle is more than half a tap area past the acceleration node.
 * Input is acted on only in the ACCELERATE state, and for the player the turn tutorial can swallow
 * an input by returning UNDEFINED. ShiftPhase moves both nodes and returns the state to SLOWDOWN.
 */
namespace Racing {

    /// <summary>
    /// Represents logic for turn phase in race.
    /// </summary>
    public class TurnPhase_T : AbstractPhase {
        /// <summary>
        /// The vehicle.
        /// </summary>
        private Vehicle _vehicle;
        /// <summary>
        /// The navigator.
        /// </summary>
        private VehicleNavigator _navigator;
        /// <summary>
        /// The vehicle ph.
        /// </summary>
        private VehiclePh _vehiclePh;
        /// <summary>
        /// The penalties.
        /// </summary>
        private Game.RacePenaltiesRef _penalties;
        /// <summary>
        /// The slowdown node.
        /// </summary>
        private TrajectoryNode _slowdownNode;
        /// <summary>
        /// The acceleration node.
        /// </summary>
        private TrajectoryNode _accelerationNode;
        /// <summary>
        /// The state.
        /// </summary>
        private State _state;
        /// <summary>
        /// The tapped zone.
        /// </summary>
        private Game.TapZone _tappedZone = Game.TapZone.UNDEFINED;

        /// <summary>
        /// Inits the phase.
        /// </summary>
        /// <param name="startDistance">Start distance.</param>
        public override void Init(float startDistance) {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _navigator = GetComponent<VehicleNavigator>();
            _penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
            // Both nodes are searched from the same startDistance, each being the next node with
            // its flag. _state is not set here, so a fresh instance starts in SLOWDOWN, the enum's
            // first value.
            _slowdownNode = _navigator.FindNextNodeWithFlag(PathFlag.SLOWDOWN, startDistance);
            _accelerationNode = _navigator.FindNextNodeWithFlag(PathFlag.ACCELERATE, startDistance);
            base.Init(startDistance);
        }

        /// <summary>
        /// Shifts the phase.
        /// </summary>
        /// <param name="offset">Offset.</param>
        public override void ShiftPhase(float offset) {
            // Both milestones move together, which keeps the gap between the brake point and the
            // tap window.
            _slowdownNode.milestone += offset;
            _accelerationNode.milestone += offset;
            _state = State.SLOWDOWN;
            _tappedZone = Game.TapZone.UNDEFINED;
            base.ShiftPhase(offset);
        }

        /// <summary>
        /// Gets the tap scenario.
        /// </summary>
        /// <returns>The tap scenario.</returns>
        protected override PhaseInputProfile.TapScenario GetTapScenario() {
            return PhaseInputProfile.TapScenario.SimpleTap;
        }

        /// <summary>
        /// Gets the perfect tap 1 milestone.
        /// </summary>
        /// <returns>The perfect tap 1 milestone.</returns>
        protected override float GetPerfectTap1Milestone() {
            // The perfect point sits half a tap area plus one unit before the acceleration node.
            // With the node at 200 and a width of 10, the perfect point is 194.
            return _accelerationNode.milestone - _penalties.turn_TapAreaWidth/2 - 1f;
        }

        /// <summary>
        /// Gets the distance to the perfect tap 1.
        /// </summary>
        /// <returns>The distance to the perfect tap 1.</returns>
        protected override float GetDistanceToPerfect1Tap() {
            return _navigator.GetDistanceToNode(_accelerationNode) - _penalties.turn_TapAreaWidth/2 - 1f;
        }

        /// <summary>
        /// Gets the tap 1 area width.
        /// </summary>
        /// <returns>The tap 1 area width.</returns>
        protected override float GetTap1AreaWidth() {
            return _penalties.turn_TapAreaWidth;
        }

        /// <summary>
        /// Raises the OnPilotPerf event.
        /// </summary>
        /// <param name="msg">Input message.</param>
        private void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg) {
            if (!enabled)
                return;

            if (msg.vehicle != _vehicle)
                return;

            // The zone is recorded for every input, even one that arrives before the brake, but
            // only inputs in the ACCELERATE state reach AttemptAccelerate.
            _tappedZone = msg.zone;
            if (_state == State.ACCELERATE) {
                if (_vehicle.IsPlayer()) {
                    Game.Race_ExplainTurn behaviour = Env.play.exclusions.Get<Game.Race_ExplainTurn>();
                    if (Env.play.exclusions.Has<Game.Race_ExplainTurn>()) {
                        Game.TapZone zone = _tappedZone;
                        // When the tutorial returns UNDEFINED, the input is dropped. Otherwise the
                        // original msg.zone, not the tutorial's result, is passed on.
                        zone = behaviour.onPerformInputDuringTurn(msg.input, msg.zone);
                        if (zone == Game.TapZone.UNDEFINED) {
                            return;
                        }
                    }
                }

                AttemptAccelerate(msg.input, msg.zone);
            }
        }

        /// <summary>
        /// Raises the OnVehicleNavPassedTrajectoryNode event.
        /// </summary>
        /// <param name="msg">Node passed message.</param>
        private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg) 	{
            //no need for node passing
        }

        private void OnPilotPassingTapZone(Racing.Events.OnPilotPassingTapZone msg) {
            if (!enabled) {
                return;
            }

            if (msg.vehicle != _vehicle) {
                return;
            }

            // Tap-zone passes only feed the turn tutorial, and only for the player.
            if (_vehicle.IsPlayer()) {
                Game.Race_ExplainTurn behaviour = Env.play.exclusions.Get<Game.Race_ExplainTurn>();
                if (Env.play.exclusions.Has<Game.Race_ExplainTurn>()) {
                    behaviour.onPassingTapZoneDuringTurn(msg.zone);
                }
            }
        }

        private void AttemptBreak() {
            // The target speed is the current speed times the slowdown node's drossel value. For
            // example, 30 times 0.6 gives 18.
            float speed = _vehiclePh.GetSpeed() * _slowdownNode.GetAttribute<DrosselValueAttribute>().drosselValue;

            _vehiclePh.BreakToSpeed(speed);
            // Braking is always reported with a PERFECT zone.
            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformTurnBreak {
                vehicle = _vehicle,
                zone = Game.TapZone.PERFECT,
            });
        }

        private void AttemptAccelerate(PhaseInput input, Game.TapZone quality) {
            float boost = 1f;
            switch (quality) {
            case Game.TapZone.EARLY:
                boost = _penalties.turn_AccelerateBoost_EARLY;
                ReportResultMessage(HUDMessages.MessageName.EARLY_ACCELERATION);
                break;
            case Game.TapZone.LATE:
                boost = _penalties.turn_AccelerateBoost_LATE;
                ReportResultMessage(HUDMessages.MessageName.LATE_ACCELERATION);
                break;
            case Game.TapZone.NORMAL1:
            case Game.TapZone.NORMAL2:
            case Game.TapZone.NORMAL3:
                boost = _penalties.turn_AccelerateBoost_NORMAL;
                ReportResultMessage(HUDMessages.MessageName.GOOD_ACCELERATION);
                break;
            case Game.TapZone.PERFECT:
                boost = _penalties.turn_AccelerateBoost_PERFECT;
                ReportResultMessage(HUDMessages.MessageName.PERFECT_ACCELERATION);
                break;
            // Any other zone, UNDEFINED included, is judged by the kind of input. A MISSTAP gets
            // the early boost and message; anything else gets the late boost with the missed
            // message.
            default:
                if (input == PhaseInput.MISSTAP) {
                    boost = _penalties.turn_AccelerateBoost_EARLY;
                    ReportResultMessage(HUDMessages.MessageName.EARLY_ACCELERATION);
                } else {
                    boost = _penalties.turn_AccelerateBoost_LATE;
                    ReportResultMessage(HUDMessages.MessageName.MISSED_ACCELERATION);
                }
                break;
            }
            // A boost of zero or less leaves the acceleration coefficient unchanged, but the
            // accelerate event is still broadcast with the unmodified zone.
            if (boost > 0) {
                _vehiclePh.SetAccelerationCoef(boost, _penalties.turn_AccelerateBoostDuration);
            }

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformTurnAccelerate {
                vehicle = _vehicle,
                zone = quality
            });
        }

        protected override void Update() {
            base.Update();

            if (_state == State.SLOWDOWN) {
                // Braking happens once, on the first frame the distance travelled passes the
                // slowdown milestone. Switching to ACCELERATE keeps it from repeating.
                float distanceToSlowdown = _navigator.GetDistanceTraveled() - _slowdownNode.milestone;
                if (distanceToSlowdown > 0) {
                    AttemptBreak();
                    _state = State.ACCELERATE;
                }
            }

            // The finish check runs in every state. With the acceleration node at 200 and a width
            // of 10, the phase is asked to finish on the first frame past 205.
            float distanceToAcceleration = _navigator.GetDistanceTraveled() - _accelerationNode.milestone;
            if (distanceToAcceleration > _penalties.turn_TapAreaWidth / 2) {
                if (_vehicle.IsPlayer() && Env.play.exclusions.Has<Game.Race_ExplainTurn>()) {
                    Env.play.exclusions.Get<Game.Race_ExplainTurn>().onPhaseFinished();
                }
                RequestFinishPhase();
            }
        }

        /// <summary>
        /// The state.
        /// </summary>
        private enum State {
            /// <summary>
            /// The slowdown.
            /// </summary>
            SLOWDOWN,
            /// <summary>
            /// The acceleration.
            /// </summary>
            ACCELERATE
        }
    }

}
