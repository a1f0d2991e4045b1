using UnityEngine;
using Racing.Events;

namespace Racing
{
	/// <summary>
	/// Added to every racing vehicle by RaceSupervisor. Keeps the vehicle's tap statistics in its
	/// VehicleMemory for the race's result: the zone of its start and every graded tap it made
	/// (the start tap and the successful inputs of the phases), counted by zone. An automatic start
	/// and the gas pedal's own inputs are no taps.
	/// </summary>
	public class VehicleStats : MonoBehaviour
	{
		private Vehicle _vehicle;
		private VehicleMemory _memory;

		private void Awake()
		{
			_vehicle = GetComponent<Vehicle>();
		}

		private VehicleMemory GetMemory()
		{
			if (_memory == null)
			{
				_memory = GetComponent<VehicleMemory>();
			}

			return _memory;
		}

		private void CountTap(Game.TapZone zone)
		{
			VehicleMemory memory = GetMemory();
			memory.tapsPerformed++;
			int count;
			memory.tapsCount.TryGetValue(zone, out count);
			memory.tapsCount[zone] = count + 1;
		}

		private void OnPilotPerformStart(OnPilotPerformStart msg)
		{
			if (msg.vehicle != _vehicle)
			{
				return;
			}

			GetMemory().startTapZone = msg.zone;
			if (!msg.automaticStart)
			{
				CountTap(msg.zone);
			}
		}

		private void OnPilotPerformInput(OnPilotPerformInput msg)
		{
			if (msg.vehicle != _vehicle || msg.gas || msg.input != PhaseInput.SUCCESS)
			{
				return;
			}

			CountTap(msg.zone);
		}
	}
}
