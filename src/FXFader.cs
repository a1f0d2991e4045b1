/*
 * Ramps a particle system's start speed and emission rate toward fixed maxima with FadeIn, or
 * toward zero with FadeOut, over a given time. Each fade call takes the system's current values as
 * its starting point. The owner then calls Update each frame to interpolate. When the fade is
 * done, Update invokes the matching completion delegate and goes idle.
 */
using UnityEngine;

public class FXFader { 
	
	public delegate void OnFadeInCompleteDelegate(ParticleSystem ps);

	public delegate void OnFadeOutCompleteDelegate(ParticleSystem ps);
	
	private enum State {
		UNDEFINED,
		FADE_IN,
		FADE_OUT
	}
	
	private State _state = State.UNDEFINED;

	private OnFadeInCompleteDelegate _onFadeInCompleteDelegate = null;

	private OnFadeOutCompleteDelegate _onFadeOutCompleteDelegate = null;
	
	private float _maxSpeed;
	
	private float _startSpeed;

	private float _endSpeed;

	private float _maxEmission;

	private float _startEmission;

	private float _endEmission;
	
	private float _duration;
	
	private ParticleSystem _particleSystem;
	
	private float _timeSinceFade;
	
	public FXFader(ParticleSystem ps, float maxSpeed, float maxEmission) {
		_particleSystem = ps;
		_maxSpeed = maxSpeed;
		_maxEmission = maxEmission;
	}
	
	public void FadeIn(float duration) {
		_startSpeed = _particleSystem.startSpeed;
		
		_endSpeed = _maxSpeed;

		_startEmission = _particleSystem.emissionRate;

		_endEmission = _maxEmission;
		
		_state = State.FADE_IN;
		
		_duration = duration;
		
		_timeSinceFade = 0;
	}
	
	public void FadeOut(float duration) {
		_startSpeed = _particleSystem.startSpeed;

		_endSpeed = 0;

		_startEmission = _particleSystem.emissionRate;
		
		_endEmission = 0; 
		
		_state = State.FADE_OUT;
		
		_duration = duration;
		
		_timeSinceFade = 0;
	}
	
	public void Update() {
		if(_state == State.UNDEFINED) {
			return; 
		}

		// For a 2 s fade, after 1 s the phase is 0.5 and both values sit halfway; Mathf.Lerp
		// clamps any phase above 1 to the end value.
		float phase = _timeSinceFade / _duration;

		_particleSystem.startSpeed = Mathf.Lerp(_startSpeed, _endSpeed, phase);

		_particleSystem.emissionRate = Mathf.Lerp(_startEmission, _endEmission, phase);

		// Time advances only after the values are applied, so the first Update writes the start
		// values and completion fires on the first frame whose phase exceeds 1.
		_timeSinceFade += Time.deltaTime;

		if(phase > 1) {
			if(_state == State.FADE_IN && _onFadeInCompleteDelegate != null) {
				_onFadeInCompleteDelegate (_particleSystem);
			} else if(_state == State.FADE_OUT && _onFadeOutCompleteDelegate != null) {
				_onFadeOutCompleteDelegate (_particleSystem);
			}

			// Any fade started from inside a completion delegate is cancelled by this reset.
			_state = State.UNDEFINED;
		}
	}

	public void SetOnFadeInCompleteDelegate(OnFadeInCompleteDelegate deleg) {
		_onFadeInCompleteDelegate = deleg;
	}

	public void SetOnFadeOutCompleteDelegate(OnFadeOutCompleteDelegate deleg) {
		_onFadeOutCompleteDelegate = deleg;
	}
}
