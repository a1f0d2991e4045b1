using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Multiplies rear-wheel friction while active and divides it back when time is up. Both steps
	/// use the current FrictionCoef, so it must not be 0 or change during the penalty.
	/// </summary>
	public class WheelFrictionPenalty : TimedPenalty 
    {
		/// <summary>
		/// If set to 1 than the friction will be multiplied by 1 so the friction will stay the same
		/// </summary>
		public float FrictionCoef = 1.0f;
		
		private VehiclePh _vehiclePh;

		void Awake()
		{
			_vehiclePh = GetComponent<VehiclePh>();
		}

		public override void Apply ()
		{
			base.Apply();

			// Each Apply multiplies again, so a second Apply before time is up compounds the
			// change while the end divides only once.
			_vehiclePh.GetRearWheel().Friction *= FrictionCoef;
		}

		protected override void OnPenaltyTimeUp ()
		{
			_vehiclePh.GetRearWheel().Friction /= FrictionCoef;
			// The component removes itself, so each penalty can be used only once.
			Destroy(this);
		}
	}
}
