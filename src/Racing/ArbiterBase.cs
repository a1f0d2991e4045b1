using System.Collections.Generic;
using UnityEngine;
using Racing.Events;
using Game;

namespace Racing
{
	/// <summary>
	/// A referee of one race mode: it registers the pilots, starts them, grades their taps into
	/// zones, times them and names the leader. Crashes are recorded here for every mode.
	/// </summary>
	public abstract class ArbiterBase : MonoBehaviour
	{
		private readonly List<Vehicle> _crashed = new List<Vehicle>();
		private StuntCrashReason _crashReason;

		public abstract void Configure(ArbiterRules rules);

		public abstract ArbiterRules GetRules();

		public abstract void RegisterPilot(Vehicle vehicle);

		public abstract float GetPilotProgress(Vehicle vehicle);

		public abstract Vehicle GetPlayer();

		public abstract Vehicle GetOpponent();

		/// <summary>
		/// Grades a start tap by the time since the countdown began.
		/// </summary>
		public abstract TapZone GetZoneByTime(float time, float perfectZoneBoost);

		/// <summary>
		/// Grades a tap by its precision, 1 at the zone's start to -1 at its end, 0 at perfect;
		/// perfectZoneBoost widens the perfect band by that many percent of the zone.
		/// </summary>
		public abstract TapZone GetZoneByPrecission(float precission, float perfectZoneBoost);

		public abstract float GetVehicleRaceTime(Vehicle vehicle);

		public abstract Vehicle GetLeader();

		public abstract float[] GetJumpHeightsForVehicle(Vehicle vehicle);

		public abstract int GetAttemptsCount();

		public virtual float[] GetLapTimesForVehicle(Vehicle vehicle)
		{
			return new float[0];
		}

		public virtual bool IsVehicleCrashed(Vehicle vehicle)
		{
			return _crashed.Contains(vehicle);
		}

		/// <summary>
		/// The reason of the player's crash, or of the last crash when the player has not crashed.
		/// </summary>
		public virtual StuntCrashReason GetCrashReason()
		{
			return _crashReason;
		}

		/// <summary>
		/// Puts both vehicles back at the start for a new try and asks everyone to get ready.
		/// </summary>
		public virtual void Respawn()
		{
			_crashed.Clear();
			UnityUtils.GetComponentInscene<RaceSupervisor>().Reinit();
			Messager.BroadcastGlobalMessage(new OnArbiterClaimReadyCheck { isRestart = true });
		}

		protected void OnVehicleDummyCrashBegins(OnVehicleDummyCrashBegins msg)
		{
			if (!_crashed.Contains(msg.vehicle))
			{
				_crashed.Add(msg.vehicle);
			}

			if (msg.vehicle.IsPlayer() || !_crashed.Exists(v => v.IsPlayer()))
			{
				_crashReason = msg.crashReason;
			}
		}
	}
}
