/*
 * Runs a two-vehicle step-up contest over a fixed number of attempts, driven by global messages.
 * When the race is initialized it claims a ready check; when the intro camera finishes, both
 * vehicles get a shared countdown that Update ticks down once per configured period and, at zero,
 * starts both. When the player finishes an attempt that is not the last, the screen fades, the
 * supervisor is reinitialized and a new ready check and countdown follow, while the last attempt
 * finishes the race. Landing messages record jump heights, which feed the HUD's best-score and
 * per-attempt displays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Racing.Events;
using Zenmetor.Localization;

namespace Racing
{
    public class ArbiterStepUp : ArbiterBase
    {
        private enum State { UNDEFINED, PLAYER_MOVE, OPPONENT_MOVE }

        [SerializeField]
        private int _attemptsCount = 2;

        /// <summary>
        /// Attempts count from 1; FinishAttempt raises this, and landing heights for the current
        /// attempt are read at index _currentAttempt - 1.
        /// </summary>
        private int _currentAttempt = 1;

        private State _state = State.UNDEFINED;

        private ArbiterRules _rules;
        private RaceSupervisor _raceSvr;
        private Game.StaticEventRef _config;

        /// Timekeeping ///
        private RaceState _raceState;
        /// <summary>
        /// _countdown steps down from 3; _countdownTimer holds the seconds left in the current
        /// step.
        /// </summary>
        private int _countdown;
        private float _countdownTimer;
        private bool _countdownStarted;

        private bool _playerStarted;
        private bool _opponentStarted;
        private float _playerStartTime;
        private float _raceTime;

        private Vehicle _player;
        private Vehicle _opponent;        
            
        /// <summary>
        /// Best heights over all attempts; UpdateHud colors them, and a tie favors the player.
        /// </summary>
        private float _playerHighestJump = 0f;
        private float _opponentHighestJump = 0f;

        private Vehicle _leader;
        private Vehicle _looser;

        private List<Vehicle> _disqualified = new List<Vehicle>();
        private List<Vehicle> _finished = new List<Vehicle>();
        private List<Vehicle> _vehicles = new List<Vehicle>();

        private List<float> _playerHeights = new List<float>();
        private List<float> _opponentHeights = new List<float>();

        private Dictionary<Vehicle, float> _vehilceTime = new Dictionary<Vehicle, float>();
        private float _timeSinceCountDown;

        void Awake()
        {
            // The race config read here supplies the countdown period and the zone sizes used by
            // GetZoneByTime and GetZoneByPrecission.
            _raceSvr = UnityUtils.GetComponentInscene<RaceSupervisor>();
            _config = _raceSvr.raceCfg;
        }

        public override void Configure(ArbiterRules rules)
        {
            _rules = rules;
        }

        public override ArbiterRules GetRules()
        {
            return _rules;
        }

        /// <summary>
        /// The player vehicle is remembered and any other vehicle becomes the opponent, so with
        /// several non-players the last one registered is kept.
        /// </summary>
        public override void RegisterPilot(Vehicle vehicle)
        {
            _vehicles.Add(vehicle);

            if (vehicle.IsPlayer())
            {
                _player = vehicle;
            }
            else
            {
                _opponent = vehicle;
            }            
        }

        protected void OnRaceInitialized(Events.OnRaceInitialized msg)
        {
            StartReadyCheck(false);
        }

        protected void OnPilotPerformStart(OnPilotPerformStart msg)
        {
            if (Game.TapZone.EARLY == msg.zone)
            {
            }            
        }

        /// <summary>
        /// A crash leads to disqualification only when the rules list it; the broadcast message is
        /// the type that OnPilotDisqualified takes.
        /// </summary>
        protected void OnPilotPerformCrash(OnPilotPerformCrash msg)
        {
            if (_rules.vehicleDisqualifyConditions.Has(ArbiterRules.VehicleDisqualifyCondition.OnVehicleCrashFinished))
            {
				Messager.BroadcastGlobalMessage(new OnPilotDisqualified(){ vehicle = msg.vehicle });     
            }
        }

        /// <summary>
        /// Every disqualification is recorded, but only a player disqualification can end the race
        /// here, and only if the finish rules include it.
        /// </summary>
        protected void OnPilotDisqualified(OnPilotDisqualified msg)
        {
            _disqualified.Add(msg.vehicle);

            if (msg.vehicle.IsPlayer())
            {
                if (_rules.raceFinishConditions.Has(ArbiterRules.RaceFinishConditions.OnPlayerVehicleDisqualified))
                {
                    FinishRace();
                }
            }
        }

        /// <summary>
        /// Waits delay seconds, or a single frame when delay is zero or negative, then runs action
        /// if one was given.
        /// </summary>
        IEnumerator DelayedActionCoroutine(System.Action action, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return null;
            }

            if (action != null)
            {
                action();
            }

        }

        /// <summary>
        /// Only the player's finish decides between another attempt and the end of the race; an
        /// opponent finish is reported only as a finished attempt. On a non-last attempt the screen
        /// fades to black over 2 s, and 2 s later it fades back in and FinishAttempt starts the
        /// next try.
        /// </summary>
        protected void OnVehicleNavPerformFinish(OnVehicleNavPerformFinish msg)
        {
            if (msg.vehicle.IsPlayer())
            {
                if (!IsLastAttempt())
                {                    
                    UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1f, 2f, true);

                    StartCoroutine(DelayedActionCoroutine(delegate
                        {                            
                            UIManager.CameraEffects.SetBaseColor(Color.black).Fade(0f, 2f, true);

                            FinishAttempt();
                           
                        }, 2f));

					Messager.BroadcastGlobalMessage(new OnPilotPerformFinishAttempt(){ vehicle = msg.vehicle });                                          
                }
                else
                {                    
					Messager.BroadcastGlobalMessage(new OnPilotPerformFinishing(){ vehicle = msg.vehicle });
                    FinishRace(); 
                }
            }
            else
            {
				Messager.BroadcastGlobalMessage(new OnPilotPerformFinishAttempt(){ vehicle = msg.vehicle });
            }
        }

        bool IsLastAttempt()
        {
            return _currentAttempt == _attemptsCount;
        }

        /// <summary>
        /// Advances the attempt, clears both start flags, reinitializes the race and claims a
        /// restart ready check; both countdowns begin 2 s later.
        /// </summary>
        void FinishAttempt()
        {
            _currentAttempt++;

            _playerStarted = false;
            _opponentStarted = false;

            _raceSvr.Reinit();

            StartReadyCheck(true);

            StartCoroutine(DelayedActionCoroutine(delegate {
                StartOpponentCountdown();
                StartPlayerCountdown();
            }, 2f));
        }

        protected void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
        {
            _finished.Add(msg.vehicle);
            // Dictionary.Add throws if the same vehicle finishes twice.
            _vehilceTime.Add(msg.vehicle, _raceTime);
        }

        void StartReadyCheck(bool isRestart)
        {
            _state = State.UNDEFINED;

            _raceState = RaceState.READYCHECK;           
            Messager.BroadcastGlobalMessage(new OnArbiterClaimReadyCheck() { isRestart = isRestart });
        }

        /// <summary>
        /// Only the player's countdown sets the race state to COUNTINGDOWN. Both starters reset the
        /// same counter and timer, so calling them back to back restarts one shared countdown
        /// rather than running two.
        /// </summary>
        void StartPlayerCountdown()
        {
            _playerStarted = true;

            _raceState = RaceState.COUNTINGDOWN;           
            StartCountdown();
            Messager.BroadcastGlobalMessage(new OnArbiterClaimCountdownForVehicle() {vehicle = _player, count = _countdown });           
        }

        void StartOpponentCountdown()
        {            
            StartCountdown();
			Messager.BroadcastGlobalMessage(new OnArbiterClaimCountdownForVehicle() { vehicle = _opponent, count = _countdown });            
        }

        void StartPlayer()
        {            
            _playerStartTime = Time.time;           
            _playerStarted = true;
			Messager.BroadcastGlobalMessage(new OnArbiterClaimStartForVehicle() { vehicle = _player });            
        }


        void StartOpponent()
        {            
            _opponentStarted = true;
			Messager.BroadcastGlobalMessage(new OnArbiterClaimStartForVehicle() { vehicle = _opponent });           
        }

        void FinishRace()
        {
            _raceState = RaceState.FINISHED;            
			Messager.BroadcastGlobalMessage(new OnArbiterClaimFinish());
        }

        /// <summary>
        /// Three steps of countDownPeriodMs each; 1000 ms gives 1 s per step and 3 s in total.
        /// </summary>
        void StartCountdown()
        {
            _countdownStarted = true;
            _countdown = 3;
            _countdownTimer = _config.rules.countDownPeriodMs / 1000.0f;
        }

        void UpdateHud()
        {            
            UIManager.HUDManager.ShowInfoParametersName(Zenmetor.Localization.Strings.GetParticularString("HUD best score label", "Best"));

            // The player is shown green on a tie; the opponent only when strictly higher.
            UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Player, 
            _playerHighestJump >= _opponentHighestJump ? Color.green : Color.red,            
            string.Format("{0:0.00}", _playerHighestJump)
            
            );
            UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Opponent, _opponentHighestJump > _playerHighestJump ? Color.green : Color.red,
            string.Format("{0:0.00}", _opponentHighestJump));
        }

        /// <summary>
        /// The HUD is refreshed every frame, whether or not a countdown is running.
        /// </summary>
        void Update()
        {            
            UpdateHud();           

            if (_countdownStarted)
            {
                _countdownTimer -= Time.deltaTime;
                // When a step expires, the count drops and both vehicles are told the new value;
                // at 0 the opponent starts, then the player, and the countdown stops. From 3, the
                // starts happen at the third expiry.
                if (_countdownTimer <= 0.0f)
                {
                    _countdown--;
                    _countdownTimer = _config.rules.countDownPeriodMs/1000.0f;
                    Messager.BroadcastGlobalMessage(new OnArbiterClaimCountdownForVehicle() { vehicle = _opponent, count = _countdown });
                    Messager.BroadcastGlobalMessage(new OnArbiterClaimCountdownForVehicle() { vehicle = _player, count = _countdown });

                    if (_countdown == 0)
                    {
                        StartOpponent();
                        StartPlayer();

                        _countdownStarted = false;
                    }
                }

                _timeSinceCountDown += Time.deltaTime;
            }
        }

        public override float GetPilotProgress(Vehicle vehicle)
        {
            return vehicle.GetTrackProgress();
        }

        public override Vehicle GetPlayer()
        {
            return _player;            
        }

        public override Vehicle GetOpponent()
        {
            return _opponent;
        }

        /// <summary>
        /// The first vehicle to finish wins; if nobody has finished, the opponent is returned.
        /// </summary>
        Vehicle GetWinner()
        {
            if (_finished.Count > 0)
            {
                return _finished[0];
            }

            return _opponent;
        }

        /// <summary>
        /// Classifies a tap time against windows built around the countdown length, with the first
        /// normal window ending exactly at that length. With a 1000 ms period, zone time 0.5 and
        /// ratios n1 20, perfect 20, n2 20, late 40: up to 2.9 is EARLY, then NORMAL3 to 3.0,
        /// PERFECT to 3.1, NORMAL3 to 3.2, LATE to 3.4. Anything later stays UNDEFINED.
        /// </summary>
        public override Game.TapZone GetZoneByTime(float time, float perfectZoneBoost)
        {
            Game.TapZone zone = Game.TapZone.UNDEFINED;

            float zonesize = _config.startPrecission.time; // s
            float n1ratio = _config.startPrecission.normal1Ratio;
            float perfectratio = _config.startPrecission.perfectRatio;
            float n2ratio = _config.startPrecission.normal2Ratio;
            float lateratio = _config.startPrecission.lateRatio;

            float n1dt = zonesize * (n1ratio / 100.0f);
            float perfectdt = zonesize * (perfectratio / 100.0f);
            float n2dt = zonesize * (n2ratio / 100.0f);
            float latedt = zonesize * (lateratio / 100.0f);

            float total = _config.rules.countDownPeriodMs / 1000.0f * 3f;

            float earlyThreshold = total - n1dt;

            float n1bound = earlyThreshold;
            float n1boundthreshold = n1bound + n1dt;

            float perfectbound = n1boundthreshold;
            float perfectboundthreshold = perfectbound + perfectdt;

            float n2bound = perfectboundthreshold;
            float n2boundthreshold = n2bound + n2dt;

            float latebound = n2boundthreshold;
            float latetreshold = latebound + latedt;


            float t = time;

            if (t <= earlyThreshold)            
            {                
                zone = Game.TapZone.EARLY;
            }
            else if (t <= n1boundthreshold)
            {                
                zone = Game.TapZone.NORMAL3;
            }
            else if (t <= perfectboundthreshold)
            {                
                zone = Game.TapZone.PERFECT;
            }
            else if (t <= n2boundthreshold)
            {
                zone = Game.TapZone.NORMAL3;
            }
            else if (t <= latetreshold)
            {                
                zone = Game.TapZone.LATE;
            }

            return zone;
        }

        /// <summary>
        /// Lays the five zones end to end from -1, each ratio/100*2 long, so ratios summing to 100
        /// cover -1..1. A boost widens PERFECT by boost/100*2 (capped at 2) and takes half of that
        /// widening from each neighboring normal zone, spilling into EARLY or LATE once a normal
        /// zone is used up. With all ratios 20 and boost 10: EARLY -1..-0.6, NORMAL3 to -0.3,
        /// PERFECT to 0.3, NORMAL3 to 0.6, LATE to 1.0. Values past the end are UNDEFINED.
        /// </summary>
        public override Game.TapZone GetZoneByPrecission(float precission, float perfectZoneBoost)
        {
            Game.TapZone zone = Game.TapZone.UNDEFINED;

            // The precision is negated before placement, so a positive precision lands toward the
            // EARLY end of the scale.
            var p = -precission;

            float early_len = _config.precission.earlyRatio / 100f * 2f;
            float normal_len = _config.precission.normal1Ratio / 100f * 2f;
            float perfect_len = _config.precission.perfectRatio / 100f * 2f;
            float normal2_len = _config.precission.normal2Ratio / 100f * 2f;
            float late_len = _config.precission.lateRatio / 100f * 2f;

            if (perfectZoneBoost > 0f)
            {
                perfect_len += perfectZoneBoost / 100f * 2f;
                if (perfect_len > 2f) 
                {
                    perfect_len = 2f;
                }

                float deltaPerfect = (perfectZoneBoost / 2f / 100f * 2f);

                if (deltaPerfect > normal_len)
                {
                    float remain = deltaPerfect - normal_len;
                    normal_len = 0f;
                    early_len = (remain > early_len) ? 0f : early_len - remain;
                }
                else
                {
                    normal_len -= deltaPerfect;
                }

                if (deltaPerfect > normal2_len)
                {
                    float remain = deltaPerfect - normal2_len;
                    normal2_len = 0f;
                    late_len = (remain > late_len) ? 0f : late_len - remain;
                }
                else
                {
                    normal2_len -= deltaPerfect;
                }
            }

            float early_bound = -1f;
            float normal_bound = early_bound + early_len;
            float perfect_bound = normal_bound + normal_len;
            float normal2_bound = perfect_bound + perfect_len;
            float late_bound = normal2_bound + normal2_len;

            if (p <= early_bound + early_len)
            {
                zone = Game.TapZone.EARLY;   
            }
            else if (p <= normal_bound + normal_len)
            {
                zone = Game.TapZone.NORMAL3;                
            }
            else if (p <= perfect_bound + perfect_len)
            {
                zone = Game.TapZone.PERFECT;
            }
            else if (p <= normal2_bound + normal2_len)
            {
                zone = Game.TapZone.NORMAL3;
            }
            else if (p <= late_bound + late_len)
            {
                zone = Game.TapZone.LATE;
            }

            return zone;
        }
        

        /// <summary>
        /// Returns 0 for a vehicle with no recorded finish, because TryGetValue leaves the default
        /// value.
        /// </summary>
        public override float GetVehicleRaceTime(Vehicle vehicle)
        {
            float t = 0f;
            _vehilceTime.TryGetValue(vehicle, out t);
            return t;       
        }

        /// <summary>
        /// The intro camera's end starts the first attempt's countdown; later attempts get theirs
        /// from FinishAttempt.
        /// </summary>
        protected void OnRaceIntroCameraFinished(OnRaceIntroCameraFinished body)
        {            
            StartPlayerCountdown();
            StartOpponentCountdown();
        }

        public override Vehicle GetLeader()
        {
            return _leader;
        }

        /// <summary>
        /// Updates the landing vehicle's best height and appends to its list, then shows each
        /// side's height for the current attempt, or 0 if that side has no entry at that index yet.
        /// The index _currentAttempt - 1 matches the attempt only when each vehicle lands once per
        /// attempt; on attempt 2 it shows each list's second entry.
        /// </summary>
        private void OnPilotPerformStepUpLanding(OnPilotPerformStepUpLanding msg)
        {
            List<float> heights = _opponentHeights;

            if (msg.vehicle.IsPlayer())
            {
                if (msg.jumpHeight > _playerHighestJump)
                {
                    _playerHighestJump = msg.jumpHeight;
                }
                heights = _playerHeights;
            }
            else
            {
                if (msg.jumpHeight > _opponentHighestJump)
                {
                    _opponentHighestJump = msg.jumpHeight;
                }                
            }

            heights.Add(msg.jumpHeight);

            float p = 0;

            if (_playerHeights.Count > _currentAttempt - 1)
            {
                p = _playerHeights[_currentAttempt -1];
            }

            float o = 0;

            if (_opponentHeights.Count > _currentAttempt - 1)
            {
                o = _opponentHeights[_currentAttempt -1];
            }

            UIManager.HUDManager.ShowInfo(HUDTopPlate.WhosData.Player, _currentAttempt - 1, string.Format("{0:0.00}", p));
            UIManager.HUDManager.ShowInfo(HUDTopPlate.WhosData.Opponent, _currentAttempt - 1, string.Format("{0:0.00}", o));
        }

        /// <summary>
        /// Returns the heights as a new array in landing order; any non-player vehicle gets the
        /// opponent's list.
        /// </summary>
        public override float[] GetJumpHeightsForVehicle(Vehicle vehicle)
        {
            List<float> heights = _opponentHeights;

            if (vehicle.IsPlayer())
            {                
                heights = _playerHeights;
            }

            return heights.ToArray();
        }

        public override int GetAttemptsCount()
        {
            return _attemptsCount;
        }
    }
}
