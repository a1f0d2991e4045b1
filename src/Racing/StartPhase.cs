/*
 * Runs a standing start. The countdown is timed from the arbiter's first countdown message, and
 * the tap zone comes from the time elapsed since then. The start happens on the arbiter's start
 * claim after a tap, on a tap more than 3 seconds in, or automatically once the LATE zone is
 * reached. Starting releases the clutch, presses the gas, broadcasts OnPilotPerformStart and adds
 * a WheelFrictionPenalty sized by the tapped zone. The Race_ExplainStart, Race_SkipGasControl,
 * Race_HandlePlayerStart, Race_DisableGasControl and Race_NoPenaltyForPlayer entries in
 * Env.play.exclusions change how the start is judged and reported.
 */
using UnityEngine;
using Game;

namespace Racing
{
    public class StartPhase : AbstractPhase
    {
        enum State { UNDEFINED, PRE_START, COUNTDOWN, STARTED }

        /// <summary>
        /// Becomes COUNTDOWN one second after the first countdown message, and STARTED in
        /// PerformStart.
        /// </summary>
        private State _state = State.PRE_START;
        private Vehicle _vehicle;
        private VehiclePh _vehiclePh;
        private VehicleHUD _startHud;
        private Arbiter _arbiter;
        private RacePenaltiesRef _penalties;

        /// <summary>
        /// Time.time of the first countdown message, where 0 means no countdown yet. It is reset to
        /// 0 on start so Update stops timing.
        /// </summary>
        private float _countdownStartTime;
        
        /// <summary>
        /// Zone the start is judged by. It stays UNDEFINED until a tap or an automatic start.
        /// </summary>
        private TapZone _tappedZone;
        /// <summary>
        /// Last zone seen in Update, used to broadcast only when the zone changes.
        /// </summary>
        private TapZone _currentZone;

        public override void Init(float startDistance)
        {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _startHud = GetComponent<VehicleHUD>();
            var raceSupervisor = UnityUtils.GetComponentInscene<RaceSupervisor>();
            _arbiter = raceSupervisor.arbiter;
            _penalties = raceSupervisor.raceCfg.penalties;

            if(IsHudAssigned())
            {
                _startHud.ResetStatusMessage();
                _startHud.ResetZoneIndicator();
            }

            base.Init(startDistance);
        }

        /// <summary>
        /// Only clears the countdown and the tap so the start can run again. Unlike the other
        /// phases, it does not move the start distance or refresh the profile.
        /// </summary>
        public override void ShiftPhase(float offset)
        {
            _countdownStartTime = 0;
            _tappedZone = TapZone.UNDEFINED;
        }

        /// <summary>
        /// A start called without arguments counts as tapped, not automatic.
        /// </summary>
        private void PerformStart()
        {
            PerformStart(false);
        }

        private void PerformStart(bool automaticStart)
        {
            // Clearing the countdown time stops Update from setting COUNTDOWN again.
            _countdownStartTime = 0;
            _state = State.STARTED;

            if(_vehicle.IsPlayer() && Env.play.exclusions.Has<Race_HandlePlayerStart>()) 
                LangUtils.InvokeEvent(Env.play.exclusions.Get<Race_HandlePlayerStart>().onPlayerTappedStart);

            _vehiclePh.SerrieClutch();
            _vehiclePh.GasPedalDown();
            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformStart()
            {
                vehicle = _vehicle,
                zone = _tappedZone,
                automaticStart = automaticStart,
            });

            var wfp = this.gameObject.AddComponent<WheelFrictionPenalty>();

            

            // UNDEFINED falls through to the default and keeps a coefficient of 1.
            var penalty = 1f;
            switch (_tappedZone)
            {
                case TapZone.EARLY:     penalty = _penalties.start_frictionPenalty_EARLY; break;
                case TapZone.NORMAL1:
                case TapZone.NORMAL2:   
                case TapZone.NORMAL3:   penalty = _penalties.start_frictionPenalty_NORMAL; break;
                case TapZone.PERFECT:   penalty = _penalties.start_frictionPenalty_PERFECT; break;
                case TapZone.LATE:      penalty = _penalties.start_frictionPenalty_LATE; break;
                default: break;
            }

            if(_vehicle.IsPlayer() && Env.play.exclusions.Has<Race_NoPenaltyForPlayer>())
                penalty = 1;

            wfp.FrictionCoef = penalty;
            wfp.SetDuration(_penalties.start_frictionPenalty_Duration);
            wfp.Apply();
        }

        protected override void Update()
        {
            base.Update();

            // Example: with the countdown stamped at time 10, the state becomes COUNTDOWN from
            // time 11 onward.
            if(_countdownStartTime > 0 && GetTimeSinceCountdown() > 1f)
            {
                _state = State.COUNTDOWN;
            }

            if(_state == State.COUNTDOWN)
            {
                var sinceCountdown = GetTimeSinceCountdown();
                // Zones are chosen by seconds elapsed since the first countdown message.
                var zone = _arbiter.GetZoneByTime(sinceCountdown, 0);
                
                if(_currentZone != zone)
                {
                    _currentZone = zone;

                    // Zone passes are broadcast only while nothing has been tapped.
                    if(_tappedZone == TapZone.UNDEFINED)
                    {
                        Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPassingTapZone()
                        {
                            vehicle = _vehicle, 
                            zone = _currentZone,
                        });
                    }

                    // Reaching LATE with no tap starts automatically, except for a player with
                    // Race_ExplainStart whose autoStartOnFail is off.
                    if(zone == TapZone.LATE && _tappedZone == TapZone.UNDEFINED) 
                    {
                        var super = Env.play.exclusions.Get<Race_ExplainStart>();
                        if(super != null && _vehicle.IsPlayer())
                        {
                            super.onPlayerFailStart();
                            if(super.autoStartOnFail)
                            {
                                _tappedZone = _currentZone;

                                ReportPlayerStartResult();
                                PerformStart();
                            }
                        }
                        else
                        {
                            // AI vehicles, and players without Race_ExplainStart, start
                            // automatically as LATE with automaticStart set.
                            _tappedZone = _currentZone;

                            ReportPlayerStartResult();
                            PerformStart(true);
                        }
                    }
                }
            }
        }

        private void ReportPlayerStartResult()
        {
            // Early and late starts also set beNice on the opponent's ChallengerAI.
            switch (_tappedZone)
            {
                case TapZone.EARLY:
                {
                    ReportResultMessage(HUDMessages.MessageName.WHEELSPIN_START);
                    _arbiter.GetOpponent().GetComponent<ChallengerAI>().beNice = true;    
                    break;
                }
                case TapZone.PERFECT: ReportResultMessage(HUDMessages.MessageName.PERFECT_START); break;
                case TapZone.UNDEFINED:
                case TapZone.LATE: 
                {
                    ReportResultMessage(HUDMessages.MessageName.SLOW_START);     
                    _arbiter.GetOpponent().GetComponent<ChallengerAI>().beNice = true;
                    break;
                }
                case TapZone.NORMAL1:
                case TapZone.NORMAL2:
                case TapZone.NORMAL3: ReportResultMessage(HUDMessages.MessageName.GOOD_START); break;
                default: break;
            }
        }

        #region Events

        private void OnArbiterClaimStartForVehicle(Racing.Events.OnArbiterClaimStartForVehicle msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            if(Env.play.exclusions.Has<Race_SkipGasControl>())
            {
                Env.play.exclusions.Get<Race_SkipGasControl>().onBikerStarted();
                _tappedZone = TapZone.PERFECT;
            }

            // Starts only when a zone was stored earlier, either by a tap or by
            // Race_SkipGasControl.
            if(_tappedZone != TapZone.UNDEFINED)
                PerformStart();
        }

        private void OnPilotPerformStart(Racing.Events.OnPilotPerformStart msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            if(!IsHudAssigned())
                return;

            _startHud.ResetStatusMessage();
            _startHud.ResetZoneIndicator();
        }

        private void OnArbiterClaimCountdownForVehicle(Racing.Events.OnArbiterClaimCountdownForVehicle msg)
        {
            if(msg.vehicle != _vehicle)
                return;

            // Only the first countdown message sets the time, so later counts do not restart the
            // timer.
            if(_countdownStartTime == 0)
                _countdownStartTime = Time.time;

            if(Env.play.exclusions.Has<Race_ExplainStart>() && msg.vehicle.IsPlayer()) 
                Env.play.exclusions.Get<Race_ExplainStart>().onPlayerCountdown(msg.count);
 
        }

        private float GetTimeSinceCountdown()
        {
            return Time.time - _countdownStartTime;
        }

        private void OnPilotPerformGasControll(Racing.Events.OnPilotPerformGasControll msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            // Only the first gas press is judged.
            if(_tappedZone != TapZone.UNDEFINED)
                return;

            if(Env.play.exclusions.Has<Race_DisableGasControl>() && msg.vehicle.IsPlayer())
                return;

            if(_state == State.COUNTDOWN)
            {
                var exp = Env.play.exclusions.Get<Race_ExplainStart>();
                if(exp != null && msg.vehicle.IsPlayer()) 
                {
                    // The tutorial maps the timed zone to the stored one. Unless ignoreCountdown
                    // is set, a tap under 3 seconds in is kept, and the start waits for
                    // OnArbiterClaimStartForVehicle.
                    _tappedZone = exp.onPlayerTapped(_arbiter.GetZoneByTime(GetTimeSinceCountdown(), 0));

                    if(!exp.ignoreCountdown && GetTimeSinceCountdown() < 3) 
                        return;
                    
                    Env.play.exclusions.Get<Race_ExplainStart>().onPlayerGasStarted();

                    ReportPlayerStartResult();
                    PerformStart();
                }
                else
                {
                    // The result is shown at once. Example: a tap 2.5 seconds in stores its zone
                    // and waits for the arbiter's claim, while a tap after 3 seconds starts
                    // immediately.
                    _tappedZone = _arbiter.GetZoneByTime(GetTimeSinceCountdown(), 0);
                   
                    ReportPlayerStartResult();
                    if(GetTimeSinceCountdown() > 3f)
                    {
                        _tappedZone = _arbiter.GetZoneByTime(GetTimeSinceCountdown(), 0);
                        PerformStart();
                    }
                }
            }
        }


        #endregion
    }

}
