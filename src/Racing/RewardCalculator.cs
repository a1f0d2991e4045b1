using UnityEngine;
using Game;

namespace Racing {
	/**
		Calculates race rewards based on the tricks, performed by player. Listens for "OnStuntScoreAcheived" event
		and other events that "notify" when the player perform something.
		*/
	public class RewardCalculator : MonoBehaviour {
		private Vehicle _vehicle;
		private VehiclePhaser _phaser;
		private VehicleMemory _memory;
		
		private Phase _currPhase;
		
		private int _actionCount; // total number of skill-based actions (i.e. taps)
		private int _stuntCount;  // total number of actions that provide a trick score

		private int _trickToPerform;    // actual index of the trick that is being performed

		private float _baseLoseSc; // base SC reward that thu player would receive for losing the race
	

		private void Awake() {
			_vehicle = GetComponent<Vehicle>();
			_phaser = GetComponent<VehiclePhaser>();
			_memory = GetComponent<VehicleMemory>();
		}
		
		/// <summary>
		/// Runs when the START phase begins. _actionCount and _stuntCount are reset here, so
		/// a second START counts them afresh.
		/// </summary>
		private void Init() {
			Phase[] seq = _phaser.GetPhaseSequence();
			_actionCount = 0;
			_stuntCount = 0;

			// In case of a Step-Up race we'll set fixed actions count = 4
			if (Env.play.currentEvent.evt.rules.raceMode == RaceMode.StepUp) {
				if (_actionCount == 0) {
					// Step-Up races use a fixed 4 actions unless a count is already set. For
					// example, 2 laps gives 4 * 2 = 8.
					_actionCount = 4;
				}
			} else {
				foreach (Phase phase in seq) {
					switch (phase) {
						case Phase.START:
						case Phase.JUMP:
						case Phase.MOGUL:
							++_actionCount;
							break;

						case Phase.TURN:
							if (Env.play.config.useTapAndHoldTurns) {
								// Tap-and-hold turns count two actions, brake and accelerate; this
								// matches OnPilotPerformTurnBreak paying only in that mode.
								_actionCount += 2;
							} else {
								++_actionCount;
							}
							break;

						case Phase.STUNT:
							++_stuntCount;
							break;
					}
				}
			}

			// Multiplay everything by the number of laps in this race
			VehicleNavigator nav = GetComponent<VehicleNavigator>();
			// For example, 5 actions per lap over 3 laps gives 15, so each perfect tap pays 1/15
			// of the losing reward.
			_actionCount *= nav.GetLapsCount();
			_stuntCount *= nav.GetLapsCount();

			// Determine the value of the base SC that is gained by the player for losing
			RaceSupervisor supervisor = UnityUtils.GetComponentInscene<RaceSupervisor>();
			EventReward reward = Env.play.info.GetEventReward(supervisor.raceCfg, WinLose.Lose);
			_baseLoseSc = reward.SC;
		}
		
		private void OnPilotChangesPhase(Racing.Events.OnPilotChangesPhase msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			
			if (msg.phase == Phase.START) {
				Init();
			} else if (msg.phase == Phase.STUNT) {
				_trickToPerform = _memory.nextTrickToPerform;
			}
			
			_currPhase = msg.phase;
		}
		
		private void OnStuntScoreAcheived(Racing.Events.OnStuntScoreAcheived msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }

			CalculateStuntReward(msg.score);
		}
		
		private void OnRaceRestarted(Racing.Events.OnRaceRestarted msg) {
			_memory.tricksPerformed.Clear();
			_memory.totalTaps = 0;
			_memory.perfectTaps = 0;
			_memory.normalTaps = 0;
			_memory.stuntScReward = 0;
			_memory.skillScReward = 0;
		}
		
		private void CalculateStuntReward(float stuntScore) {
			TrickGradeRef trickGrade = _memory.tricksGrades[_trickToPerform];
			// Score relative to the grade's maximum; 1 or more rates A+.
			float scoreRate = stuntScore / trickGrade.scoring;
			int totalSC;

			float modeCoef = Env.play.currentEvent.evt.rules.raceMode == RaceMode.SpeedAndStyle ? 0.5f : 1f;
			// For example, a losing reward of 100, a score rate of 0.8, Speed and Style mode (0.5)
			// and 4 stunts gives ceil(100 * 0.5 * 0.8 / 4) = 10. Rounding up means any stunt with
			// a positive score pays at least 1. A Step-Up race counts no stunts, so a stunt there pays nothing.
			totalSC = _stuntCount > 0 ? Mathf.CeilToInt(_baseLoseSc * modeCoef * scoreRate / _stuntCount) : 0;
			
			_memory.stuntScReward += totalSC;
			_memory.tricksPerformed.Add(new VehicleMemory.TrickPerformInfo
			{
				trick = trickGrade.parentTrick,
				value = GetValueForTrickScore(scoreRate)
			});
		}

		private string GetValueForTrickScore(float a)
		{
			// The bands are checked in rising order, each bounded above. The last fallback is
			// reached only for NaN.
			if (a <= 0.5) {
				return "D-";
			} else if (a <= 0.7) {
				return "D+";
			} else if (a <= 0.8) {
				return "C-";
			} else if (a <= 0.9) {
				return "C+";
			} else if (a <= 0.95) {
				return "B-";
			} else if (a <= 0.98) {
				return "B+";
			} else if (a <= 0.999) {
				return "A-";
			} else if (a > 0.999) {
				return "A+";
			} else {
				return "?";
			}
		}
		
		private void CalculateSkillReward(Game.TapZone zone) {
			float m = 0;
			// Speed and Style pays half and Freestyle pays nothing for taps; all other modes pay
			// in full.
			float modeCoef = Env.play.currentEvent.evt.rules.raceMode == RaceMode.SpeedAndStyle ? 0.5f : Env.play.currentEvent.evt.rules.raceMode == RaceMode.Freestyle ? 0f : 1;
			 
			_memory.totalTaps++;

			switch (zone) {
				case Game.TapZone.PERFECT:
					m = 1f;
					_memory.perfectTaps++;
					break;

				case Game.TapZone.NORMAL1:
				case Game.TapZone.NORMAL2:
				case Game.TapZone.NORMAL3:
					m = 0.5f;
					_memory.normalTaps++;
					break;
			}

			// Zones other than PERFECT and NORMAL keep m = 0 and pay nothing, but still count in
			// totalTaps. _actionCount must be set by Init, or the division gives infinity.
			int totalSC = Mathf.CeilToInt(_baseLoseSc * modeCoef * m / _actionCount);
			_memory.skillScReward += totalSC;
		}
		
		private void OnPilotPerformStart(Racing.Events.OnPilotPerformStart msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			CalculateSkillReward(msg.zone);
		}
		
		private void OnPilotPerformJumpTakeoff(Racing.Events.OnPilotPerformJumpTakeoff msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			CalculateSkillReward(msg.zone);
		}
		
		private void OnPilotPerformTurnAccelerate(Racing.Events.OnPilotPerformTurnAccelerate msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			CalculateSkillReward(msg.zone);
		}
		
		private void OnPilotPerformTurnBreak(Racing.Events.OnPilotPerformTurnBreak msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			
			if (Env.play.config.useTapAndHoldTurns) {
				CalculateSkillReward(msg.zone);
			}
		}
		
		private void OnPilotPerformStuntUp(Racing.Events.OnPilotPerformStuntUp msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			CalculateSkillReward(msg.zone);
		}
		
		private void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg) {
		}
	}
}
