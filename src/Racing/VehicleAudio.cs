/*
 * Plays one vehicle's engine, tire, whoops, landing, crash and wheelspin sounds, driven by
 * per-frame physics speed and by race messages. Start caches components and starts InitSound,
 * which waits a frame and then loads the loop instances and the one-shot effects. Each Update
 * feeds the loops a position and a speed. The engine gets a shaped speed instead: the real speed
 * plus an offset from an event-chosen AnimationCurve, smoothed by a blend closure. Message
 * handlers act only for this vehicle; they start, stop or respawn sounds and swap the active
 * curve. OnDestroy stops and disposes everything that is still held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Racing.Events;

namespace Racing
{
	public class VehicleAudio : MonoBehaviour
	{
		/// <summary>
		/// Each curve gives a speed offset that is added to the engine's input over time. A curve
		/// lasts until the time of its last key, and a curve with no keys adds no offset.
		/// </summary>
		public AnimationCurve startBadFakeVelCurve;
		public AnimationCurve startFakeVelCurve;
		public AnimationCurve startGoodFakeVelCurve;
		public AnimationCurve turnFakeVelCurve;
		public AnimationCurve jumpFakeVelCurve;
		public AnimationCurve stuntFakeVelCurve;
		public AnimationCurve jumpLandingFakeVelCurve;
		public AnimationCurve stuntLandingFakeVelCurve;
		public AnimationCurve crushLandingFakeVelCurve;
		public string engineSoundEffectName = string.Empty;
		public string tiresSoundEffectName = string.Empty;
		public string landingSoundEffectName = string.Empty;
		public string crashSoundEffectName = string.Empty;
		public string wheelspinSoundEffectName = string.Empty;
		public string whoopsSoundEffectName = string.Empty;
		/// <summary>
		/// Seconds over which the engine input blends from the speed measured at a curve switch
		/// toward the new target.
		/// </summary>
		public float fakeVelosityFadeTime = 0.5f;
		private Vehicle _vehicle;
		private VehiclePh _vehPh;
		private Zenmetor.SoundManager.ISoundEffect _landingFX;
		private Zenmetor.SoundManager.ISoundEffect _crashFX;
		private Zenmetor.SoundManager.ISoundEffect _wheelspinFX;
		private SREngineEffectControllable _engineLoopControl;
		private SREngineEffectControllable _tiresLoopControl;
		private Zenmetor.SoundManager.ISoundEffectInstance _whoopsLoopControl;
		private Zenmetor.SoundManager.ISoundEffectInstance _landingFXInst;
		private Zenmetor.SoundManager.ISoundEffectInstance _crashFXInst;
		private Zenmetor.SoundManager.ISoundEffectInstance _wheelspinFXInst;
		private bool _isSoundInited;
		private bool _paused;
		private float _curVel;
		private Transform _transform;
		private Transform _ragdollTransform;
		private bool _inGameLoop;
		private bool _crashed;
		private delegate float BlenderDelegate(float inparam);
		/// <summary>
		/// The blend starts as identity, so until the first curve switch the engine follows the
		/// speed unchanged.
		/// </summary>
		private BlenderDelegate _velBlendFunc = (BlenderDelegate)delegate(float f) { return f; };
		private float _fakeCurveTime;
		private float _fakeCurveDuration;
		private AnimationCurve _activeFakeVelCurve;

		/// <summary>
		/// True only when a Vehicle component exists and reports it is not the player; it selects
		/// the "_ai" effect variants.
		/// </summary>
		private bool IsAI { get { return _vehicle != null && !_vehicle.IsPlayer(); } }

		/// <summary>
		/// Stops and disposes the instance, then nulls the caller's field through ref, so the null
		/// checks in Update and the handlers skip it afterwards.
		/// </summary>
		private void StopAndClearControllableEffect<T>(ref T sfxc) where T : class , Zenmetor.SoundManager.ISoundEffectInstance
		{
			if (sfxc != null) {
				sfxc.Stop();
				sfxc.Dispose();
			}
			sfxc = null;
		}

		/// <summary>
		/// Returns null for a null or empty name without querying the sound manager.
		/// </summary>
		private Zenmetor.SoundManager.ISoundEffect LoadEffect(string effectName)
		{
			if (string.IsNullOrEmpty(effectName))
				return null;
			Zenmetor.SoundManager.ISoundEffect sfx = SRSoundManager.smInstance.GetEffect(effectName);
			if (sfx == null)
				return null;
			return sfx;
		}

		private void DisposeSoundFX(Zenmetor.SoundManager.ISoundEffect effect)
		{
			if (effect == null)
				return;
			effect.Dispose();
		}

		/// <summary>
		/// Disposes the previous instance without stopping it, then spawns a fresh one from effect.
		/// Both the field and the return value are null when effect is null.
		/// </summary>
		private Zenmetor.SoundManager.ISoundEffectInstance RespawnInstance(ref Zenmetor.SoundManager.ISoundEffectInstance inst, Zenmetor.SoundManager.ISoundEffect effect)
		{
			if (inst != null) {
				inst.Dispose();
			}
			inst = null;
			if (effect != null) {
				inst = effect.SpawnInstance();
			}
			return inst;
		}

		/// <summary>
		/// Keeps the loaded effect only if it is an EffectT, and disposes it once its instance is
		/// spawned, so the caller owns just the instance. Returns null when the name is empty, the
		/// effect is missing or of another type, or the instance is not a ControlT.
		/// </summary>
		private ControlT CreateSoundEffectControl<ControlT, EffectT>(string effectName, bool play) where ControlT : class , Zenmetor.SoundManager.ISoundEffectInstance where EffectT : class , Zenmetor.SoundManager.ISoundEffect
		{
			Zenmetor.SoundManager.ISoundEffect fx = LoadEffect(effectName);
			if (!(fx is EffectT)) {
				if (fx != null)
					fx.Dispose();
				return null;
			}
			else {
				ControlT cont = fx.SpawnInstance() as ControlT;
				fx.Dispose();
				if (play && cont != null) {
					cont.Play();
				}
				return cont;
			}
		}

		private void UpdateMovingFX(SREngineEffectControllable soundControl, Vector3 pos, float vel)
		{
			if (soundControl == null)
				return;
			soundControl.currentRPM = vel;
			soundControl.position = pos;
			soundControl.UpdateFades();
		}

		IEnumerator InitSound()
		{
			// Waits one frame before anything is loaded.
			yield return null;

			// Guards against loading twice, because RaceStartSound also runs this coroutine.
			// Nothing after this check yields, so whichever run passes it first finishes before
			// the other one checks.
			if (_isSoundInited)
				yield break;

			// The engine loop starts playing at once; the tires and whoops loops are created
			// stopped.
			_engineLoopControl = CreateSoundEffectControl<SREngineEffectControllable, SREngineEffect>(engineSoundEffectName + (IsAI ? "_ai" : string.Empty), true);
			_tiresLoopControl = CreateSoundEffectControl<SREngineEffectControllable, SREngineEffect>(tiresSoundEffectName, false);
			_whoopsLoopControl = CreateSoundEffectControl<Zenmetor.SoundManager.ISoundEffectInstance, Zenmetor.SoundManager.ISoundEffect>(whoopsSoundEffectName, false);
			_landingFX = LoadEffect(landingSoundEffectName);
			_crashFX = LoadEffect(crashSoundEffectName);
			_wheelspinFX = LoadEffect(wheelspinSoundEffectName + (IsAI ? "_ai" : string.Empty));

			_isSoundInited = true;
		}

		void Start()
		{
			_transform = transform;
			_vehicle = this.GetComponent<Vehicle>();
			_vehPh = this.GetComponent<VehiclePh>();
			var animator = this.GetComponent<VehicleAnimator>();
			// After a crash, sounds follow the bike rigidbody when VehicleAnimator supplies one,
			// and otherwise the vehicle's own transform.
			_ragdollTransform = (animator != null && animator.BikeRigidbody != null) ? animator.BikeRigidbody.transform : _transform;
			StartCoroutine(InitSound());
		}

		/// <summary>
		/// Always starts a new blend from the last measured speed _curVel. A null or keyless curve
		/// leaves no active curve. For example, keys at 0 and 1.2 give a duration of 1.2 s.
		/// </summary>
		private void SwitchToFakeVelCurve(AnimationCurve fakeVelCurve)
		{
			_activeFakeVelCurve = null;
			_fakeCurveTime = 0f;
			_fakeCurveDuration = 0f;
			_velBlendFunc = CreateVelBlendFunction(_curVel, fakeVelosityFadeTime);

			if (fakeVelCurve == null || fakeVelCurve.keys.Length <= 0)
				return;
			
			_activeFakeVelCurve = fakeVelCurve;
			_fakeCurveDuration = _activeFakeVelCurve.keys[_activeFakeVelCurve.keys.Length - 1].time;
		}

		/// <summary>
		/// Captures the current time and returns a closure that lerps from startVel to its input by
		/// the elapsed fraction. Example: with startVel 60 and duration 0.5, a call 0.25 s later
		/// with 100 gives Lerp(60, 100, 0.5) = 80. From 0.5 s on it returns the input unchanged. A
		/// duration of 0 or less returns the input at once, so the division is never reached.
		/// </summary>
		private BlenderDelegate CreateVelBlendFunction(float startVel, float duration)
		{
			float startTime = Time.time;
			return (BlenderDelegate)delegate(float vel)
			{
				float dt = Time.time - startTime;
				if (dt >= duration)
					return vel;
				float alpha = dt / duration;
				return Mathf.Lerp(startVel, vel, alpha);
			};
		}

		/// <summary>
		/// Each call advances curve time by Time.deltaTime, so it must run once per frame, as
		/// Update does. The curve is sampled before time advances, so the first frame uses the
		/// value at time 0. When time reaches the duration the curve is dropped, and the fresh
		/// blend from _curVel fades the offset out over fakeVelosityFadeTime.
		/// </summary>
		private float GetModifiedVelosity(float realVelosity)
		{
			if(_activeFakeVelCurve == null)
				return _velBlendFunc(realVelosity);
		
			float vel = _activeFakeVelCurve.Evaluate(_fakeCurveTime);
			_fakeCurveTime += Time.deltaTime;
			float ret = _velBlendFunc(realVelosity + vel);
		
			if(_fakeCurveTime >= _fakeCurveDuration)
				SwitchToFakeVelCurve(null);

			return ret;
		}

		void Update()
		{
			if (_paused)
				return;
			Vector3 pos = _crashed ? _ragdollTransform.position : _transform.position;
			if (_vehPh == null)
				return;
			// The physics speed is scaled by 3.6. The engine gets the curve-shaped value, while
			// the tires get the plain one.
			_curVel = 3.6f * _vehPh.GetSpeed();
			UpdateMovingFX(_engineLoopControl, pos, GetModifiedVelosity(_curVel));
			UpdateMovingFX(_tiresLoopControl, pos, _curVel);

			// One-shot instances keep following the vehicle, or the ragdoll after a crash, while
			// they play.
			if (_landingFXInst != null)
				_landingFXInst.position = pos;

			if (_crashFXInst != null)
				_crashFXInst.position = pos;

			if (_wheelspinFXInst != null)
				_wheelspinFXInst.position = pos;

			if (_whoopsLoopControl != null)
				_whoopsLoopControl.position = pos;
		}

		private IEnumerator RaceStartSound()
		{
			// Makes sure the loops exist before the tires loop is stopped for the race start;
			// InitSound exits early if loading is already done.
			yield return InitSound();
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Stop();
			}
		}

		private void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
		{
			StartCoroutine(RaceStartSound());
		}

		private void OnPilotPerformStart(OnPilotPerformStart msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			_inGameLoop = true;
		
			if (_engineLoopControl != null) {
				_engineLoopControl.Play();
			}
		
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Play();
			}

			RespawnInstance(ref _wheelspinFXInst, _wheelspinFX);
			if (_wheelspinFXInst != null) {
				_wheelspinFXInst.Play();
				_wheelspinFXInst.position = _transform.position;
			}
			
			// The quality of the start tap picks the opening curve. Zones not listed here leave
			// the current curve unchanged.
			switch (msg.zone) {
				case Game.TapZone.UNDEFINED:
				case Game.TapZone.EARLY:
				case Game.TapZone.LATE:
					SwitchToFakeVelCurve(startBadFakeVelCurve);
					break;
				case Game.TapZone.NORMAL1:
				case Game.TapZone.NORMAL2:
					SwitchToFakeVelCurve(startFakeVelCurve);
					break;
				case Game.TapZone.NORMAL3:
				case Game.TapZone.PERFECT:
					SwitchToFakeVelCurve(startGoodFakeVelCurve);
					break;
			}
		}

		private void OnVehicleNavPassedTrajectoryNode(Racing.Events.OnVehicleNavPassedTrajectoryNode msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			// Flags are tested in this order and only the first match acts, so a node carrying
			// both TURN_START and a mogul flag only switches the curve.
			if (msg.node.HasFlag(PathFlag.TURN_START)) {
				SwitchToFakeVelCurve(turnFakeVelCurve);
			} else if (msg.node.HasFlag(PathFlag.TURN_END)) {
				// do nothing
			} else if (msg.node.HasFlag(PathFlag.MOGUL_START)) {
				if (_whoopsLoopControl != null)
					_whoopsLoopControl.Play();
			} else if (msg.node.HasFlag(PathFlag.MOGUL_END)) {
				if (_whoopsLoopControl != null)
					_whoopsLoopControl.Stop();
			}
		}

		private void OnPilotPerformStuntUp(OnPilotPerformStuntUp msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			// The tires go silent while airborne; the landing handlers play them again.
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Stop();
			}
			SwitchToFakeVelCurve(stuntFakeVelCurve);
		}

		private void OnPilotPerformJumpTakeoff(OnPilotPerformJumpTakeoff msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Stop();
			}
			SwitchToFakeVelCurve(jumpFakeVelCurve);
		}

		private void OnPilotPerformJumpLanding(OnPilotPerformJumpLanding msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			RespawnInstance(ref _landingFXInst, _landingFX);
			if (_landingFXInst != null) {
				_landingFXInst.Play();
				_landingFXInst.position = _transform.position;
			}
			
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Play();
			}
			SwitchToFakeVelCurve(jumpLandingFakeVelCurve);
		}

		private void OnPilotPerformStuntLanding(OnPilotPerformStuntLanding msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			RespawnInstance(ref _landingFXInst, _landingFX);
			if (_landingFXInst != null) {
				_landingFXInst.position = _transform.position;
				_landingFXInst.Play();
			}
			
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Play();
			}
			SwitchToFakeVelCurve(stuntLandingFakeVelCurve);
		}

		public void OnVehicleDummyCrashEnds(OnVehicleDummyCrashEnds msg)
		{
			if (_vehicle != msg.vehicle)
				return;
			if (_tiresLoopControl != null) {
				_tiresLoopControl.Stop();
			}
			RespawnInstance(ref _crashFXInst, _crashFX);
			if (_crashFXInst != null) {
				_crashFXInst.position = _transform.position;
				_crashFXInst.Play();
			}
			SwitchToFakeVelCurve(crushLandingFakeVelCurve);
			// From here on, Update places sounds at the ragdoll transform; nothing in this class
			// clears the flag.
			_crashed = true;
		}

		private void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
		{
			if (msg.vehicle != _vehicle)
				return;
			_inGameLoop = false;
		}

		private void OnRacePauseChanged(OnRacePauseChanged msg)
		{
			// While paused, Update returns early, so the loops keep their last RPM and position.
			_paused = msg.paused;
		}

		void OnDestroy()
		{
			// Instances are stopped and disposed. The kept landing, crash and wheelspin effects
			// are only disposed, because the loop effects were already disposed in
			// CreateSoundEffectControl.
			StopAndClearControllableEffect<SREngineEffectControllable>(ref _engineLoopControl);
			StopAndClearControllableEffect<SREngineEffectControllable>(ref _tiresLoopControl);
			StopAndClearControllableEffect<Zenmetor.SoundManager.ISoundEffectInstance>(ref _landingFXInst);
			StopAndClearControllableEffect<Zenmetor.SoundManager.ISoundEffectInstance>(ref _crashFXInst);
			StopAndClearControllableEffect<Zenmetor.SoundManager.ISoundEffectInstance>(ref _whoopsLoopControl);
			StopAndClearControllableEffect<Zenmetor.SoundManager.ISoundEffectInstance>(ref _wheelspinFXInst);
			DisposeSoundFX(_landingFX);
			DisposeSoundFX(_crashFX);
			DisposeSoundFX(_wheelspinFX);
		}
	
	}
}
