/*
 * Drives a rider's Animator from global race messages and per-frame vehicle state, and hands the
 * rider and bike over to physics on a crash. Each message handler ignores messages for other
 * vehicles and writes integer animator parameters, often through coroutines that wait a fixed
 * delay or until a tagged state appears. Update feeds speed and clip-time floats, scans the path
 * ahead to broadcast prepare-point events, and runs tag-driven commands in which state and
 * transition tags set or reset parameters registered in Start. Prepare-point events raised while a
 * jump, stunt, turn or mogul action is running are queued and sent once MarkInsideAction(false) is
 * called. LateUpdate spins the wheel transforms from the rear wheel's angular speed.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Racing.Events;
using Game;

namespace Racing
{
	internal class VehicleAnimator : MonoBehaviour
	{
		#region CLASSES
		/// <summary>
		/// One animator command decoded from a tag: which integer parameter to write, whether to
		/// write the set or the reset value, and at which moment it may fire (any time, on entering
		/// a state, on leaving it, or near the end of its clip).
		/// </summary>
		private class CommandInfo
		{
			public enum Action { Reset = 0, Set = 1 }

			/// <summary>
			/// In ProcessCommand, a command marked Always fires at any moment, and a caller passing
			/// Always matches every command.
			/// </summary>
			public enum ActionTime { Always = 0, In = 1, Out = 2, AnimEnd = 3 }

			public int paramId;
			public Action action;
			public ActionTime actionTime;

			public CommandInfo(int paramId, Action action, ActionTime actionTime)
			{
				this.paramId = paramId;
				this.action = action;
				this.actionTime = actionTime; 
			}
		}

		/// <summary>
		/// These values are cast to int and written to animator parameters, so member order
		/// matters; for example, Good is written as 3.
		/// </summary>
		enum StartQuality { None = 0, Bad, Normal, Good }
		enum JumpQuality { None = 0, Simple, StepUp }
		/// <summary>
		/// Written to landing_quality as ints: Crash is 6 and StepUpJump is 7.
		/// </summary>
		enum LandingQuality { None = 0, Bad, Normal, Good, Perfect, Jump, Crash, StepUpJump }

		/// <summary>
		/// A prepare-point event held in _dynamicZonesEventsInfo while an action is running, kept
		/// so it can be broadcast once the action ends.
		/// </summary>
		class PreparePointSendInfo
		{
			public TrajectoryNode interestingPathNode;
			public PreparePoint preparePoint;
			
			public PreparePointSendInfo(TrajectoryNode interestingPathNode, PreparePoint preparePoint)
			{
				this.interestingPathNode = interestingPathNode;
				this.preparePoint = preparePoint;
			}
		}

		/// <summary>
		/// Used as an index into a Vector3 of Euler angles in LateUpdate, so the values must stay
		/// 0, 1 and 2.
		/// </summary>
		public enum RotateAxis
		{
			AxisX = 0,
			AxisY = 1,
			AxisZ = 2
		}
		#endregion

		#region FIELDS
		/// <summary>
		/// Ragdoll launch limits: torque applied to the bike and the biker, a cap of 2 on vertical
		/// speed, and a 14..40 clamp on horizontal speed.
		/// </summary>
		private const float _angularForce = 30.0f;
		private const float _maxVerticalForce = 2.0f;
		private const float _minHorisontalForce = 14.0f;
		private const float _maxHorisontalForce = 40.0f;

		public RotateAxis rearWheelRotationAxis;
		public RotateAxis forwardWheelRotationAxis;
		/// <summary>
		/// Seconds of predicted travel before the finish node at which FINISH_PREPARE is sent, on
		/// the last lap only.
		/// </summary>
		public float FinishPrepareTime = 0.3f;
		/// <summary>
		/// Subtracted from the stunt duration, so the scaled stunt clip ends that much before the
		/// stunt does.
		/// </summary>
		public float maxBlendInOutTime = 0.8f;
		
		public Transform rearWheelTransform;
		public Transform forwardWheelTransform;
		/// <summary>
		/// The trigger collider keeps its layer in both ragdoll toggles, and the trigger rigidbody
		/// is never made dynamic.
		/// </summary>
		public Collider TriggerCollider;

		public Rigidbody TriggerRigidbody;
		public Rigidbody BikeRigidbody;
		public Rigidbody BikerRigidbody;
		public GameObject AnimatedGameObject;

		/// <summary>
		/// Predicted seconds of travel before the target node at which the matching prepare-point
		/// event is sent; CheckPreparePoint compares these against GetTimeToTravelDistance.
		/// </summary>
		public float TurnPrepareTime;
		public float JumpPrepareTime;
		public float StuntPrepareTime;
		public float MogulsPrepareTime;

		Animator _animator;
		Vehicle _vehicle;
		VehiclePh _vehiclePh;
		VehicleNavigator _vehicleNav;

		
		/// <summary>
		/// Captured in Start. LateUpdate copies them and overwrites one axis, so the other two axes
		/// keep their authored rotation.
		/// </summary>
		private Vector3 _initRearWheelAngles = Vector3.zero;
		private Vector3 _initFrontWheelAngles = Vector3.zero;
		private float _lastTurnAngle;
		/// <summary>
		/// Spin angle shared by both wheels; it keeps accumulating and is never wrapped.
		/// </summary>
		private float _wheelsRotAngle;

		GameObject _bikerBip;
		ConvenientRandomizer _randomizer;

		/// <summary>
		/// Maps the hash of a tag string such as "[IS:jump_val]" to the command it triggers;
		/// RegisterParamsActions fills it.
		/// </summary>
		private Dictionary<int, CommandInfo> _tagCommands = new Dictionary<int, CommandInfo>();

		/// <summary>
		/// Last transition name hash and last state name hash seen on each layer, so a transition's
		/// or a clip end's commands fire once instead of every frame.
		/// </summary>
		private Dictionary<int, int> _lastTransition = new Dictionary<int, int>();
		private Dictionary<int, int> _lastState = new Dictionary<int, int>();

		int _anyStateBlockId;
		int _prepareValId;
		int _gasValId;
		int _startQualityId;
		
		int _jumpValId;
		int _landingQualityId;
		int _stuntPrepareValId;
		int _kickOffValId;
		int _shiftingQualityId;
		int _finishValId;
		int _turnValId;
		int _stuntValId;
		int _jumpScaleId;
		int _turnSteepnessId;
		/// <summary>
		/// Holds the hash of the cur_state_time float parameter, which Update sets from layer 0's
		/// clip time.
		/// </summary>
		int _curStateTime;
		int _mogulsValId;

		/// <summary>
		/// ProcessCommand ignores this hash, so untagged states and transitions trigger no command.
		/// </summary>
		int _emptyStringHash;

		/// <summary>
		/// Values written by tag commands: Set writes 1 and Reset writes the default 0.
		/// </summary>
		private int _animsParamSetVal = 1;
		private int _animsParamResetVal;
		private Vector3 _bipLocalPositionDefault = Vector3.zero;

		int _jumpNodeTagId;
		int _stuntNodeTagId;
		int _stuntScaleNodeTagId;
		int _finishNodeTagId;

		#region Data for react on passed trajectory node
		/// <summary>
		/// Upcoming node whose prepare event is still pending, and the last node already sent; the
		/// last node stops the same node index from being sent twice.
		/// </summary>
		TrajectoryNode _curInterestingPathNode;
		TrajectoryNode _lastSendedPathNode;
		float _toZoneTime;
		PreparePoint _zoneToSend;
		#endregion

		#region Dynamic zones creation after all mandatory
		Race _race;
		/// <summary>
		/// True between the start and end of a jump, stunt, turn or mogul section; while it is
		/// true, prepare events are queued instead of broadcast.
		/// </summary>
		bool _insideAction;
		LinkedList<PreparePointSendInfo> _dynamicZonesEventsInfo = new LinkedList<PreparePointSendInfo>(); 
		#endregion
		#endregion

		#region MONO
		void Awake()
		{
			// The randomizer is fetched by category, using this type's name.
			_randomizer = ConvenientRandomizer.GetByCategory(GetType().Name);
		}
		// Use this for initialization
		void Start()
		{
			_vehicle = GetComponent<Vehicle>();
			_vehiclePh = GetComponent<VehiclePh>();
			_vehicleNav = GetComponent<VehicleNavigator>();

			_race = UnityUtils.GetComponentInscene<Race>();

			// RegisterParamsActions returns the hash and also adds this parameter's tag commands.
			// The four parameters hashed directly below get no tag commands.
			_anyStateBlockId = RegisterParamsActions("any_state_block");
			_prepareValId = RegisterParamsActions("prepare_val");
			_gasValId = RegisterParamsActions("gas_val");
			_startQualityId = RegisterParamsActions("start_quality");

			_jumpValId = RegisterParamsActions("jump_val");
			_landingQualityId = RegisterParamsActions("landing_quality");
			_stuntPrepareValId = RegisterParamsActions("stunt_prepare_val");
			
			_kickOffValId = RegisterParamsActions("kick_off_val");
			_shiftingQualityId = RegisterParamsActions("shifting_quality");
			
			_finishValId = RegisterParamsActions("finish_val");
			_turnValId = RegisterParamsActions("turn_val");
			_stuntValId = RegisterParamsActions("stunt_val");
			_jumpScaleId = Animator.StringToHash("jump_scale");
			_turnSteepnessId = Animator.StringToHash("turn_steepness");
			_curStateTime = Animator.StringToHash("cur_state_time");
			_mogulsValId = Animator.StringToHash("moguls_val");

			// Hashes of state tags, compared against tagHash to detect jump, stunt, stunt-scale
			// and finish states.
			_jumpNodeTagId = Animator.StringToHash("[jump]");
			_stuntNodeTagId = Animator.StringToHash("[stunt]");
			_stuntScaleNodeTagId = Animator.StringToHash("[stunt_scale]");
			_finishNodeTagId = Animator.StringToHash("[finish]");

			// The Animator sits on a separate object. Every SetAnimState helper does nothing when
			// no Animator is found.
			if (AnimatedGameObject)
			{
				_animator = AnimatedGameObject.GetComponent<Animator>();
				_emptyStringHash = Animator.StringToHash(string.Empty);
				if (_animator)
				{
					for (int i = 0; i < _animator.layerCount; ++i)
					{
					}
				}
			}

			// The Bip01 object's local position is stored so DisableRagdoll can snap it back after
			// a ragdoll has moved it.
			_bikerBip = Utils.FindObject(gameObject, "Bip01");
			_bipLocalPositionDefault = _bikerBip.transform.localPosition;

			// The vehicle starts in animated mode, with every child rigidbody kinematic.
			DisableRagdoll();

			if (rearWheelTransform)
			{
				_initRearWheelAngles = rearWheelTransform.localRotation.eulerAngles;
			}

			if (forwardWheelTransform)
			{
				_initFrontWheelAngles = forwardWheelTransform.localRotation.eulerAngles;
			}
		}

		#region PREPARE HANDLERS
		/// <summary>
		/// A ready check clears all prepare-point state. About 0.02 s later it switches the
		/// animator back on, restores animated mode, and writes prepare_val from the randomizer's
		/// Range(1, 3).
		/// </summary>
		void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
		{
			ResetPreparePoints();
			DelayedAction(() =>
				{
					_animator.enabled = true;
					DisableRagdoll();

					SetAnimStateInt(_prepareValId, _randomizer.Range(1, 3, ConvenientRandomizer.Restrictions.NotEquealPrevGet));
				}
				,0.02f);
		}
		
		void OnPilotPerformStart(OnPilotPerformStart msg)
		{
			if(msg.vehicle != _vehicle)
			{
				return;
			}
			// Indexed by msg.zone cast to int, so the zone value must lie in 0..6; for example,
			// zone 4 maps to Good (3).
			int[] animQualityForStageReachedVal = new int[] {(int)StartQuality.Bad, (int)StartQuality.Bad, (int)StartQuality.Normal, (int)StartQuality.Normal, (int)StartQuality.Good, (int)StartQuality.Good, (int)StartQuality.Bad};
			SetAnimStateInt(_startQualityId, animQualityForStageReachedVal[(int)msg.zone]);
		}

		/// <summary>
		/// Starts true and is cleared when another vehicle's finishing message arrives first.
		/// </summary>
		private bool _finishedFirst = true;
		void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
		{
			if (msg.vehicle != _vehicle)
			{
				_finishedFirst = false;
				return;
			}

			DelayedAction(() =>
				{
					// Because && binds tighter than ||, the win animation (finish_val 2) plays in
					// two cases: this vehicle got here first in Motocross mode, or others finished
					// earlier but GetWinner still returns this vehicle. Otherwise finish_val is 1.
					bool withWinAnim = _finishedFirst && _race.raceMode == RaceMode.Motocross || // 1 player race 
						!_finishedFirst && _race.GetWinner() == _vehicle; 

					SetAnimStateInt(_finishValId, withWinAnim? 2 : 1);
					
					// Polled each frame until layer 0's current state has the [finish] tag and has
					// passed 95% of its clip. The end message is then broadcast once.
					DelayedAction(() =>
						{
							Messager.BroadcastGlobalMessage(new OnVehicleAnimFinishAnimationEnded {vehicle = _vehicle});
						}, 	() =>
						{
							AnimatorStateInfo animInfo = _animator.GetCurrentAnimatorStateInfo(0);
							return IsCurStateTaggedAs(0, _finishNodeTagId) && (animInfo.normalizedTime > 0.95f);
						}
					);
				}
			,0.01f);
		}
		
		void OnArbiterClaimRaceResult(OnArbiterClaimRaceResult msg)
		{
		}

		void OnPilotPerformFinishAttempt(OnPilotPerformFinishAttempt msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}

			// A finish attempt always plays the non-win finish animation.
			SetAnimStateInt(_finishValId, 1);
		}

		void OnPilotPerformJumpTakeoff(OnPilotPerformJumpTakeoff msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}

			// Any JumpType other than SIMPLE or STEP_UP leaves the quality at None (0).
			JumpQuality jumpQual = JumpQuality.None;
			switch (msg.type)
			{
				case JumpType.SIMPLE: jumpQual = JumpQuality.Simple; break;
				case JumpType.STEP_UP: jumpQual = JumpQuality.StepUp; break;
			}

			MarkInsideAction(true);
			SetAnimStateInt(_jumpValId, (int)jumpQual);

			// Waits until layer 0 transitions into a [jump]-tagged state, then sets the speed of
			// the whole animator so that state's clip fits the stunt duration. For example, a 2 s
			// clip and a 1 s duration give speed 2. Landing restores speed 1.
			DelayedAction(() =>
				{
					_animator.speed = CalcAnimScaleByNextState(0, _vehiclePh.GetStuntDuration());
				}, () =>
				{
					return IsNextStateTaggedAs(0, _jumpNodeTagId);
				}
			);
		}
		void OnPilotPerformJumpLanding(OnPilotPerformJumpLanding msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}

			LandingQuality landQual = LandingQuality.None;
			switch (msg.type)
			{
				case JumpType.SIMPLE: landQual = LandingQuality.Jump; break;
				case JumpType.STEP_UP: landQual = LandingQuality.StepUpJump; break;
			}
			
			// Speed is restored even for a simple jump, but only non-SIMPLE types write
			// landing_quality; an unmatched type writes None (0).
			_animator.speed = 1;
			if (msg.type != JumpType.SIMPLE)
			{
				SetAnimStateInt(_landingQualityId, (int)landQual);
			}
			MarkInsideAction(false);
		}

		public void OnVehicleDummyCrashEnds(OnVehicleDummyCrashEnds msg)
		{
			if (_vehicle == msg.vehicle)
			{
				EnableRagdoll();
			}
		}

		/// <summary>
		/// A tap only matters in the JUMP phase. Nothing here resets kick_off_val; it is registered
		/// with RegisterParamsActions, so animator tags can reset it.
		/// </summary>
		public void OnPilotPerformTap(OnPilotPerformInput msg)
		{
			if (_vehicle == msg.vehicle && _vehicle.GetPhase()== Phase.JUMP)
			{
				SetAnimStateInt(_kickOffValId, 1);
			}
		}

		
		public void OnPilotPerformStuntUp(OnPilotPerformStuntUp msg)
		{
			if (_vehicle == msg.vehicle)
			{
				MarkInsideAction(true);
				// The trick's animation string is parsed as the integer stunt_val; a non-numeric
				// string makes int.Parse throw.
				SetAnimStateInt(_stuntValId, int.Parse(msg.trick.animation));
				
				// Once the [stunt_scale] state is current, its clip is scaled to fill the stunt
				// duration minus maxBlendInOutTime. For example, a 1.5 s clip with a 1.8 s
				// duration gives a target of 1.0 s and speed 1.5.
				DelayedAction(() =>
					{
						float targetTime = _vehiclePh.GetStuntDuration() - maxBlendInOutTime;
						_animator.speed = CalcAnimScaleByCurState(0, targetTime);
					}, () =>
					{
						return IsCurStateTaggedAs(0, _stuntScaleNodeTagId);
					}
				);
			}
		}

		public void OnPilotPerformStuntDown(OnPilotPerformStuntDown msg)
		{
			if (_vehicle == msg.vehicle)
			{
				// stunt_val becomes -1 after 0.06 s. Speed returns to 1 only once layer 0 is
				// neither in nor entering a [stunt] or [stunt_scale] state.
				DelayedAction(() =>
				{
					SetAnimStateInt(_stuntValId, -1);
				}, 0.06f);
				
				DelayedAction(() =>
					{
						_animator.speed = 1;
					}, () =>
					{
						return !IsCurOrNextStateTaggedAs(0, _stuntNodeTagId) && !IsCurOrNextStateTaggedAs(0, _stuntScaleNodeTagId);
					}
				);
			}
		}

		void OnPilotPerformStuntLanding(OnPilotPerformStuntLanding msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}
			// If the stunt animation is still playing at landing, the vehicle broadcasts an event
			// instead of writing a landing quality. Either way the action ends and queued prepare
			// events are sent.
			if (IsCurOrNextStateTaggedAs(0, _stuntNodeTagId) || 
			    IsCurOrNextStateTaggedAs(0, _stuntScaleNodeTagId))
			{
				Messager.BroadcastGlobalMessage(new OnVehicleAnimPerformLandingDuringStunt{vehicle = _vehicle});
			}
			else
			{
				SetAnimStateInt(_landingQualityId, (int)LandingQuality.Normal);
			}
			MarkInsideAction(false);
		}

		public void OnPilotPerformGasControll(OnPilotPerformGasControll msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}
			
			// Gas pedal input only moves gas_val (1 down, 0 up) during the START phase.
			switch (msg.action)
			{
				case Racing.Events.OnPilotPerformGasControll.Action.GasPedalDown:
					if (_vehicle.GetPhase() == Phase.START)
					{
						SetAnimStateInt(_gasValId, 1);
					}
					break;
				case Racing.Events.OnPilotPerformGasControll.Action.GasPedalUp:
					if (_vehicle.GetPhase() == Phase.START)
					{
						SetAnimStateInt(_gasValId, 0);
					}
					break;
			}
		}

		void OnVehicleNavPassedTrajectoryNode(OnVehicleNavPassedTrajectoryNode msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}
			
			// Flags are checked in order, so a node carrying several flags takes only the first
			// matching branch. The turn direction is written one frame later: 1 for left, 2
			// otherwise.
			if (msg.node.HasFlag(PathFlag.TURN_START))
			{
				MarkInsideAction(true);
				DelayedAction(() =>
					{
						SetAnimStateInt(_turnValId, _vehicleNav.GetCurrentTurnDirection() == VehicleNavigator.TurnDirection.LEFT?1:2);
					}
					, 0.0f);
			}
			else if (msg.node.HasFlag(PathFlag.TURN_END))
			{
				SetAnimStateInt(_turnValId, 0);
				MarkInsideAction(false);
			}
			else if (msg.node.HasFlag(PathFlag.MOGUL_START))
			{
				MarkInsideAction(true);
				SetAnimStateInt(_mogulsValId, 1);
			}
			else if (msg.node.HasFlag(PathFlag.MOGUL_END))
			{
				SetAnimStateInt(_mogulsValId, 0);
				MarkInsideAction(false);
			}
		}
		void OnVehicleAnimPassedPreparePoint(OnVehicleAnimPassedPreparePoint msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}
			
			// Only STUNT_PREPARE affects the animator here; other prepare points are ignored.
			if (msg.preparePoint == PreparePoint.STUNT_PREPARE)
			{
				SetAnimStateInt(_stuntPrepareValId, 1);
			}
		}
		void OnVehicleDummyCrashBegins(OnVehicleDummyCrashBegins msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}
			// A crash writes landing_quality 6 (Crash).
			SetAnimStateInt(_landingQualityId, (int)LandingQuality.Crash);
		}
		#endregion

		/// <summary>
		/// These helpers do nothing when no Animator was found in Start.
		/// </summary>
		void SetAnimStateInt(string state, int val)
		{
			if (_animator)
			{
				_animator.SetInteger(state, val);
			}	
		}
		void SetAnimStateInt(int stateId, int val)
		{
			if (_animator)
			{
				_animator.SetInteger(stateId, val);
			}
		}
		void SetAnimStateFloat(string state, float val)
		{
			if (_animator)
			{
				_animator.SetFloat(state, val);
			}
		}
		void SetAnimStateFloat(int stateId, float val)
		{
			if (_animator)
			{
				_animator.SetFloat(stateId, val);
			}
		}
		
		void SetAnimStateInt(string state, int val, float time)
		{
			SetAnimStateInt(Animator.StringToHash(state), val, time);
		}

		/// <summary>
		/// Writes val, then after time seconds restores the value read just before the write. For
		/// example, if gas_val is 0, calling with 1 and 0.5 holds 1 for half a second.
		/// </summary>
		void SetAnimStateInt(int stateId, int val, float time)
		{
			if (_animator)
			{
				int prevVal = _animator.GetInteger(stateId);
				_animator.SetInteger(stateId, val);

				StartCoroutine(DelayedActionCoroutine(() =>
				{
					SetAnimStateInt(stateId, prevVal);
				}, time));
			}	
		}
		#region BEHAVIOUR EVENTS HANDLERS
		/// <summary>
		/// Puts every child rigidbody, including the trigger one, into kinematic mode without
		/// gravity. All colliders except the trigger move to PhysicsRaycastLayer. The biker root
		/// snaps back to its stored position, and the stop detector is removed at once so
		/// OnBikerStopped can no longer fire.
		/// </summary>
		void DisableRagdoll()
		{
			//To make physics inertness more accurate
			Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
			Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
			
			foreach (Rigidbody rigidbody in rigidbodies)
			{
				rigidbody.isKinematic = true;
				rigidbody.useGravity = false;
			}
			
			foreach (Collider collider in colliders)
			{
				if(collider != TriggerCollider)
				{
					collider.gameObject.layer = LayerMask.NameToLayer("PhysicsRaycastLayer");
				}
			}

			
			_bikerBip.transform.localPosition = _bipLocalPositionDefault;

			var movingDetector = _bikerBip.GetComponent<MovingDetector>();
			if (movingDetector != null)
			{
				DestroyImmediate(movingDetector);
			}
		}

		/// <summary>
		/// Disabling the Animator stops it from driving the bones, so physics can move them.
		/// </summary>
		void EnableRagdoll()
		{
			_animator.enabled = false; 
			
			// The launch velocity is speed times force direction. For example, (3, 5, 4) becomes y
			// 2 after the vertical cap. Its horizontal part (3, 4) has length 5, is raised to 14,
			// and becomes (8.4, 11.2).
			float vehicleSpeed = _vehiclePh.GetSpeed();
			Vector3 velocity = vehicleSpeed * _vehiclePh.GetForceDirection();
			velocity.y = Mathf.Sign(velocity.y) * Mathf.Clamp(Mathf.Abs(velocity.y), 0, _maxVerticalForce);
			
			Vector2 horVelocity = new Vector2(velocity.x, velocity.z);
			
			// A zero horizontal velocity has no direction to clamp, so the vehicle's forward
			// direction is used instead.
			if(horVelocity == Vector2.zero)
			{
				Vector3 direction = transform.forward;
				horVelocity = new Vector2(direction.x, direction.z);
			}

			horVelocity = Mathf.Clamp(horVelocity.magnitude, _minHorisontalForce, _maxHorisontalForce) * horVelocity.normalized;
			
			velocity.x = horVelocity.x;
			velocity.z = horVelocity.y;
			
			Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
			Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
			
			// The trigger rigidbody is skipped. The bike gets 80% of the velocity plus torque, and
			// every other body gets the full velocity. The biker additionally gets half the capped
			// vertical speed upward, plus torque.
			foreach(Rigidbody rigidbody in rigidbodies)
			{
				if(TriggerRigidbody != rigidbody)
				{
					rigidbody.isKinematic = false;
					rigidbody.useGravity = true;
					
					if(rigidbody == BikeRigidbody)
					{
						rigidbody.AddForce(0.8f*velocity, ForceMode.VelocityChange);
						rigidbody.AddRelativeTorque(_angularForce, _angularForce, 0, ForceMode.VelocityChange);
					}
					else
					{
						rigidbody.AddForce(velocity, ForceMode.VelocityChange);
					}
					
					if(rigidbody == BikerRigidbody)
					{
						rigidbody.AddForce(Vector3.up*velocity.y*0.5f, ForceMode.VelocityChange);
						rigidbody.AddRelativeTorque(_angularForce, _angularForce, 0, ForceMode.VelocityChange);
					}
				}
			}
			
			// Every collider except the trigger goes back to the Default layer and is enabled so
			// the ragdoll can collide.
			foreach(Collider collider in colliders)
			{
				if(collider != TriggerCollider)
				{
					collider.gameObject.layer = LayerMask.NameToLayer("Default");
					collider.enabled = true;
				}
			}

			// The detector reports when the biker body stops; OnBikerStopped then broadcasts the
			// crash-end event. DisableRagdoll destroys this detector.
			var movingDetector = _bikerBip.AddComponent<MovingDetector>();
			movingDetector.OnStop += OnBikerStopped;
		}

		void OnBikerStopped(GameObject go)
		{
			Messager.BroadcastGlobalMessage(new OnVehicleAnimCrashEnds { vehicle = _vehicle });
		}

		/// <summary>
		/// On leaving an action with queued events, the queue is broadcast in insertion order one
		/// frame later and then cleared. That flush runs even if a new action has started in the
		/// meantime.
		/// </summary>
		void MarkInsideAction(bool inside)
		{
			_insideAction = inside;
			if (!_insideAction && _dynamicZonesEventsInfo.Count > 0)
			{
				DelayedAction(() =>
					{
						foreach (PreparePointSendInfo preparePointSendInfo in _dynamicZonesEventsInfo)
						{
							Messager.BroadcastGlobalMessage(new OnVehicleAnimPassedPreparePoint
							{
								vehicle = _vehicle,
								preparePoint = preparePointSendInfo.preparePoint,
								targetNode = preparePointSendInfo.interestingPathNode
							});
						}
						_dynamicZonesEventsInfo.Clear();
					}
					, 0f);
			}
		}

		/// <summary>
		/// Runs every frame. When the navigator's next action node changes, any event still pending
		/// for the old node is sent first, so it is not lost if the vehicle passed it early. A new
		/// node is then picked by flag priority; nodes without a handled flag leave nothing
		/// pending.
		/// </summary>
		void CheckPreparePoint()
		{
			TrajectoryNode curTargetNode = _vehicleNav.GetNextActionNode();
			if (!ReferenceEquals(_curInterestingPathNode, curTargetNode))
			{
				SendPreparePointEvent(_curInterestingPathNode, _zoneToSend);

				_curInterestingPathNode = null;
				_toZoneTime = 0;
				if (curTargetNode != null)
				{
					if (curTargetNode.HasFlag(PathFlag.TURN_START))
					{
						_curInterestingPathNode = curTargetNode;
						_toZoneTime = TurnPrepareTime;
						_zoneToSend = PreparePoint.TURN_PREPARE;
					}
					else if (curTargetNode.HasFlag(PathFlag.STUNT_UP))
					{
						_curInterestingPathNode = curTargetNode;
						_toZoneTime = StuntPrepareTime;
						_zoneToSend = PreparePoint.STUNT_PREPARE;
					}
					else if (curTargetNode.HasFlag(PathFlag.JUMP_UP))
					{
						_curInterestingPathNode = curTargetNode;
						_toZoneTime = JumpPrepareTime;
						_zoneToSend = PreparePoint.JUMP_PREPARE;
					}
                    else if (curTargetNode.HasFlag(PathFlag.STEP_UP_JUMP))
                    {
                        _curInterestingPathNode = curTargetNode;
                        _toZoneTime = JumpPrepareTime;
                        _zoneToSend = PreparePoint.STEP_UP_JUMP_PREPARE;
                    }
                    else if (curTargetNode.HasFlag(PathFlag.MOGUL_START))
					{
						_curInterestingPathNode = curTargetNode;
						_toZoneTime = MogulsPrepareTime;
						_zoneToSend = PreparePoint.MOGULS_PREPARE;
					}
					else if (curTargetNode.HasFlag(PathFlag.FINISH) && _vehicleNav.IsLastLap())
					{
						
						_curInterestingPathNode = curTargetNode;
						_toZoneTime = FinishPrepareTime;
						_zoneToSend = PreparePoint.FINISH_PREPARE;
					}
				}
			}
			// For example, with TurnPrepareTime 0.5, a predicted travel time of 0.4 s sends
			// TURN_PREPARE now and clears the pending node.
			if (_curInterestingPathNode != null)
			{
				float travelDistance = _vehicleNav.GetDistanceToNode(_curInterestingPathNode);
				float travelTime = _vehiclePh.GetTimeToTravelDistance(travelDistance);
                
                if(travelTime <= _toZoneTime)
				{
					SendPreparePointEvent(_curInterestingPathNode, _zoneToSend);
					_curInterestingPathNode = null;
				}
			}
		}

		/// <summary>
		/// A null node does nothing. Duplicates are detected only against the last sent node's
		/// index, so a node can be sent again after a different one.
		/// </summary>
		void SendPreparePointEvent(TrajectoryNode curTargetNode, PreparePoint targetZone)
		{
			if (curTargetNode == null)
			{
				return;
			}
			if (_lastSendedPathNode != null && _lastSendedPathNode.index == curTargetNode.index)
			{
				return;
			}
			_lastSendedPathNode = curTargetNode;

			if(!_insideAction)
			{
				Messager.BroadcastGlobalMessage(new OnVehicleAnimPassedPreparePoint
				{
					vehicle = _vehicle,
					preparePoint = targetZone,
					targetNode = curTargetNode
				});
			}
			else
			{
				_dynamicZonesEventsInfo.AddLast(new PreparePointSendInfo(curTargetNode, targetZone));
			}
		}

		/// <summary>
		/// Clears the duplicate check and the queue, so the same nodes can fire again in a new
		/// race.
		/// </summary>
		void ResetPreparePoints()
		{
			_insideAction = false;
			_lastSendedPathNode = null;
			_curInterestingPathNode = null;
			_dynamicZonesEventsInfo.Clear();
		}

		// Update is called once per frame
		void Update()
		{
			// Prepare points are checked first, then the float parameters, then the tag commands
			// for every layer.
			CheckPreparePoint();

			if (_animator != null)
			{
				float normSpeed = _vehiclePh.GetSpeed()/_vehiclePh.GetMaxSpeed();
				// turn_steepness reaches 1 at two thirds of max speed; for example, a normalized
				// speed of 0.4 gives 0.6.
				_animator.SetFloat(_turnSteepnessId, Mathf.Clamp01(1.5f*normSpeed));

				AnimatorStateInfo animInfo = _animator.GetCurrentAnimatorStateInfo(0);

				// Only the fractional part is kept, so a looping clip gives 0..1 each cycle; a
				// normalized time of 2.3 gives 0.3.
				_animator.SetFloat(_curStateTime, animInfo.normalizedTime - (int)animInfo.normalizedTime);

				for (int i = 0; i < _animator.layerCount; ++i)
				{
					UpdateTransitionActions(i);
					UpdateAnimTimeCommands(i);
				}
			}
		}

		/// <summary>
		/// Registers eight tag hashes per parameter: set and reset, each for any time, in, out and
		/// clip end.
		/// </summary>
		private int RegisterParamsActions(string paramName)
		{
			int paramId = Animator.StringToHash(paramName);

			RegisterIOParamAction("R", paramName, paramId, CommandInfo.Action.Reset);
			RegisterIOParamAction("S", paramName, paramId, CommandInfo.Action.Set);
			
			return paramId;
		}

		void RegisterIOParamAction(string commandName, string paramName, int paramId, CommandInfo.Action action)
		{
			// The formats produce tags such as "[S:p]" (any time), "[IS:p]" (on entering),
			// "[OR:p]" (reset on leaving) and "[ES:p]" (near clip end). Re-registering a hash
			// overwrites its command.
			_tagCommands[Animator.StringToHash(string.Format("[{0}:{1}]", commandName, paramName))] = new CommandInfo(paramId, action, CommandInfo.ActionTime.Always);
			_tagCommands[Animator.StringToHash(string.Format("[I{0}:{1}]", commandName, paramName))] = new CommandInfo(paramId, action, CommandInfo.ActionTime.In);
			_tagCommands[Animator.StringToHash(string.Format("[O{0}:{1}]", commandName, paramName))] = new CommandInfo(paramId, action, CommandInfo.ActionTime.Out);
			_tagCommands[Animator.StringToHash(string.Format("[E{0}:{1}]", commandName, paramName))] = new CommandInfo(paramId, action, CommandInfo.ActionTime.AnimEnd);
		}


		void UpdateTransitionActions(int layerId)
		{
			if (_animator == null)
			{
				return;
			}
			if (_animator.IsInTransition(layerId))
			{
				AnimatorTransitionInfo transInfo = _animator.GetAnimatorTransitionInfo(layerId);
				
				// Commands run only on the first frame of a new transition: the source state's Out
				// tag, the transition's own name, then the destination's In tag. In that order, a
				// later write to the same parameter wins.
				if (!_lastTransition.ContainsKey(layerId) || _lastTransition[layerId] != transInfo.nameHash)
				{
					_lastTransition[layerId] = transInfo.nameHash;
					
					AnimatorStateInfo curStateInfo = _animator.GetCurrentAnimatorStateInfo(layerId);
					AnimatorStateInfo nextStateInfo = _animator.GetNextAnimatorStateInfo(layerId);

					ProcessCommand(curStateInfo.tagHash, CommandInfo.ActionTime.Out, _animsParamSetVal, _animsParamResetVal);
					ProcessCommand(transInfo.userNameHash, CommandInfo.ActionTime.Always, _animsParamSetVal, _animsParamResetVal);
					ProcessCommand(nextStateInfo.tagHash, CommandInfo.ActionTime.In, _animsParamSetVal, _animsParamResetVal);
				}
			}
			else
			{
				// Clearing to 0 outside transitions lets the same transition fire again the next
				// time it happens.
				_lastTransition[layerId] = 0;
			}
		}
		void UpdateAnimTimeCommands(int layerId)
		{
			if (_animator == null)
			{
				return;
			}
			AnimatorStateInfo curStateInfo = _animator.GetCurrentAnimatorStateInfo(layerId);
			// Clip-end commands fire once, when the state passes 90% of its clip. The stored hash
			// persists, so re-entering the same state fires again only after another state on that
			// layer has passed 90%.
			if(curStateInfo.normalizedTime>0.9)
			{
				if (!_lastState.ContainsKey(layerId) || _lastState[layerId] != curStateInfo.nameHash)
				{
					_lastState[layerId] = curStateInfo.nameHash;
					
					ProcessCommand(curStateInfo.tagHash, CommandInfo.ActionTime.AnimEnd, _animsParamSetVal, _animsParamResetVal);
				}

			}
		}
		
		bool ProcessCommand(int commandHash,  CommandInfo.ActionTime actionTime, int setVal, int resetVal)
		{
			if (commandHash == _emptyStringHash)
			{
				return false;
			}
			if (_tagCommands.ContainsKey(commandHash))
			{
				CommandInfo command = _tagCommands[commandHash];
				// A command matches when either side is Always or both timings are equal; it then
				// writes the set or reset value.
				if (command.actionTime == CommandInfo.ActionTime.Always ||
				    actionTime == CommandInfo.ActionTime.Always ||  
				    command.actionTime == actionTime)
				{
					switch (command.action)
					{
						case CommandInfo.Action.Reset:
							_animator.SetInteger(command.paramId, resetVal);
							break;
						case CommandInfo.Action.Set:
							_animator.SetInteger(command.paramId, setVal);
							break;
					}
				}
			}
			return false;
		}
		private void DelayedAction(Action action, float delay)
		{
			StartCoroutine(DelayedActionCoroutine(action, delay));
		}
		private void DelayedAction(Action action, Func<bool> waitDelegate)
		{
			StartCoroutine(DelayedActionCoroutine(action, waitDelegate));
		}

		/// <summary>
		/// A delay of zero or less waits a single frame. WaitForSeconds runs on scaled time.
		/// </summary>
		private IEnumerator DelayedActionCoroutine(Action action, float delay)
		{
			if (delay <= 0)
			{
				yield return null;
			}
			else
			{
				yield return new WaitForSeconds(delay);
			}
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// The predicate is checked at once, so the action can run on the same frame as the call.
		/// After that it is checked once per frame; a null predicate runs the action immediately.
		/// </summary>
		private IEnumerator DelayedActionCoroutine(Action action, Func<bool> waitDelegate)
		{
			if (waitDelegate != null)
			{
				while (!waitDelegate())
				{
					yield return null;	
				}
			}
			if (action != null)
			{
				action();
			}
		}

		bool IsCurStateTaggedAs(int layerId, int _tagId)
		{
			if (_animator.GetCurrentAnimatorStateInfo(layerId).tagHash == _tagId)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The next state exists only during a transition, so outside one this returns false.
		/// </summary>
		bool IsNextStateTaggedAs(int layerId, int _tagId)
		{
			if (_animator.IsInTransition(layerId))
			{
				return _animator.GetNextAnimatorStateInfo(layerId).tagHash == _tagId;
			}
			return false;
		}

		bool IsCurOrNextStateTaggedAs(int layerId, int _tagId)
		{
			if(_animator.GetCurrentAnimatorStateInfo(layerId).tagHash == _tagId)
			{
				return true;
			}
			if (_animator.IsInTransition(layerId))
			{
				return _animator.GetNextAnimatorStateInfo(layerId).tagHash == _tagId;
			}
			return false;
		}

		bool IsNextStateClipLooped(int layerId)
		{
			if (_animator.IsInTransition(layerId))
			{
				return _animator.GetNextAnimatorStateInfo(layerId).loop;
			}
			return false;
		}

		/// <summary>
		/// Scale is clip length over target time; for example, a 1.2 s clip with a 0.6 s target
		/// gives 2. Outside a transition it returns 1.
		/// </summary>
		float CalcAnimScaleByNextState(int layerId, float targetTime)
		{
			float scale = 1;
			if (_animator.IsInTransition(layerId))
			{
				float srcTime = _animator.GetNextAnimatorStateInfo(0).length;
				scale = srcTime/targetTime;
			}
			return scale;
		}

		float CalcAnimScaleByCurState(int layerId, float targetTime)
		{
			float srcTime = _animator.GetCurrentAnimatorStateInfo(0).length;
			float scale = srcTime/targetTime;
			return scale;
		}

		// Update is called once per frame
		void LateUpdate()
		{
			// Skips when there is no physics component or the rear wheel is exactly still, so the
			// wheels keep their last angle.
			if (_vehiclePh == null || _vehiclePh.GetRearWheel().GetAngularSpeed()==0)
			{
				return;
			}

			// For example, an angular speed of 10 with a 0.02 s frame adds 1.2 to the angle. Both
			// wheels use the same angle.
			_wheelsRotAngle += _vehiclePh.GetRearWheel().GetAngularSpeed() * 6 * Time.deltaTime;

			if (rearWheelTransform)
			{
				var nextRearLocalEulerAngles = _initRearWheelAngles;
				nextRearLocalEulerAngles[(int)rearWheelRotationAxis] = _wheelsRotAngle;
				rearWheelTransform.localRotation = Quaternion.Euler(nextRearLocalEulerAngles);
			}

			if (forwardWheelTransform)
			{
				var nextFrontLocalEulerAngles = _initFrontWheelAngles;
				nextFrontLocalEulerAngles[(int)forwardWheelRotationAxis] = _wheelsRotAngle;
				forwardWheelTransform.localRotation = Quaternion.Euler(nextFrontLocalEulerAngles);
			}
		}
		#endregion
		#endregion //MONO
	}
}
