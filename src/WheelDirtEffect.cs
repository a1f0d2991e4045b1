/*
 * Switches between a low-speed and a high-speed wheel dust prefab, both spawned under one parent,
 * so that at most one is visible in each mode. The mode is kept separately from an on/off flag.
 * SetActive(false) hides both objects but keeps the mode, and SetActive(true) shows them again by
 * reapplying it.
 */
using UnityEngine;

public class WheelDirtEffect {
	
	public enum Mode {
		NONE,
		LOW_SPEED, 
		HI_SPEED
	}
	
	private static readonly string HI_SPEED_FX_PATH = "Particles/BikePFX/PFX_Bike_DustWSpinHiSpeed";
	
	private static readonly string LOW_SPEED_FX_PATH = "Particles/BikePFX/PFX_Bike_DustWSpinSmall";
	
	private Mode _mode;
	
	private GameObject _dirtEffectObj;
	
	private GameObject _hiSpeedEffectObj;
	
	private ParticleSystem _particleSystem;
	
	private bool _isActive = true;
	
	public WheelDirtEffect(Transform parent){
		_dirtEffectObj = LoadEffect(LOW_SPEED_FX_PATH, parent);
		_hiSpeedEffectObj = LoadEffect(HI_SPEED_FX_PATH, parent);

		// Only the high-speed effect is turned -90 degrees about X; the low-speed one keeps the
		// parent's orientation.
		_hiSpeedEffectObj.transform.Rotate (-90.0f, 0.0f, 0.0f);
		
		SetMode(Mode.NONE);
	}
	
	private GameObject LoadEffect(string path, Transform parent) {
		GameObject obj = Object.Instantiate(Resources.Load(path)) as GameObject;
		
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		
		return obj;
	}
	
	public Mode GetMode() {
		return _mode;
	}
	
	/// <summary>
	/// The objects are switched here without checking _isActive.
	/// </summary>
	public void SetMode(Mode newMode) {
		_mode = newMode;
		
		switch(_mode) {
		case Mode.NONE:
			_hiSpeedEffectObj.SetActive(false);
			_dirtEffectObj.SetActive(false);
			break;
		case Mode.LOW_SPEED:
			_hiSpeedEffectObj.SetActive(false);
			_dirtEffectObj.SetActive(true);
			break;
		case Mode.HI_SPEED:
			_hiSpeedEffectObj.SetActive(true);
			_dirtEffectObj.SetActive(false);
			break;
		}
	}
	
	public bool IsActive() {
		return _isActive;
	}
	
	public void SetActive(bool active) {
		_isActive = active;
		
		if (!_isActive) {
			_dirtEffectObj.SetActive(false);
			_hiSpeedEffectObj.SetActive(false);
		} else {
			SetMode(_mode);
		}
	}
	
}
