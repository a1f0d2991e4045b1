/*
 * Runs one tap-and-hold turn for a single vehicle. Init finds the next SLOWDOWN and ACCELERATE
 * nodes, a tap near the first brakes the car to turn speed, and the release near the second sets
 * an acceleration boost. The state switches to ACCELERATE when the vehicle passes a
 * slowdown-flagged node. _tappedZone lets only one PerformSlowdown or PerformAccelerate call act
 * per state. For the player, an optional Race_ExplainTurn exclusion hears about inputs and zones
 * and may replace or reject a zone. Update ends the phase half a tap area past the acceleration
 * node.
 */
#pragma warning disable 414

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	public class TurnPhase_TH : AbstractPhase
	{
		// Turn slowdown messages and results
		private static readonly Dictionary<Game.TapZone, HUDMessages.MessageName> SLOWDOWN_MESSAGES = new Dictionary<Game.TapZone, HUDMessages.MessageName>() {
			{ Game.TapZone.UNDEFINED, HUDMessages.MessageName.MISSED_BREAKING },
			{ Game.TapZone.EARLY, HUDMessages.MessageName.EARLY_BREAKING },
			{ Game.TapZone.NORMAL3, HUDMessages.MessageName.GOOD_BREAKING },
			{ Game.TapZone.PERFECT, HUDMessages.MessageName.PERFECT_BREAKING },
			{ Game.TapZone.LATE, HUDMessages.MessageName.LATE_BREAKING }
		};
		
		// Turn acceleration messages and results
		private static readonly Dictionary<Game.TapZone, HUDMessages.MessageName> ACCELERATE_MESSAGES = new Dictionary<Game.TapZone, HUDMessages.MessageName>() {
			{ Game.TapZone.UNDEFINED, HUDMessages.MessageName.MISSED_ACCELERATION },
			{ Game.TapZone.EARLY, HUDMessages.MessageName.EARLY_ACCELERATION },
			{ Game.TapZone.NORMAL3, HUDMessages.MessageName.GOOD_ACCELERATION },
			{ Game.TapZone.PERFECT, HUDMessages.MessageName.PERFECT_ACCELERATION },
			{ Game.TapZone.LATE, HUDMessages.MessageName.LATE_ACCELERATION }
		};

		// Current state of turn performing
		private enum State
		{
			/// <summary>
			/// ShowResultMessage shows nothing for this state.
			/// </summary>
			UNDEFINED,
			SLOWDOWN,
			ACCELERATE
		}
		
		// Cached for better performance
		private Vehicle 		_vehicle;
		private VehiclePh 		_vehiclePh;
		private VehicleNavigator _navigator;
		/// <summary>
		/// Braking and boost tuning from the race config, read in Init.
		/// </summary>
		private Game.RacePenaltiesRef _penalties;
		
		// Turn milestones
		private TrajectoryNode _slowdownNode;
		/// <summary>
		/// Its milestone places the second tap area and the point where Update ends the phase.
		/// </summary>
		private TrajectoryNode _accelerationNode;
		
		// Current state
		private State _state = State.SLOWDOWN;
		
		// Virtual input times for the case when player activated some specific mechanic
		private float _inputDelayStartTime;
		
		// Turn zone that was tapped by the player when the state is SLOWDOWN
		private Game.TapZone _tappedZone;

		// Whatever we already processed this post-slowdown state, prevent multiple calculations
		private State _prevState;


		#region AbstractPhase implementation
		
		/// <see cref="AbstractPhase.Init"/>
		public override void Init(float startDistance)
		{
			_vehicle = GetComponent<Vehicle>();
			_vehiclePh = GetComponent<VehiclePh>();
			_navigator = GetComponent<VehicleNavigator>();
			// Needs RaceSupervisor to have loaded the race, since raceCfg is set there.
			_penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
			
			// Both searches start from the same distance, so each finds the first node with its
			// flag at or after the phase start.
			_slowdownNode = _navigator.FindNextNodeWithFlag(PathFlag.SLOWDOWN, startDistance);
			_accelerationNode = _navigator.FindNextNodeWithFlag(PathFlag.ACCELERATE, startDistance);
			
			// Initialize state
			_state = State.SLOWDOWN;
			_tappedZone = Game.TapZone.UNDEFINED;
			
			// The base Init runs only after the nodes and penalties are cached.
			base.Init(startDistance);
		}

		/// <see cref="AbstractPhase.ShiftPhase"/>
		public override void ShiftPhase(float offset)
		{
			// Both milestones move by the same offset, and the turn restarts in SLOWDOWN with no
			// tap recorded.
			_slowdownNode.milestone  += offset;
			_accelerationNode.milestone += offset;
			
			_state = State.SLOWDOWN;
			_tappedZone = Game.TapZone.UNDEFINED;
			
			base.ShiftPhase(offset);
		}

		/// <see cref="AbstractPhase.GetTapScenario"/>
		protected override PhaseInputProfile.TapScenario GetTapScenario()
		{
			return PhaseInputProfile.TapScenario.TapAndHold;
		}

		/// <see cref="AbstractPhase.GetPerfectTap1Milestone"/>
		protected override float GetPerfectTap1Milestone()
		{
			// Aims one unit before the start of the area centred on the slowdown node: a node at
			// 200 with width 10 gives 194.
			return _slowdownNode.milestone - _penalties.turn_TapAreaWidth/2 - 1;  // 1 is added to eliminate some precission issues
		}

		/// <see cref="AbstractPhase.GetPerfectTap2Milestone"/>
		protected override float GetPerfectTap2Milestone()
		{
			return _accelerationNode.milestone - _penalties.turn_TapAreaWidth/2 - 1; // 1 is added to eliminate some precission issues
		}

		/// <see cref="AbstractPhase.GetDistanceToPerfect1Tap"/>
		protected override float GetDistanceToPerfect1Tap()
		{
			// Same offset as the milestone, but measured from the vehicle's current position.
			return _navigator.GetDistanceToNode(_slowdownNode) - _penalties.turn_TapAreaWidth/2 - 1;  // 1 is added to eliminate some precission issues
		}

		/// <see cref="AbstractPhase.GetDistanceToPerfect2Tap"/>
		protected override float GetDistanceToPerfect2Tap()
		{
			return _navigator.GetDistanceToNode(_accelerationNode) - _penalties.turn_TapAreaWidth/2 - 1; // 1 is added to eliminate some precission issues
		}

		/// <see cref="AbstractPhase.GetTap1AreaWidth"/>
		protected override float GetTap1AreaWidth()
		{
			// Both tap areas share one configured width.
			return _penalties.turn_TapAreaWidth;
		}

		/// <see cref="AbstractPhase.GetTap2AreaWidth"/>
		protected override float GetTap2AreaWidth()
		{
			return _penalties.turn_TapAreaWidth;
		}
		
		#endregion
		
		private void ShowResultMessage(State state, Game.TapZone tapZone)
		{
			Dictionary<Game.TapZone, HUDMessages.MessageName> messages = null;
			
			if (state == State.SLOWDOWN) {
				messages = SLOWDOWN_MESSAGES;
			} else if (state == State.ACCELERATE) {
				messages = ACCELERATE_MESSAGES;
			} else {
				return; // No messages to show
			}
			
			// Only UNDEFINED, EARLY, NORMAL3, PERFECT and LATE have entries; the dictionary
			// indexer throws KeyNotFoundException for any other zone.
			ReportResultMessage(messages[tapZone]);
		}
		
		private void PerformAccelerate(Game.TapZone tapZone)
		{
			// Cleared again by Init, ShiftPhase and passing a slowdown node.
			if (_tappedZone != Game.TapZone.UNDEFINED) {
				return;
			}
			
			_tappedZone = tapZone;
			
			AttemptAccelerate(tapZone);
			Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformTurnAccelerate { vehicle = _vehicle, zone = tapZone });
		}
		
		private void PerformSlowdown(Game.TapZone tapZone)
		{
			if (_tappedZone != Game.TapZone.UNDEFINED) {
				return;
			}
			
			_tappedZone = tapZone;
			
			// Only LATE scales the target by the late penalty; every other zone, EARLY included,
			// brakes to exactly turn speed.
			if (tapZone == Game.TapZone.LATE) {
				AttemptBreak(_penalties.turn_BreakPenalty_LATE);
			} else {
				AttemptBreak(1.0F);
			}
			
			// RewardCalculator scores this only when tap-and-hold turns are enabled.
			Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformTurnBreak { vehicle = _vehicle, zone = tapZone });
		}
		
		private void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg)
		{
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			
			Game.Race_ExplainTurn explainer = Env.play.exclusions.Get<Game.Race_ExplainTurn>();
			// For other inputs the explainer is only notified and its return ignored; SUCCESS and
			// UNDERHOLD reach it inside the switch, where its zone is used, so it is not called
			// twice.
			if (msg.input != PhaseInput.SUCCESS && msg.input != PhaseInput.UNDERHOLD && explainer != null && msg.vehicle.IsPlayer()) {
				if (_state == State.SLOWDOWN) {
					explainer.onPerformInputOnTurnStart(msg.input, msg.zone);
				} else if (_state == State.ACCELERATE) {
					explainer.onPerformInputDuringTurn(msg.input, msg.zone);
				}
			}

			switch (msg.input) {
				case PhaseInput.SUCCESS:
					switch (_state) {
						case State.SLOWDOWN:
						{
							Game.TapZone zone = msg.zone;
							if (explainer != null && msg.vehicle.IsPlayer()) {
								zone = explainer.onPerformInputOnTurnStart(msg.input, zone);
								// This break leaves only the inner switch, so nothing is braked,
								// shown or broadcast.
								if (zone == Game.TapZone.UNDEFINED) { break; } // exclusion rejected user input
							}

							PerformSlowdown(zone);
							ShowResultMessage(State.SLOWDOWN, zone);
							break;
						}
						
						case State.ACCELERATE:
						{
							Game.TapZone zone = msg.zone;
							if (explainer != null && msg.vehicle.IsPlayer()) {
								zone = explainer.onPerformInputDuringTurn(msg.input, zone);
								if (zone == Game.TapZone.UNDEFINED) { break; } // exclusion rejected user input
							}

							// Uses the zone returned by the explainer, like the SLOWDOWN branch.
							PerformAccelerate(zone);
							ShowResultMessage(State.ACCELERATE, zone);
							break;
						}
					}
					break;
					
				// Shows the missed-braking message whatever the state. A player under
				// Race_NoPenaltyForPlayer just brakes to turn speed; anyone else brakes to a
				// reduced speed over a set distance.
				case PhaseInput.MISS:
					ReportDebugMessage("MISS");
					ShowResultMessage(State.SLOWDOWN, Game.TapZone.UNDEFINED);
					if (msg.vehicle.IsPlayer() && Env.play.exclusions.Has<Game.Race_NoPenaltyForPlayer>()) {
						AttemptBreak(1f);
					} else {
						EmergencyBreak(_penalties.turn_FailPenalty_SpeeddownCoef, _penalties.turn_FailPenalty_SpeeddownDist);
					}
					break;

				// A mistimed tap changes nothing here.
				case PhaseInput.MISSTAP:
					break;
				
				// Handled like a miss but shown as early braking.
				case PhaseInput.MISSHOLD:
					ReportDebugMessage("MISSHOLD");
					ShowResultMessage(State.SLOWDOWN, Game.TapZone.EARLY);
					if (msg.vehicle.IsPlayer() && Env.play.exclusions.Has<Game.Race_NoPenaltyForPlayer>()) {
						AttemptBreak(1f);
					} else {
						EmergencyBreak(_penalties.turn_FailPenalty_SpeeddownCoef, _penalties.turn_FailPenalty_SpeeddownDist);
					}
					break;
					
				// An early release counts as EARLY unless the explainer changes it.
				// AttemptAccelerate is called directly, so the _tappedZone guard and the perform
				// broadcast are skipped.
				case PhaseInput.UNDERHOLD:
				{
					Game.TapZone zone = Game.TapZone.EARLY;
					if (explainer != null && msg.vehicle.IsPlayer()) {
						if (_state == State.SLOWDOWN) {
							zone = explainer.onPerformInputOnTurnStart(msg.input, zone);
						} else if (_state == State.ACCELERATE) {
							zone = explainer.onPerformInputDuringTurn(msg.input, zone);
						}
						if (zone == Game.TapZone.UNDEFINED) { break; } // exclusion rejected user input
					}

					ReportDebugMessage("UNDERHOLD");
					ShowResultMessage(State.ACCELERATE, zone);
					AttemptAccelerate(zone);
					break;
				}
				   
				// Holding too long gives the LATE boost, also without a broadcast.
				case PhaseInput.OVERHOLD:
					ReportDebugMessage("OVERHOLD");
					ShowResultMessage(State.ACCELERATE, Game.TapZone.LATE);
					AttemptAccelerate(Game.TapZone.LATE);
					break;
				
				default:
					break;
			}
		}
		
		protected override void Update()
		{
			base.Update();

			// Negative before the acceleration node, positive past it.
			float distToAccel = _navigator.GetDistanceTraveled() - _accelerationNode.milestone;
			
			// With width 10 the phase ends once the vehicle is more than 5 units past the node,
			// covering the back half of the second tap area.
			if (distToAccel > _penalties.turn_TapAreaWidth / 2.0F) {
				if (_vehicle.IsPlayer() && Env.play.exclusions.Has<Game.Race_ExplainTurn>()) {
					Env.play.exclusions.Get<Game.Race_ExplainTurn>().onPhaseFinished();
				}
				RequestFinishPhase();
			}
		}
		
		private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)
		{
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }
			
			if (msg.node.flags.Contains(PathFlag.SLOWDOWN)) {
				// Any slowdown-flagged node switches the state, and the guard is cleared so the
				// acceleration can be scored.
				_state = State.ACCELERATE;
				_tappedZone = Game.TapZone.UNDEFINED;
			}
		}
		
		private void EmergencyBreak(float speedPenaltyCoef, float dist)
		{
			// Turn speed is current speed times the slowdown point's coefficient: 30 and 0.6 give
			// 18, and a penalty coefficient of 0.5 then targets 9 over the given distance.
			float turnSpeed = _vehiclePh.GetSpeed() * _navigator.GetSlowdownPointInfo().speedCoef;
			float speed = turnSpeed * speedPenaltyCoef;

			_vehiclePh.BreakToSpeed(speed, dist);
		}
		
		private void AttemptBreak(float speedCoef)
		{
			float turnSpeed = _vehiclePh.GetSpeed() * _navigator.GetSlowdownPointInfo().speedCoef;
			float speed = turnSpeed * speedCoef;
			
			// Unlike EmergencyBreak, no braking distance is passed.
			_vehiclePh.BreakToSpeed(speed);
		}
		
		private void OnPilotPassingTapZone(Racing.Events.OnPilotPassingTapZone msg) {
			if (!enabled) { return; }
			if (msg.vehicle != _vehicle) { return; }

			// Only forwarded to the explainer for the player; the vehicle is not affected.
			if (Env.play.exclusions.Has<Game.Race_ExplainTurn>() && msg.vehicle.IsPlayer()) {
				if (_state == State.SLOWDOWN) {
					Env.play.exclusions.Get<Game.Race_ExplainTurn>().onPassingTapZoneOnTurnStart(msg.zone);
				} else if (_state == State.ACCELERATE) {
					Env.play.exclusions.Get<Game.Race_ExplainTurn>().onPassingTapZoneDuringTurn(msg.zone);
				}
			}
		}

		private void OnVehicleAnimPassedPreparePoint(Racing.Events.OnVehicleAnimPassedPreparePoint msg) {
			// Not filtered by enabled or by this component's vehicle, so any player vehicle
			// passing a turn prepare point notifies the explainer.
			if (Env.play.exclusions.Has<Game.Race_ExplainTurn>() && msg.preparePoint == PreparePoint.TURN_PREPARE && msg.vehicle.IsPlayer()) {
				Env.play.exclusions.Get<Game.Race_ExplainTurn>().onPassedPreparePoint();
			}
		}

		private void AttemptAccelerate(Game.TapZone quality)
		{
			float accelCoef = 1.0F;
	
			switch (quality) {
			   case Game.TapZone.EARLY:
				    accelCoef = _penalties.turn_AccelerateBoost_EARLY;
				    break;
			  
					case Game.TapZone.LATE:
				    accelCoef = _penalties.turn_AccelerateBoost_LATE;
				    break;
					
					case Game.TapZone.NORMAL1:
					case Game.TapZone.NORMAL2:
					case Game.TapZone.NORMAL3:
				    accelCoef = _penalties.turn_AccelerateBoost_NORMAL;
				    break;
				    
					case Game.TapZone.PERFECT:
				    accelCoef = _penalties.turn_AccelerateBoost_PERFECT;
				    break;
		  }
	
			// A coefficient of exactly 1.0 applies no boost; that covers UNDEFINED, unlisted zones
			// and a configured value of 1.
			if (accelCoef != 1.0F) {
			  _vehiclePh.SetAccelerationCoef(accelCoef, _penalties.turn_AccelerateBoostDuration); 
			}
		}
	}
}
