/*
 * Handles the crash phase for one vehicle. It records the crash reason when a dummy crash begins.
 * When that vehicle's dummy lands, it marks the stunt as failed and broadcasts the crash end. When
 * the crash animation ends, it broadcasts OnPilotPerformCrash with the stored reason.
 */
using UnityEngine;
using Game;
namespace Racing
{
    public class CrashPhase : AbstractPhase
    {
        private Vehicle _vehicle;
        private VehiclePh _vehiclePh;
        /// <summary>
        /// Set from crash-begin messages and read once the crash animation ends.
        /// </summary>
        private StuntCrashReason _crashReason;

        private void Awake()
        {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
        }

        private void OnVehicleDummyCrashBegins(Racing.Events.OnVehicleDummyCrashBegins msg)
        {
            _crashReason = msg.crashReason;
        }

        private void OnVehicleDummyLanded(Racing.Events.OnVehicleDummyLanded msg)
        {
            // Landing and animation messages count only while this phase is enabled and only for
            // this vehicle.
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            _vehiclePh.StuntFailed();

            Messager.BroadcastGlobalMessage(new Racing.Events.OnVehicleDummyCrashEnds() { vehicle = _vehicle });
        }

        private void OnVehicleAnimCrashEnds(Racing.Events.OnVehicleAnimCrashEnds msg)
        {
            if(!enabled)
                return;

            if(msg.vehicle != _vehicle)
                return;

            Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformCrash()
                { 
                    vehicle = _vehicle,
                    crashReason = _crashReason
                });
        }
    }
}
