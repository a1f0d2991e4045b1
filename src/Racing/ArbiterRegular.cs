using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Racing.Events;
using Game;

namespace Racing
{
	/// <summary>
	/// Referee of the one-run modes (Motocross, Speed and Style, Freestyle): a ready check when the
	/// race is set up, a countdown of three periods after the intro camera, then both vehicles go.
	/// It times the laps and the race, follows the leader by track progress and records the
	/// finishers in order; the race ends when the player finishes or is disqualified. The
	/// tutorials' hooks hear of the countdown, the start and the player's crossing of the line.
	/// </summary>
	public class ArbiterRegular : ArbiterBase
	{
		private const float RESTART_COUNTDOWN_DELAY = 2f;

		private ArbiterRules _rules;
		private RaceSupervisor _raceSvr;
		private StaticEventRef _config;

		private RaceState _raceState = RaceState.UNDEFINED;
		private readonly List<Vehicle> _vehicles = new List<Vehicle>();
		private Vehicle _player;
		private Vehicle _opponent;
		private Vehicle _leader;

		private bool _countdownStarted;
		private int _countdown;
		private float _countdownTimer;
		private float _startTime;

		private readonly List<Vehicle> _finished = new List<Vehicle>();
		private readonly List<Vehicle> _disqualified = new List<Vehicle>();
		private readonly Dictionary<Vehicle, float> _raceTimes = new Dictionary<Vehicle, float>();
		private readonly Dictionary<Vehicle, List<float>> _lapTimes = new Dictionary<Vehicle, List<float>>();
		private readonly Dictionary<Vehicle, float> _lapStart = new Dictionary<Vehicle, float>();

		private void Awake()
		{
			_raceSvr = UnityUtils.GetComponentInscene<RaceSupervisor>();
			_config = _raceSvr != null ? _raceSvr.raceCfg : null;
		}

		public override void Configure(ArbiterRules rules)
		{
			_rules = rules;
		}

		public override ArbiterRules GetRules()
		{
			return _rules;
		}

		public override void RegisterPilot(Vehicle vehicle)
		{
			_vehicles.Add(vehicle);
			_lapTimes[vehicle] = new List<float>();

			if (vehicle.IsPlayer())
			{
				_player = vehicle;
			}
			else
			{
				_opponent = vehicle;
			}
		}

		public override Vehicle GetPlayer()
		{
			return _player;
		}

		public override Vehicle GetOpponent()
		{
			return _opponent;
		}

		public override float GetPilotProgress(Vehicle vehicle)
		{
			return vehicle.GetTrackProgress();
		}

		public override Vehicle GetLeader()
		{
			return _leader;
		}

		public override int GetAttemptsCount()
		{
			return 1;
		}

		public override float[] GetJumpHeightsForVehicle(Vehicle vehicle)
		{
			VehicleMemory memory = vehicle.GetComponent<VehicleMemory>();
			return memory != null ? memory.jumpAttempts.ToArray() : new float[0];
		}

		/// <summary>
		/// The laps done; for a vehicle still racing, the laps left follow, sharing evenly the rest
		/// of its estimated race time (see GetVehicleRaceTime), so that every vehicle has as many.
		/// </summary>
		public override float[] GetLapTimesForVehicle(Vehicle vehicle)
		{
			List<float> laps;
			if (!_lapTimes.TryGetValue(vehicle, out laps))
			{
				return new float[0];
			}

			List<float> result = new List<float>(laps);
			VehicleNavigator navigator = vehicle.GetComponent<VehicleNavigator>();
			int left = navigator != null ? navigator.GetLapsCount() - laps.Count : 0;
			if (left > 0 && !_raceTimes.ContainsKey(vehicle) && (_raceState == RaceState.STARTED || _raceState == RaceState.FINISHED))
			{
				float done = 0f;
				foreach (float lap in laps)
				{
					done += lap;
				}

				float rest = Mathf.Max(0f, GetVehicleRaceTime(vehicle) - done) / left;
				for (int i = 0; i < left; ++i)
				{
					result.Add(rest);
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// A finisher's time from the start to its finish. For a vehicle still racing it is the
		/// time so far plus the rest of the race at its current speed (at least 1 m/s); 0 before the
		/// start.
		/// </summary>
		public override float GetVehicleRaceTime(Vehicle vehicle)
		{
			float time;
			if (_raceTimes.TryGetValue(vehicle, out time))
			{
				return time;
			}

			if (_raceState != RaceState.STARTED && _raceState != RaceState.FINISHED)
			{
				return 0f;
			}

			float elapsed = Time.time - _startTime;
			VehicleNavigator navigator = vehicle.GetComponent<VehicleNavigator>();
			VehiclePh ph = vehicle.GetComponent<VehiclePh>();
			if (navigator == null || ph == null)
			{
				return elapsed;
			}

			float remaining = Mathf.Max(0f, navigator.GetLapLength() * navigator.GetLapsCount() - navigator.GetDistanceTraveled());
			return elapsed + remaining / Mathf.Max(ph.GetSpeed(), 1f);
		}

		/// <summary>
		/// The first vehicle to finish; while nobody has finished, the leader that is still in the
		/// race.
		/// </summary>
		public Vehicle GetWinner()
		{
			foreach (Vehicle vehicle in _finished)
			{
				if (!_disqualified.Contains(vehicle))
				{
					return vehicle;
				}
			}

			if (_leader != null && !_disqualified.Contains(_leader))
			{
				return _leader;
			}

			foreach (Vehicle vehicle in _vehicles)
			{
				if (!_disqualified.Contains(vehicle))
				{
					return vehicle;
				}
			}

			return _opponent;
		}

		public override TapZone GetZoneByTime(float time, float perfectZoneBoost)
		{
			if (_config == null)
			{
				return TapZone.UNDEFINED;
			}

			StartPrecisionRef precision = _config.startPrecission;
			float zone = precision.time;
			float n1 = zone * precision.normal1Ratio / 100f;
			float perfect = zone * (precision.perfectRatio + perfectZoneBoost) / 100f;
			float n2 = zone * precision.normal2Ratio / 100f;
			float late = zone * precision.lateRatio / 100f;

			// The countdown lasts three periods; the first normal band ends where it ends.
			float goTime = _config.rules.countDownPeriodMs / 1000f * 3f;
			float bound = goTime - n1;

			if (time <= bound) return TapZone.EARLY;
			bound += n1;
			if (time <= bound) return TapZone.NORMAL3;
			bound += perfect;
			if (time <= bound) return TapZone.PERFECT;
			bound += n2;
			if (time <= bound) return TapZone.NORMAL3;
			bound += late;
			if (time <= bound) return TapZone.LATE;
			return TapZone.UNDEFINED;
		}

		public override TapZone GetZoneByPrecission(float precission, float perfectZoneBoost)
		{
			if (_config == null)
			{
				return TapZone.UNDEFINED;
			}

			RacePrecissionRef ratios = _config.precission;
			float early = ratios.earlyRatio / 100f * 2f;
			float normal1 = ratios.normal1Ratio / 100f * 2f;
			float perfect = ratios.perfectRatio / 100f * 2f;
			float normal2 = ratios.normal2Ratio / 100f * 2f;
			float late = ratios.lateRatio / 100f * 2f;

			// The boost widens perfect and takes half of the extra from each side, from the normal
			// band first, then from early or late.
			if (perfectZoneBoost > 0f)
			{
				float extra = Mathf.Min(perfectZoneBoost / 100f * 2f, 2f - perfect);
				perfect += extra;
				float half = extra / 2f;
				float fromNormal1 = Mathf.Min(half, normal1);
				normal1 -= fromNormal1;
				early = Mathf.Max(0f, early - (half - fromNormal1));
				float fromNormal2 = Mathf.Min(half, normal2);
				normal2 -= fromNormal2;
				late = Mathf.Max(0f, late - (half - fromNormal2));
			}

			// Precision runs from 1 at the zone's start to -1 at its end.
			float p = -precission;
			float bound = -1f + early;
			if (p <= bound) return TapZone.EARLY;
			bound += normal1;
			if (p <= bound) return TapZone.NORMAL3;
			bound += perfect;
			if (p <= bound) return TapZone.PERFECT;
			bound += normal2;
			if (p <= bound) return TapZone.NORMAL3;
			bound += late;
			if (p <= bound) return TapZone.LATE;
			return TapZone.UNDEFINED;
		}

		public override void Respawn()
		{
			ResetRace();
			base.Respawn();
			StartCoroutine(DelayedCountdown(RESTART_COUNTDOWN_DELAY));
		}

		private void ResetRace()
		{
			_raceState = RaceState.READYCHECK;
			_countdownStarted = false;
			_leader = null;
			_finished.Clear();
			_disqualified.Clear();
			_raceTimes.Clear();
			foreach (Vehicle vehicle in _vehicles)
			{
				_lapTimes[vehicle] = new List<float>();
			}
		}

		private IEnumerator DelayedCountdown(float delay)
		{
			yield return new WaitForSeconds(delay);
			StartCountdown();
		}

		private void StartCountdown()
		{
			_raceState = RaceState.COUNTINGDOWN;
			_countdownStarted = true;
			_countdown = 3;
			_countdownTimer = GetCountdownPeriod();
			ClaimCountdown();
			if (Env.play.exclusions.Has<Race_SkipGasControl>())
			{
				Env.play.exclusions.Get<Race_SkipGasControl>().onCountDownStarted();
			}
		}

		private float GetCountdownPeriod()
		{
			return _config != null ? _config.rules.countDownPeriodMs / 1000f : 1f;
		}

		private void ClaimCountdown()
		{
			foreach (Vehicle vehicle in _vehicles)
			{
				Messager.BroadcastGlobalMessage(new OnArbiterClaimCountdownForVehicle { vehicle = vehicle, count = _countdown });
			}
		}

		private void StartRace()
		{
			_raceState = RaceState.STARTED;
			_startTime = Time.time;
			foreach (Vehicle vehicle in _vehicles)
			{
				_lapStart[vehicle] = _startTime;
			}

			// The opponent goes first, on the same frame as the player.
			if (_opponent != null)
			{
				Messager.BroadcastGlobalMessage(new OnArbiterClaimStartForVehicle { vehicle = _opponent });
			}
			if (_player != null)
			{
				Messager.BroadcastGlobalMessage(new OnArbiterClaimStartForVehicle { vehicle = _player });
			}

			Race_HandleStart handleStart = Env.play.GetExclusion<Race_HandleStart>();
			if (handleStart != null)
			{
				handleStart.onRaceStarted();
			}
			if (Env.play.exclusions.Has<Race_ExplainStart>())
			{
				Env.play.exclusions.Get<Race_ExplainStart>().onRaceStarted();
			}
			if (Env.play.exclusions.Has<Race_SkipGasControl>())
			{
				Env.play.exclusions.Get<Race_SkipGasControl>().onRaceStart();
			}
		}

		private void FinishRace()
		{
			if (_raceState == RaceState.FINISHED)
			{
				return;
			}

			_raceState = RaceState.FINISHED;
			Messager.BroadcastGlobalMessage(new OnArbiterClaimFinish());
		}

		private void Update()
		{
			if (_countdownStarted)
			{
				_countdownTimer -= Time.deltaTime;
				if (_countdownTimer <= 0f)
				{
					_countdown--;
					_countdownTimer = GetCountdownPeriod();
					ClaimCountdown();
					if (_countdown == 0)
					{
						_countdownStarted = false;
						StartRace();
					}
				}
			}

			if (_raceState == RaceState.STARTED)
			{
				UpdateLeader();
			}
		}

		/// <summary>
		/// Finishers lead in their finishing order; otherwise the furthest vehicle still in the race
		/// leads. A change is announced.
		/// </summary>
		private void UpdateLeader()
		{
			Vehicle leader = _finished.Count > 0 ? _finished[0] : null;
			if (leader == null)
			{
				float best = float.MinValue;
				foreach (Vehicle vehicle in _vehicles)
				{
					if (_disqualified.Contains(vehicle))
					{
						continue;
					}

					float progress = GetPilotProgress(vehicle);
					if (progress > best)
					{
						best = progress;
						leader = vehicle;
					}
				}
			}

			if (leader != null && leader != _leader)
			{
				_leader = leader;
				Messager.BroadcastGlobalMessage(new OnArbiterClaimLeaderChange { leader = leader });
			}
		}

		#region Events

		private void OnRaceInitialized(OnRaceInitialized msg)
		{
			_raceState = RaceState.READYCHECK;
			Messager.BroadcastGlobalMessage(new OnArbiterClaimReadyCheck { isRestart = false });
		}

		private void OnRaceIntroCameraFinished(OnRaceIntroCameraFinished msg)
		{
			if (_raceState == RaceState.READYCHECK)
			{
				StartCountdown();
			}
		}

		private void OnVehicleNavPassedTrajectoryNode(OnVehicleNavPassedTrajectoryNode msg)
		{
			// Laps are timed after the race is decided too, for the vehicles still finishing.
			if ((_raceState != RaceState.STARTED && _raceState != RaceState.FINISHED) || !msg.node.HasFlag(PathFlag.FINISH) || !_lapTimes.ContainsKey(msg.vehicle))
			{
				return;
			}

			float now = Time.time;
			float lapStart;
			_lapStart.TryGetValue(msg.vehicle, out lapStart);
			_lapTimes[msg.vehicle].Add(now - lapStart);
			_lapStart[msg.vehicle] = now;
		}

		private void OnVehicleNavPerformFinish(OnVehicleNavPerformFinish msg)
		{
			if (_finished.Contains(msg.vehicle) || _disqualified.Contains(msg.vehicle))
			{
				return;
			}

			_finished.Add(msg.vehicle);
			_raceTimes[msg.vehicle] = Time.time - _startTime;
			Messager.BroadcastGlobalMessage(new OnPilotPerformFinishing { vehicle = msg.vehicle });

			Race_HandleCrossFinishLine crossFinishLine = Env.play.GetExclusion<Race_HandleCrossFinishLine>();
			if (msg.vehicle.IsPlayer() && crossFinishLine != null)
			{
				crossFinishLine.onCrossFinishLine();
			}

			if (msg.vehicle.IsPlayer() && _rules.raceFinishConditions.Has(ArbiterRules.RaceFinishConditions.OnPlayerVehicleFinished))
			{
				FinishRace();
			}
		}

		private void OnPilotPerformCrash(OnPilotPerformCrash msg)
		{
			if (_rules.vehicleDisqualifyConditions.Has(ArbiterRules.VehicleDisqualifyCondition.OnVehicleCrashFinished))
			{
				Messager.BroadcastGlobalMessage(new OnPilotDisqualified { vehicle = msg.vehicle });
			}
		}

		private void OnPilotDisqualified(OnPilotDisqualified msg)
		{
			if (!_disqualified.Contains(msg.vehicle))
			{
				_disqualified.Add(msg.vehicle);
			}
			UpdateLeader();

			if (msg.vehicle.IsPlayer() && _rules.raceFinishConditions.Has(ArbiterRules.RaceFinishConditions.OnPlayerVehicleDisqualified))
			{
				FinishRace();
			}
		}

		#endregion
	}
}
