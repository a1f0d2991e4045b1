using System;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Gear ratios and gear shifting. A requested shift takes GearShiftTime seconds, then the new
	/// gear is in and OnGearShiftComplete is raised.
	/// </summary>
	public class Gearbox : MonoBehaviour
	{
		public float[] Gears = new float[] { 1f };
		public float GearShiftTime = 0.2f;

		public event Action OnGearShiftComplete;

		private int _currentGear;
		private int _requestedGear = -1;
		private float _shiftTimeLeft;

		/// <summary>
		/// Requests outside the gear range, or for the current gear, are ignored.
		/// </summary>
		public void RequestGearShift(int gear)
		{
			if (Gears == null || gear < 0 || gear >= Gears.Length || gear == _currentGear)
			{
				return;
			}

			_requestedGear = gear;
			_shiftTimeLeft = GearShiftTime;
		}

		public bool IsGearShiftRequested()
		{
			return _requestedGear >= 0;
		}

		public int GetCurrentGear()
		{
			return _currentGear;
		}

		/// <summary>
		/// The ratio of the current gear; 1 when no gears are set.
		/// </summary>
		public float GetCurrentGearRatio()
		{
			if (Gears == null || Gears.Length == 0)
			{
				return 1f;
			}

			return Gears[Mathf.Clamp(_currentGear, 0, Gears.Length - 1)];
		}

		private void Update()
		{
			if (_requestedGear < 0)
			{
				return;
			}

			_shiftTimeLeft -= Time.deltaTime;
			if (_shiftTimeLeft <= 0f)
			{
				_currentGear = _requestedGear;
				_requestedGear = -1;
				if (OnGearShiftComplete != null)
				{
					OnGearShiftComplete();
				}
			}
		}
	}
}
