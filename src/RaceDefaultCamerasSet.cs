/*
 * Holds prefab references for fourteen camera-behaviour settings and, on request, spawns one
 * instance of each, exposing its CameraBehaviorSettings component through a read-only property.
 * The properties return null until InstantiateSettingsPrefabs has run. Each call to it destroys
 * every slot's previous instance before spawning a new one, so calling it again replaces the
 * instances rather than adding more. Most settings are parented to a target transform at its
 * origin. The game-mode and intro settings are placed at the start pose, and the finish settings
 * at the finish pose.
 */
using UnityEngine;

public class RaceDefaultCamerasSet : MonoBehaviour
{
    /// <summary>
    /// Each prefab's root must carry a CameraBehaviorSettings component; an unassigned prefab
    /// leaves its slot null.
    /// </summary>
    public GameObject DefaultFollowCameraPrefab;
    public GameObject GameModeCameraPrefab;
    public GameObject IntroCameraPrefab;
    public GameObject StartCameraPrefab;
    public GameObject FinishCameraPrefab;

    public GameObject TurnRightFollowCameraPrefab;
    public GameObject TurnLeftFollowCameraPrefab;
    public GameObject JumpCameraPrefab;
    public GameObject StepUpJumpCameraPrefab;
    public GameObject StuntCameraPrefab;
    public GameObject CrashCameraPrefab;
    public GameObject JumpLandingCameraPrefab;
    public GameObject StuntLandingCameraPrefab;
    public GameObject MogulsCameraPrefab;

    /// <summary>
    /// These instances are owned here, and each one is destroyed when its slot is instantiated
    /// again.
    /// </summary>
    CameraBehaviorSettings _defaultFollowCamera;
    CameraBehaviorSettings _gameModeCamera;
    CameraBehaviorSettings _introCamera; 
    CameraBehaviorSettings _startCamera;
    CameraBehaviorSettings _finishCamera; 
    CameraBehaviorSettings _turnRightFollowCamera;
    CameraBehaviorSettings _turnLeftFollowCamera; 
    CameraBehaviorSettings _jumpCamera; 
    CameraBehaviorSettings _stepUpJumpCamera; 
    CameraBehaviorSettings _stuntCamera; 
    CameraBehaviorSettings _crashCamera; 
    CameraBehaviorSettings _jumpLandingCamera; 
    CameraBehaviorSettings _stuntLandingCamera;
    CameraBehaviorSettings _mogulsCamera; 

    /// <summary>
    /// Null before InstantiateSettingsPrefabs runs, or when the matching prefab is unassigned.
    /// </summary>
    public CameraBehaviorSettings DefaultFollowCamera { get { return _defaultFollowCamera; } }
	public CameraBehaviorSettings GameModeCamera { get { return _gameModeCamera; } }
	public CameraBehaviorSettings IntroCamera { get { return _introCamera; } }
	public CameraBehaviorSettings StartCamera { get { return _startCamera; } }
	public CameraBehaviorSettings FinishCamera { get { return _finishCamera; } }
	public CameraBehaviorSettings TurnRightFollowCamera { get { return _turnRightFollowCamera; } }
	public CameraBehaviorSettings TurnLeftFollowCamera { get { return _turnLeftFollowCamera; } }
	public CameraBehaviorSettings JumpCamera { get { return _jumpCamera; } }
	public CameraBehaviorSettings StepUpJumpCamera { get { return _stepUpJumpCamera; } }
	public CameraBehaviorSettings StuntCamera { get { return _stuntCamera; } }
	public CameraBehaviorSettings CrashCamera { get { return _crashCamera; } }
	public CameraBehaviorSettings JumpLandingCamera { get { return _jumpLandingCamera; } }
	public CameraBehaviorSettings StuntLandingCamera { get { return _stuntLandingCamera; } }
	public CameraBehaviorSettings MogulsCamera { get { return _mogulsCamera; } }

    public void InstantiateSettingsPrefabs(Transform targetTransform, Vector3 startPos, Quaternion startRot, Vector3 finishPos, Quaternion finishRot)
    {
        InstantiateCameraSettings(ref _defaultFollowCamera, DefaultFollowCameraPrefab, targetTransform: targetTransform);
        // These are not parented, so they stay at the start pose in world space while the target
        // moves.
        InstantiateCameraSettings(ref _gameModeCamera, GameModeCameraPrefab, instPos: startPos, instRot: startRot);
        InstantiateCameraSettings(ref _introCamera, IntroCameraPrefab, instPos: startPos, instRot: startRot);
        InstantiateCameraSettings(ref _startCamera, StartCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _finishCamera, FinishCameraPrefab, instPos: finishPos, instRot: finishRot);
        InstantiateCameraSettings(ref _turnRightFollowCamera, TurnRightFollowCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _turnLeftFollowCamera, TurnLeftFollowCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _jumpCamera, JumpCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _stepUpJumpCamera, StepUpJumpCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _stuntCamera, StuntCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _crashCamera, CrashCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _jumpLandingCamera, JumpLandingCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _stuntLandingCamera, StuntLandingCameraPrefab, targetTransform: targetTransform);
        InstantiateCameraSettings(ref _mogulsCamera, MogulsCameraPrefab, targetTransform: targetTransform);
    }

    /// <summary>
    /// Replaces one slot through ref: it destroys the existing instance's GameObject, clears the
    /// slot, then spawns the prefab if one is given. A non-null targetTransform takes precedence,
    /// and instPos and instRot are then ignored. The return value is the updated slot, which the
    /// caller above does not use.
    /// </summary>
    CameraBehaviorSettings InstantiateCameraSettings(ref CameraBehaviorSettings settings, GameObject prefab, Vector3? instPos = null, Quaternion? instRot = null, Transform targetTransform = null)
    {
        if (settings != null)
            Destroy(settings.gameObject);

        // The slot is cleared before the prefab check, so an unassigned prefab leaves it null
        // instead of referring to a destroyed object.
        settings = null;
        if (prefab != null)
        {
            // The transform is read right after, so the component must be on the spawned root.
            settings = ((GameObject)Instantiate(prefab)).GetComponent<CameraBehaviorSettings>();
            var tr = settings.transform;
            if (targetTransform != null)
            {
                // Parenting and then zeroing the local pose puts the instance exactly on the
                // target's pivot, and it follows the target from then on.
                tr.parent = targetTransform;
                tr.localPosition = Vector3.zero;
                tr.localRotation = Quaternion.identity;
            }
            else
            {
                // Either part of the pose may be omitted, and an omitted part keeps the pose the
                // prefab was spawned with.
                if (instPos.HasValue)
                    tr.position = instPos.Value;
                if (instRot.HasValue)
                    tr.rotation = instRot.Value;
            }
        }
        return settings;
    }
}
