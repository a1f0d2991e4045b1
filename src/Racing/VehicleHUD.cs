/*
 * Connects one vehicle to the shared HUD. Awake and Start cache the vehicle, its physics, the race
 * and the arbiter. Start also hooks the gas-pedal and zone-tap events, which become global
 * OnPilotPerformGasControll and OnPilotPerformInput messages. Update pushes RPM, speed, wheel slip
 * and distance to the indicators every frame, while the public methods let other code set the
 * zone, message and score displays. Start needs a RaceSupervisor in the scene to supply the
 * arbiter.
 */
using UnityEngine;
using System;
using Racing.Events;
using Game;

namespace Racing
{
	public class VehicleHUD : MonoBehaviour
	{
		private Race _race;
		private Arbiter _arbiter;
		private Vehicle _vehicle;
		private VehiclePh _vehiclePh;

		public void Awake()
		{
			_vehicle = GetComponent<Vehicle>();
			_vehiclePh = GetComponent<VehiclePh>();
			_race = UnityUtils.GetComponentInscene<Race>();
			UIManager.HUDManager.StuntMeter.Init(this._vehicle.transform, RaceCameraController.raceCamera);
		}

		public void Start()
		{
			_arbiter = UnityUtils.GetComponentInscene<RaceSupervisor>().arbiter;
			UIManager.HUDManager.OnGasPedalDownEvent.AddDelegate(OnGasPedalPressed);
			UIManager.HUDManager.OnGasPedalUpEvent.AddDelegate(OnGasPedalReleased);
			UIManager.HUDManager.OnZoneTapped += OnGHStringZoneTapped;
			// The critical zone ends at max RPM and begins CritRpmZoneLength below it. For
			// example, MaxRpm 8000 with a length of 1500 gives a zone from 6500 to 8000.
			UIManager.HUDManager.InitEngineValues(_vehiclePh.GetEngine().MinRpm,
		                                      _vehiclePh.GetEngine().MaxRpm,
		                                      _vehiclePh.GetEngine().MaxRpm - _vehiclePh.GetEngine().CritRpmZoneLength,
		                                      _vehiclePh.GetEngine().MaxRpm);
		}

		/// <summary>
		/// Only SUCCESS taps are graded: the arbiter turns precission into a zone, using the
		/// vehicle's perfect-zone boost, and any other input sends UNDEFINED. On SUCCESS,
		/// precission must hold a value or the cast throws.
		/// </summary>
		private void OnGHStringZoneTapped(PhaseInput playerInput, float? precission)
		{
			Messager.BroadcastGlobalMessage(new OnPilotPerformInput
			                                {
				input = playerInput,
				vehicle = _vehicle,
				zone = playerInput == PhaseInput.SUCCESS ? _arbiter.GetZoneByPrecission((float)precission, _vehiclePh.GetVehicleParams().perfectZoneBoost) : TapZone.UNDEFINED
			                                });
		}

		/// <summary>
		/// Pressing the gas sends two messages in order: a gas-control message, then a SUCCESS
		/// input flagged gas whose zone comes from GetZoneByTime(0, 0).
		/// </summary>
		private void OnGasPedalPressed()
		{
			Messager.BroadcastGlobalMessage(new OnPilotPerformGasControll
			                                {
				vehicle = _vehicle
			                                });

			Messager.BroadcastGlobalMessage (new OnPilotPerformInput 
			                                 {
				input = PhaseInput.SUCCESS, 
				vehicle = _vehicle,
				zone = _arbiter.GetZoneByTime(0.0f, 0.0f),
				gas = true
			}) ;
		}

		/// <summary>
		/// Releasing the gas sends only a gas-control message with GasPedalUp, and no input
		/// message.
		/// </summary>
		private void OnGasPedalReleased()
		{
			Messager.BroadcastGlobalMessage(new OnPilotPerformGasControll
			                                {
				vehicle = _vehicle,
				action = OnPilotPerformGasControll.Action.GasPedalUp
			                                });
		}

		// =================================== update part ================================

		public void Update()
		{
			if(UIManager.HUDManager == null)
				return;

			UIManager.HUDManager.UpdateRPMIndicator(_vehiclePh.GetCurrentRPM());
			UIManager.HUDManager.UpdateSpeedIndicator(_vehiclePh.GetCurrentSpeed());
			// The lamp is lit while the slip value is below 0.97.
			UIManager.HUDManager.UpdateABSLampState( (_vehiclePh.GetWheelSlipping() < 0.97f) );
			UIManager.HUDManager.UpdateTrickPosition(_vehicle.GetDistanceTraveled());
		}

		// =================================== reaction part ========================================
	
		private void OnVehicleNavClaimPrepareToPhase(OnVehicleNavClaimPrepareToPhase msg)
		{
			if(msg.vehicle != _vehicle)
				return;
			// The STRAIGHT phase shows no popup.
			switch (msg.phase) {
				case Phase.START:
					ShowPopupMessage(HUDMessages.MessageName.PREPARE_FOR_RACE);
					break;
				case Phase.STRAIGHT:
					break;
				case Phase.JUMP:
					ShowPopupMessage(HUDMessages.MessageName.PREPARE_FOR_JUMP);
					break;
				case Phase.TURN:
					ShowPopupMessage(HUDMessages.MessageName.PREPARE_FOR_TURN);
					break;
			}
		}
		// =================================== calls from supervisors =================================

		public void SetZoneIndicator(TapZone zone)
		{
			UIManager.HUDManager.UpdateZoneIndicator(zone);
		}

		public void ResetZoneIndicator()
		{
			UIManager.HUDManager.UpdateZoneIndicator(TapZone.UNDEFINED);
		}

		public void SetStatusMessage(HUDMessages.MessageName msg)
		{
			UIManager.HUDManager.HudMessages.ShowMessage(msg);
		}

		public void ResetStatusMessage()
		{
			UIManager.HUDManager.HudMessages.HideMessages(HUDMessages.MessageGroup.Status);
		}

		/// <summary>
		/// Horizontal, popup and status messages all go through the same ShowMessage call; only
		/// ResetStatusMessage limits itself to the Status group.
		/// </summary>
		public void ShowHorizontalMessage(HUDMessages.MessageName msg)
		{
			UIManager.HUDManager.HudMessages.ShowMessage(msg);
		}

		public void ShowPopupMessage(HUDMessages.MessageName msg)
		{
			UIManager.HUDManager.HudMessages.ShowMessage(msg);
		}

		public void ShowDebugPopupMessage(string msg)
		{
		}

		public void ShowScore(float score)
		{
			UIManager.HUDManager.ShowScore(score,0);
		}

		public void HideScore()
		{
			UIManager.HUDManager.HideScore();
		}

	}
}
