/*
 * Runs a simple jump. The tap area sits just before the next JUMP_UP node and is sized from the
 * race penalties config, and the base class tracks zones within it. The tapped zone is shown on
 * the HUD. Takeoff starts when the navigator passes the node, and landing applies a speed penalty
 * for the zone and ends the phase. When a Race_ExplainJump entry is present for the player's
 * vehicle, it is told about phase start, inputs, zone passes and takeoff, and it may decide the
 * tapped zone.
 */
using System;
using UnityEngine;
using Game;

namespace Racing
{
    public class JumpPhase_T : AbstractPhase
    {
        readonly float INPUT_DELAY;

        private float _inputDelayStartTime;

        private Vehicle _vehicle;
        private VehiclePh _vehiclePh;
        private VehicleNavigator _navigator;
        private RacePenaltiesRef _penalties;
        private VehiclePhaser _phaser;

        /// <summary>
        /// Zone of the first accepted input. It stays UNDEFINED until then and is treated like LATE
        /// on landing.
        /// </summary>
        private TapZone _tappedZone = TapZone.UNDEFINED;

        private TrajectoryNode _jumpUpNode;

        /// <summary>
        /// These fields are set before base.Init because base.Init calls the milestone getters,
        /// which read _jumpUpNode and _penalties.
        /// </summary>
        public override void Init(float startDistance)
        {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _navigator = GetComponent<VehicleNavigator>();
            _phaser = GetComponent<VehiclePhaser>();
            _penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
            // The search starts at the phase's start distance, so the node used is the first
            // jump-up node after it.
            _jumpUpNode = _navigator.FindNextNodeWithFlag(PathFlag.JUMP_UP, startDistance);

            if(Env.play.exclusions.Has<Race_ExplainJump>() && _vehicle.IsPlayer()) 
                Env.play.exclusions.Get<Race_ExplainJump>().onPhaseInit.Invoke();
            
            base.Init(startDistance);
        }

        public override void ShiftPhase(float offset)
        {
            // Moves the node and clears the tap before base.ShiftPhase rebuilds the profile from
            // the new node position.
            _jumpUpNode.milestone += offset;
            _tappedZone = TapZone.UNDEFINED;
            base.ShiftPhase(offset);
        }

        #region string approach

        protected override PhaseInputProfile.TapScenario GetTapScenario()
        {
            return PhaseInputProfile.TapScenario.SimpleTap;
        }

        protected override float GetPerfectTap1Milestone()
        {
            // The perfect point sits half a width plus 1 before the node, so the tap area ends 1
            // unit short of takeoff. Example: a node at 200 with width 6 gives 196, an area from
            // 193 to 199.
            return _jumpUpNode.milestone - _penalties.jump_TapAreaWidth / 2 - 1f;
        }

        protected override float GetDistanceToPerfect1Tap()
        {
            // Applies the same offset to the live distance to the node, so this value is 0 at the
            // perfect point and positive before it.
            return _navigator.GetDistanceToNode(_jumpUpNode) - _penalties.jump_TapAreaWidth / 2 - 1f;
        }

        protected override float GetTap1AreaWidth()
        {
            return _penalties.jump_TapAreaWidth;
        }

        #endregion


        #region Events

        protected void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            // Outside the tutorial only the first input counts. Once a zone is stored, later
            // inputs return here.
            if(Env.play.exclusions.Has<Race_ExplainJump>() && msg.vehicle.IsPlayer()) 
                _tappedZone = Env.play.exclusions.Get<Race_ExplainJump>().onPerformInput(msg.zone, _tappedZone);
            else if(_tappedZone != TapZone.UNDEFINED)
                return;

            switch (msg.input)
            {
                case PhaseInput.SUCCESS:
                {
                    ReportDebugMessage($"SUCCESS");

                    // Keeps a zone the tutorial has already set; otherwise takes the zone from the
                    // message.
                    _tappedZone = _tappedZone == TapZone.UNDEFINED ? msg.zone : _tappedZone;
                    switch (_tappedZone)
                    {
                        case TapZone.EARLY: ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP); break;
                        case TapZone.PERFECT: ReportResultMessage(HUDMessages.MessageName.PERFECT_JUMP); break;
                        case TapZone.UNDEFINED:
                        case TapZone.LATE: ReportResultMessage(HUDMessages.MessageName.LATE_JUMP); break;
                        case TapZone.NORMAL1:
                        case TapZone.NORMAL2:
                        case TapZone.NORMAL3: ReportResultMessage(HUDMessages.MessageName.GOOD_JUMP); break;
                        default: break;
                    }

                    break;
                }
                case PhaseInput.MISS:
                {
                    ReportDebugMessage($"MISS");

                    // A missed tap counts as late, and a missed hold as early.
                    _tappedZone = TapZone.LATE;
                    ReportResultMessage(HUDMessages.MessageName.MISSED_JUMP);
                    break;
                }
                case PhaseInput.MISSHOLD:
                {
                    ReportDebugMessage($"MISSHOLD");

                    _tappedZone = TapZone.EARLY;
                    ReportResultMessage(HUDMessages.MessageName.EARLY_JUMP);
                    break;
                }
                default:
                    break;
            }
        }

        private void OnPilotPassingTapZone(Racing.Events.OnPilotPassingTapZone msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            if(Env.play.exclusions.Has<Race_ExplainJump>() && msg.vehicle.IsPlayer())     
                Env.play.exclusions.Get<Race_ExplainJump>().onPassingTapZone(msg.zone, _tappedZone);
        }

        private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            // Takeoff happens on passing the node whether or not a tap was made.
            if (msg.node.flags.Contains(PathFlag.JUMP_UP))
            {
                StuntUp();
            }
        }

        private void OnVehicleDummyLanded(Racing.Events.OnVehicleDummyLanded msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            // Multiplier on the current speed, where 1 means no change. Example: a speed of 30
            // with a 0.8 penalty brakes toward 24.
            float speedPenalty = 1;

            switch (_tappedZone)
            {
                case TapZone.EARLY:     speedPenalty = _penalties.jump_SpeedPenaly_EARLY; break;
                case TapZone.NORMAL1:
                case TapZone.NORMAL2:
                case TapZone.NORMAL3:   speedPenalty = _penalties.jump_SpeedPenaly_NORMAL; break;
                case TapZone.PERFECT:   speedPenalty = _penalties.jump_SpeedPenaly_PERFECT; break;
                case TapZone.LATE:      speedPenalty = _penalties.jump_SpeedPenaly_LATE; break;
                case TapZone.UNDEFINED: speedPenalty = _penalties.jump_SpeedPenaly_LATE; break;
                default: break;
            }

            // Race_NoPenaltyForPlayer cancels the penalty for the player only.
            if(msg.vehicle.IsPlayer() && Env.play.exclusions.Has<Race_NoPenaltyForPlayer>())
                speedPenalty = 1;

            if(speedPenalty != 1) 
                _vehiclePh.BreakToSpeed(_vehiclePh.GetSpeed() * speedPenalty, 10f);

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformJumpLanding()
            {
                vehicle = _vehicle,
                zone = _tappedZone,
                type = JumpType.SIMPLE,
            });

            // Ends the phase through the VehiclePhaser after the landing has been broadcast.
            RequestFinishPhase();
        }

  
        #endregion

        private void StuntUp()
        {
            _vehiclePh.angleXMaxClampVal = 100f;
            _vehiclePh.StuntUp();

            // The takeoff message carries the zone tapped so far, or UNDEFINED if there was none.
            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformJumpTakeoff()
            {
                vehicle = _vehicle,
                zone = _tappedZone,
                type = JumpType.SIMPLE,
            });

            if(Env.play.exclusions.Has<Race_ExplainJump>() && _vehicle.IsPlayer()) 
                Env.play.exclusions.Get<Race_ExplainJump>().onPhaseFinished();
        }
    }
}
