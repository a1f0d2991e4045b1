/*
 * Creates an exhaust smoke particle prefab under a parent transform, turned -90 degrees about its
 * local X axis. The caller can switch the smoke's emission on and off and scale it by a speed
 * coefficient.
 */
using UnityEngine;

public class ExhaustEffect{
	
	private GameObject _smokeEffect;

	private Transform _parent;

	private ParticleSystem _particleSystem;

	private bool _isEnabled;

	private readonly float MIN_EXHAUST_EMISSION = 10.0f;

	private readonly float MAX_EXHAUST_EMISSION = 60.0f;

	private readonly float MIN_EXHAUST_LIFETIME = 1.0f;
	
	private readonly float MAX_EXHAUST_LIFETIME = 1.0f;

	private readonly float MIN_EXHAUST_SPEED = 2.0f;
	
	private readonly float MAX_EXHAUST_SPEED = 1.0f;

	public ExhaustEffect(Transform parent){
		_parent = parent;

		_smokeEffect = Object.Instantiate(Resources.Load("Particles/PFX_Bike_ExchaustSmoke")) as GameObject;

		_particleSystem = _smokeEffect.GetComponentInChildren<ParticleSystem>();
		
		_smokeEffect.transform.parent = _parent;
		
		_smokeEffect.transform.localPosition = Vector3.zero;
		
		_smokeEffect.transform.localRotation = Quaternion.identity;

		_smokeEffect.transform.Rotate (-90.0f, 0.0f, 0.0f);
	}

	public bool IsEnabled() {
		return _isEnabled;
	}

	public void SetEnabled(bool enabled) {
		_isEnabled = enabled;

		if (_isEnabled) {
			_particleSystem.enableEmission = true;
		} else {
			_particleSystem.enableEmission = false;
		}
	}

	public void SetSpeed(float speedCoef) {		
		// Emission grows linearly from 10 at coefficient 0 to 60 at 1. Lifetime stays 1 because
		// both lifetime limits are 1, and start speed goes from 1 at 0 to 2 at 1. For a
		// coefficient of 0.5 this gives emission 35, lifetime 1 and speed 1.5. Coefficients
		// outside 0 to 1 are not clamped.
		_particleSystem.emissionRate = MIN_EXHAUST_EMISSION + (MAX_EXHAUST_EMISSION - MIN_EXHAUST_EMISSION) * speedCoef;
		_particleSystem.startLifetime = MAX_EXHAUST_LIFETIME - (MAX_EXHAUST_LIFETIME - MIN_EXHAUST_LIFETIME) * speedCoef;
		_particleSystem.startSpeed = MAX_EXHAUST_SPEED - (MAX_EXHAUST_SPEED - MIN_EXHAUST_SPEED) * speedCoef;
	}


}
