using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The engine: its rpm range and its torque, MaxTorque scaled by the torque curve over rpm /
	/// MaxRpm. With the clutch serried the rear wheel sets the rpm; with it open the engine revs
	/// freely towards the accelerator's rpm, RevUpRpmDelta or RevDownRpmDelta rpm per second.
	/// </summary>
	public class Engine : MonoBehaviour
	{
		public float MaxRpm = 10000f;
		public float MinRpm = 1000f;
		public float MaxTorque = 100f;
		public float CritRpmZoneLength;
		public float RevUpRpmDelta = 10000f;
		public float RevDownRpmDelta = 10000f;

		private AnimationCurve _torqueCurve;
		private float _rpm;
		private float _accelerator;
		private bool _running;

		public void SetTorqueCurve(AnimationCurve curve)
		{
			_torqueCurve = curve;
		}

		public void StartUp()
		{
			_running = true;
			_rpm = MinRpm;
		}

		public void SetRpm(float rpm)
		{
			_rpm = Mathf.Clamp(rpm, MinRpm, MaxRpm);
		}

		public void SetAcceleratorLevel(float level)
		{
			_accelerator = Mathf.Clamp01(level);
		}

		public float GetAcceleratorLevel()
		{
			return _accelerator;
		}

		public float GetRpmFromSource()
		{
			return _rpm;
		}

		/// <summary>
		/// The highest rpm the engine can reach.
		/// </summary>
		public float GetMaxRpmFromSource()
		{
			return MaxRpm;
		}

		/// <summary>
		/// Full-throttle torque at the rpm; without a curve it is MaxTorque over the whole range.
		/// </summary>
		public float GetTorqueOnRpm(float rpm)
		{
			if (MaxRpm <= 0f)
			{
				return 0f;
			}

			float k = _torqueCurve != null ? _torqueCurve.Evaluate(Mathf.Clamp01(rpm / MaxRpm)) : 1f;
			return MaxTorque * k;
		}

		/// <summary>
		/// Torque now, at the current rpm and accelerator level; 0 before StartUp.
		/// </summary>
		public float GetTorque()
		{
			return _running ? GetTorqueOnRpm(_rpm) * _accelerator : 0f;
		}

		/// <summary>
		/// The rpm of the highest power (torque times rpm), searched in steps of 100 rpm.
		/// </summary>
		public float GetMaxPowerRpm()
		{
			float bestRpm = MaxRpm;
			float bestPower = 0f;
			for (float rpm = MinRpm; rpm <= MaxRpm; rpm += 100f)
			{
				float power = GetTorqueOnRpm(rpm) * rpm;
				if (power > bestPower)
				{
					bestPower = power;
					bestRpm = rpm;
				}
			}

			return bestRpm;
		}

		/// <summary>
		/// Revs towards the accelerator's rpm while nothing loads the engine.
		/// </summary>
		public void RevFree(float deltaTime)
		{
			if (!_running)
			{
				return;
			}

			float target = MinRpm + (MaxRpm - MinRpm) * _accelerator;
			if (_rpm < target)
			{
				_rpm = Mathf.Min(target, _rpm + RevUpRpmDelta * deltaTime);
			}
			else
			{
				_rpm = Mathf.Max(target, _rpm - RevDownRpmDelta * deltaTime);
			}
		}
	}
}
