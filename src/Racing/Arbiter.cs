using UnityEngine;
using Game;

namespace Racing
{
	/// <summary>
	/// The race's referee as the rest of the race sees it. Configure picks the referee of the race
	/// mode (ArbiterStepUp for StepUp, ArbiterRegular for the others), adds it beside this one,
	/// and every question is handed on to it.
	/// </summary>
	public class Arbiter : MonoBehaviour
	{
		private ArbiterBase _impl;

		public void Configure(ArbiterRules rules)
		{
			if (_impl != null)
			{
				Destroy(_impl);
			}

			if (rules.raceMode == RaceMode.StepUp)
			{
				_impl = gameObject.AddComponent<ArbiterStepUp>();
			}
			else
			{
				_impl = gameObject.AddComponent<ArbiterRegular>();
			}

			_impl.Configure(rules);
		}

		public ArbiterBase GetArbiterImpl()
		{
			return _impl;
		}

		public void RegisterPilot(Vehicle vehicle)
		{
			_impl.RegisterPilot(vehicle);
		}

		public Vehicle GetPlayer()
		{
			return _impl.GetPlayer();
		}

		public Vehicle GetOpponent()
		{
			return _impl.GetOpponent();
		}

		public Vehicle GetLeader()
		{
			return _impl.GetLeader();
		}

		public TapZone GetZoneByTime(float time, float perfectZoneBoost)
		{
			return _impl.GetZoneByTime(time, perfectZoneBoost);
		}

		public TapZone GetZoneByPrecission(float precission, float perfectZoneBoost)
		{
			return _impl.GetZoneByPrecission(precission, perfectZoneBoost);
		}

		public float GetVehicleRaceTime(Vehicle vehicle)
		{
			return _impl.GetVehicleRaceTime(vehicle);
		}

		public float[] GetLapTimesForVehicle(Vehicle vehicle)
		{
			return _impl.GetLapTimesForVehicle(vehicle);
		}

		public float[] GetJumpHeightsForVehicle(Vehicle vehicle)
		{
			return _impl.GetJumpHeightsForVehicle(vehicle);
		}

		public int GetAttemptsCount()
		{
			return _impl.GetAttemptsCount();
		}

		public bool IsVehicleCrashed(Vehicle vehicle)
		{
			return _impl.IsVehicleCrashed(vehicle);
		}

		public StuntCrashReason GetCrashReason()
		{
			return _impl.GetCrashReason();
		}

		public void Respawn()
		{
			_impl.Respawn();
		}
	}
}
