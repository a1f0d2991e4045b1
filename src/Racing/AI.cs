/*
 * Drives a computer-controlled vehicle by reacting to race messages. It picks a target tap zone in
 * advance and, when the vehicle passes that zone, broadcasts the input a pilot would send. During
 * the start phase that input is gas control, and afterwards it is a SUCCESS input. Configure must
 * run before the first start phase unless OverridePrecission is set, because it builds the random
 * curve the zone is drawn from. Passing a STUNT_UP path node makes Update release the stunt once
 * its progress exceeds 0.5.
 */
using System;
using UnityEngine;
using Racing.Events;

namespace Racing
{
    public class AI : MonoBehaviour
    {
        enum State
        {
            UNDEFINED,
            START,
            STUNT
        }

        /// <summary>
        /// Any value other than UNDEFINED makes the AI always aim for that zone and skips the
        /// random curve.
        /// </summary>
        public Game.TapZone OverridePrecission = Game.TapZone.UNDEFINED;

        AICfg _cfg;
        Vehicle _vehicle;
        VehiclePh _vehiclePh;

        /// <summary>
        /// Rolled again after each triggered tap and at each start phase.
        /// </summary>
        Game.TapZone _nextTapZone;

        RandomizeCurve _precissionRndCurve;
        
        /// <summary>
        /// Arms a single tap; it is re-armed by a phase change or by leaving a zone.
        /// </summary>
        bool _waitingToTap = false;

        State _state = State.UNDEFINED;

        float _stuntDuration = 0;

        public void Start()
        {
            _vehicle = GetComponent<Vehicle>();
            _vehiclePh = GetComponent<VehiclePh>();
        }

        public void Configure(AnimationCurve behaviourCurve)
        {
            _precissionRndCurve = new RandomizeCurve(behaviourCurve, 40);
            RandomizeNextTapPrecission();
        }

        void RandomizeNextTapPrecission()
        {
            if (OverridePrecission == Game.TapZone.UNDEFINED)
            {
                _nextTapZone = GetTapZoneForNormalizedValue(_precissionRndCurve.Random());
            }
            else
            {
                _nextTapZone = OverridePrecission; 
            }
        }

        /// <summary>
        /// Splits a 0..1 sample into bands: below 0.2 gives NORMAL2, 0.2 to 0.6 gives NORMAL3, 0.6
        /// to 0.8 gives PERFECT, and anything higher gives LATE. For example, 0.65 gives PERFECT.
        /// </summary>
        Game.TapZone GetTapZoneForNormalizedValue(float value)
        {
            if (value < 0.2f)
            {
                return Game.TapZone.NORMAL2;
            }

            if (value < 0.6f)
            {
                return Game.TapZone.NORMAL3;
            }
            
            if (value < 0.8f)
            {
                return Game.TapZone.PERFECT;
            }

            return Game.TapZone.LATE;
        }

        void OnPilotChangesPhase(OnPilotChangesPhase msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            // For the player's own vehicle, a gas-control message goes out on every phase change,
            // in addition to the arming below.
            if (_vehicle.IsPlayer())
            {
                Messager.BroadcastGlobalMessage(new OnPilotPerformGasControll() { vehicle = _vehicle });
            }

            _waitingToTap = true;
            if (msg.phase == Phase.START)
            {
                _state = State.START;
                RandomizeNextTapPrecission();
            }
            else if (_state == State.START)
            {
                // Any later phase ends the start state, so later taps send SUCCESS inputs instead
                // of gas control.
                _state = State.UNDEFINED;
            }
        }

        void OnPilotPassingTapZone(OnPilotPassingTapZone msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            // A tap fires only in the chosen zone, and only once per arming.
            if (msg.zone == _nextTapZone && _waitingToTap)
            {
                if (_state == State.START)
                {
                    Messager.BroadcastGlobalMessage(new OnPilotPerformGasControll() { vehicle = _vehicle });
                }
                else
                {
                    Messager.BroadcastGlobalMessage(new OnPilotPerformInput() { vehicle = _vehicle, input = PhaseInput.SUCCESS, zone = msg.zone });
                }

                _waitingToTap = false;
                RandomizeNextTapPrecission();
            }
        }

        void OnPilotLeavingTapZone(OnPilotLeavingTapZone msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            _waitingToTap = true;
        }

        public void Update()
        {
            // The stunt is released once, and clearing the state stops this check from firing
            // again.
            if (_state == State.STUNT && _vehiclePh.GetStuntProgress() > _stuntDuration)
            {
                Messager.BroadcastGlobalMessage(new OnPilotPerformInput() { vehicle = _vehicle, input = PhaseInput.RELEASE_FOR_ENDLESS });
                _state = State.UNDEFINED;
            }
        }

        void OnVehicleNavPassedTrajectoryNode(OnVehicleNavPassedTrajectoryNode msg)
        {
            if (msg.vehicle != _vehicle)
                return;

            // Only nodes flagged STUNT_UP start a stunt; other nodes leave the state unchanged.
            if (msg.node.flags.Contains(PathFlag.STUNT_UP))
            {
                _state = State.STUNT;
                _stuntDuration = 0.5f;
            }
        }
    }
}
