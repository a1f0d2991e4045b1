namespace Racing {

    /// <summary>
    /// Represents logic for stunt up and landing phase in race.
    /// </summary>
    public class StepUpPhase_T : AbstractPhase {

        /// <summary>
        /// The minimum stunt angle.
        /// </summary>
        private readonly float MIN_STUNT_ANGLE = 75f;

        /// <summary>
        /// The maximum stunt angle.
        /// </summary>
        private readonly float MAX_STUNT_ANGLE = 75f;
        /// <summary>
        /// The RANDOM RANGE.
        /// </summary>
        private readonly float RANDOM_RANGE = 0.01f;

        /// <summary>
        /// Multiplier taken from the start tap zone; stays 1 until an OnPilotPerformStart message
        /// for this vehicle arrives.
        /// </summary>
        private float _stuntUpBoostByStart = 1f;
        /// <summary>
        /// Multiplier taken from the jump tap zone; multiplied with the start boost before the jump
        /// height is computed.
        /// </summary>
        private float _stuntUpBoostByJump = 1f;

        /// <summary>
        /// The state.
        /// </summary>
        private State _state;

        /// <summary>
        /// The vehicle.
        /// </summary>
        private Vehicle _vehicle;

        /// <summary>
        /// The vehicle ph.
        /// </summary>
        private VehiclePh _vehiclePh;

        /// <summary>
        /// The navigator.
        /// </summary>
        private VehicleNavigator _navigator;

        /// <summary>
        /// The phaser.
        /// </summary>
        private VehiclePhaser _phaser;

        /// <summary>
        /// The penalties.
        /// </summary>
        private Game.RacePenaltiesRef _penalties;

        /// <summary>
        /// The memory.
        /// </summary>
        private VehicleMemory _memory;

        /// <summary>
        /// The state of the vehicle.
        /// </summary>
        private Game.VehicleState _vehicleState;

        /// <summary>
        /// The context.
        /// </summary>
        private Game.StatsContext _context;

        /// <summary>
        /// The tapped zone.
        /// </summary>
        private Game.TapZone _tappedZone = Game.TapZone.UNDEFINED;

        /// <summary>
        /// The step up node.
        /// </summary>
        private TrajectoryNode _stepUpNode;

        /// <summary>
        /// The highest jump.
        /// </summary>
        private float _highestJump = 0f;
        /// <summary>
        /// The stunt duration.
        /// </summary>
        private float _stuntDuration = 0f;
        /// <summary>
        /// The stunt time elapsed.
        /// </summary>
        private float _stuntTimeElapsed = 0f;
        /// <summary>
        /// The highest jump time.
        /// </summary>
        private float _highestJumpTime = 0f;

        /// <summary>
        /// Gets the perfect tap 1 milestone.
        /// </summary>
        /// <returns>The perfect tap 1 milestone.</returns>
        protected override float GetPerfectTap1Milestone() {
            // Perfect tap point sits half a tap area plus one unit before the step-up node, so the
            // perfect window ends one unit short of the node. The tap 1 width below uses the same
            // step-up width.
            return _stepUpNode.milestone - _penalties.stepup_TapAreaWidth/2 - 1f;
        }

        /// <summary>
        /// Gets the distance to the perfect tap 1.
        /// </summary>
        /// <returns>The distance to the perfect tap 1.</returns>
        protected override float GetDistanceToPerfect1Tap() {
            // Same offset as the milestone above, measured from the vehicle's current position
            // instead of the path start.
            return _navigator.GetDistanceToNode(_stepUpNode) - _penalties.stepup_TapAreaWidth/2 - 1f;
        }

        /// <summary>
        /// Gets the tap 1 area width.
        /// </summary>
        /// <returns>The tap 1 area width.</returns>
        protected override float GetTap1AreaWidth() {
            // The tap area width reported here is the step-up width, the same one used for the
            // perfect point.
            return _penalties.stepup_TapAreaWidth;
        }

        /// <summary>
        /// Inits the phase.
        /// </summary>
        /// <param name="startDistance">Start distance.</param>
        public override void Init(float startDistance) {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _navigator = GetComponent<VehicleNavigator>();
            _phaser = GetComponent<VehiclePhaser>();
            _penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
            _memory = GetComponent<VehicleMemory>();
            // Player and opponents read their vehicle state from different slots of the current
            // event.
            _vehicleState = _vehicle.IsPlayer() ? Env.play.currentEvent.usedPlayerVehicle : Env.play.currentEvent.usedOpponentVehicle;
            // Any event type other than RACE uses the stunt stats context when looking up vehicle
            // stats.
            _context = (Game.EventProfile.Type.PVE == Env.play.currentEvent.evtType) ? Game.StatsContext.PvE : Game.StatsContext.PvP;
            // The step-up node is searched from the phase start, so the node must lie ahead of
            // startDistance on the path.
            _stepUpNode = _navigator.FindNextNodeWithFlag(PathFlag.STEP_UP_JUMP, startDistance);
            base.Init(startDistance);
        }

        /// <summary>
        /// Shifts the phase.
        /// </summary>
        /// <param name="offset">Offset.</param>
        public override void ShiftPhase(float offset) {
            // Moving the phase moves its node with it; the tap zone is cleared so an earlier tap
            // does not carry into the shifted attempt.
            _stepUpNode.milestone += offset;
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
        /// Only this vehicle's own step-up node starts the jump; other nodes and vehicles are
        /// ignored.
        /// </summary>
        private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)  	{
            if (!enabled)
                return;

            if (msg.vehicle != _vehicle)
                return;

            if (msg.node.flags.Contains(PathFlag.STEP_UP_JUMP)) {
                StuntUp(msg.node.position);
            }
        }

        /// <summary>
        /// Landing records the jump height, reports the landing twice (generic jump and step-up),
        /// then ends the phase.
        /// </summary>
        private void OnVehicleDummyLanded(Racing.Events.OnVehicleDummyLanded msg) 	{
            if (!enabled)
                return;

            if (msg.vehicle != _vehicle)
                return;

            // Height stored here is the value in feet computed at takeoff, not a measured peak.
            _memory.jumpAttempts.Add(_highestJump);

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformJumpLanding {
                vehicle = _vehicle,
                zone = _tappedZone,
                type = Game.JumpType.STEP_UP
            });

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformStepUpLanding {
                vehicle = _vehicle,
                zone = _tappedZone,
                jumpHeight = _highestJump
            });

            // The stunt meter is hidden after the finish request, and only for the player.
            RequestFinishPhase();

            if (_vehicle.IsPlayer()) {
                UIManager.HUDManager.StuntMeter.Hide();
            }
        }

        /// <summary>
        /// Turns the bike rating into a launch speed. Target height = min height + rating delta ×
        /// height per rating × boost − start height + small noise, floored at 0. The vertical speed
        /// for that height is sqrt(2·h·g), then divided by sin of the mid angle to give the speed
        /// along the launch direction. Example: h = 2, g = 10 gives 6.32 vertical, and sin 75° ≈
        /// 0.966 gives about 6.55.
        /// </summary>
        private float ConvertRatingToSpeed(float boostVal, float startHeight) {
            Game.VehicleStats vehicleStats = _memory.pilotRules.GetVehicleStats(_vehicleState, _context);

            // Noise of at most ±0.01 keeps equal-rated bikes from landing exactly the same height.
            float randomizeHeight = UnityEngine.Random.Range(-RANDOM_RANGE, RANDOM_RANGE);

            float ratingDeltaHeight = (vehicleStats.Rating - Env.play.config.baseBikeRating) * Env.play.config.stepupHeightPerRating;
            // Max with 0 keeps Sqrt off negative input when the start point is already above the
            // target height.
            float height = UnityEngine.Mathf.Max(Env.play.config.stepupMinHeight + ratingDeltaHeight * boostVal - startHeight + randomizeHeight, 0f);
            float speed = UnityEngine.Mathf.Sqrt(2.0f * height * _vehiclePh.gravityVal);
            float newSpeed = speed / UnityEngine.Mathf.Sin(0.5f * (MAX_STUNT_ANGLE + MIN_STUNT_ANGLE) * GameMath.DEG2RAD);
            return newSpeed;
        }

        /// <summary>
        /// Stunts up.
        /// </summary>
        private void StuntUp(UnityEngine.Vector3 stuntUpPosition) {
            _state = State.JUMP;

            // Players take the upper half of the angle range and opponents the lower half. With
            // both limits at 75 this is always 75.
            float angle = _vehicle.IsPlayer() ? UnityEngine.Random.Range(0.5f * (MIN_STUNT_ANGLE + MAX_STUNT_ANGLE), MAX_STUNT_ANGLE) :
                UnityEngine.Random.Range(MIN_STUNT_ANGLE, 0.5f * (MAX_STUNT_ANGLE + MIN_STUNT_ANGLE));

            // Start height is passed in so the computed target height is measured from where the
            // jump begins.
            float speed = ConvertRatingToSpeed(_stuntUpBoostByJump * _stuntUpBoostByStart, stuntUpPosition.y);

            _vehiclePh.angleXMaxClampVal = 95f;
            // Any previous stunt-up boost is reset to zero before launching.
            _vehiclePh.ApplyStuntUpBoost(0f);
            _vehiclePh.StuntUp(angle, speed);
            // Half the flight time is used as the time to reach the peak.
            _stuntDuration = _vehiclePh.GetStuntDuration() / 2f;
            _highestJumpTime = _vehiclePh.GetStuntDuration() / 2f;
            // Peak = v²·sin²(angle) / (2g) + start height. The result is divided by 0.3048 to
            // convert metres to feet, then floored to two decimals; for example, 3.05 m becomes
            // 10.00.
            _highestJump = speed * speed * UnityEngine.Mathf.Pow(UnityEngine.Mathf.Sin(angle * GameMath.DEG2RAD), 2f) / (2f * _vehiclePh.GetGForce()) + stuntUpPosition.y;
            _highestJump /= 0.3048f;
            _highestJump = UnityEngine.Mathf.Floor(_highestJump * 100f) / 100f;

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformJumpTakeoff {
                vehicle = _vehicle,
                zone = _tappedZone,
                type = Game.JumpType.STEP_UP
            });
        }

        protected override void Update()    {
            base.Update();

            // The meter only runs once the jump has started.
            if (_state != State.JUMP)
                return;

            _stuntTimeElapsed += UnityEngine.Time.deltaTime;
            // Meter value rises linearly from 0 to the peak height over the time to the peak,
            // floored to two decimals. The check below caps it there once that time has passed.
            float progress = UnityEngine.Mathf.Floor(100 * _highestJump * _stuntTimeElapsed / _highestJumpTime) / 100;
            if (progress > _highestJump)
                progress = _highestJump;
            if (_vehicle.IsPlayer()) {
                UIManager.HUDManager.StuntMeter.Show(progress,
                    Zenmetor.Localization.Strings.GetParticularString("Step_up_score_floating_text", "JUMP"));
            }
        }

        protected void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg) {
            if (!enabled) {
                return;
            }

            if (msg.vehicle != _vehicle) {
                return;
            }

            switch (msg.input) {
            // The zone is stored for the takeoff and landing messages; each zone picks the jump
            // boost multiplier used when the node is reached.
            case PhaseInput.SUCCESS:
                ReportDebugMessage("SUCCESS");
                _tappedZone = msg.zone;

                switch (msg.zone) {
                case Game.TapZone.EARLY:
                    ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP);
                    _stuntUpBoostByJump = _penalties.stepup_Boost_EARLY;
                    break;
                case Game.TapZone.PERFECT:
                    ReportResultMessage(HUDMessages.MessageName.PERFECT_JUMP);
                    _stuntUpBoostByJump = _penalties.stepup_Boost_PERFECT;
                    break;
                // A success with no known zone is treated the same as a late tap.
                case Game.TapZone.UNDEFINED:
                case Game.TapZone.LATE:
                    ReportResultMessage(HUDMessages.MessageName.LATE_JUMP);
                    _stuntUpBoostByJump = _penalties.stepup_Boost_LATE;
                    break;
                case Game.TapZone.NORMAL1:
                case Game.TapZone.NORMAL2:
                case Game.TapZone.NORMAL3:
                    ReportResultMessage(HUDMessages.MessageName.GOOD_JUMP);
                    _stuntUpBoostByJump = _penalties.stepup_Boost_NORMAL;
                    break;
                }
                break;
            case PhaseInput.MISS:
                ReportDebugMessage("MISS");
                ReportResultMessage(HUDMessages.MessageName.MISSED_JUMP);
                // A missed tap still jumps, with the late boost.
                _stuntUpBoostByJump = _penalties.stepup_Boost_LATE;
                break;
            case PhaseInput.MISSTAP:
                ReportDebugMessage("MISSTAP");
                break;
            case PhaseInput.MISSHOLD:
                ReportDebugMessage("MISSHOLD");
                ReportResultMessage(HUDMessages.MessageName.LATE_JUMP);
                break;
            }
        }
    
        /// <summary>
        /// The start tap sets the second multiplier. This handler has no enabled check, so it also
        /// applies while the phase is inactive.
        /// </summary>
        private void OnPilotPerformStart(Racing.Events.OnPilotPerformStart msg) 	{
            if (msg.vehicle != _vehicle) {
                return;
            }

            switch (msg.zone) {
            case Game.TapZone.EARLY:
                _stuntUpBoostByStart = _penalties.stepup_StartBoost_EARLY;
                break;
            case Game.TapZone.PERFECT:
                _stuntUpBoostByStart = _penalties.stepup_StartBoost_PERFECT;
                break;
            case Game.TapZone.UNDEFINED:
            case Game.TapZone.LATE:
                _stuntUpBoostByStart = _penalties.stepup_StartBoost_LATE;
                break;
            case Game.TapZone.NORMAL1:
            case Game.TapZone.NORMAL2:
            case Game.TapZone.NORMAL3:
                _stuntUpBoostByStart = _penalties.stepup_StartBoost_NORMAL;
                break;
            }
        }

        /// <summary>
        /// The state.
        /// </summary>
        private enum State {
            UNDEFINED,
            /// <summary>
            /// The jump.
            /// </summary>
            JUMP
        }
    }

}
