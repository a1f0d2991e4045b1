using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The driven rear wheel and the drivetrain's step each frame: the engine's torque through the
	/// serried clutch, the gear and the final drive becomes a drive force, limited by grip
	/// (Friction times the wheel's load); drag (Cx times speed squared) and the braking force work
	/// against it, and the result over Weight changes the speed. The engine's rpm then follows the
	/// wheel.
	/// </summary>
	public class Wheel : MonoBehaviour
	{
		private const float G = 9.8f;

		public float WheelRadius = 0.3f;
		public float Weight = 100f;
		public float Cx;
		public float Friction = 1f;

		private float _speed;
		private float _speedCoef = 1f;
		private float _acceleration;
		private float _mu = 1f;
		private float _angle;
		private float _frictionCoef = 1f;
		private float _breakingForce;
		private float _speedLimit;

		private float _baseExtraForce = 1f;
		private float _timedExtraForce = 1f;
		private float _timedExtraForceLeft;

		private VehiclePh _vehiclePh;

		private void Awake()
		{
			_vehiclePh = GetComponentInParent<VehiclePh>();
		}

		/// <summary>
		/// Drive force for the wheel torque, less the braking force: demanded is the force the
		/// torque asks for, transmitted what grip lets through, and torque the wheel torque that
		/// the transmitted force stands for. clutchCoef scales the incoming torque.
		/// </summary>
		public void CalculateForceOnWheel(float wheelTorque, float breakForce, float clutchCoef, out float demanded, out float torque, out float transmitted)
		{
			demanded = WheelRadius > 0f ? wheelTorque * clutchCoef / WheelRadius - breakForce : 0f;
			float grip = GetGripForce();
			transmitted = Mathf.Clamp(demanded, -grip, grip);
			torque = transmitted * WheelRadius;
		}

		private float GetGripForce()
		{
			return Friction * _frictionCoef * Weight * G * Mathf.Abs(Mathf.Cos(_angle * Mathf.Deg2Rad));
		}

		/// <summary>
		/// Speed along the track, with any speed-up coefficient applied.
		/// </summary>
		public float GetSpeed()
		{
			return _speed * _speedCoef;
		}

		public void SetSpeed(float speed)
		{
			_speed = Mathf.Max(0f, speed);
		}

		public float GetAcceleration()
		{
			return _acceleration;
		}

		/// <summary>
		/// Wheel revolutions per minute.
		/// </summary>
		public float GetAngularSpeed()
		{
			return PhysicsSimulator.GetRpmForSpeed(GetSpeed(), 1f, WheelRadius);
		}

		/// <summary>
		/// Share of the demanded drive force that grip lets through: 1 while the wheel grips, less
		/// while it spins.
		/// </summary>
		public float GetMu()
		{
			return _mu;
		}

		/// <summary>
		/// Angle in degrees between the wheel's way and the ground; grip falls with its cosine.
		/// </summary>
		public void SetAngle(float angle)
		{
			_angle = angle;
		}

		public void SetSpeedCoef(float k)
		{
			_speedCoef = k;
		}

		/// <summary>
		/// Scales the grip, 0 to 1, on top of Friction.
		/// </summary>
		public void ChangeFriction(float frictionCoef)
		{
			_frictionCoef = frictionCoef;
		}

		/// <summary>
		/// Multiplies the drive force. An infinite duration sets the lasting coefficient; a finite
		/// one adds a coefficient on top of it for that many seconds, replacing an earlier timed one.
		/// </summary>
		public void SetExtraForce(float coef, float duration)
		{
			if (float.IsPositiveInfinity(duration))
			{
				_baseExtraForce = coef;
			}
			else
			{
				_timedExtraForce = coef;
				_timedExtraForceLeft = duration;
			}
		}

		public void SetBreakingForce(float force)
		{
			_breakingForce = Mathf.Max(0f, force);
		}

		public float GetBreakingForce()
		{
			return _breakingForce;
		}

		public void SetSpeedLimit(float limit)
		{
			_speedLimit = limit;
		}

		public void UnsetSpeedlimit()
		{
			_speedLimit = 0f;
		}

		private void Update()
		{
			Step(Time.deltaTime);
		}

		private void Step(float dt)
		{
			if (_vehiclePh == null || dt <= 0f)
			{
				return;
			}

			Engine engine = _vehiclePh.GetEngine();
			Clutch clutch = _vehiclePh.GetClutch();
			Gearbox gearbox = _vehiclePh.GetGearBox();
			Differential differential = _vehiclePh.GetDifferential();
			if (engine == null || clutch == null || gearbox == null || differential == null)
			{
				return;
			}

			float ratio = gearbox.GetCurrentGearRatio() * differential.Mg;
			bool engaged = clutch.IsSerried();

			float demanded = 0f, torque, transmitted = 0f;
			if (engaged)
			{
				CalculateForceOnWheel(engine.GetTorque() * ratio, 0f, 1f, out demanded, out torque, out transmitted);
			}
			_mu = demanded > 0f ? transmitted / demanded : 1f;

			float extra = _baseExtraForce;
			if (_timedExtraForceLeft > 0f)
			{
				extra *= _timedExtraForce;
				_timedExtraForceLeft -= dt;
			}

			float drive = transmitted * extra;
			float drag = Cx * _speed * _speed;
			float mass = Weight > 0f ? Weight : 1f;
			_acceleration = (drive - drag - _breakingForce) / mass;

			_speed = Mathf.Max(0f, _speed + _acceleration * dt);
			if (_speedLimit > 0f && _speed > _speedLimit)
			{
				_speed = _speedLimit;
			}

			if (engaged)
			{
				engine.SetRpm(PhysicsSimulator.GetRpmForSpeed(_speed, ratio, WheelRadius));
			}
			else
			{
				engine.RevFree(dt);
			}
		}
	}
}
