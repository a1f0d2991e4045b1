/*
 * Previews tricks on the selected vehicle. SpawnVehicle builds the vehicle with its customisation
 * under bikePosition, and ShowAnimation loops the chosen trick through the animator's stunt
 * integer in a coroutine. HideBike and ShowBike stop and restart that loop with the last trick id,
 * while DestroyVehicle tears everything down and forgets the trick. Update watches animator
 * transitions and clears the stunt value when a reset transition begins.
 */
using System;
using System.Collections;
using UnityEngine;

public class TricksPreview : MonoBehaviour {
	public Transform bikePosition;
	public Camera bikeViewCamera;

	private Animator _vehicleAnimator;
	private Transform _vehicleTr;
	private int _stuntValId;
	private int _resetStuntIdHash;
	private bool _stopPreviewCycle;
	private Action _onCycleEnd;
	private bool _cycleCoroutineStarted;
	private int _stuntId;
	private int _lastTransition;

	public void SpawnVehicle() {
		Game.VehicleState sVeh = Env.play.info.GetSelectedVehicle();
		Game.VehicleRef vRef = sVeh.vehicle;
		VehicleBuildProfile profile = new VehicleBuildProfile {
			context = VehicleBuildProfile.Context.TricksPreview,
			vehicleModelId = vRef.model,
			vehicleType = vRef.vehType,
			vehicleDecalsId = vRef.defaultDecalsId,
			vehicleColorHueOffset = vRef.defaultColorHueOffset,
			vehicleColorSaturationScale = vRef.defaultColorSaturationScale,
			vehicleColorValueScale = vRef.defaultColorValueScale,
		};
		profile = VehicleBuilder.FillProfileWithCustomizationData(sVeh, profile);
		_vehicleTr = VehicleBuilder.BuildVehicleWithDriver(profile).transform;
		_vehicleTr.parent = bikePosition;
		_vehicleTr.localPosition = Vector3.zero;
		_vehicleTr.localRotation = Quaternion.identity;
		Transform[] trs = _vehicleTr.GetComponentsInChildren<Transform>();
		int vehLayer = LayerMask.NameToLayer("Vehicle");
		foreach (Transform tr in trs) {
			tr.gameObject.layer = vehLayer;
		}
		_vehicleAnimator = _vehicleTr.GetComponentInChildren<Animator>();
		_vehicleAnimator.speed = 0.8f;
		_stuntValId = Animator.StringToHash("stunt_store_val");
		// User name hash of the transitions that should clear the stunt value;
		// UpdateTransitionAction checks for it.
		_resetStuntIdHash = Animator.StringToHash("[R:stunt_store_val]");
	}

	public void DestroyVehicle() {
		if (bikeViewCamera) {
			bikeViewCamera.enabled = false;
		}
		StopAllCoroutines();
		_cycleCoroutineStarted = false;
		_stopPreviewCycle = false;
		_onCycleEnd = null;
		bikeViewCamera.transform.parent = transform;
		Destroy(_vehicleTr.gameObject);
		_vehicleTr = null;
		_stuntId = 0;
	}

	public void ShowAnimation(int animId) {
		_stuntId = animId;
		// A running loop is not cut off: it finishes its current trick cycle, then the stored
		// callback restarts the loop with the new id, so a switch can wait up to four seconds.
		if (_cycleCoroutineStarted) {
			_stopPreviewCycle = true;
			_onCycleEnd = () => { StopAllCoroutines(); StartCoroutine(TrickPreviewCycle(animId)); };
		} else {
			StartCoroutine(TrickPreviewCycle(animId));
		}
	}

	void Update() {
		UpdateTransitionAction(0);
	}

	public void ShowBike() {
		if (_vehicleTr != null) {
			_vehicleTr.gameObject.SetActive(true);
		}
		if (bikeViewCamera) {
			bikeViewCamera.enabled = true;
		}
		// Resumes the loop that HideBike stopped; after DestroyVehicle the id is 0, so nothing
		// resumes.
		if (_stuntId > 0) {
			StartCoroutine(TrickPreviewCycle(_stuntId));
		}
	}

	public void HideBike() {
		if (_vehicleTr != null) {
			_vehicleTr.gameObject.SetActive(false);
		}
		if (bikeViewCamera) {
			bikeViewCamera.enabled = false;
		}
		StopAllCoroutines();
		_cycleCoroutineStarted = false;
		_stopPreviewCycle = false;
		_onCycleEnd = null;
	}

	private void UpdateTransitionAction(int layerId) {
		if (_vehicleAnimator == null) {
			return;
		}

		if (_vehicleAnimator.IsInTransition(layerId)) {
			AnimatorTransitionInfo animTransInfo = _vehicleAnimator.GetAnimatorTransitionInfo(layerId);
			// Acts once per transition: _lastTransition blocks repeats while the same transition
			// runs and is reset to 0 when none runs, so the next occurrence is caught again.
			if (_lastTransition != animTransInfo.nameHash) {
				_lastTransition = animTransInfo.nameHash;
				if (animTransInfo.userNameHash == _resetStuntIdHash) {
					_vehicleAnimator.SetInteger(_stuntValId, 0);
				}
			}
		} else {
			_lastTransition = 0;
		}
	}

	IEnumerator TrickPreviewCycle(int trickId) {
		YieldInstruction periodYI = new WaitForSeconds(1.5f);
		YieldInstruction trickBlendout = new WaitForSeconds(2.5f);

		// Polls every 0.1 s until a vehicle has been spawned, and only then marks the loop as
		// started.
		while (_vehicleAnimator == null) {
			yield return new WaitForSeconds(0.1f);
		}
		_cycleCoroutineStarted = true;
		// Each pass sets the trick id, waits 1.5 s, sets -1 and waits 2.5 s, making four seconds
		// per cycle; a stop request is honoured only at the end of a pass.
		for (;;) {
			_vehicleAnimator.SetInteger(_stuntValId, trickId);
			yield return periodYI;
			_vehicleAnimator.SetInteger(_stuntValId, -1);
			yield return trickBlendout;
			if (_stopPreviewCycle) {
				_cycleCoroutineStarted = false;
				_stopPreviewCycle = false;
				if (_onCycleEnd != null) {
					_onCycleEnd();
				}
				break;
			}
		}
	}
}
