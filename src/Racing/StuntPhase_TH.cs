/*
 * Drives a tap-and-hold stunt: the pilot presses before the stunt-up node and must release before
 * touching down. If a tap zone has been recorded when the node is passed, the stunt launches and
 * the next trick is picked; if none has, the vehicle crashes. A release sets _landingPerformed.
 * Landing with that flag set applies a speed penalty chosen by tap zone and finishes the phase,
 * while landing without it leads to a crash for the player. The input, node and landing handlers
 * all share _state, _tappedZone and _landingPerformed, and ShiftPhase resets the first two.
 * Tutorial exclusions get hooks throughout and can rewrite the tap zone.
 */
namespace Racing {
    /// <summary>
    /// Represents logic for stunt phase in race.
    /// </summary>
    public class StuntPhase_TH : AbstractPhase {

        /// <summary>
        /// The vehicle.
        /// </summary>
        private Vehicle _vehicle;
        /// <summary>
        /// The navigator.
        /// </summary>
        private VehicleNavigator _navigator;
        /// <summary>
        /// The stunt node.
        /// </summary>
        private TrajectoryNode _stuntUpNode;
        /// <summary>
        /// The penalties.
        /// </summary>
        private Game.RacePenaltiesRef _penalties;
        /// <summary>
        /// The vehicle ph.
        /// </summary>
        private VehiclePh _vehiclePh;
        /// <summary>
        /// The phaser.
        /// </summary>
        private VehiclePhaser _phaser;
        /// <summary>
        /// The score calculator.
        /// </summary>
        private StuntScoreCalculator _scoreCalculator;
        /// <summary>
        /// The raceSupervisor's staticEventRef config
        /// </summary>
        private Game.StaticEventRef _raceCfg;
        /// <summary>
        /// The arbiter.
        /// </summary>
        private Arbiter _arbiter;
        /// <summary>
        /// The input delay before stunt
        /// </summary>
        private readonly float INPUT_DELAY = 1f;
        /// <summary>
        /// Input delay start time
        /// </summary>
        private float _inputDelayStartTime;
        /// <summary>
        /// The last passed tap zone.
        /// </summary>
        private Game.TapZone _lastPassedTapZone = Game.TapZone.UNDEFINED;
        /// <summary>
        /// The state.
        /// </summary>
        private State _state;

        /// <summary>
        /// Whether the phase performed LandingPerformed.
        /// </summary>
        private bool _landingPerformed;

        /// <summary>
        /// The max trick score.
        /// </summary>
        private float _maxTrickScore;

        /// <summary>
        /// The tapped zone.
        /// </summary>
        private Game.TapZone _tappedZone = Game.TapZone.UNDEFINED;

        /// <summary>
        /// Whether the tutorial stunt down step was shown.
        /// </summary>
        private bool _tutorStuntDownStepShowed = false;
        private bool _tutorStuntDownTimeScaled = false;

        /// <summary>
        /// The message showed.
        /// </summary>
        private bool _messageShowed = false;

        /// <summary>
        /// Gets the perfect tap 1 milestone.
        /// </summary>
        /// <returns>The perfect tap 1 milestone.</returns>
        protected override float GetPerfectTap1Milestone() {
            // The first window ends a full tap area width before the stunt-up node. With the node
            // at 300 and a width of 8, the perfect point is 292.
            return _stuntUpNode.milestone - _penalties.jump_TapAreaWidth;
        }

        /// <summary>
        /// Gets the perfect tap 2 milestone.
        /// </summary>
        /// <returns>The perfect tap 2 milestone.</returns>
        protected override float GetPerfectTap2Milestone() {
            // The release point is fixed at 15 units past the stunt-up node.
            // GetDistanceToPerfect2Tap converts the same 15 units into stunt progress once the
            // vehicle is airborne.
            return _stuntUpNode.milestone + 15f;
        }

        /// <summary>
        /// Gets the distance to the perfect tap 1.
        /// </summary>
        /// <returns>The distance to the perfect tap 1.</returns>
        protected override float GetDistanceToPerfect1Tap() {
            return _navigator.GetDistanceToNode(_stuntUpNode) - _penalties.jump_TapAreaWidth;
        }

        /// <summary>
        /// Gets the distance to the perfect tap 2.
        /// </summary>
        /// <returns>The distance to the perfect tap 2.</returns>
        protected override float GetDistanceToPerfect2Tap() {
            // Before takeoff, the release point lies 15 units past the node along the track. Once
            // StuntUp has set STUNT, the 15 units are scaled by the remaining stunt progress: at
            // progress 0.4 the result is 15 - 6 = 9, and it reaches 0 at progress 1.
            if (_state == State.PRE_STUNT) {
                return _navigator.GetDistanceToNode(_stuntUpNode) + 15f;
            } else {
                return 15f - (15f * _vehiclePh.GetStuntProgress());
            }
        }

        /// <summary>
        /// Gets the tap 1 area width.
        /// </summary>
        /// <returns>The tap 1 area width.</returns>
        protected override float GetTap1AreaWidth() {
            return _penalties.jump_TapAreaWidth;
        }

        /// <summary>
        /// Gets the tap 2 area width.
        /// </summary>
        /// <returns>The tap 2 area width.</returns>
        protected override float GetTap2AreaWidth() {
            // Both windows use the same jump width from the penalty config.
            return _penalties.jump_TapAreaWidth;
        }

        /// <summary>
        /// Inits the phase.
        /// </summary>
        /// <param name="startDistance">Start ditance.</param>
        public override void Init(float startDistance) {
            _vehicle = GetComponent<Vehicle>();
            _navigator = GetComponent<VehicleNavigator>();
            _vehiclePh = GetComponent<VehiclePh>();
            _phaser = GetComponent<VehiclePhaser>();
            _raceCfg = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg;
            _arbiter = UnityUtils.GetComponentInscene<RaceSupervisor>().arbiter;
            _penalties = _raceCfg.penalties;
            // Every milestone and distance in this phase is measured from this node, the next
            // STUNT_UP node at or after startDistance.
            _stuntUpNode = _navigator.FindNextNodeWithFlag(PathFlag.STUNT_UP, startDistance);
            // Per-run state is reset so a reused phase starts in PRE_STUNT with no tap and no
            // release recorded.
            _state = State.PRE_STUNT;
            _tappedZone = Game.TapZone.UNDEFINED;
            _landingPerformed = false;
            base.Init(startDistance);
            // A StuntScoreCalculator already on the object is reused, and one is added only when
            // none exists, so repeated Inits share a single calculator.
            _scoreCalculator = gameObject.GetComponent<StuntScoreCalculator>();
            if (_scoreCalculator == null) {
                _scoreCalculator = gameObject.AddComponent<StuntScoreCalculator>();
            }
            // The stunt tutorial hook fires only for the player vehicle.
            if (Env.play.exclusions.Has<Game.Race_ExplainStunt>() && _vehicle.IsPlayer()) {
                Env.play.exclusions.Get<Game.Race_ExplainStunt>().onPhaseInit();
            }

            // A Race_IgnoreMisstap exclusion is added each time the phase is initialised, for
            // players and opponents alike.
            Env.play.exclusions.AddExclusion(new Game.Race_IgnoreMisstap());
        }

        /// <summary>
        /// Shifts the phase.
        /// </summary>
        /// <param name="offset">Offset.</param>
        public override void ShiftPhase(float offset) {
            // Both tap windows move with the node, because every milestone getter here is derived
            // from it. State and tap are cleared so the shifted phase replays from PRE_STUNT.
            _stuntUpNode.milestone += offset;
            _state = State.PRE_STUNT;
            _tappedZone = Game.TapZone.UNDEFINED;
            base.ShiftPhase(offset);
        }

        /// <summary>
        /// Starts the phase.
        /// </summary>
        public override void StartPhase()    {
            // The calculator is started and then given the absolute milestone of the first perfect
            // point, which is the distance travelled plus the distance still to go. For example,
            // 120 travelled and 30 to go gives 150. The tap 1 width is passed with it.
            base.StartPhase();
            _scoreCalculator.StartCalculation();
            _scoreCalculator.Init(_navigator.GetDistanceTraveled() + GetDistanceToPerfect1Tap(), GetTap1AreaWidth());
        }

        /// <summary>
        /// Gets the score calculator.
        /// </summary>
        /// <returns>The score calculator.</returns>
        protected override ScoreCalculator GetScoreCalculator() {
            return _scoreCalculator;
        }

        /// <summary>
        /// Gets the tap scenario.
        /// </summary>
        /// <returns>The tap scenario.</returns>
        protected override PhaseInputProfile.TapScenario GetTapScenario() {
            // With this scenario the release arrives as RELEASE_FOR_ENDLESS, which
            // OnPilotPerformInput treats as the landing signal.
            return PhaseInputProfile.TapScenario.TapAndHoldEndless;
        }

        /// <summary>
        /// Whenever a trajectory node passes - check whether it's a stunt node.
        /// </summary>
        /// <param name="msg">Node passed message.</param>
        private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)  {
            if (!enabled)
                return;

            if (msg.vehicle != _vehicle)
                return;

            // The outcome is decided when the node is passed, not at tap time. Any recorded zone
            // launches the stunt, including the EARLY that a MISSTAP assigns.
            if (msg.node.flags.Contains(PathFlag.STUNT_UP)) {
                if (_tappedZone != Game.TapZone.UNDEFINED) {
                    StuntUp();
                    // If the release came before takeoff, the stunt-down is broadcast at once.
                    if (_landingPerformed) {
                        StuntDown();
                    }
                } else {
                    // When no tap was recorded, _vehiclePh still performs its stunt-up, but the
                    // phaser is switched to CRASH and a NO_INPUT crash is announced.
                    _phaser.ChangePhase(Phase.CRASH);
                    _vehiclePh.StuntUp();
                    Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleDummyCrashBegins {
                        vehicle = _vehicle,
                        crashReason = Game.StuntCrashReason.NO_INPUT
                    });
                    if (msg.vehicle.IsPlayer()) {
                        Game.Race_HandleStuntCrash handleStuntCrash = Env.play.exclusions.Get<Game.Race_HandleStuntCrash>();
                        if (handleStuntCrash != null) {
                            handleStuntCrash.onStuntCrash();
                        }
                        UIManager.HUDManager.StuntMeter.Show(string.Empty, "Crashed", UnityEngine.Color.red);
                        UIManager.HUDManager.StuntMeter.Hide();
                    }
                    // RequestFinishPhase is overridden below, so this call also stops the score
                    // calculation.
                    RequestFinishPhase();
                }
            }
        }

        /// <summary>
        /// Stunts down.
        /// </summary>
        private void StuntDown() {
            // Stunt-down is always reported with a PERFECT zone, whatever the release timing.
            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformStuntDown {
                vehicle = _vehicle,
                zone = Game.TapZone.PERFECT,
            });
        }

        /// <summary>
        /// Raises the OnPilotPerf message.
        /// </summary>
        /// <param name="msg">Input message.</param>
        protected void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg) {
            if (!enabled) {
                return;
            }

            if (msg.vehicle != _vehicle) {
                return;
            }

            Game.TapZone tapZone = msg.zone;

            // In the stunt tutorial, the exclusion may replace the zone. In PRE_STUNT the
            // replacement is also pushed into the score calculator, so scoring and _tappedZone see
            // the same zone.
            if (Env.play.exclusions.Has<Game.Race_ExplainStunt>() && msg.vehicle.IsPlayer()) {
                if (_state == State.STUNT) {
                    tapZone = Env.play.exclusions.Get<Game.Race_ExplainStunt>().onStuntPerformInput(msg.input, msg.zone);
                } else if (_state == State.PRE_STUNT) {
                    tapZone = Env.play.exclusions.Get<Game.Race_ExplainStunt>().onPreStuntPerformInput(msg.input, msg.zone);
                    _scoreCalculator.SetTapZone(tapZone);
                }
            }

            // A release always marks the landing as performed. During the stunt it triggers the
            // stunt-down immediately. Before takeoff it is remembered and applied when the node is
            // passed, and a failed text is shown unless the stunt tutorial race is running.
            if (msg.input == PhaseInput.RELEASE_FOR_ENDLESS) {
                _landingPerformed = true;
                if (_state == State.STUNT) {
                    StuntDown();
                } else if (Env.play.info.GetTutorialState() != Game.TutorialState.RACING_RACE_8_EXPLAINING_STUNTS) {
                    UIManager.HUDManager.StuntMeter.Show(string.Empty, Zenmetor.Localization.Strings.GetParticularString("Stunt_failed_floating_text", "StuntFailed"), UnityEngine.Color.red);
                }
            }

            // Only a SUCCESS before takeoff records the zone. A SUCCESS during the stunt, or a
            // release, falls through to the switch below and matches no case there.
            if (_state == State.PRE_STUNT && msg.input == PhaseInput.SUCCESS) {
                _tappedZone = tapZone;
                switch (tapZone) {
                case Game.TapZone.EARLY:
                    ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP);
                    break;
                case Game.TapZone.PERFECT:
                    ReportResultMessage(HUDMessages.MessageName.PERFECT_JUMP);
                    break;
                case Game.TapZone.LATE:
                    ReportResultMessage(HUDMessages.MessageName.LATE_JUMP);
                    break;
                // An UNDEFINED zone is reported as early if no tap zone has been passed yet, and
                // as late otherwise. _tappedZone stays UNDEFINED, so passing the node then causes
                // a crash.
                case Game.TapZone.UNDEFINED:
                    if (_lastPassedTapZone == Game.TapZone.UNDEFINED) {
                        ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP);
                    } else {
                        ReportResultMessage(HUDMessages.MessageName.LATE_JUMP);
                    }
                    break;
                case Game.TapZone.NORMAL1:
                case Game.TapZone.NORMAL2:
                case Game.TapZone.NORMAL3:
                    ReportResultMessage(HUDMessages.MessageName.GOOD_JUMP);
                    break;
                }
            } else {
                switch (msg.input) {
                // MISS and MISSHOLD only report a message; _tappedZone keeps whatever value it
                // already had.
                case PhaseInput.MISS:
                    ReportDebugMessage("MISS");
                    ReportResultMessage(HUDMessages.MessageName.MISSED_JUMP);
                    break;
                // A tap outside every window is counted as EARLY, so the stunt still launches at
                // the node instead of crashing.
                case PhaseInput.MISSTAP:
                    ReportDebugMessage("MISSTAP");
                    ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP);
                    _tappedZone = Game.TapZone.EARLY;
                    break;
                case PhaseInput.MISSHOLD:
                    ReportDebugMessage("MISSHOLD");
                    ReportResultMessage(HUDMessages.MessageName.LATE_JUMP);
                    break;
                }
            }
        }

        /// <summary>
        /// The current speed is scaled by the coefficient for the takeoff tap zone, and the vehicle
        /// brakes toward that speed, with 10 passed as the second argument. UNDEFINED keeps a
        /// coefficient of 1, so no braking happens. For example, a speed of 20 with an EARLY
        /// coefficient of 0.8 brakes toward 16.
        /// </summary>
        private void ApplyLandingPenalty() {
            float coef = 1f;
            switch (_tappedZone) {
            case Game.TapZone.EARLY:
                coef = _penalties.jump_SpeedPenaly_EARLY;
                break;
            case Game.TapZone.NORMAL1:
            case Game.TapZone.NORMAL2:
            case Game.TapZone.NORMAL3:
                coef = _penalties.jump_SpeedPenaly_NORMAL;
                break;
            case Game.TapZone.PERFECT:
                coef = _penalties.jump_SpeedPenaly_PERFECT;
                break;
            case Game.TapZone.LATE:
                coef = _penalties.jump_SpeedPenaly_LATE;
                break;
            }
            if (coef != 1f) {
                _vehiclePh.BreakToSpeed(_vehiclePh.GetSpeed() * coef, 10f);
            }
        }

        /// <summary>
        /// Raises the OnVehicleDummyLanded event.
        /// </summary>
        /// <param name="msg">Vehicle dummy landed message.</param>
        private void OnVehicleDummyLanded(Racing.Events.OnVehicleDummyLanded msg)    {
            if (!enabled)
                return;

            if (msg.vehicle != _vehicle)
                return;

            // A landing after the release follows a fixed order: penalty, finish request (which
            // stops scoring), HUD hide, landing broadcast, then the tutorial and finish hooks for
            // the player.
            if (_landingPerformed) {
                ApplyLandingPenalty();
                RequestFinishPhase();
                UIManager.HUDManager.StuntMeter.Hide();
                Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformStuntLanding {
                    vehicle = _vehicle,
                });
                Game.Race_ExplainStunt explainStunt = Env.play.exclusions.Get<Game.Race_ExplainStunt>();
                if (explainStunt != null && _vehicle.IsPlayer()) {
                    explainStunt.onPhaseFinish();
                }
                Game.Race_HandleStuntFinish handleStuntFinish = Env.play.exclusions.Get<Game.Race_HandleStuntFinish>();
                if (handleStuntFinish != null && msg.vehicle.IsPlayer()) {
                    handleStuntFinish.onStuntFinished();
                }
            } else {
                // A landing while the button is still held is announced as
                // OnVehicleAnimPerformLandingDuringStunt. This class listens for that message too
                // and, for the player, turns it into a LATE_INPUT crash.
                Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleAnimPerformLandingDuringStunt {
                    vehicle = _vehicle,
                });
                Game.Race_HandleStuntCrash handleStuntCrash = Env.play.exclusions.Get<Game.Race_HandleStuntCrash>();
                if (handleStuntCrash != null && msg.vehicle.IsPlayer()) {
                    handleStuntCrash.onStuntCrash();
                }
            }
        }

        private void OnVehicleAnimPerformLandingDuringStunt(Racing.Events.OnVehicleAnimPerformLandingDuringStunt msg) {
            // This handler does not check enabled, and for opponents it does nothing.
            if (msg.vehicle != _vehicle) {
                return;
            }

            Game.Race_HandleStuntCrash handleStuntCrash = Env.play.exclusions.Get<Game.Race_HandleStuntCrash>();
            if (msg.vehicle.IsPlayer()) {
                if (handleStuntCrash != null) {
                    handleStuntCrash.onStuntCrash();
                }
                UIManager.HUDManager.StuntMeter.Show(string.Empty,
                    Zenmetor.Localization.Strings.GetParticularString("Stunt_crash_floating_text", "Crash"), UnityEngine.Color.red);
                UIManager.HUDManager.StuntMeter.Hide();
                // Here the phase is not finished through RequestFinishPhase. The phaser is
                // switched to CRASH directly and scoring is stopped on its own.
                _phaser.ChangePhase(Phase.CRASH);
                Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleDummyCrashBegins {
                    vehicle = _vehicle,
                    crashReason = Game.StuntCrashReason.LATE_INPUT
                });
                StopScoreCalculation();
            }
        }

        /// <summary>
        /// Stunts up.
        /// </summary>
        private void StuntUp() {
            _vehiclePh.angleXMaxClampVal = 95f;
            _vehiclePh.StuntUp();

            VehicleMemory vehicleMemory = GetComponent<VehicleMemory>();
            // Tricks are taken in turn. The grade at nextTrickToPerform is used, then the index
            // advances and wraps to 0 when it reaches the count of tricksToBePerformed. With three
            // tricks the order is 0, 1, 2, 0.
            Game.TrickGradeRef trickGrade = vehicleMemory.tricksGrades[vehicleMemory.nextTrickToPerform];
            int trickScoring = vehicleMemory.pilotRules.GetTrickScoreForEvent(trickGrade, _raceCfg);
            vehicleMemory.nextTrickToPerform++;
            if (vehicleMemory.nextTrickToPerform == vehicleMemory.tricksToBePerformed.Count) {
                vehicleMemory.nextTrickToPerform = 0;
            }

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformStuntUp {
                vehicle = _vehicle,
                zone = _tappedZone,
                trick = trickGrade.parentTrick,
                trickGrade = trickGrade,
                trickScoring = trickScoring
            });

            // STUNT is set after the broadcast. _maxTrickScore holds the trick's event score,
            // which Update compares with the live score.
            _state = State.STUNT;
            _maxTrickScore = trickScoring;
        }

        private void StopScoreCalculation() {
            _scoreCalculator.StopCalculation();
        }

        /// <summary>
        /// Every finish request stops scoring first, so the calculator does not keep running after
        /// the phase finishes.
        /// </summary>
        protected override void RequestFinishPhase() {
            StopScoreCalculation();
            base.RequestFinishPhase();
        }


        protected override void Update() {
            base.Update();
            // The meter is updated only for the player and only while airborne.
            if (_vehicle.IsPlayer() && _state == State.STUNT) {
                float score = _scoreCalculator.GetScore();
                if (score > 0) {
                    // Reaching the max score, within float tolerance, shows the release prompt.
                    // Below the max, the meter shows the live score and the max truncated to an
                    // int. A score of zero or less shows the failed text, except in the stunt
                    // tutorial race.
                    if (UnityEngine.Mathf.Approximately(score, _maxTrickScore)) {
                        UIManager.HUDManager.StuntMeter.Show(Zenmetor.Localization.Strings.GetParticularString("Stunt_score_floating_text", "MAX SCORE"),
                            Zenmetor.Localization.Strings.GetParticularString("Stunt_score_floating_text", "RELEASE!"), UnityEngine.Color.green);
                    } else {
                        UIManager.HUDManager.StuntMeter.Show(score, Zenmetor.Localization.Strings.GetParticularString("Stunt_score_floating_text", "MAX: ") + ((int)_maxTrickScore).ToString(), UnityEngine.Color.white);
                    }
                } else if (Env.play.info.GetTutorialState() != Game.TutorialState.RACING_RACE_8_EXPLAINING_STUNTS) {
                    UIManager.HUDManager.StuntMeter.Show(string.Empty, Zenmetor.Localization.Strings.GetParticularString("Stunt_failed_floating_text", "StuntFailed"), UnityEngine.Color.red);
                }
                // Progress is forwarded to the tutorial only when the trick is worth more than
                // zero.
                if (_maxTrickScore > 0) {
                    Game.Race_ExplainStunt explainStunt = Env.play.exclusions.Get<Game.Race_ExplainStunt>();
                    if (explainStunt != null) {
                        explainStunt.onStuntProgress((float)_vehiclePh.GetStuntProgress(), _scoreCalculator.GetScore(), _maxTrickScore);
                    }
                }
            }
        }

        private void OnPilotPassingTapZone(Racing.Events.OnPilotPassingTapZone msg) {
            if (!enabled) {
                return;
            }

            if (msg.vehicle != _vehicle) {
                return;
            }

            // OnPilotPerformInput uses the last passed zone to decide whether an UNDEFINED success
            // counts as early or late.
            _lastPassedTapZone = msg.zone;
            if (_vehicle.IsPlayer() && Env.play.exclusions.Has<Game.Race_ExplainStunt>()) {
                Env.play.exclusions.Get<Game.Race_ExplainStunt>().onPassingTapZone(msg.zone);
            }
        }

        /// <summary>
        /// The state.
        /// </summary>
        private enum State {
            /// <summary>
            /// The pre stunt.
            /// </summary>
            PRE_STUNT,
            /// <summary>
            /// The stunt.
            /// </summary>
            STUNT
        }

        /// <summary>
        /// Prepare-point messages are handled whether or not the phase is enabled. Only the
        /// player's STUNT_PREPARE point reaches the tutorial.
        /// </summary>
        private void OnVehicleAnimPassedPreparePoint(Racing.Events.OnVehicleAnimPassedPreparePoint msg) {
            Game.Race_ExplainStunt explainStunt = Env.play.exclusions.Get<Game.Race_ExplainStunt>();
            if (explainStunt != null && msg.preparePoint == PreparePoint.STUNT_PREPARE && msg.vehicle.IsPlayer()) {
                explainStunt.onPassedPreparePoint();
            }
        }
    }

}
