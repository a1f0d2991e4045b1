/*
 * Drives a particle effect and two optional sounds from trigger calls. Awake clones the Effect
 * prefab under this object and keeps its particle system stopped. DoTrigger starts the particles
 * with a one-shot activation sound and a held fire sound, and UnTrigger stops the particles and
 * releases the fire sound. The _active flag gates both calls, and the particle system's playing
 * state keeps repeated calls from restarting or re-stopping it.
 */
using Zenmetor.SoundManager;
using Racing;
using UnityEngine;

public class EffectTrigger : AbstractTrigger {

	public GameObject Effect;
	
	public string activationSoundEffectName = string.Empty;

	public string fireSoundEffectName = string.Empty;

	private ParticleSystem _particleSystem;

	private bool _active = true;

	/// <summary>
	/// Held between DoTrigger and UnTrigger; a non-null value means a fire sound is playing, and
	/// PlayFireSound checks it to avoid spawning a second one.
	/// </summary>
	private ISoundEffectInstance _fireSoundInstance;

	public void SetTriggerActive(bool active) {
		_active = active;

		if (!_active) {
			// Only the particle system is stopped here; the fire sound instance is left as it is.
			_particleSystem.Stop();
		}
	}

	public override void DoTrigger() {
		if (!_active) {
			return;
		}

		// If the particles are already playing, an earlier DoTrigger is still in effect, so the
		// sounds are not started again.
		if (_particleSystem.isPlaying) {
			return;
		}

		_particleSystem.Play();

		PlayActivationSound();	
		PlayFireSound();
	}

	public override void UnTrigger() {
		if (!_active) {
			return;
		}

		if(!_particleSystem.isPlaying) {
			return;
		}

		_particleSystem.Stop();
		
		StopFireSound();
	}

	private void PlayActivationSound() {
		if (string.IsNullOrEmpty(activationSoundEffectName)) {
			return;
		}

		var soundEffect = SRSoundManager.smInstance.GetEffect(activationSoundEffectName);

		if (soundEffect != null) {
			soundEffect.Play(transform.position);
			soundEffect.Dispose();
		}
	}

	private void PlayFireSound() {
		if (string.IsNullOrEmpty(fireSoundEffectName)) {
			return;
		}

		if (_fireSoundInstance != null) {
			return;
		}

		var soundEffect = SRSoundManager.smInstance.GetEffect(fireSoundEffectName);
		
		if (soundEffect != null) {
			_fireSoundInstance = soundEffect.SpawnInstance();
			_fireSoundInstance.Play();
			// The instance is placed once, at the trigger's position when it fires, and is not
			// moved afterwards here.
			_fireSoundInstance.position = transform.position;
			soundEffect.Dispose();
		}
	}

	private void StopFireSound() {
		// The reference is cleared after Dispose, so a later PlayFireSound call spawns a new instance.
		if (_fireSoundInstance != null) {
			_fireSoundInstance.Stop();
			_fireSoundInstance.Dispose();
			_fireSoundInstance = null;
		}
	}

	private void Awake() {

		// Effect is replaced by its clone, so after Awake the field refers to the scene instance
		// rather than the prefab.
		Effect = Instantiate(Effect) as GameObject;
		Effect.transform.parent = transform;
		Effect.transform.localPosition = Vector3.zero;
		Effect.transform.localRotation = Quaternion.identity;
		Effect.particleSystem.Stop();

		_particleSystem = Effect.particleSystem;
		_particleSystem.Stop();

		Messager.SubscribeToBroadcast(gameObject);
	}

	private void OnDestroy() {
		StopFireSound();
	}
}
