using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The clutch between engine and gearbox. Only a serried (engaged) clutch passes the engine's
	/// torque to the rear wheel.
	/// </summary>
	public class Clutch : MonoBehaviour
	{
		public enum State
		{
			NOT_SERRIED,
			SERRIED
		}

		/// <summary>
		/// Seconds the clutch stays open during a gear shift; reset to 0 by VehiclePh.SetGear.
		/// </summary>
		public float ClutchTime;

		private State _state = State.NOT_SERRIED;

		public void SetClutchState(State state)
		{
			_state = state;
		}

		public bool IsSerried()
		{
			return _state == State.SERRIED;
		}
	}
}
