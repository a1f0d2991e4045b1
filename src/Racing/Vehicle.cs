using UnityEngine;

namespace Racing
{
	/// <summary>
	/// A racing vehicle: tells whether the player drives it, which phase it is in, and how far
	/// along the race it is.
	/// </summary>
	public class Vehicle : MonoBehaviour
	{
		private bool _isPlayer;

		public bool IsPlayer()
		{
			return _isPlayer;
		}

		public void SetPlayer(bool isPlayer)
		{
			_isPlayer = isPlayer;
		}

		/// <summary>
		/// The phaser's current phase; UNDEFINED before the phases are built.
		/// </summary>
		public Phase GetPhase()
		{
			VehiclePhaser phaser = GetComponent<VehiclePhaser>();
			return phaser != null ? phaser.GetPhase() : Phase.UNDEFINED;
		}

		/// <summary>
		/// Metres along the own racing line since the start, over all laps.
		/// </summary>
		public float GetDistanceTraveled()
		{
			VehicleNavigator navigator = GetComponent<VehicleNavigator>();
			return navigator != null ? navigator.GetDistanceTraveled() : 0f;
		}

		/// <summary>
		/// Progress along the race on the shared centre line, in metres over all laps, so that
		/// vehicles on different lines compare.
		/// </summary>
		public float GetTrackProgress()
		{
			VehicleNavigator navigator = GetComponent<VehicleNavigator>();
			return navigator != null ? navigator.GetUnifiedDistanceTraveled() : 0f;
		}
	}
}
