/*
 * Controls the vehicle through mogul sections, independent of whether the tap phase is enabled.
 * Each frame it checks whether a vehicle going faster than MOGUL_SPEED is within braking distance
 * of the next MOGUL_START node; if so, it sets a speed limit. Passing the start node zeroes the
 * g-force and begins averaging input zones over the node's mogul count. Passing a MOGUL_END node
 * restores the g-force and lifts the limit. It also turns the average into a zone for an
 * acceleration coefficient and looks up the next start node.
 */
using UnityEngine;
using Game;

namespace Racing
{
    public class MogulPhaseArbiter : MonoBehaviour
    {
        enum State { NONE, BREAKING, SHAKING }
        readonly float MOGUL_SPEED = 10f;

        private State _state;
        private Vehicle _vehicle;
        private VehiclePh _vehiclePh;
        private VehicleNavigator _navigator;
        private RacePenaltiesRef _penalties;
        private int _mogulsCount;
        private float _tapPrecision;
        private float _prevG;
        /// <summary>
        /// Running sum of each zone index divided by the mogul count, so after as many inputs as
        /// there are moguls it holds their mean.
        /// </summary>
        private float _avarageZone;
        private bool _isActive;
        private TrajectoryNode _mogulStartNode;

        private void Awake()
        {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
            _navigator = GetComponent<VehicleNavigator>();
            _penalties = UnityUtils.GetComponentInscene<RaceSupervisor>().raceCfg.penalties;
            // The first mogul start ahead of the vehicle; it is replaced at the end of each
            // section.
            _mogulStartNode = _navigator.FindNextNodeWithFlag(PathFlag.MOGUL_START);
        }

        private void OnMogulZoneStart(int mogulsCount)
        {
            _isActive = true;

            // Saves the g-force so OnMogulZoneEnd can restore it.
            _prevG = _vehiclePh.GetGForce();
            _vehiclePh.SetGForce(0);

            _mogulsCount = mogulsCount;
            _avarageZone = 0;

            _state = State.SHAKING;
        }

        private void ApplyPenalty(TapZone tapZone)
        {
            float acc = 1;
            switch (tapZone)
            {
                case TapZone.EARLY:     acc = _penalties.mogul_AccelerateBoost_EARLY; break;
                case TapZone.UNDEFINED: 
                case TapZone.LATE:      acc = _penalties.mogul_AccelerateBoost_LATE; break;
                case TapZone.NORMAL1:   
                case TapZone.NORMAL2:   
                case TapZone.NORMAL3:   acc = _penalties.mogul_AccelerateBoost_NORMAL; break;
                case TapZone.PERFECT:   acc =  _penalties.mogul_AccelerateBoost_PERFECT; break;
                default: break;
            }

            // A coefficient of 1 means no change, so no call is made.
            if(acc != 1)
                _vehiclePh.SetAccelerationCoef(acc, _penalties.mogul_AccelerateBoostDuration);
        }

        private void OnMogulZoneEnd()
        {
            _isActive = false;
            _vehiclePh.UnsetSpeedlimit();
            _vehiclePh.SetGForce(_prevG);

            // The cast truncates. Example: zone indices 2, 3 and 4 over 3 moguls give 3.0 and
            // index 3, while 2, 3 and 3 give 2.67, which becomes 2.
            TapZone tapZone = (TapZone)((int)_avarageZone);

            ApplyPenalty(tapZone);

            _mogulStartNode = _navigator.FindNextNodeWithFlag(PathFlag.MOGUL_START);


            
            _state = State.NONE;
        }

        private int GetMogulsCountFromNode(TrajectoryNode node)
        {
            var attr = node.GetAttribute<MogulCountAttribute>();
            // A node without a MogulCountAttribute counts as 0 moguls.
            return attr?.mogulsCount ?? 0;
        }

        private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)
        {
            if(msg.vehicle != _vehicle)
                return;

            if (msg.node.flags.Contains(PathFlag.MOGUL_START))
            {
                var mogules = GetMogulsCountFromNode(msg.node);
                OnMogulZoneStart(mogules);
            }
            else if (msg.node.flags.Contains(PathFlag.MOGUL_END))
            {
                OnMogulZoneEnd();
            }
        }

        private void OnPilotPerformInput(Racing.Events.OnPilotPerformInput msg)
        {
            if(!_isActive)
                return;

            if(msg.vehicle != _vehicle)
                return;
            
            _avarageZone += ((float)(int)msg.zone / _mogulsCount);
        }

        public void OnPhaseInput(float distanceToPerfect)
        {
        }


        void Update()
        {
            // Once braking has started, no more checks run until the section end sets the state
            // back to NONE.
            if(_mogulStartNode == null || _state == State.BREAKING)
                return;

            if(MOGUL_SPEED >= _vehiclePh.GetSpeed())
                return;

            var distance = _navigator.GetDistanceToNode(_mogulStartNode);
            var travelDist = _vehiclePh.GetDistanceToDecelerateTo(MOGUL_SPEED);

            // Example: 40 units to the node with 45 needed to slow to 10 triggers the limit, which
            // is set to take effect over 39 units, 1 short of the node.
            if(distance <= travelDist)
            {
                _vehiclePh.SetSpeedLimit(MOGUL_SPEED, distance - 1f);
                _state = State.BREAKING;

                Messager.BroadcastGlobalMessage(new Racing.Events.OnPilotPerformMogulBreak()
                {
                    vehicle = _vehicle, 
                });
            }
        }
    }
}
