/*
 * Spawns a large wheel-spin dust prefab under a parent. The effect stays visible until it is
 * hidden or, if a finite duration is set, until the owner's Update finds that the time since
 * activation has passed that duration.
 */
using UnityEngine;

public class WheelspinEffect {
	
	private static readonly float DURATION_INFINITE = float.PositiveInfinity;
	
	private readonly string FX_RESOURCE_NAME = "Particles/BikePFX/PFX_Bike_DustWSpinBig";
	
	private GameObject _slipEffect;
	
	private Transform _parent;
	
	private float _startTime;
	
	private float _duration = DURATION_INFINITE;
	
	public WheelspinEffect(Transform parent){
		_parent = parent;
		
		_slipEffect = Object.Instantiate(Resources.Load(FX_RESOURCE_NAME)) as GameObject;
		
		_slipEffect.transform.parent = _parent;
		
		_slipEffect.transform.localPosition = Vector3.zero;
		
		_slipEffect.transform.localRotation = Quaternion.identity;

		_slipEffect.transform.Rotate (-90.0f, 0.0f, 0.0f);
	}
	
	public void SetDuration(float duration) {
		_duration = duration;
	}
	
	public bool IsActive() {
		return _slipEffect.activeSelf;
	}
	
	public void SetActive(bool active) {
		_slipEffect.SetActive(active);
		
		// The timer restarts on each SetActive(true), even if the effect is already active.
		if(_slipEffect.activeSelf) {
			_startTime = Time.time;
		}
	}
	
	public void Update(float deltaTime) {
		if (!_slipEffect.activeSelf) {
			return;
		}
		
		// The duration is checked on each Update, so calling SetDuration on a running effect
		// counts from the last activation, not from the call.
		if (_duration == DURATION_INFINITE) {
			return;
		}
		
		float elapsedTime = Time.time - _startTime;
		
		if (elapsedTime > _duration) {
			SetActive (false);
		}
	}
}
