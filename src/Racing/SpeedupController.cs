using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Runs a vehicle faster or slower for a while: the rear wheel's speed coefficient is set to the
	/// given value for a distance or a time, then back to 1.
	/// </summary>
	public class SpeedupController
	{
		private readonly VehiclePh _vehiclePh;

		private float _coef = 1f;
		private float _distanceLeft;
		private float _timeLeft;
		private bool _byDistance;
		private bool _active;

		public SpeedupController(VehiclePh vehiclePh)
		{
			_vehiclePh = vehiclePh;
		}

		/// <summary>
		/// Keeps the coefficient for the given distance travelled.
		/// </summary>
		public void Speedup(float coef, float distance)
		{
			Begin(coef);
			_byDistance = true;
			_distanceLeft = distance;
		}

		/// <summary>
		/// Keeps the coefficient for the given seconds.
		/// </summary>
		public void SpeedUpByTime(float coef, float time)
		{
			Begin(coef);
			_byDistance = false;
			_timeLeft = time;
		}

		public void CancelSpeedup()
		{
			if (!_active)
			{
				return;
			}

			_active = false;
			_coef = 1f;
			_vehiclePh.SetRearWheelSpeedCoef(1f);
		}

		public void Update()
		{
			if (!_active)
			{
				return;
			}

			if (_byDistance)
			{
				_distanceLeft -= _vehiclePh.GetSpeed() * Time.deltaTime;
				if (_distanceLeft <= 0f)
				{
					CancelSpeedup();
				}
			}
			else
			{
				_timeLeft -= Time.deltaTime;
				if (_timeLeft <= 0f)
				{
					CancelSpeedup();
				}
			}
		}

		private void Begin(float coef)
		{
			_coef = float.IsNaN(coef) || float.IsInfinity(coef) ? 1f : coef;
			_active = true;
			_vehiclePh.SetRearWheelSpeedCoef(_coef);
		}
	}
}
