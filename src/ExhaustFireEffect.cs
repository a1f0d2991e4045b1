/*
 * Spawns an exhaust fire particle prefab under a parent and shows it either indefinitely or for a
 * timed burst. SetActive(true) restarts the particles and records the start time. Update, called
 * by the owner each frame, hides the object once the limit set by SetDuration has passed.
 */
using UnityEngine;

public class ExhaustFireEffect{
	
	private static readonly float DURATION_INFINITE = float.PositiveInfinity;
	
	private static readonly string FIRE_FX_PATH = "Particles/BikePFX/PFX_Bike_ExchaustFire";
	
	private GameObject _fireObj;
	
	private float _duration = DURATION_INFINITE;
	
	private float _startTime;
	
	private ParticleSystem _particleSystem;
	
	public ExhaustFireEffect(Transform parent){
		_fireObj = Object.Instantiate(Resources.Load(FIRE_FX_PATH)) as GameObject;
		_fireObj.transform.parent = parent;
		_fireObj.transform.localPosition = Vector3.zero;
		_fireObj.transform.localRotation = Quaternion.identity;
		_fireObj.transform.Rotate (-90.0f, 0.0f, 0.0f);
		
		_particleSystem = _fireObj.GetComponent<ParticleSystem>();
		_particleSystem.Play();
	}

	public void SetActive(bool isActive) {
		_fireObj.SetActive(isActive);

		if(_fireObj.activeSelf) {
			_particleSystem.Play();
			_startTime = Time.time;
		}
	}
	
	public void SetDuration(float duration) {
		_duration = duration;
	}
	
	public bool IsActive() {
		return _fireObj.activeSelf;
	}
	
	public void Update() {
		if (_duration == DURATION_INFINITE) {
			return;
		}
		
		float elapsedTime = Time.time - _startTime;
		
		// With a 0.5 s duration started at time 10, the first Update after time 10.5 hides the
		// object.
		if (elapsedTime > _duration) {
			SetActive (false);
		}
	}
}
