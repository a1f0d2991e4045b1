/*
 * Plays a finish cutscene on the player's vehicle. Once the race reports a player vehicle, it
 * picks a random win or lose clip when that vehicle finishes, then takes over the race camera. The
 * sequence is: fade to black (started early by StartFade at the finish prepare point), disable the
 * camera controller and the vehicle's Animator, play the clip through a legacy Animation
 * component, mount the camera on the vehicle's "shotCam" transform, and fade back in. The cutscene
 * ends fadeOutTime before the clip does, or on a skip tap. RemoveCutscene then restores the camera
 * parent and OnRaceCutsceneFinished is broadcast. StepUp races play no cutscene.
 */
using Racing;
using Racing.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
    public class RaceCutsceneManager : MonoBehaviour
    {
        [Serializable]
        public class CutsceneDesc
        {
            public AnimationClip cutsceneAnimation;
        }

        [Serializable]
        public class RaceCutscenes
        {
            public CutsceneDesc[] winFinishCutscenes;
            public CutsceneDesc[] loseFinishCutscenes;
        }

        public RaceCutscenes raceCutscenes = new RaceCutscenes();
        public RaceCutscenes stepUpCutscenes = new RaceCutscenes();

        CutsceneDesc _currentCutscene;

        Race _currentRace;
        Vehicle _playerVehicle;
        Vehicle _opponentVehicle;

        // Can be player or opponent :)
        Vehicle _targetVehicle;

        /// <summary>
        /// Disabled while a clip plays; RemoveCutscene is called with false, so it stays disabled
        /// afterwards.
        /// </summary>
        Animator _targetVehicleAnimator;
        /// <summary>
        /// Added to the Animator's GameObject the first time a cutscene starts, and reused after
        /// that.
        /// </summary>
        Animation _targetVehicleAnimation;

        Camera _cam;
        Transform _prevCamParent;

        float _startTime;
        /// <summary>
        /// Set when the early fade begins and reset to 0 once StartCutscene has used it to shorten
        /// its own fade.
        /// </summary>
        float _fadeStartedTime;

        public float fadeInTime = 0.2f;
        public float fadeOutTime = 0.2f;
        public float fovValueScale = 80;
        Transform _camFovDummy;

        bool _finishedFirst; // if _targetVehicle won playoff
        bool _otherFinished; // if any vehicle other than _targetVehicle has finished

        #region interface

        /// <summary>
        /// Polls once per frame until a Race exists in the scene and it has a player vehicle. Until
        /// then _targetVehicle is null, and the finish handlers compare against that.
        /// </summary>
        IEnumerator InitWhenPlayerInited()
        {
            while (_currentRace == null)
            {
                _currentRace = UnityUtils.GetComponentInscene<Race>();
                yield return null;
            }

            while (_currentRace.PlayerVehicle == null)
            {
                yield return null;
            }

            _playerVehicle = _currentRace.PlayerVehicle;
            _opponentVehicle = _currentRace.OpponentVehicle;

            _targetVehicle = _playerVehicle;
            _targetVehicleAnimator = _targetVehicle.GetComponentInChildren<Animator>();
        }

        void Start()
        {
            StartCoroutine(InitWhenPlayerInited());
        }

        void Update()
        {
            // customize camera FOV
            if (_camFovDummy != null)
            {
                // The clip animates the dummy's local x, which is scaled and negated. For example,
                // x = -0.01 with fovValueScale 80 gives 80 × 0.01 × 57.3, about 45.8 degrees.
                _cam.fov = -(fovValueScale * _camFovDummy.localPosition.x * Mathf.Rad2Deg);
            }
        }

        #endregion

        #region implementation

        void StartCutscene(CutsceneDesc cutscene)
        {
            if (RaceCameraController.instance == null)
            {
                Debug.LogError("No RaceCameraController in scene!");
                return;
            }

            // Cancels a pending timed stop from an earlier cutscene so it cannot end this one
            // early.
            StopCoroutine("DelayedCutsceneStop");

            _startTime = Time.time;
            _currentCutscene = cutscene;
            // The controller is disabled so it stops moving the camera, and the camera's current
            // parent is saved for RemoveCutscene.
            RaceCameraController.instance.enabled = false;

            _cam = RaceCameraController.raceCamera;
            _prevCamParent = _cam.transform.parent;

            // disable animator
            _targetVehicleAnimator.enabled = false;

            _targetVehicleAnimation = _targetVehicleAnimation != null ? _targetVehicleAnimation : _targetVehicleAnimator.gameObject.AddComponent<Animation>();
            // The clip is registered under a fixed name so that RemoveCutscene can remove it by
            // that name.
            _targetVehicleAnimation.AddClip(cutscene.cutsceneAnimation, "cutsceneAnim");
            _targetVehicleAnimation.Play("cutsceneAnim");

            // For example, a 5 s clip with fadeOutTime 0.2 schedules the stop at 4.8 s, so the
            // fade-out ends as the clip does.
            StartCoroutine("DelayedCutsceneStop", cutscene.cutsceneAnimation.length - fadeOutTime);

            // Subtracts the time already spent in an early fade. With fadeInTime 0.2 the half is
            // 0.1, so if StartFade ran 0.06 s ago the fade takes 0.04 s. With no early fade
            // _fadeStartedTime is 0, which usually makes fadeTime 0.
            float fadeTime = Mathf.Max(0, (fadeInTime / 2f) - (Time.time - _fadeStartedTime));
            _fadeStartedTime = 0;
            UIManager.HUDManager.Hide(fadeTime, true);
            UIManager.CameraEffects.Fade(1, fadeTime, true, delegate
            {
                // Runs once the screen is black, which hides the camera's jump onto the shotCam
                // mount; the 180° yaw turns the camera around relative to the mount.
                _cam.transform.parent = UnityUtils.FindTransform(_targetVehicle.transform, "shotCam");
                _cam.transform.localPosition = Vector3.zero;
                _cam.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                _camFovDummy = UnityUtils.FindTransform(_targetVehicle.transform, "cameraFOV");

                UIManager.CameraEffects.Fade(0f, fadeInTime / 2f, false);

                // Skipping becomes possible only once the fade-in has begun.
                UIManager.ForegroundTouch.Activate(OnSkipClick);
            });
        }

        void StartFade()
        {
            _fadeStartedTime = Time.time;
            UIManager.CameraEffects.Fade(1, fadeInTime / 2f, true, null);
        }

        void OnSkipClick()
        {
            UIManager.ForegroundTouch.Deactivate();

            StopCoroutine("DelayedCutsceneStop");
            StopCutscene();
        }

        /// <summary>
        /// activateAnimator false keeps the Animator off, and that is the value StopCutscene
        /// passes.
        /// </summary>
        void RemoveCutscene(bool activateAnimator)
        {
            _currentCutscene = null;
            _camFovDummy = null;

            // remove animation
            if(_targetVehicleAnimation)
            {
                _targetVehicleAnimation.RemoveClip("cutsceneAnim");
            }

            // enable camera
            RaceCameraController.instance.enabled = true;
            var cam = RaceCameraController.raceCamera;
            cam.transform.parent = _prevCamParent;

            // enable animator
            if (_targetVehicleAnimator && activateAnimator)
            {
                _targetVehicleAnimator.enabled = true;
            }
        }

        void StopCutscene()
        {
            // cutscene finished
            UIManager.CameraEffects.Fade(1, fadeOutTime, true, delegate
            {
                RemoveCutscene(false);
                Messager.BroadcastGlobalMessage(new OnRaceCutsceneFinished());
            });
        }

        IEnumerator DelayedCutsceneStop(float delay)
        {
            yield return new WaitForSeconds(delay);
            UIManager.ForegroundTouch.Deactivate();
            StopCutscene();
        }

        void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
        {
            // Once any other vehicle finishes, the target can no longer count as finishing first.
            if (msg.vehicle != _targetVehicle)
            {
                _finishedFirst = false;
                _otherFinished = true;
                return;
            }

            if (_currentRace.raceMode == Game.RaceMode.StepUp)
                return;

            // True only if no other vehicle's finishing message arrived earlier.
            _finishedFirst = !_otherFinished;

            StartCoroutine(DelayedFinishAnim());
        }

        IEnumerator DelayedFinishAnim()
        {
            // wait a few frames here, because we need to initialize our start parameters
            // scripts, that changes "_targetVehicleAnimator.enabled", need some time to initialize
            // them selves and to preserve values before we do so
            yield return null;
            yield return null;

            // In Motocross finishing first is enough to win; otherwise the target must be the race
            // winner.
            bool playWinAnim = (_finishedFirst && _currentRace.raceMode == Game.RaceMode.Motocross) ||
                (_finishedFirst == false && _currentRace.GetWinner() == _targetVehicle);

            RaceCutscenes curCutscenes = raceCutscenes;

            if (playWinAnim)
            {
                // The integer Random.Range excludes its upper bound, so any index can be picked;
                // the array must not be empty.
                StartCutscene(curCutscenes.winFinishCutscenes[UnityEngine.Random.Range(0, curCutscenes.winFinishCutscenes.Length)]);
            }
            else
            {
                StartCutscene(curCutscenes.loseFinishCutscenes[UnityEngine.Random.Range(0, curCutscenes.loseFinishCutscenes.Length)]);
            }
        }

        void OnVehicleAnimPassedPreparePoint(OnVehicleAnimPassedPreparePoint msg)
        {
            if (msg.vehicle != _targetVehicle) 
                return;

            if (_currentRace.raceMode == Game.RaceMode.StepUp)
                return;

            // Only the finish prepare point starts the early fade, and StartCutscene then shortens
            // its own fade to match.
            if (msg.preparePoint == PreparePoint.FINISH_PREPARE)
            {
                StartFade();
            }
        }


        #endregion
    }
}
