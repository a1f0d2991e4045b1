/*
 * Drives the race camera from a stack of pluggable behaviors. Each CameraBehaviorSettings is
 * turned by a factory into a per-frame delegate that yields a position, rotation, FOV and fade
 * alpha. SetBehavior pushes the outgoing delegate into a CameraBlender so LateUpdate can
 * cross-fade old and new outputs before writing them to the Camera. Race events such as jumps,
 * turns, landings, crashes, finishing and trajectory nodes choose which settings to start. A
 * special-camera flag, a switch-disable flag and a next-settings slot decide whether a request is
 * honored and what follows when a sequence ends. Setup waits for an arbiter message and then for
 * the player vehicle before the intro chain starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Racing.Events;
using Game;

namespace Racing
{
    public class RaceCameraController : MonoBehaviour
    {
        /// <summary>
        /// Duration passed to every HUD show and hide call made here.
        /// </summary>
        const float _hudHideDuration = 1.0f;
        /// <summary>
        /// Crash fade length; it also sets the delay before the crash-finished broadcast and the
        /// base for the slow-motion chain when the crash camera is not an animated sequence.
        /// </summary>
        const float _crashFadeDuration = 4.0f;

        /// <summary>
        /// Assigned in Start, so instance and raceCamera stay null until this component has
        /// started.
        /// </summary>
        private static RaceCameraController _instance = null;
        public static RaceCameraController instance { get { return _instance; } }

        /// <summary>
        /// Returns null when no instance exists; the Unity bool conversion also treats a destroyed
        /// controller as absent.
        /// </summary>
        public static Camera raceCamera { get { return _instance ? _instance._camera : null; } }

        private Race _currentRace;
        private Camera _camera;
        private Transform _cameraTransform;

        private Transform _playerTransform;
        private Transform _opponentTransform;
        private Transform _playerLookAtTransform;
        private Transform _opponentLookAtTransform;
        private Vehicle _playerVehicle;
        private Vehicle _opponentVehicle;

        /// <summary>
        /// Vehicle whose events drive the camera and whose speed scales blend times; set to the
        /// player vehicle in InitWhenPlayerInited.
        /// </summary>
        private Vehicle _targetVehicle;
        private Transform _targetBikeTransform;

        private CameraBehaviorSettings _currentCameraBehaviorSettings;
        /// <summary>
        /// Settings started when the current behavior reports finished in LateUpdate. StartBehavior
        /// resets it to DefaultFollowCamera on every accepted call, so callers that want another
        /// follow-up must assign it after StartBehavior returns.
        /// </summary>
        private CameraBehaviorSettings _nextCameraBehaviorSettings;
        private CameraBehaviorDelegate _currentCameraBehavior = null;
        /// <summary>
        /// One-shot hook fired at the end of SetBehavior. Handlers clear it themselves, and it is
        /// used to chain the intro sequence and to detect the end of an animated crash camera.
        /// </summary>
        private Action _cameraBehaviorChanged;
        private RaceDefaultCamerasSet _camerasSet = null;
        private Dictionary<CameraBehaviorSettings.BehaviorType, CameraBehaviorFactoryDelegate> _behaviorFactories = new Dictionary<CameraBehaviorSettings.BehaviorType, CameraBehaviorFactoryDelegate>();
        /// <summary>
        /// While true, StartBehaviorOrDefault requests from jump, turn, landing, finish and crash
        /// events are ignored unless they override it; trajectory-node special cameras set it, and
        /// it is cleared when a finished behavior hands over to the next settings.
        /// </summary>
        private bool _specialCameraBehaviorActive = false;
        /// <summary>
        /// Once set by a finish event, StartBehavior and the switch coroutine refuse every further
        /// change, so the finish camera stays until the component is disabled.
        /// </summary>
        private bool _behaviorsSwitchDisabled = false;

        /// <summary>
        /// Guards the end-of-sequence transition and the foreground-click skip so that only one of
        /// them runs per behavior; StartBehavior clears it on each accepted start.
        /// </summary>
        private bool _cameraFinished = false;

        public bool debugUI;

        private List<CameraBehaviorSettings> _cameraSettings = new List<CameraBehaviorSettings>();

        /// <summary>
        /// One frame of camera output. Alpha is the fade value sent to CameraEffects and stays 0
        /// for behaviors that do not set it.
        /// </summary>
        private class CamTransformData
        {
            public Vector3 position = Vector3.zero;
            public Quaternion rotation = Quaternion.identity;
            public float FOV = 50.0f;
            public float Alpha = 0.0f;

            public CamTransformData() { }

            public CamTransformData(Transform tr, float fov)
            {
                this.Set(tr, fov);
            }

            public Vector3 forward
            {
                get { return rotation * Vector3.forward; }
                set { rotation = Quaternion.LookRotation(value); }
            }

            public void Set(Transform tr, float fov)
            {
                this.position = tr.position;
                this.rotation = tr.rotation;
                this.FOV = fov;
            }

            /// <summary>
            /// Interpolates every field toward toCamData: blendParam 0 returns this frame's values,
            /// 1 returns toCamData's, and 0.25 moves position and FOV a quarter of the way.
            /// Rotation uses Slerp so the interpolated orientation stays a unit rotation.
            /// </summary>
            public CamTransformData Blend(CamTransformData toCamData, float blendParam)
            {
                return new CamTransformData()
                {
                    position = Vector3.Lerp(this.position, toCamData.position, blendParam),
                    rotation = Quaternion.Slerp(this.rotation, toCamData.rotation, blendParam),
                    FOV = Mathf.Lerp(this.FOV, toCamData.FOV, blendParam),
                    Alpha = Mathf.Lerp(this.Alpha, toCamData.Alpha, blendParam)
                };
            }
        }

        /// <summary>
        /// Holds a behavior that was replaced and fades its output into the newer output over
        /// _blendTime seconds, measured from the first Start call.
        /// </summary>
        private class CameraBlender
        {
            private CameraBehaviorDelegate _prevBehavior;
            private float _blendTime;
            private float _startTime = -1.0f;
            private string _name = String.Empty;

            private float _progress;
            private bool _behaviorFinished;

            private AnimationCurve _blendCurve;

            public CameraBlender() { }

            public CameraBlender(string name, CameraBehaviorDelegate prevBehavior, float blendTime, AnimationCurve blendCurve)
            {
                Set(name, prevBehavior, blendTime, blendCurve);
            }

            public CameraBehaviorDelegate behavior { get { return _prevBehavior; } }
            public string behaviorName { get { return _name; } }
            public float duration { get { return _blendTime; } }
            /// <summary>
            /// Despite the name, this is the time elapsed since Start was called, not the time
            /// remaining.
            /// </summary>
            public float restTime { get { return Time.time - _startTime; } }
            public float progress { get { return _progress; } }
            /// <summary>
            /// A blender with no previous behavior counts as finished at once, which happens for
            /// the first behavior set when nothing was running before.
            /// </summary>
            public bool isFinished { get { return _progress >= 1.0f || _prevBehavior == null; } }
            public bool isBehaviorFinished { get { return _behaviorFinished; } }
            /// <summary>
            /// Maps linear progress through the optional curve, clamped to 0..1; without a curve
            /// the weight equals progress.
            /// </summary>
            public float blendWeight
            {
                get
                {
                    float resVal = progress;
                    if (_blendCurve != null)
                        resVal = Mathf.Clamp01(_blendCurve.Evaluate(_progress));

                    return resVal;
                }
            }

            public void Set(string name, CameraBehaviorDelegate prevBehavior, float blendTime, AnimationCurve blendCurve)
            {
                // Clone suffixes are stripped so names of instantiated settings prefabs read like
                // the prefab itself.
                _name = name.Replace("(Clone)", string.Empty);
                _prevBehavior = prevBehavior;
                _blendTime = blendTime;
                _blendCurve = blendCurve;

                // A zero or negative blend time marks the blender complete immediately, so the new
                // behavior takes over with no cross-fade and no division by zero in Update.
                if (blendTime <= 0.0f)
                    _progress = 1.0f;
            }

            /// <summary>
            /// Only the first call stamps the start time; later calls return the same blender
            /// without restarting the blend.
            /// </summary>
            public CameraBlender Start()
            {
                if (_startTime >= 0.0f)
                    return this;

                _startTime = Time.time;
                return this;
            }

            /// <summary>
            /// Evaluates the previous behavior every frame so it keeps animating while it fades
            /// out. The result moves from the previous output toward curData by blendWeight.
            /// Example: blendTime 2 s, 0.5 s elapsed, linear curve gives weight 0.25, so the frame
            /// is 25% toward the newer output. A finished blender passes curData through without
            /// calling its behavior.
            /// </summary>
            public CamTransformData Update(CamTransformData curData)
            {
                if (isFinished)
                    return curData;

                // With nothing to blend toward, the previous behavior's output is returned
                // unchanged.
                if (curData == null)
                    return _prevBehavior(out _behaviorFinished);

                CamTransformData newData = _prevBehavior(out _behaviorFinished);

                if (_startTime <= 0.0f)
                    return newData;

                _progress = Mathf.Clamp01((Time.time - _startTime) / _blendTime);

                if (_progress >= 1.0f)
                    _progress = 1.0f;

                return newData.Blend(curData, blendWeight);
            }
        }

        /// <summary>
        /// Builds a per-frame behavior closure from settings; each closure keeps its own start time
        /// and state.
        /// </summary>
        private delegate CameraBehaviorDelegate CameraBehaviorFactoryDelegate(CameraBehaviorSettings cbs);
        /// <summary>
        /// Produces the camera data for the current frame. finished turns true when the behavior
        /// wants LateUpdate to move on to _nextCameraBehaviorSettings.
        /// </summary>
        private delegate CamTransformData CameraBehaviorDelegate(out bool finished);

        #region PathMath
        /// <summary>
        /// Approximates the cubic Bezier length by summing straight chords over precission equal
        /// steps; more steps give a closer result. With precission 0 or less the loop does not run
        /// and 0 is returned.
        /// </summary>
        public static float GetBezierPathLength(Vector3 p1, Vector3 l1, Vector3 p2, Vector3 l2, int precission)
        {
            float step = 1.0f / precission;
            Vector3 prevPt = p1;
            float distance = 0.0f;
            for (int i = 1; i <= precission; ++i)
            {
                Vector3 pt = GetSplinePoint(p1, l1, p2, l2, step * i);
                distance += Vector3.Magnitude(prevPt - pt);
                prevPt = pt;
            }

            return distance;
        }

        /// <summary>
        /// Cubic Bezier with p1 and p2 as end points and l1 and l2 as control points: (1-t)^3 p1 +
        /// 3t(1-t)^2 l1 + 3t^2(1-t) l2 + t^3 p2. At t 0 it returns p1 and at t 1 it returns p2.
        /// </summary>
        public static Vector3 GetSplinePoint(Vector3 p1, Vector3 l1, Vector3 p2, Vector3 l2, float step)
        {
            float t = step;
            float t2 = t * t;
            float t3 = t2 * t;
            float t_1 = 1 - t;
            float t_12 = t_1 * t_1;
            float t_13 = t_12 * t_1;

            return t_13 * p1 + 3 * t * t_1 * (t_1 * l1 + t * l2) + t3 * p2;
        }

        public static Vector3 GetPathPoint(List<CameraBehaviorSettings.PathPoint> path, float t)
        {
            return GetPathPoint(path, null, t);
        }

        /// <summary>
        /// Samples a timed path at time t. The segment whose end point has time at or above t is
        /// used, and that end point's movementType decides how the segment is traversed unless
        /// forcedMType overrides it. Empty or null paths give Vector3.zero, and a single point is
        /// returned as is.
        /// </summary>
        public static Vector3 GetPathPoint(List<CameraBehaviorSettings.PathPoint> path, CameraBehaviorSettings.MovementType? forcedMType, float t)
        {
            if (path == null || path.Count <= 0)
                return Vector3.zero;
            else if (path.Count == 1)
                return path[0].point;

            // t is clamped into 0..last point time. If the first point's time is above 0, or times
            // are not ascending, no segment may match and Vector3.zero is returned below.
            t = Mathf.Clamp(t, 0, path[path.Count - 1].time);

            int prevIdx = -1;
            for (int i = 0; i < path.Count - 1; i++)
            {
                if (path[i].time <= t && path[i + 1].time >= t)
                {
                    prevIdx = i;
                    break;
                }
            }
            if (prevIdx < 0)
                return Vector3.zero;

            CameraBehaviorSettings.MovementType mType = forcedMType.HasValue ? forcedMType.Value : path[prevIdx + 1].movementType;
            switch (mType)
            {
                case CameraBehaviorSettings.MovementType.Teleport:
                    // Teleport segments jump straight to the end point for the whole segment.
                    return path[prevIdx + 1].point;

                case CameraBehaviorSettings.MovementType.Linear:
                    {
                        float segmentTime = path[prevIdx + 1].time - path[prevIdx].time;
                        if (segmentTime <= 0.0f)
                            return path[prevIdx + 1].point;

                        float deltaTime = t - path[prevIdx].time;
                        float timePart = deltaTime / segmentTime;
                        // Equivalent to a straight lerp. Example: points at times 2 and 4 with t 3
                        // give timePart 0.5, which is the midpoint of the segment.
                        return path[prevIdx].point + (path[prevIdx + 1].point - path[prevIdx].point).normalized * timePart * (path[prevIdx + 1].point - path[prevIdx].point).magnitude;
                    }

                case CameraBehaviorSettings.MovementType.Bezier:
                    {
                        float segmentTime = path[prevIdx + 1].time - path[prevIdx].time;
                        if (segmentTime <= 0.0f)
                            return path[prevIdx + 1].point;

                        float deltaTime = t - path[prevIdx].time;
                        float timePart = deltaTime / segmentTime;

                        // The start point's mirrorLever and the end point's lever act as the two
                        // Bezier control points, so tangents can differ on each side of a point.
                        return GetSplinePoint(path[prevIdx].point, path[prevIdx].mirrorLever, path[prevIdx + 1].point, path[prevIdx + 1].lever, timePart);
                    }
            }
            return Vector3.zero;
        }
        #endregion

        /// <summary>
        /// Publishes the singleton before Init so other objects can reach raceCamera as soon as
        /// this component has started.
        /// </summary>
        void Start()
        {
            _instance = this;
            Init();
        }

        /// <summary>
        /// Only these three behavior types can be started; StartBehavior rejects any other type and
        /// clears the current settings.
        /// </summary>
        void InitBehaviorFactories()
        {
            _behaviorFactories[CameraBehaviorSettings.BehaviorType.AnimatedSequence] = AnimatedSequenceBehavior;
            _behaviorFactories[CameraBehaviorSettings.BehaviorType.FollowBike] = FollowBikeBehavior;
            _behaviorFactories[CameraBehaviorSettings.BehaviorType.LookAtBikeAtPath] = LookAtBikeAtPathBehavior;
        }

        /// <summary>
        /// Caches the Camera on this object and the scene's Race, and collects every
        /// CameraBehaviorSettings found in the scene.
        /// </summary>
        void Init()
        {
            InitBehaviorFactories();

            _camera = GetComponent<Camera>();
            _cameraTransform = this.transform;
            _currentRace = UnityUtils.GetComponentInscene<Race>();

            CameraBehaviorSettings[] cbss = FindObjectsOfType(typeof(CameraBehaviorSettings)) as CameraBehaviorSettings[];

            _cameraSettings.AddRange(cbss);
        }

        /// <summary>
        /// Started from the arbiter ready-check. Polls once per frame until the race and its player
        /// vehicle exist, then caches both vehicles and their Bip01 transforms, which serve as
        /// look-at points.
        /// </summary>
        System.Collections.IEnumerator InitWhenPlayerInited(bool isRestart)
        {
            while (_currentRace == null || _currentRace.PlayerVehicle == null)
                yield return null;

            _playerVehicle = _currentRace.PlayerVehicle;
            _opponentVehicle = _currentRace.OpponentVehicle;

            _playerTransform = _playerVehicle.transform;
            _opponentTransform = _opponentVehicle.transform;

            _playerLookAtTransform = UnityUtils.FindTransform(_playerTransform, "Bip01");
            _opponentLookAtTransform = UnityUtils.FindTransform(_opponentTransform, "Bip01");

            // The cameras set must be resolved before StartCameras because StartCameras
            // instantiates its prefabs.
            FindCamerasSet();

            _targetVehicle = _playerVehicle;
            _targetBikeTransform = _playerTransform;

            StartCameras(isRestart);
        }


        /// <summary>
        /// Uses the first RaceDefaultCamerasSet found in the scene. When none exists, an empty one
        /// is created so _camerasSet is never null after this call.
        /// </summary>
        void FindCamerasSet()
        {
            RaceDefaultCamerasSet[] setsArr = FindObjectsOfType(typeof(RaceDefaultCamerasSet)) as RaceDefaultCamerasSet[];
            if (setsArr.Length <= 0)
            {
                GameObject go = new GameObject("RaceDefaultCamerasSet");
                _camerasSet = go.AddComponent<RaceDefaultCamerasSet>();
            }
            else if (setsArr.Length > 1)
            {
                _camerasSet = setsArr[0];
            }
            else
            {
                _camerasSet = setsArr[0];
            }
        }

        /// <summary>
        /// Restarts the camera state for a race. The cameras set is instantiated against the target
        /// vehicle and the start and finish trajectory nodes of its VehicleNavigator. On a restart
        /// the start camera is used directly. Otherwise the chain is GameModeCamera, then
        /// IntroCamera, then StartCamera, or IntroCamera then StartCamera when there is no
        /// game-mode camera, with default follow as the fallback.
        /// </summary>
        void StartCameras(bool skipIntro)
        {
            _specialCameraBehaviorActive = false;
            _behaviorsSwitchDisabled = false;
            // Clearing the current behavior makes the next SetBehavior queue a blender with no
            // behavior, so the first camera of the race snaps in without a cross-fade.
            _currentCameraBehavior = null;

            if (_targetVehicle == null)
                return;

            var nav = _targetVehicle.GetComponent<VehicleNavigator>();
            var startNode = nav.GetTrajectoryNode(PathFlag.START);
            var finishNode = nav.GetTrajectoryNode(PathFlag.FINISH);
            _camerasSet.InstantiateSettingsPrefabs(_targetVehicle.transform, startNode.position, startNode.rotation, finishNode.position, finishNode.rotation);

            if (skipIntro)
            {
                StartBehaviorOrDefault(_camerasSet.StartCamera, true);
                UIManager.HUDManager.Show(_hudHideDuration);
            }
            else if (StartBehavior(_camerasSet.GameModeCamera))
            {
                UIManager.HUDManager.Hide(_hudHideDuration, true);
                // Assigned after StartBehavior returns because StartBehavior resets the follow-up
                // slot to the default follow camera.
                _nextCameraBehaviorSettings = _camerasSet.IntroCamera;

                // When the game-mode camera ends, LateUpdate starts the intro, which resets the
                // slot to default follow. SetBehavior then fires this hook, which replaces that
                // with StartCamera and removes itself, so the intro hands over to the start
                // camera.
                _cameraBehaviorChanged = () =>
                {
                    _cameraBehaviorChanged = null;
                    _nextCameraBehaviorSettings = _camerasSet.StartCamera;
                };
            }
            else
            {
                if (StartBehavior(_camerasSet.IntroCamera))
                {
                    UIManager.HUDManager.Hide(_hudHideDuration, true);
                    _nextCameraBehaviorSettings = _camerasSet.StartCamera;
                }
                else
                {
                    SwitchToTargetOrDefaultBehavior(null, 0.0f);
                    UIManager.HUDManager.Show(_hudHideDuration);
                }
            }
        }

        void SwitchToTargetOrDefaultBehavior(CameraBehaviorSettings cbs, float delay)
        {
            StartCoroutine(SwitchToTargetOrDefaultBehaviorCoroutine(cbs, delay, false));
        }

        void SwitchToTargetOrDefaultBehavior(CameraBehaviorSettings cbs, float delay, bool instant)
        {
            StartCoroutine(SwitchToTargetOrDefaultBehaviorCoroutine(cbs, delay, instant));
        }

        /// <summary>
        /// Tries the requested settings, then the set's DefaultFollowCamera, and finally a built-in
        /// delayed follow with offset (5, 2, -2) and 25 degrees per second that snaps in without
        /// blending. With delay 0 there is no yield, so StartCoroutine makes the switch before
        /// returning to the caller.
        /// </summary>
        System.Collections.IEnumerator SwitchToTargetOrDefaultBehaviorCoroutine(CameraBehaviorSettings cbs, float delay, bool instantBlend)
        {
            if (delay > 0.0f)
                yield return new WaitForSeconds(delay);

            // Rechecked after the wait, because a finish event may have locked switching during
            // the delay.
            if (_behaviorsSwitchDisabled)
                yield break;

            if (!StartBehavior(cbs, instantBlend))
            {
                if (!StartBehavior(_camerasSet.DefaultFollowCamera, instantBlend))
                    SetBehavior(DelayedFollowBehavior(new Vector3(5.0f, 2.0f, -2.0f), 25.0f), 0.0f);
            }
        }

        /// <summary>
        /// Invoked by name from OnForegroundClick; it switches to the queued follow-up with an
        /// instant blend so the cut is hidden by the interrupt fade.
        /// </summary>
        void SwitchToNextBehavior()
        {
            SwitchToTargetOrDefaultBehavior(_nextCameraBehaviorSettings, 0.0f, true);
        }

        bool StartBehavior(CameraBehaviorSettings cbs)
        {
            return StartBehavior(cbs, false);
        }

        void ActivateForegroundTouch()
        {
            UIManager.ForegroundTouch.Activate(OnForegroundClick);
        }

        /// <summary>
        /// Starts a behavior from settings and returns whether it did. The cross-fade lasts the
        /// outgoing settings' blendOutTime plus the new blendInTime, unless instant is set or
        /// ignorePrevBlendout drops the outgoing part. A null cbs returns false and leaves the
        /// current settings unchanged.
        /// </summary>
        bool StartBehavior(CameraBehaviorSettings cbs, bool instant)
        {
            if (_behaviorsSwitchDisabled)
                return false;

            _nextCameraBehaviorSettings = _camerasSet.DefaultFollowCamera;

            if (cbs == null)
                return false;

            if (_behaviorFactories.ContainsKey(cbs.behaviorType))
            {
                _cameraFinished = false;

                if (cbs.interruptibleBehavior)
                    Invoke("ActivateForegroundTouch", 0.2f);
                else
                    UIManager.ForegroundTouch.Deactivate();

                float blendInTime = cbs.blendInTime;
                float prevBlendOutTime = (!cbs.ignorePrevBlendout && _currentCameraBehaviorSettings != null) ? _currentCameraBehaviorSettings.blendOutTime : 0.0f;

                // Speed scaling applies only when either side of the switch is a follow camera.
                // Blend times are lerped toward their high-speed versions by speed over
                // followCamMaxSpeed, clamped to 0..1. Example: blendInTime 1.0, hiSpeedBlendInTime
                // 0.2, speed 15 and max 30 give 1.0 * 0.5 + 0.2 * 0.5 = 0.6 s.
                if (cbs.behaviorType == CameraBehaviorSettings.BehaviorType.FollowBike || 
                    (_currentCameraBehaviorSettings != null && _currentCameraBehaviorSettings.behaviorType == CameraBehaviorSettings.BehaviorType.FollowBike))
                {
                    VehiclePh targetBikePh = _targetVehicle.GetComponent<VehiclePh>();

                    if (cbs.behaviorType == CameraBehaviorSettings.BehaviorType.FollowBike || cbs.behaviorType == CameraBehaviorSettings.BehaviorType.AnimatedSequence)
                    {
                        float speedCoef = targetBikePh != null ? Mathf.Clamp01(targetBikePh.GetSpeed() / Mathf.Max(0.1f, cbs.followCamMaxSpeed)) : 0.0f;
                        // When the high-speed field holds exactly this value, the normal
                        // blendInTime is used, so speed has no effect on it.
                        float hiSpeedBlendInTime = cbs.hiSpeedBlendInTime == -987.654f ? cbs.blendInTime : cbs.hiSpeedBlendInTime;

                        blendInTime = blendInTime * (1.0f - speedCoef) + hiSpeedBlendInTime * speedCoef;
                    }

                    if (_currentCameraBehaviorSettings != null)
                    {
                        if (_currentCameraBehaviorSettings.behaviorType == CameraBehaviorSettings.BehaviorType.FollowBike || _currentCameraBehaviorSettings.behaviorType == CameraBehaviorSettings.BehaviorType.AnimatedSequence)
                        {
                            float speedCoef = targetBikePh != null ? Mathf.Clamp01(targetBikePh.GetSpeed() / Mathf.Max(0.1f, _currentCameraBehaviorSettings.followCamMaxSpeed)) : 0.0f;
                            // The same rule as for blend-in applies here: that exact value makes
                            // the high-speed blend-out equal the normal blend-out.
                            float hiSpeedBlendOutTime = _currentCameraBehaviorSettings.hiSpeedBlendOutTime == -987.654f ? _currentCameraBehaviorSettings.blendOutTime : _currentCameraBehaviorSettings.hiSpeedBlendOutTime;

                            prevBlendOutTime = prevBlendOutTime * (1.0f - speedCoef) + hiSpeedBlendOutTime * speedCoef;
                        }
                    }
                }

                // Instant switches pass duration 0 with no normalization, which makes the new
                // blender finish at once and cut straight to the new behavior.
                SetBehavior(_behaviorFactories[cbs.behaviorType](cbs), instant ? 0.0f : prevBlendOutTime + blendInTime, !instant && cbs.normalizeBlend);

                // Updated only after SetBehavior so that the blender it queues is labeled with the
                // outgoing settings' name.
                _currentCameraBehaviorSettings = cbs;

                if (cbs.hideHud)
                    UIManager.HUDManager.Hide(_hudHideDuration, true);
                else
                    UIManager.HUDManager.Show(_hudHideDuration);

                return true;
            }

            // Reached only for a behavior type with no factory; the current settings are forgotten
            // so the next switch uses no blend-out time from them.
            _currentCameraBehaviorSettings = null;
            return false;
        }

        /// <summary>
        /// Used by event handlers; while a special camera from a trajectory node is active, these
        /// requests are dropped unless overrideSpecial is set.
        /// </summary>
        void StartBehaviorOrDefault(CameraBehaviorSettings cbs, bool overrideSpecial)
        {
            if (_specialCameraBehaviorActive && !overrideSpecial)
                return;

            SwitchToTargetOrDefaultBehavior(cbs, 0.0f);
        }

        void SetBehavior(CameraBehaviorDelegate behavior, float blendDuration)
        {
            SetBehavior(behavior, blendDuration, true);
        }

        /// <summary>
        /// Queues the outgoing behavior in a new blender and makes the given behavior current. With
        /// normalize, the duration is raised to the longest time any pending blender has already
        /// run. Example: a 0.5 s request while an older blender started 1.2 s ago becomes 1.2 s.
        /// </summary>
        void SetBehavior(CameraBehaviorDelegate behavior, float blendDuration, bool normalize)
        {
            if (normalize && blendDuration >= 0.0f)
            {
                foreach (CameraBlender blender in _cameraBlenders)
                {
                    blendDuration = Mathf.Max(blendDuration, blender.restTime);
                }
            }

            _cameraBlenders.Add(new CameraBlender(_currentCameraBehaviorSettings != null ? _currentCameraBehaviorSettings.name : "unknown", _currentCameraBehavior, blendDuration, blendCurve).Start());
            _currentCameraBehavior = behavior;

            if (_cameraBehaviorChanged != null)
                _cameraBehaviorChanged();
        }

        /// <summary>
        /// Pending blenders, oldest first; LateUpdate applies them from newest to oldest and drops
        /// finished ones from the front.
        /// </summary>
        List<CameraBlender> _cameraBlenders = new List<CameraBlender>();

        /// <summary>
        /// Shared easing curve for every blender; the default keys give a straight 0 to 1 ramp.
        /// </summary>
        public AnimationCurve blendCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));

        private float _testFovMultiplyer = 1.0f;

        /// <summary>
        /// Runs after vehicles move so the camera follows their final positions for the frame. It
        /// composes the current behavior with all pending blenders, writes position, rotation, FOV
        /// and fade alpha, and advances to the follow-up settings when the behavior reports
        /// finished.
        /// </summary>
        void LateUpdate()
        {
            if (!_cameraTransform || !_camera || !_camerasSet || !_playerTransform)
                return;

            // A near-zero time scale freezes the camera in place, while slow motion above the
            // threshold still updates it.
            if (Time.timeScale < 0.001f)
                return;

            if (_currentCameraBehavior == null)
            {
                // Starting the default follow camera takes effect on the next frame; nothing is
                // written to the camera this frame.
                StartBehavior(_camerasSet.DefaultFollowCamera);
            }
            else
            {
                CamTransformData newCamData = null;
                bool finished = false;
                if (_cameraBlenders.Count > 0)
                {
                    newCamData = _currentCameraBehavior(out finished);

                    int lastFinishedBlenderIdx = -1;
                    // Walks from the newest blender back. Each one mixes its older behavior's
                    // output into the result. The first finished blender found passes the result
                    // through, and it and every older blender are removed, because none of them
                    // can affect the frame anymore.
                    for (int i = _cameraBlenders.Count - 1; i >= 0; --i)
                    {
                        CameraBlender blender = _cameraBlenders[i];
                        newCamData = blender.Update(newCamData);
                        if (blender.isFinished)
                        {
                            lastFinishedBlenderIdx = i;
                            break;
                        }
                    }

                    if (lastFinishedBlenderIdx >= 0)
                        _cameraBlenders.RemoveRange(0, lastFinishedBlenderIdx + 1);
                }
                else
                {
                    newCamData = _currentCameraBehavior(out finished);
                }

                _cameraTransform.position = newCamData.position;
                _cameraTransform.rotation = newCamData.rotation;
                _camera.fov = newCamData.FOV * _testFovMultiplyer;

                UIManager.CameraEffects.SetFadeAlpha(newCamData.Alpha, false);

                // _cameraFinished prevents a second transition in the same sequence after a tap
                // has already skipped it or the intro-finished message has already been sent.
                if (finished && !_cameraFinished)
                {
                    // The intro-finished message is broadcast here only when the intro ends on its
                    // own; a tap schedules it from OnForegroundClick instead.
                    if (_currentCameraBehaviorSettings == _camerasSet.IntroCamera)
                    {
                        FinishIntroCamera();
                    }

                    if (_nextCameraBehaviorSettings != null)
                    {
                        _specialCameraBehaviorActive = false;
                        StartBehavior(_nextCameraBehaviorSettings);
                    }
                }
            }

        }

        #region BehaviorFactories
        /// <summary>
        /// Fallback follow camera used when no settings can start. It places the camera at offset
        /// in the player's local space, aimed at the Bip01 look-at point, and keeps the last
        /// rotation in prevDirRot between frames.
        /// </summary>
        CameraBehaviorDelegate DelayedFollowBehavior(Vector3 offset, float followAngularSpeed)
        {
            _cameraTransform.position = _playerTransform.TransformPoint(offset);
            _cameraTransform.forward = _playerLookAtTransform.position - _cameraTransform.position;
            Quaternion prevDirRot = _cameraTransform.rotation;

            return delegate(out bool finished)
            {
                finished = false;

                CamTransformData newData = new CamTransformData();
                newData.FOV = _camera.fov;
                Vector3 camPos = _playerTransform.TransformPoint(offset);
                Vector3 lookDir = _playerLookAtTransform.position - camPos;
                float distance = lookDir.magnitude;

                // A step of at least 0.02 s keeps the turn rate from stalling on very short
                // frames. At 25 degrees per second the camera turns at least 0.5 degrees per
                // frame.
                float timeStep = Math.Max(0.02f, Time.deltaTime);
                Quaternion desiredRot = Quaternion.LookRotation(lookDir);

                newData.rotation = Quaternion.RotateTowards(prevDirRot, desiredRot, followAngularSpeed * timeStep);
                // When the view faces against the player's forward, the camera turns four times
                // faster to swing back behind the vehicle.
                if (Vector3.Dot(newData.forward, _playerTransform.forward) < 0.0f)
                {
                    newData.rotation = Quaternion.RotateTowards(prevDirRot, desiredRot, 4.0f * followAngularSpeed * timeStep);
                }

                // Distance is measured from the offset point, but the direction comes from the
                // camera transform's forward, which LateUpdate set from the previous frame's
                // output.
                newData.position = _playerLookAtTransform.position - _cameraTransform.forward * distance;

                prevDirRot = newData.rotation;

                return newData;
            };
        }

        /// <summary>
        /// Plays a timed camera path and look-at path. Sequence time advances by real time
        /// multiplied by a factor that grows with vehicle speed. Example: scale min 1 and max 2 at
        /// half of followCamMaxSpeed give 1.5, so a 0.02 s frame advances t by 0.03. FOV and fade
        /// alpha come from curves sampled at t.
        /// </summary>
        CameraBehaviorDelegate AnimatedSequenceBehavior(CameraBehaviorSettings cbs)
        {
            float startTime = Time.time;
            float seqTime = cbs.GetSequenceTime();
            float t = 0.0f;

            VehiclePh _targetBikePh = _targetVehicle.GetComponent<VehiclePh>();
            // The fade color is applied when the behavior is built, not each frame, so it is set
            // for the duration of this sequence.
            UIManager.CameraEffects.SetBaseColor(cbs.baseFadeColor);

            return delegate(out bool finished)
            {
                finished = false;

                float speedCoef = _targetBikePh != null ? _targetBikePh.GetSpeed() / Mathf.Max(0.1f, cbs.followCamMaxSpeed) : 0.0f;
                float timeScale = cbs.durationScaleBySpeedMin + Mathf.Clamp01(speedCoef) * (cbs.durationScaleBySpeedMax - cbs.durationScaleBySpeedMin);
                // Accumulated per frame instead of computed from the start time, so a change in
                // speed changes the playback rate from that frame onward without jumping.
                t += (Time.time - startTime) * timeScale;
                startTime = Time.time;

                // Past its end the sequence holds its last frame; it only reports finished when
                // breakOnSequenceEnd is set, otherwise it stays until another event switches
                // cameras.
                if (t >= seqTime)
                {
                    t = seqTime;
                    finished = cbs.breakOnSequenceEnd;
                }

                CamTransformData camTransformData = new CamTransformData();

                Vector3 camPos = GetPathPoint(cbs.cameraPath, t);
                Vector3 lookPos = GetPathPoint(cbs.targetPath, t);
                Vector3 periodicToLook = lookPos - camPos;
                Vector3 nX = Vector3.zero;
                Vector3 nY = Vector3.zero;
                // nX comes out perpendicular to the view direction. The shake curves offset the
                // camera along nX and along world up, and the rotation is computed after the
                // offset so the look target stays centered.
                Vector3.OrthoNormalize(ref periodicToLook, ref nY, ref nX);
                float shakeTime = t;
                Vector3 pShake = nX * cbs.shakeCurveX.Evaluate(shakeTime);
                pShake += Vector3.up * cbs.shakeCurveY.Evaluate(shakeTime);

                camPos += pShake;

                camTransformData.position = camPos;
                camTransformData.rotation = Quaternion.LookRotation(lookPos - camPos);
                camTransformData.FOV = cbs.fovCurve.Evaluate(t);
                camTransformData.Alpha = cbs.fadeCurve.Evaluate(t);

                return camTransformData;
            };
        }

        /// <summary>
        /// Follow camera that lerps between low-speed and high-speed framing by speed over
        /// followCamMaxSpeed. Vector3.Lerp and Mathf.Lerp clamp their parameter, so above that
        /// speed the high-speed framing is used unchanged. The shake is sampled by time since the
        /// behavior was created, and Alpha stays 0.
        /// </summary>
        CameraBehaviorDelegate FollowBikeBehavior(CameraBehaviorSettings cbs)
        {
            float startTime = Time.time;

            CameraBehaviorSettings.FollowParams followParams = cbs.followParams;
            CameraBehaviorSettings.FollowParams followParamsHi = cbs.followParamsHiSpeed;

            // Both parameter sets are pointed at the target bike when the behavior is built, and
            // camPos and camTarget are read from them every frame.
            followParams.followGameObject = _targetBikeTransform.gameObject;
            followParamsHi.followGameObject = _targetBikeTransform.gameObject;

            VehiclePh _targetBikePh = _targetVehicle.GetComponent<VehiclePh>();
            return delegate(out bool finished)
            {
                finished = false;

                float speedCoef = _targetBikePh != null ? _targetBikePh.GetSpeed() / Mathf.Max(0.1f, cbs.followCamMaxSpeed) : 0.0f;

                Vector3 newCamPos = followParams.camPos;
                Vector3 newCamTargetPos = followParams.camTarget;
                float newFov = followParams.fov;

                {
                    Vector3 newCamPosHi = followParamsHi.camPos;
                    Vector3 newCamTargetPosHi = followParamsHi.camTarget;
                    float newFovHi = followParamsHi.fov;

                    newCamPos = Vector3.Lerp(newCamPos, newCamPosHi, speedCoef);
                    newCamTargetPos = Vector3.Lerp(newCamTargetPos, newCamTargetPosHi, speedCoef);
                    newFov = Mathf.Lerp(newFov, newFovHi, speedCoef);
                }

                Vector3 periodicToLook = newCamTargetPos - newCamPos;
                Vector3 nX = Vector3.zero;
                Vector3 nY = Vector3.zero;
                Vector3.OrthoNormalize(ref periodicToLook, ref nX, ref nY);
                float shakeTime = Time.time - startTime;
                Vector3 pShake = nX * cbs.shakeCurveX.Evaluate(shakeTime);
                pShake += Vector3.up * cbs.shakeCurveY.Evaluate(shakeTime);
                newCamPos += pShake;

                CamTransformData camTransformData = new CamTransformData();

                camTransformData.position = newCamPos;
                camTransformData.rotation = Quaternion.LookRotation(newCamTargetPos - newCamPos);
                camTransformData.FOV = newFov;

                return camTransformData;
            };
        }

        /// <summary>
        /// Moves the camera along cameraPath according to how far the bike has progressed along
        /// targetPath. The 2D projection of the bike position onto that polyline gives the time
        /// used for the path and for the FOV and fade curves.
        /// </summary>
        CameraBehaviorDelegate LookAtBikeAtPathBehavior(CameraBehaviorSettings cbs)
        {
            float startTime = Time.time;

            CameraBehaviorSettings.FollowParams followParams = cbs.followParams;

            followParams.followGameObject = _playerTransform.gameObject;

            // The FOV is applied directly when the behavior is built, before the first blended
            // frame.
            _camera.fov = followParams.fov;

            Vector3[] arrp = new Vector3[cbs.targetPath.Count];
            int ipc = 0;
            foreach (CameraBehaviorSettings.PathPoint pp in cbs.targetPath)
            {
                arrp[ipc] = pp.point;
                ipc++;
            }

            PolylineProjectionCalculator2D ppc2d = new PolylineProjectionCalculator2D(arrp);

            return delegate(out bool finished)
            {
                finished = false;
                float bikeTimePart = ppc2d.CalcProgress(_targetBikeTransform.position);

                Vector3 newCamPos = GetPathPoint(cbs.cameraPath, bikeTimePart);
                // Finishing depends on the bike's progress reaching 1, not on elapsed time, and
                // only when breakOnSequenceEnd is set.
                finished = cbs.breakOnSequenceEnd && bikeTimePart >= 1.0f;
                Vector3 newCamTargetPos = followParams.camTarget;

                CamTransformData camTransformData = new CamTransformData();

                Vector3 periodicToLook = newCamTargetPos - newCamPos;
                Vector3 nX = Vector3.zero;
                Vector3 nY = Vector3.zero;
                Vector3.OrthoNormalize(ref periodicToLook, ref nY, ref nX);
                float shakeTime = Time.time - startTime;
                Vector3 pShake = nX * cbs.shakeCurveX.Evaluate(shakeTime);
                pShake += Vector3.up * cbs.shakeCurveY.Evaluate(shakeTime);
                newCamPos += pShake;

                camTransformData.position = newCamPos;
                camTransformData.rotation = Quaternion.LookRotation(newCamTargetPos - newCamPos);
                camTransformData.FOV = cbs.fovCurve.Evaluate(bikeTimePart);
                camTransformData.Alpha = cbs.fadeCurve.Evaluate(bikeTimePart);

                return camTransformData;
            };
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// The HUD is hidden at once when the race UI loads, so the camera sequences control when
        /// it appears.
        /// </summary>
        void OnRaceUILoaded(OnRaceUILoaded msg)
        {
            UIManager.HUDManager.HideImmediately(true);
        }

        /// <summary>
        /// Skips an interruptible behavior. With a positive interruptFadeTime, this component is
        /// disabled while the screen fades to black, and the delegate passed to the first fade
        /// re-enables it and starts a second fade of half the time. Example: interruptFadeTime 1
        /// gives a 0.6 s first fade, the switch at 0.5 s, and the intro-finished broadcast at 1 s.
        /// </summary>
        void OnForegroundClick()
        {
            if (_cameraFinished)
                return;

            // Set first so repeated taps, and the end-of-sequence transition in LateUpdate, cannot
            // trigger a second switch.
            _cameraFinished = true;

            float intFadeTime = _currentCameraBehaviorSettings.interruptFadeTime;
            if (intFadeTime > 0)
            {
                this.enabled = false;
                UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1.0f, intFadeTime / 2 + 0.1f, true,
                    delegate
                    {
                        this.enabled = true;
                        UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1.0f, 0.0f, intFadeTime / 2, false, null);
                    });
            }
            Invoke("SwitchToNextBehavior", intFadeTime / 2);

            if (_currentCameraBehaviorSettings == _camerasSet.IntroCamera)
            {
                Invoke("BroadcastIntroCameraFinished", intFadeTime);
            }
        }

        /// <summary>
        /// Entry point for race setup; isRestart is passed through and later selects the skip-intro
        /// path in StartCameras.
        /// </summary>
        void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
        {
            StartCoroutine(InitWhenPlayerInited(msg.isRestart));
        }

        /// <summary>
        /// A node with a SpecialCameraAttribute starts its camera directly, bypassing the
        /// special-active check, so consecutive special nodes can replace each other. An attribute
        /// with no camera ends the special mode and returns to the default chain.
        /// </summary>
        void OnVehicleNavPassedTrajectoryNode(OnVehicleNavPassedTrajectoryNode msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            TrajectoryNodeAttribute rawAttr = msg.node.GetAttribute<SpecialCameraAttribute>();
            if (rawAttr != null)
            {
                SpecialCameraAttribute attr = (SpecialCameraAttribute)rawAttr;
                if (attr.specialCamera != null)
                {
                    _specialCameraBehaviorActive = true;
                    StartBehavior(attr.specialCamera);
                }
                else
                {
                    _specialCameraBehaviorActive = false;
                    SwitchToTargetOrDefaultBehavior(null, 0.0f);
                }
            }
        }

        /// <summary>
        /// Picks a camera for the upcoming jump, step-up jump, stunt or moguls section; step-up
        /// jumps fall back to the jump camera. All requests yield to an active special camera.
        /// </summary>
        void OnVehicleAnimPassedPreparePoint(OnVehicleAnimPassedPreparePoint msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            if (msg.preparePoint == PreparePoint.JUMP_PREPARE)
            {
                StartBehaviorOrDefault(_camerasSet.JumpCamera, false);
            }
            else if (msg.preparePoint == PreparePoint.STEP_UP_JUMP_PREPARE)
            {
                if (_camerasSet.StepUpJumpCamera != null)
                    StartBehaviorOrDefault(_camerasSet.StepUpJumpCamera, false);
                else
                    StartBehaviorOrDefault(_camerasSet.JumpCamera, false);
            }
            else if (msg.preparePoint == PreparePoint.STUNT_PREPARE)
            {
                StartBehaviorOrDefault(_camerasSet.StuntCamera, false);
            }
            else if (msg.preparePoint == PreparePoint.MOGULS_PREPARE)
            {
                StartBehaviorOrDefault(_camerasSet.MogulsCamera, false);
            }
        }

        void OnPilotPerformJumpLanding(OnPilotPerformJumpLanding msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            StartBehaviorOrDefault(_camerasSet.JumpLandingCamera, false);
        }

        void OnPilotPerformStuntLanding(OnPilotPerformStuntLanding msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            StartBehaviorOrDefault(_camerasSet.StuntLandingCamera, false);
        }

        /// <summary>
        /// Nodes that carry a special camera are left to OnVehicleNavPassedTrajectoryNode.
        /// Otherwise a turn start picks the left or right follow camera, and a turn end or unknown
        /// direction passes null, which falls through to DefaultFollowCamera.
        /// </summary>
        void OnVehicleNavPassedTurnNode(OnVehicleNavPassedTurnNode msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            SpecialCameraAttribute scAttr = msg.node.GetAttribute<SpecialCameraAttribute>() as SpecialCameraAttribute;
            if (scAttr != null && scAttr.specialCamera != null)
                return;

            if (msg.turnPhase == Racing.Events.OnVehicleNavPassedTurnNode.Phase.Start)
            {
                switch (msg.turnDirection)
                {
                    case VehicleNavigator.TurnDirection.LEFT:
                        StartBehaviorOrDefault(_camerasSet.TurnLeftFollowCamera, false);
                        break;
                    case VehicleNavigator.TurnDirection.RIGHT:
                        StartBehaviorOrDefault(_camerasSet.TurnRightFollowCamera, false);
                        break;
                    default:
                        StartBehaviorOrDefault(null, false);
                        break;
                }
            }
            else if (msg.turnPhase == Racing.Events.OnVehicleNavPassedTurnNode.Phase.End)
            {
                StartBehaviorOrDefault(null, false);
            }
        }

        /// <summary>
        /// Only StepUp races react. The finish camera switch runs synchronously because the delay
        /// is 0, and only then is switching locked, so the order of these two lines matters.
        /// </summary>
        void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            if (_currentRace.raceMode != RaceMode.StepUp)
                return;

            StartBehaviorOrDefault(_camerasSet.FinishCamera, false);
            _behaviorsSwitchDisabled = true;
            UIManager.HUDManager.Hide(_hudHideDuration, true);
        }

        /// <summary>
        /// Locks switching after the finish camera starts, so later events cannot replace it; this
        /// happens in every race mode.
        /// </summary>
        void OnPilotPerformFinishAttempt(OnPilotPerformFinishAttempt msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            StartBehaviorOrDefault(_camerasSet.FinishCamera, false);
            _behaviorsSwitchDisabled = true;
        }

        /// <summary>
        /// Starts the crash camera and a slow-motion chain, then announces the end of the crash. A
        /// non-animated crash camera, or none at all, fades to black and broadcasts after 4 s. An
        /// animated one broadcasts at the next behavior change, usually when its sequence ends.
        /// </summary>
        void OnVehicleDummyCrashEnds(OnVehicleDummyCrashEnds msg)
        {
            if (msg.vehicle != _targetVehicle)
                return;

            float sequenceTime = 0.0f;
            if (_camerasSet.CrashCamera != null)
            {
                StartBehaviorOrDefault(_camerasSet.CrashCamera, false);
                if (_camerasSet.CrashCamera.behaviorType != CameraBehaviorSettings.BehaviorType.AnimatedSequence)
                {
                    UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1.0f, _crashFadeDuration, true);
                    Invoke("FinishCrashCamera", _crashFadeDuration);
                    sequenceTime = _crashFadeDuration;
                }
                else
                {
                    // Assigned after the crash camera has been set, so it fires on the following
                    // SetBehavior rather than on this one.
                    _cameraBehaviorChanged = () =>
                        {
                            _cameraBehaviorChanged = null;
                            FinishCrashCamera();
                        };
                    sequenceTime = _camerasSet.CrashCamera.GetSequenceTime();
                }
            }
            else
            {
                UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1.0f, _crashFadeDuration, true);

                Invoke("FinishCrashCamera", _crashFadeDuration);
                sequenceTime = _crashFadeDuration;
            }
            // Slow motion is sized from 80% of the crash length, with each part capped at 1 s.
            // Example: 4 s becomes 3.2 s, so the three AddToChain calls get (1.0, 0.1, 1), (0.1,
            // 0.1, 1) and (0.1, 1.0, 0.64).
            float baseTimeSacle = 0.1f;
            sequenceTime *= 0.8f;
            float sTime1 = Mathf.Min(sequenceTime * 0.4f, 1.0f);
            float sTime2 = Mathf.Min(sequenceTime * 0.4f, 1.0f);
            float sTime3 = Mathf.Min(sequenceTime * 0.2f, 1.0f);
            SlowMotionManager.Instance.ClearChain();
            SlowMotionManager.Instance.AddToChain(1.0f, baseTimeSacle, sTime1).AddToChain(baseTimeSacle, baseTimeSacle, sTime2).AddToChain(baseTimeSacle, 1.0f, sTime3);

            UIManager.HUDManager.Hide(_hudHideDuration, true);
        }


        /// <summary>
        /// Disabling the component stops LateUpdate, leaving the camera where the race ended.
        /// </summary>
        void OnRaceFinished(OnRaceFinished msg)
        {
            this.enabled = false;
        }

        void FinishCrashCamera()
        {
            Messager.BroadcastGlobalMessage(new OnRaceCrashCameraFinished());
        }

        /// <summary>
        /// Marks the sequence as finished before broadcasting, so the LateUpdate transition and a
        /// late tap both see the intro as already done.
        /// </summary>
        void FinishIntroCamera()
        {
            _cameraFinished = true;
            Messager.BroadcastGlobalMessage(new OnRaceIntroCameraFinished());
        }

        /// <summary>
        /// Invoked by name after an interrupted intro; unlike FinishIntroCamera it leaves
        /// _cameraFinished alone, because OnForegroundClick has already set it.
        /// </summary>
        private void BroadcastIntroCameraFinished()
        {
            Messager.BroadcastGlobalMessage(new OnRaceIntroCameraFinished());
        }

        #endregion
    }
}
