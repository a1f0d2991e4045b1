/*
 * Simulates a vehicle as two ground contact points a fixed wheelbase apart, driven by Engine,
 * Gearbox, Clutch, Differential and rear Wheel components that Configure finds by name and fills
 * from Game.VehicleParams. Each frame Update runs the speed and rotation controllers, then
 * UpdatePosition copies the transform into a DummyTransform, integrates it in up to six substeps,
 * reports each substep to the VehicleNavigator and writes the result to the Rigidbody. On the
 * ground the contact points move along _dirVec at GetSpeed() and are snapped down by raycasts.
 * During a stunt a ballistic velocity slowed by gravity and wind replaces this until a wheel
 * touches ground after more than 0.2 s airborne. Configure must run after Awake, and StuntUp and
 * SetForward read the dummy transform, which exists only inside the substep loop.
 */
using UnityEngine;
using System;

namespace Racing {
	public class VehiclePh : MonoBehaviour {
		private Collider _col;

		/// <summary>
		/// Declaration order matters: Update treats any state at or below UNDEFINED as not
		/// configured.
		/// </summary>
		private enum State {
			UNDEFINED,
			CONFIGURED,
			STARTING,
			STUNTING,
			AFTER_STUNT,
			CRASH
		}

		/// <summary>
		/// Each contact point sits half of this ahead of or behind the body centre.
		/// </summary>
		private float _wheelBase = 2.0f;

		/// <summary>
		/// Set by StuntUp so the substep loop skips the rest of the frame after the step in which
		/// the stunt began.
		/// </summary>
		private bool _interruptUpdate = false;

		private Vector3 _frontWheelPos = new Vector3();
		private Vector3 _rearWheelPos = new Vector3();

		
		private State state = State.UNDEFINED;
		/// <summary>
		/// SetDirection stores this normalized; UpdatePosition then replaces its y with the body
		/// slope whenever both wheels have ground contact.
		/// </summary>
		private Vector3 _dirVec = Vector3.right;
		private GameObject _obj;

		private Engine _engine;
		private Wheel _rearWheel;
		private Gearbox _gearbox;
		private Clutch _clutch;
		private Differential _differential;
		private Transform _frontWheelTransform;
		private Transform _rearWheelTransform;
		private Game.TapZone _actionZone = Game.TapZone.EARLY;

		private float _estimatedStuntHeight;
		private float _estimatedStuntDuration;
		private float _estimatedStuntDistance;
		private float _optimalShiftRpm;

		private Vector3 _windForce = Vector3.zero;

		private Game.VehicleParams _vehParams;

		private float _stuntSpeed;
		private float _prevMu = -1;

		private SpeedupController _speedupController;
		private RotationController _rotationController;
		private RotateAroundController _rotateAroundController;

		private Vector3 _vStuntSpeed;

		private bool _rwHasTraction;
		private bool _fwHasTraction;
		/// <summary>
		/// Replaced by StuntUp from the wind force before any stunt step reads it.
		/// </summary>
		private float _deccelX = 5f;
		private float _deccelY;
		private Vehicle _vehicle;
		private float _destSpeed;
		private float _timeScale = 1.0f;

		private PhysicsSimulator _simulator = new PhysicsSimulator();


		public Engine GetEngine() {
			return _engine;
		}

		public Wheel GetRearWheel() {
			return _rearWheel;
		}

		public Gearbox GetGearBox() {
			return _gearbox;
		}

		public Clutch GetClutch() {
			return _clutch;
		}

		public Differential GetDifferential() {
			return _differential;
		}

		private float _stuntTime;

		private float _g = 9.8f;

		private float _stuntUpBoost = 0f;
		private float _stuntUpBoostMod = 1f;

		//Changing x stunt distortion
		private float _angleXMinClampVal;
		/// <summary>
		/// Bounds, in degrees, for the stunt pitch acos(forward.y): 0 is straight up, 90 level, 180
		/// straight down. The defaults 0 and 180 let the body always turn to face its motion.
		/// </summary>
		private float _angleXMaxClampVal = 180f;

		public float angleXMinClampVal {
			get {
				return _angleXMinClampVal;
			}
			set {
				_angleXMinClampVal = value;
			}
		}
		public float angleXMaxClampVal {
			get {
				return _angleXMaxClampVal;
			}
			set {
				_angleXMaxClampVal = value;
			}
		}
		public float gravityVal {
			get {
				return _g;
			}
		}
		private DummyTransform _dummyTransform;
		private Transform _transform;
		private Rigidbody _rigidBody;
		private VehicleNavigator _navigator;

		private Game.Race_OverrideVehicleSpeed _speedOverrideExclusion;
		/// <summary>
		/// Multiplies wheel speed in GetSpeed(); Update refreshes it from the speed-override
		/// exclusion when one exists, otherwise it stays 1.
		/// </summary>
		private float _globalSpeedCoeff = 1f;

		public void Awake() {
			_transform = transform;
			_rigidBody = rigidbody;
			_vehicle = GetComponent<Vehicle>();
		}

		/// <summary>
		/// The gearbox gets a single ratio of 1, so the overall transmission ratio equals the
		/// differential's Mg. The rear wheel transform falls back to wheelRear_handler when
		/// wheelRear is absent.
		/// </summary>
		public void Configure(Game.VehicleParams vehParams) {
			_vehParams = vehParams;
			_frontWheelTransform = Utils.FindTransform(_transform, "wheelFront");
			_rearWheelTransform = Utils.FindTransform(_transform, "wheelRear");
			_rearWheelTransform = _rearWheelTransform ?? Utils.FindTransform(_transform, "wheelRear_handler");
			_engine = Utils.FindObject(gameObject, "Engine").GetComponent<Engine>();
			_gearbox = Utils.FindObject(gameObject, "Gearbox").GetComponent<Gearbox>();
			_clutch = Utils.FindObject(gameObject, "Clutch").GetComponent<Clutch>();
			_differential = Utils.FindObject(gameObject, "Differential").GetComponent<Differential>();
			_rearWheel = _rearWheelTransform.GetComponent<Wheel>();

			_engine.MaxRpm = vehParams.maxRpm;
			_engine.MaxTorque = vehParams.maxTorque;
			_engine.MinRpm = vehParams.minRpm;
			_engine.SetTorqueCurve(Env.play.reference.Get<Game.CurveRef>(vehParams.torqueCurve).curve);
			_engine.CritRpmZoneLength = vehParams.critRpmZoneLength;
			_engine.RevUpRpmDelta = vehParams.revUpRpmDelta;
			_engine.RevDownRpmDelta = vehParams.revDownRpmDelta;

			_differential.Mg = vehParams.mg;
			_gearbox.Gears = new float[] {1};

			_rearWheel.WheelRadius = vehParams.wheelRadius;
			_rearWheel.Weight = vehParams.mass;
			_rearWheel.Cx = vehParams.cx;
			_rearWheel.Friction = vehParams.friction;
			_gearbox.OnGearShiftComplete += Handle_GearShiftComplete;
			_engine.StartUp();

			_frontWheelPos = _transform.position + _transform.forward * _wheelBase / 2.0f;
			_rearWheelPos = _transform.position - _transform.forward * _wheelBase / 2.0f;

			// Must follow the setup above, because the rpm scan reads the torque curve,
			// transmission ratio and wheel.
			CalculateOptimalRpmForStart();

			_speedupController = new SpeedupController(this);
			_rotationController = new RotationController();

			_accelerationBoost = vehParams.accelerationBoost;
			_decelerationBoost = vehParams.decelerationBoost;
			// A factor of 1 + accelerationBoost with infinite duration; a boost of 0.5 gives 1.5.
			_rearWheel.SetExtraForce(1 + _accelerationBoost, float.PositiveInfinity);
			state = State.CONFIGURED;
		}

		public void SetStuntUpBoost(float boost) {
			_stuntUpBoost = boost;
		}

		/// <summary>
		/// During a stunt this scales the current vertical velocity at once; otherwise it becomes
		/// the multiplier for the next StuntUp and stays until set again.
		/// </summary>
		public void ApplyStuntUpBoost(float boost) {
			if (state == State.STUNTING) {
				_vStuntSpeed.y *= boost;
			} else {
				_stuntUpBoostMod = boost;
			}
		}

		public float CalcStuntUpBoost() {
			return CalcStuntUpBoost(_stuntUpBoostMod);
		}

		/// <summary>
		/// Extra launch speed for the vertical component: _stuntUpBoost 4 with modifier 1.5 adds 6
		/// before the sum is multiplied by sin(angle).
		/// </summary>
		public float CalcStuntUpBoost(float boost) {
			return _stuntUpBoost * boost;
		}

		/// <summary>
		/// UpdatePosition calls the navigator without a null check, so a VehicleNavigator must be
		/// on the same object.
		/// </summary>
		private void Start() {
			_frontWheelPos = _transform.position + _transform.forward * _wheelBase / 2.0f;
			_rearWheelPos = _transform.position - _transform.forward * _wheelBase / 2.0f;
			_navigator = GetComponent<VehicleNavigator>();
			_speedOverrideExclusion = Env.play.exclusions.Get<Game.Race_OverrideVehicleSpeed>();
		}

		/// <summary>
		/// Because Handle_GearShiftComplete calls this, each finished gear shift also sets the
		/// engine back to _optimalShiftRpm.
		/// </summary>
		public void SerrieClutch() {
			_engine.SetRpm(_optimalShiftRpm);
			_clutch.SetClutchState(Clutch.State.SERRIED);
		}

		public void UnSerrieClutch() {
			_clutch.SetClutchState(Clutch.State.NOT_SERRIED);
		}

		public void GasPedalDown() {
			_engine.SetAcceleratorLevel(1f);
		}

		public void GasPedalUp() {
			_engine.SetAcceleratorLevel(0f);
		}
		
		public void GasSetRatio(float gasRatio) {
			_engine.SetAcceleratorLevel(gasRatio);
		}

		public void SetRearWheelSpeedCoef(float k){
			_rearWheel.SetSpeedCoef (k);
		}
		/// <summary>
		/// Releases the clutch with zero clutch time and requests the shift only while the current
		/// gear is below the last index; completion fires OnGearShiftComplete, which re-engages the
		/// clutch.
		/// </summary>
		private void SetGear(int gear) {

			if (GetCurrentGear() < _gearbox.Gears.Length - 1 && GetCurrentGear() < _gearbox.Gears.Length - 1) {
				_clutch.ClutchTime = 0;
				_clutch.SetClutchState(Clutch.State.NOT_SERRIED);
				_gearbox.RequestGearShift(gear);
			}
		}

		/// <summary>
		/// Unlike SetGear, these neither check the gear range nor release the clutch.
		/// </summary>
		public void GearUp() {
			_gearbox.RequestGearShift(_gearbox.GetCurrentGear() + 1);
		}

		public void GearDown() {
			_gearbox.RequestGearShift(_gearbox.GetCurrentGear() - 1);
		}

		/// <summary>
		/// In CRASH, UpdatePosition stops moving the body, Update returns after the controllers,
		/// and GetSpeed reports the last stunt velocity.
		/// </summary>
		public void StuntFailed() {
			state = State.CRASH;
		}

		public float GetStuntHeight() {
			return _estimatedStuntHeight;
		}

		public float GetStuntDuration() {
			return _estimatedStuntDuration;
		}

		/// <summary>
		/// Predicts flight time from launch until ground contact and stores the predicted landing
		/// point; sets _stuntFinishPoint, _stuntFinish2 and, on a ground hit, _stuntFinishPos.
		/// </summary>
		private float CalculateStuntDuration(float angle, float stuntSpeedX, float stuntSpeedY) {
			_stuntStartPos = _dummyTransform.position;

			float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
			float cos = Mathf.Cos(angle * Mathf.Deg2Rad);
			float sx = stuntSpeedX;
			float sy = stuntSpeedY;

			//vertical stunt
			float tvert = sy / _deccelY;
			// tvert is the time to the apex and Svert the apex height; Dvert is the speed after
			// falling Svert under _g, so flyt = 2·Svert/Dvert is that fall time, since the fall's
			// average speed is Dvert/2.
			float Svert = tvert * sy - _deccelY * tvert * tvert / 2.0f;
			float Dvert = Mathf.Pow(2 * _g * Svert, 0.5f);
			float flyt = Dvert > 0 ? 2 * Svert / Dvert : 0f;
			float tstunt = tvert + flyt;
			//horizontal stunt
			float thorz = sx / _deccelX;
			float tmovingforward = sy / _deccelY;
			// The horizontal slowdown cannot outlast the flight; with zero wind _deccelX is 0,
			// thorz is infinite and this sets it to tstunt.
			if (tstunt < thorz) {
				thorz = tstunt;
			}
			Vector3 dir = _dirVec;
			// Flattened so the distance is measured horizontally; dir is not renormalized
			// afterwards.
			dir.y = 0;
			float thorzS = sx * thorz - _deccelX * thorz * thorz / 2.0f;
			_stuntFinishPoint = _dummyTransform.position + dir * thorzS;
			_stuntFinish2 = _stuntFinishPoint;
			Vector3 currentLoc = _stuntFinishPoint;

			RaycastHit hit;
			float finalX = sx - _deccelX * tstunt;
			if (finalX < 0) {
				finalX = 0f;
			}
			float flyy = _g * flyt;
			float tgAngle = (float)Math.Atan(flyy / finalX) * Mathf.Rad2Deg;
			Vector3 v = new Vector3(Mathf.Cos(tgAngle * Mathf.Deg2Rad), -Mathf.Sin(tgAngle * Mathf.Deg2Rad), 0);
			bool hitted = Physics.Raycast(new Ray(currentLoc + Vector3.up * 10f, Vector3.down), out hit, Mathf.Infinity);
			// hitY is how far the ground lies below the launch-height prediction. With flyyy the
			// falling speed at launch height, Dvert2 is the speed on reaching ground and
			// 2·hitY/(Dvert2 + flyyy) the extra time. Example: speed 20 at 30 degrees, no wind or
			// boost: sy = 10, tvert ≈ 1.02, Svert ≈ 5.1, Dvert = 10, tstunt ≈ 2.04, flat distance
			// ≈ 17.32 × 2.04 ≈ 35.3; ground 2 below adds 4/21.8 ≈ 0.18 s. Without a hit the flat
			// prediction stands.
			if (hitted) {
				float hitY = currentLoc.y - hit.point.y;

				_stuntFinishPoint = hit.point;
				float flyyy = flyy;
				float Dvert2 = Mathf.Pow(2 * _g * hitY + flyyy * flyyy, 0.5f);
				float flyt2 = (Dvert2 + flyyy) > 0 ? 2 * hitY / (Dvert2 + flyyy) : 0f;

				tstunt += flyt2;
				_stuntFinishPos = hit.point;

			}

			return tstunt;

		}
		public void StuntUp(float angle) {
			StuntUp(angle, GetSpeed());
		}

		/// <summary>
		/// Ignored while already stunting. Reads _dummyTransform, so it must be reached during the
		/// substep loop of UpdatePosition().
		/// </summary>
		public void StuntUp(float angle, float speed) {
			if (state == State.STUNTING) {
				return;
			}
			_interruptUpdate = true;

			_stuntSpeed = speed;
			_stuntTime = 0;

			float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
			float cos = Mathf.Cos(angle * Mathf.Deg2Rad);

			// Deceleration is wind force per unit of wheel weight scaled by Cx, with gravity added
			// vertically; zero wind gives _deccelX 0 and _deccelY equal to _g.
			_deccelX = (_windForce.x / _rearWheel.Weight) * _rearWheel.Cx;
			_deccelY = (_g + (_windForce.y / _rearWheel.Weight) * _rearWheel.Cx);
			var boostSpeed = CalcStuntUpBoost();
			// The boost raises only the vertical component.
			_vStuntSpeed = new Vector3(_stuntSpeed * cos, (_stuntSpeed + boostSpeed) * sin, 0.0f);

			_stuntStartPos = _dummyTransform.position;

			_stuntAngle = angle;


			// Predicted once at takeoff; the real flight is integrated step by step and ends on
			// ground contact, so the two can differ.
			_estimatedStuntDuration = CalculateStuntDuration(angle, _vStuntSpeed.x, _vStuntSpeed.y);

			_estimatedStuntDistance = Vector3.Distance(_stuntFinishPoint, _dummyTransform.position);

			state = State.STUNTING;
		}

		/// <summary>
		/// Vector3.Angle is unsigned, so the launch angle is 0 to 180 degrees.
		/// </summary>
		public void StuntUp() {
			Vector3 dirVec = _dirVec;
			float angle = Vector3.Angle(dirVec, _dummyTransform.forward);
			StuntUp(angle);

		}

		public void StuntDown() {

		}

		public Vector3 GetStuntFinishPoint() {
			return _stuntFinishPoint;
		}

		public float GetStuntDistance() {
			return _estimatedStuntDistance;
		}

		/// <summary>
		/// Before Configure the drivetrain parts are unset, so these getters return 0 in UNDEFINED.
		/// </summary>
		public float GetMaxRpm()
		{
			if (state == State.UNDEFINED) {
				return 0;
			}

			return _engine.MaxRpm;
		}
		public float GetCurrentRPM() {
			if (state == State.UNDEFINED) {
				return 0;
			}

			return _engine.GetRpmFromSource();
		}

		public float GetCurrentGear() {
			if (state == State.UNDEFINED) {
				return 0;
			}

			return _gearbox.GetCurrentGear();
		}

		/// <summary>
		/// 3.6 converts metres per second to kilometres per hour.
		/// </summary>
		public float GetCurrentSpeed() {
			return GetSpeed() * 3.6f;
		}

		/// <summary>
		/// Wheel points are rebuilt from the landed pose so the next ground step starts from it.
		/// </summary>
		private void OnJumpFinished() {
			state = State.CONFIGURED;
			Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleDummyLanded() { vehicle = _vehicle });
			_frontWheelPos = _dummyTransform.position + _dummyTransform.forward * _wheelBase / 2.0f;
			_rearWheelPos = _dummyTransform.position - _dummyTransform.forward * _wheelBase / 2.0f;
		}

		private Vector3 _stuntStartPos;
		private Vector3 _stuntXStopPos;
		private Vector3 _stuntFinishPos;
		private Vector3 _stuntFinishPoint;
		private Vector3 _stuntFinish2 = Vector3.zero;
		private Vector3 _hitPos;

		/// <summary>
		/// Editor markers: stunt start green, predicted flat finish blue, ground finish yellow,
		/// travel direction and body forward as rays, and both contact points.
		/// </summary>
		private void OnDrawGizmos() {
			Gizmos.color = Color.red;
			Gizmos.color = Color.green;
			Gizmos.DrawCube(_stuntStartPos, Vector3.one * 0.5f);
			Gizmos.color = Color.red;
			Gizmos.DrawCube(_stuntXStopPos, Vector3.one * 0.5f);
			Gizmos.color = Color.blue;
			Gizmos.DrawCube(_stuntFinish2, Vector3.one * 0.5f);
			Gizmos.color = Color.yellow;
			Gizmos.DrawCube(_stuntFinishPoint, Vector3.one * 0.05f);

			Gizmos.DrawRay(this.transform.position, _dirVec * 5f);
			Gizmos.color = Color.red;
			Gizmos.DrawRay(this.transform.position, this.transform.forward * 5f);

			Gizmos.DrawCube(_rearWheelPos, Vector3.one * 0.2f);
			Gizmos.DrawCube(_frontWheelPos, Vector3.one * 0.2f);

		}

		/// <summary>
		/// _isFly becomes true after more than 0.2 s with neither wheel touching; only then does
		/// contact end a stunt.
		/// </summary>
		private bool _isFly;
		private float _flyTime;
		private Vector3 _forceDir;

		/// <summary>
		/// Casts along dir from 1.5 behind position, length |force| + 1.5, on the Default layer, so
		/// ground up to 1.5 above the point is found too. Returns the hit point and normal, or the
		/// point moved by |force| with a zero normal.
		/// </summary>
		private bool UpdateCollision(Vector3 position, Vector3 dir, float force, out Vector3 newPos, out Vector3 normal) {
			if (_defaultLayer == -1) {
				_defaultLayer = 1 << LayerMask.NameToLayer("Default");
			}

			RaycastHit hit;
			bool result = false;
			force = Mathf.Abs(force);
			var hitted = Physics.Raycast(new Ray(position - dir * 1.5f, dir), out hit, force + 1.5f, _defaultLayer);
			if (hitted) {
				// A nearest hit tagged Vehicle counts as no hit.
				hitted = !hit.collider.gameObject.CompareTag("Vehicle");
			}
			if (hitted) {
				newPos = hit.point ;
				result = true;
				normal = hit.normal;
				_hitPos = hit.point;
			} else {
				newPos = position + dir * force;
				normal = Vector3.zero;
			}

			return result;
		}

		/// <summary>
		/// (vec × axis) × vec equals axis·|vec|² − vec·(vec·axis): perpendicular to vec, in the
		/// plane of vec and axis.
		/// </summary>
		private Vector3 GetPerpVector(Vector3 vec, Vector3 axis) {
			Vector3 cross = Vector3.Cross(vec, axis);
			Vector3 cross1 = Vector3.Cross(cross, vec);
			return cross1;
		}

		private Vector3 GetPerpVector(Vector3 vec) {
			Vector3 cross = Vector3.Cross(vec, Vector3.right);
			Vector3 cross1 = Vector3.Cross(cross, vec);
			return cross1;
		}

		private void UpdatePosition(float deltaTime, DummyTransform dummyTransform) {
			if (state == State.CRASH) {
				return;
			}

			Vector3 prevPos = dummyTransform.position;


			var noTraction = !_rwHasTraction && !_fwHasTraction;

			// Uses traction from the previous step, so airborne time accumulates across steps.
			if (noTraction) {
				_flyTime += deltaTime;
				if (_flyTime > 0.2f) {
					_isFly = true;
				}
			} else {
				_isFly = false;
				_flyTime = 0;
			}

			float distance = 0.0f;
			float distanceFalling = 0;

			float cosAlpha;
			float sinAlpha = dummyTransform.forward.y;


			if (_rwHasTraction && _fwHasTraction) {
				_dirVec.y = sinAlpha;
			}
			// The slope's cosine scales the ground fall length below.
			cosAlpha = Mathf.Sqrt(1 - sinAlpha * sinAlpha);
			if (state == State.STUNTING) {
				// x moves along _dirVec including any y it holds; diff.y is then replaced by the
				// vertical velocity.
				Vector3 diff = _vStuntSpeed.x * _dirVec * deltaTime;
				diff.y = _vStuntSpeed.y * deltaTime;
				dummyTransform.position += diff;

				Vector3 deccel = new Vector3(_deccelX, _deccelY, 0.0f);
				_vStuntSpeed -= deccel * deltaTime;
				
				if (_vStuntSpeed.x < 0) {
					_vStuntSpeed.x = 0;
				}
				// Once falling, the wind's vertical part is dropped and only _g acts.
				if (_vStuntSpeed.y < 0) {
					_deccelY = _g;
				}
				_stuntTime += deltaTime;
				_forceDir = diff.normalized;

				var angle = Mathf.Acos(dummyTransform.forward.y) * Mathf.Rad2Deg;
				
				// Skipped while the rotation controller is active or the pitch is outside the
				// clamp range.
				if (!_rotationController.IsActive() && angle >= _angleXMinClampVal && angle <= _angleXMaxClampVal) {
				    dummyTransform.forward = dummyTransform.position - prevPos;
				}

				// Zero distance keeps contact points in place, so each ray only reaches 1.5 above
				// the point.
				distance = 0;
				distanceFalling = 0;

			} else {
				// Example: speed 20, step 0.0167: distance ≈ 0.334, _g·dt ≈ 0.164, distanceFalling
				// ≈ 0.17; UpdateCollision takes its absolute value after cosAlpha scaling.
				distance = GetSpeed() * deltaTime;
				distanceFalling = distance - (_g * deltaTime);
			}

			float halfWheelOff = _wheelBase * 0.5f;

			var wheelOffset = dummyTransform.forward * halfWheelOff;
			_frontWheelPos = dummyTransform.position + wheelOffset;
			_rearWheelPos = dummyTransform.position - wheelOffset;

			_rearWheelPos += _dirVec * distance;
			_frontWheelPos += _dirVec * distance;

			Vector3 rearWheelPosTemp = _rearWheelPos;
			Vector3 frontWheelPosTemp = _frontWheelPos;
			Vector3 rearNormal, forwardNormal;
			bool rwHit, fwHit;
			if (_collisionDetection) {
				Vector3 fallVector = -dummyTransform.up;
				float fallForce = distanceFalling * cosAlpha;
				rwHit = UpdateCollision(_rearWheelPos, fallVector, fallForce, out rearWheelPosTemp, out rearNormal);
				fwHit = UpdateCollision(_frontWheelPos, fallVector, fallForce, out frontWheelPosTemp, out forwardNormal);

			} else {
				forwardNormal = Vector3.zero;
				rearNormal = Vector3.zero;
				rwHit = false;
				fwHit = false;
			}

			var frontCol = fwHit && !rwHit;
			var backCol = fwHit && rwHit;
			
			if (state != State.STUNTING) {
				// On the ground the body is rebuilt from the contact points: forward from rear to
				// front, centre half a wheelbase behind the front.
				dummyTransform.forward = frontWheelPosTemp - rearWheelPosTemp;
				dummyTransform.position = frontWheelPosTemp - dummyTransform.forward * halfWheelOff;
			}

			_rwHasTraction = rwHit;
			_fwHasTraction = fwHit;

			// Landing ends a stunt only after _isFly was set.
			if (rwHit || fwHit) {

				if (_isFly && state == State.STUNTING) {
					OnJumpFinished();
				}
			}
		}

		/// <summary>
		/// -1 marks the mask as not yet built; UpdateCollision replaces it on first use.
		/// </summary>
		private int _defaultLayer = -1;

		/// <summary>
		/// Example: frame 0.05 s at scale 1: ceil(0.05/0.033) + 1 = 3 substeps of about 0.0167 s;
		/// long frames are capped at 6 substeps.
		/// </summary>
		private void UpdatePosition() {

			float maxTimeStep = 0.033f;
			float maxSteps = 6f;
			float updateTime = Time.deltaTime * _timeScale;
			float subSteps = Mathf.Min((float)Mathf.CeilToInt(updateTime / maxTimeStep) + 1, maxSteps);
			float subTime = updateTime / subSteps;

			// A fresh dummy per frame, cleared at the end, so _dummyTransform is null outside this
			// method.
			_dummyTransform = new DummyTransform(_transform);
			for (int i = 0; i < subSteps; i++) {
				UpdatePosition(subTime, _dummyTransform);
				_navigator.PositionChanged(_dummyTransform);
				if (_interruptUpdate) {
					_interruptUpdate = false;
					break;
				}
			}
			// Kept so a pause can put the transform back at the last simulated position.
			_bikePos = _dummyTransform.position;
			_dummyTransform.ApplyToRigidbody(_rigidBody);
			_dummyTransform = null;
		}

		public void SetDirection(Vector3 direction) {
			_dirVec = direction.normalized;
		}

		public bool RearWheelHasTraction() {
			return _rwHasTraction;
		}

		private void CalculateOptimalRpmForDrag() {
			_optimalShiftRpm = _engine.GetMaxPowerRpm();
		}

		/// <summary>
		/// Scans rpm from half of MaxRpm upward in steps of 200 and keeps the rpm with the largest
		/// force-times-torque product. MaxRpm 7000 samples 3500 to 6900, 18 values; if none is
		/// positive the result is 0.
		/// </summary>
		private void CalculateOptimalRpmForStart() {
			float fGrip = 0;
			float fMaxGrip = 0;
			int nMaxRpm = Mathf.CeilToInt(_engine.MaxRpm / 2);
			for (int engineRpm = nMaxRpm; engineRpm < _engine.MaxRpm; engineRpm += 200) {
				float torque, force, fForce;
				float engineTorque = _engine.GetTorqueOnRpm(engineRpm) * GetTransmissionRatio();
				_rearWheel.CalculateForceOnWheel(engineTorque, 0, 1, out force, out torque, out fForce);
				fForce *= torque;
				if (fForce > fGrip) {
					fGrip = fForce;
					fMaxGrip = engineRpm;
				}
			}

			_optimalShiftRpm = fMaxGrip;
		}
		public Vector3 GetForceDirection() {
			return _forceDir;
		}

		private bool paused;
		
		public void OnRacePauseChanged(Racing.Events.OnRacePauseChanged msg){
			if (msg.paused) {
				_transform.position = _bikePos;
				paused = true;
			} else {
				paused = false;
			}
		}

		/// <summary>
		/// Controllers run even in CRASH; in STUNTING only the position integration runs, so wheel
		/// angle, speed override, slip messages and brake release wait until landing.
		/// </summary>
		public void Update() {
			if (state <= State.UNDEFINED) {
				return;
			}
			if (paused) {
				return;
			}
			_speedupController.Update();
			_rotationController.Update();
			if (_rotateAroundController != null) {
				_rotateAroundController.Update();
			}

			if (state == State.UNDEFINED || state == State.CRASH) {
				return;
			}

			if (state == State.STUNTING) {
				UpdatePosition();
				return;
			}

			_rearWheel.SetAngle(Utils.Angle2D(_dirVec, _transform.forward));

			if (_speedOverrideExclusion != null) {
				_globalSpeedCoeff = _speedOverrideExclusion.overrideSpeedCoeff(_vehicle);
			}

			UpdatePosition();

			// _prevMu starts at -1, so the first frame broadcasts the slip value.
			if (_rearWheel.GetMu() != _prevMu) {
				float mu = _rearWheel.GetMu();
		

				Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleDummyWheelSlip() { vehicle = _vehicle, slipCoef = mu });
				_prevMu = mu;
			}

			// When braking and wheel speed has fallen to _destSpeed, the brake is cleared and any
			// limit deferred by SetSpeedLimit applied once.
			if (_rearWheel.GetBreakingForce() > 0) {
				if (_rearWheel.GetSpeed() < _destSpeed || Mathf.Approximately(_rearWheel.GetSpeed(), _destSpeed)) {
					_rearWheel.SetBreakingForce(0);
					if (_speedLimit > 0) {
						_rearWheel.SetSpeedLimit(_speedLimit);
						_speedLimit = 0;
					}
				}
			}

		}

		/// <summary>
		/// Elapsed stunt time over the prediction: 1.0 s of 2.0 s gives 0.5; it can exceed 1 if the
		/// flight lasts longer, and is 0 without a positive estimate.
		/// </summary>
		public float GetStuntProgress() {
			if (_estimatedStuntDuration <= 0) {
				return 0;
			}
			Vector3 a = base.transform.position;
			a.y = 0f;
			Vector3 b = _stuntFinishPoint;
			b.y = 0f;
			float t = Vector3.Distance(a, b) / _estimatedStuntDistance;
			if (_estimatedStuntDuration > 0) {
				return _stuntTime / _estimatedStuntDuration;
			}
			return t;
		}

		/// <summary>
		/// With the clutch released no speed is reported, whatever the wheel does.
		/// </summary>
		public float GetSpeed() {

			if (state == State.UNDEFINED) {
				return 0;
			}
			if (state == State.CRASH) {
				return _vStuntSpeed.x + Mathf.Abs(_vStuntSpeed.y);
			}
			
			if (!_clutch.IsSerried()) {
				return 0;
			}

			return _globalSpeedCoeff * _rearWheel.GetSpeed();
		}

		public float GetWheelSlipping() {
			if (state == State.UNDEFINED) {
				return 0;
			}
			return _rearWheel.GetMu();
		}

		private void Handle_GearShiftComplete() {
			SerrieClutch();
		}

		public bool IsGearShifting() {
			return _gearbox.IsGearShiftRequested();
		}

		public Transform GetWheelTransform() {
			return _rearWheel.transform;
		}

		public void CancelSpeedup() {
			_speedupController.CancelSpeedup();
		}

		public void SpeedUp(float coef, float distance) {
			_speedupController.Speedup(coef, distance);
		}

		/// <summary>
		/// The coefficient is target over current speed, so a current speed of 0 gives a non-finite
		/// ratio.
		/// </summary>
		private void SetSpeed(float speed, float time) {
			SpeedupByTime(speed / GetSpeed(), time);
		}

		public void SpeedupByTime(float coef, float time) {
			_speedupController.SpeedUpByTime(coef, time);
		}

		private float _stuntAngle;
		private float _speedLimit;

		/// <summary>
		/// Turns about world up, on the dummy inside the substep loop or the transform otherwise;
		/// ignored during a stunt.
		/// </summary>
		public void RotateForDistance(float angle, float distance) {
			if (state != State.STUNTING) {
				if (_dummyTransform != null) {
					_dummyTransform.rotation *= Quaternion.AngleAxis(angle, Vector3.up);
				} else {
					_transform.Rotate(Vector3.up, angle);
				}
			}
		}

		public void RandomRotation(float duration) {
			// Integer Random.Range excludes its upper bound, so both angles fall between 45 and
			// 89.
			Vector3 end = new Vector3(UnityEngine.Random.Range(45,90), 0, UnityEngine.Random.Range(45,90));
			_rotationController.Init(_transform, end, duration);
		}

		public void SetWindForce(Vector3 force) {
			_windForce = force;
		}

		public float GetOptimalRpmFormStart(){
			return _optimalShiftRpm;
		}

		public Game.VehicleParams GetVehicleParams() {
			return _vehParams;
		}

		private float GetTransmissionRatio() {
			return _gearbox.GetCurrentGearRatio() * _differential.Mg;
		}

		/// <summary>
		/// Takes wheel force at maximum rpm torque, projects the speed after distance, converts it
		/// to rpm capped at the engine maximum, and compares with the target.
		/// </summary>
		public bool CanReachlRpmForDistance(float rpm, float distance) {
			float force, torq, fForce;
			float engineTorque = _engine.GetTorqueOnRpm(GetMaxRpm()) * GetTransmissionRatio();
			_rearWheel.CalculateForceOnWheel(engineTorque, 0, 1, out force, out torq, out fForce);
			fForce /= Time.deltaTime;
			float speed = PhysicsSimulator.GetSpeedAtDistanceFinish(distance, fForce, _rearWheel.GetSpeed());
			float dstRpm = PhysicsSimulator.GetRpmForSpeed(speed, GetTransmissionRatio(), _rearWheel.WheelRadius);
			float engineMaxRpm = _engine.GetMaxRpmFromSource();
			if (dstRpm > engineMaxRpm) {
				dstRpm = engineMaxRpm;
			}
			return dstRpm >= rpm;
		}

		/// <summary>
		/// Example: breakForce 2000, Weight 200 gives brA = −10; from 30 to 10, t = 2 and distance
		/// = 60 − 20 = 40. Uses breakForce without _decelerationBoost.
		/// </summary>
		public float GetDistanceToDecelerateTo(float destSpeed) {
			float breakForce = _vehParams.breakForce;
			float speed = GetSpeed();
			float brA = breakForce / _rearWheel.Weight * -1;
			float t = (destSpeed - speed) / brA;
			float distance = speed * t + brA * t * t / 2;
			return distance;
		}

		public void SetTimeScale(float timeScale) {
			_timeScale = timeScale;
		}

		/// <summary>
		/// Constant deceleration over distance: from 30 to 10 over 40 gives t = 2 and deceleration
		/// 10, times Weight as force.
		/// </summary>
		public void BreakToSpeed(float destSpeed, float distance) {
			float speed = GetSpeed();
			float t = 2.0f * distance / (speed + destSpeed);
			float rAccel = (speed - destSpeed) / t;
			float force = rAccel * _rearWheel.Weight;
			BreakToSpeedWithForce(destSpeed, force);
		}

		/// <summary>
		/// Has no effect unless the target is below current speed; the force is raised by the
		/// deceleration boost.
		/// </summary>
		private void BreakToSpeedWithForce(float destSpeed, float force) {
			if (destSpeed < GetSpeed()) {
				_destSpeed = destSpeed;
				_rearWheel.SetBreakingForce(force + force * _decelerationBoost);
			}
		}

		public void BreakToSpeed(float destSpeed) {
			BreakToSpeedWithForce(destSpeed, _vehParams.breakForce);
		}

		public bool IsBreaking() {
			return _rearWheel.GetBreakingForce() > 0;
		}

		public void ChangeWheelFriction(float frictionCoef) {
			frictionCoef = Mathf.Clamp01(frictionCoef);
			_rearWheel.ChangeFriction(frictionCoef);
		}

		/// <summary>
		/// Engine rpm divided by gear ratio and Mg gives wheel rpm, times circumference over 60:
		/// 6000 rpm, ratio 1, Mg 4, radius 0.3 gives 1500 × 1.884 / 60 ≈ 47.1.
		/// </summary>
		public float GetMaxSpeed() {
			float engineMaxPower = GetMaxRpm();
			float RMaxSpeed = engineMaxPower / _gearbox.GetCurrentGearRatio() / _differential.Mg;
			float m = 6.28f * _rearWheel.WheelRadius;
			return RMaxSpeed * m / 60.0f;
		}

		//Коэффициент ускорения. Коэффициент указывается от 0 до 1 (что равно сила увеличиться в 2 раза)
		private float _accelerationBoost;
		private float _decelerationBoost;

		public void SetAccelerationCoef(float coef, float duration) {
			_rearWheel.SetExtraForce(coef, duration);
		}


		public float GetTimeToTravelDistance(float distance) {
			float dstSpeed = PhysicsSimulator.GetSpeedAtDistanceFinish(distance, _rearWheel.GetAcceleration(), GetSpeed());
			float time = PhysicsSimulator.GetTimeToTravelDistance(distance, GetSpeed(), dstSpeed);
			return time;
		}

		/// <summary>
		/// Reads _dummyTransform, so it must run inside the substep loop.
		/// </summary>
		public void SetForward(Vector3 forward) {
			if (state != State.STUNTING) {
				float angle = -Utils.Angle2DXZ(forward, _dummyTransform.forward);
				RotateForDistance(angle, 1);
			}
		}

		public float GetGForce() {
			return _g;
		}

		/// <summary>
		/// Affects both stunt prediction and the ground fall length.
		/// </summary>
		public void SetGForce(float force) {
			_g = force;

		}

		/// <summary>
		/// A limit above current speed applies at once; otherwise braking starts and Update applies
		/// the limit when speed reaches it.
		/// </summary>
		public void SetSpeedLimit(float limit, float breakDistance) {
			if (limit > _rearWheel.GetSpeed()) {
				_rearWheel.SetSpeedLimit(limit);
			} else {
				_speedLimit = limit;
				this.BreakToSpeed(limit, breakDistance);
			}
		}

		public void UnsetSpeedlimit() {
			_rearWheel.UnsetSpeedlimit();
		}

		private bool _collisionDetection = true;

		public void SetCollisionDetection(bool useCollisionDetection) {
			_collisionDetection = useCollisionDetection;
		}

		private Vector3 _bikePos = Vector3.zero;

		/// <summary>
		/// Returns to CONFIGURED with the clutch released, throttle at zero and wheel stopped;
		/// stunt values are left as they are.
		/// </summary>
		public void Reinit() {
			state = State.CONFIGURED;
			_clutch.SetClutchState (Clutch.State.NOT_SERRIED);
			_engine.SetAcceleratorLevel (0);
			_rearWheel.SetSpeed (0);
		}
	}
}
