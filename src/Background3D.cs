/*
 * Drives the 3D backdrop of the garage and shop screens: a camera orbiting a look-at point and the
 * displayed vehicle model. Camera state is kept as two CameraParameters values: a target, set by
 * SnapTo, SetFreeMode and touch drags, and a current pose that Update eases toward the target each
 * frame and applies through SetCameraParameters. Touch callbacks are subscribed in Start and
 * ignored while the back type is None. Vehicle display runs through LoadModel, which reuses or
 * rebuilds the model, then ShowVehicle, ShowVehicleWithCustomization or Preview build a profile on
 * cloned PlayRules and apply it. UpdateSceneDecals relies on the curtain materials saved in Start,
 * so Start must run before it.
 */
using System;
using Zenmetor;
using Zenmetor.Localization;
using UnityEngine;
using Game;

/// <summary>
/// Handles background 3d scene at the garage or shop screens
/// </summary>
public class Background3D : MonoBehaviour
{
	/// <summary>
	/// Inspector camera preset: the pose (fov, distance, lookAt, angles) plus soft pan and tilt
	/// limits and how far a drag may overshoot them (panExtra, tiltExtra).
	/// </summary>
	[Serializable]
	public class CameraConfigParameters
	{
		public float fov = 30;
		public float distance;
		public Vector3 lookAt;
		public Vector3 angles;
		public float panMin;
		public float panMax;
		public float tiltMin;
		public float tiltMax;
		public float panExtra;
		public float tiltExtra;
	}

	/// <summary>
	/// None disables the background camera and makes both touch handlers return early; Shop and
	/// Garage are handled alike here.
	/// </summary>
	public enum BackType
	{
		None	= 0,
		Shop	= 1,
		Garage	= 2
	}

	/// <summary>
	/// Each value is used as an index into CameraSnapPositions, so the array order must follow this
	/// enum; SnapTo ignores values past the end of the array.
	/// </summary>
	public enum CameraSnap {
		Helmet	= 0,
		Bike	= 1,
		Jersey	= 2,
		Pants	= 3,
		BikeShop	= 4,
		BikeShopPreview	= 5,
		BikeDecalsPreview = 6,
		BikeKitsPreview = 7
	}

	/// <summary>
	/// Written as an integer to the animator's "pose" parameter by SetBikerPose, so the implicit
	/// numbering 0 to 3 must match the animator.
	/// </summary>
	public enum BikerPose
	{
		Garage = 0,
		CustomizationHelmet,
		CustomizationJersey,
        CustomizationPants
    }

	public Camera BackgroundCamera;
	public Transform ModelsParent;
	public MeshRenderer DecalsMeshRenderer;
	public MeshRenderer MonsterMeshRenderer;
	public SkinnedMeshRenderer Curtain;
    public CameraConfigParameters[] CameraSnapPositions;
	public CameraConfigParameters CameraDefaultParameters;
    /// <summary>
    /// Flipped on every LoadModel call, so Resources.UnloadUnusedAssets runs on every second load.
    /// </summary>
    public bool needUnloadUnusedAssets;

    /// <summary>
    /// A struct, so assignments such as cameraTarget = cameraCurrent copy the values and later
    /// edits to one never move the other.
    /// </summary>
    private struct CameraParameters
	{
		public float fov;
		public float distance;
		public Vector3 lookAt;
		public Vector3 angles;
        
		public void Set (CameraConfigParameters param)
		{
			fov = param.fov;
			distance = param.distance;
			lookAt.Set(param.lookAt.x, param.lookAt.y, param.lookAt.z);
			// Only the y angle is wrapped: DeltaAngle(0, y) maps it into the range -180 to 180, so
			// 270 becomes -90.
			angles.Set(param.angles.x, Mathf.DeltaAngle(0, param.angles.y), param.angles.z);
		}

		/// <summary>
		/// Rewraps y after drags have pushed it past 180; callers apply it to both current and
		/// target so both use the same range before Update interpolates between them.
		/// </summary>
		public void ClampAngles() {
			angles.Set(angles.x, Mathf.DeltaAngle(0, angles.y), angles.z);
		}
	}

	private GameObject _model;
	private Background3D.BackType _backType;
	private Vector2 _offsetDelta = Vector2.zero;
	private VehicleType _curVehicleType;
	private VehicleBuildProfile _curVehicleCustomization;
	private Animator _vehicleAnimator;
	private bool _pressed;
	private int? _lastModelInstanceId;
	private int? _lastVisualPrefabInstanceId;
	private bool _wasDragging;
	private Material[] _originalCurtainMaterials;
	/// <summary>
	/// Pan limits bound angles.x and tilt limits bound angles.y. They are copied from the active
	/// preset, and each pair only takes effect while max is greater than min.
	/// </summary>
	private float panMin;
	private float panMax;
	private float tiltMin;
	private float tiltMax;
	private float panExtra;
	private float tiltExtra;

	private GameObject Model {
		get {
			return _model;
		}
		set {
			Debug.Log($"Background3D.Model change [{_model}]->[{value}]");
			_model = value;
		}
	}

	/// <summary>
	/// Starts as an empty lambda, so OnBackgroundPress can invoke it without a null check.
	/// </summary>
	public System.Action OnBackgroundClick = () => {};
	private CameraParameters cameraTarget = new CameraParameters();
	private CameraParameters cameraCurrent = new CameraParameters();
	private int _poseHash = Animator.StringToHash("pose");

	void Awake()
	{
		// Stays off until SetBackgroundType picks a type other than None.
		BackgroundCamera.enabled = false;
	}

	void Start()
	{
		UIManager.BackgroundTouchListener.onPress += OnBackgroundPress;
		UIManager.BackgroundTouchListener.onDrag += OnBackgroundDrag;

		//initialize camera parameters
		cameraCurrent.Set(CameraDefaultParameters);
		panMin = CameraDefaultParameters.panMin;
		panMax = CameraDefaultParameters.panMax;
		panExtra = CameraDefaultParameters.panExtra;
		tiltExtra = CameraDefaultParameters.tiltExtra;
		// The target starts as a copy of the current pose, so the first Update has nothing to
		// ease.
		cameraTarget = cameraCurrent;
		// Kept so UpdateSceneDecals can restore the full material list after its
		// MonsterMeshRenderer branch cuts the curtain down to the first material.
		_originalCurtainMaterials = Curtain.sharedMaterials;
    }

	public void SetBackgroundType(BackType backType)
	{
		if (_backType == backType) {
			return;
		}
		_backType = backType;
		BackgroundCamera.enabled = (BackType.None != _backType);
	}

	public void UnloadModel() {
		if (null != Model) {
			Destroy(Model);	
		}
        // Clearing the animator makes SetBikerPose a no-op until a new model is built.
        _lastModelInstanceId = null;
		_lastVisualPrefabInstanceId = null;
        Model = null;
        _vehicleAnimator = null;
    }

    public void SetFreeMode()
    {
        SetFreeMode(true);
    }

    public void SetFreeMode(bool keepAngle)
    {
        //make sure the transitions remain SMOOTH
        Vector3 curCameraAngles = cameraCurrent.angles;
        cameraTarget.Set(CameraDefaultParameters);
        if (keepAngle) {
            cameraTarget.angles = curCameraAngles;
        }
        cameraCurrent.ClampAngles();
        cameraTarget.ClampAngles();

        panMin = CameraDefaultParameters.panMin;
        panMax = CameraDefaultParameters.panMax;
        tiltMin = CameraDefaultParameters.tiltMin;
        tiltMax = CameraDefaultParameters.tiltMax;
		panExtra = CameraDefaultParameters.panExtra;
		tiltExtra = CameraDefaultParameters.tiltExtra;
	}

    public void SnapTo(CameraSnap snapPosition)
	{
		// Out-of-range snaps are ignored, leaving target and limits unchanged.
		if ((int)snapPosition >= CameraSnapPositions.Length) {
			return;
		}
		var param = CameraSnapPositions[(int)snapPosition];

		//make sure the transitions remain SMOOTH
		cameraTarget.Set(param);
		cameraTarget.ClampAngles();
		cameraCurrent.ClampAngles();

		panMin = param.panMin;
		panMax = param.panMax;
		tiltMin = param.tiltMin;
		tiltMax = param.tiltMax;
		panExtra = param.panExtra;
		tiltExtra = param.tiltExtra;
    }

    public void LoadPlayerBikeModel()
    {
        LoadPlayerBikeModel(true);
    }

	//Bring player bike (if there is) into the garage scene.
	public void LoadPlayerBikeModel(bool force)
	{
        // When the UI_HidePlayerBike exclusion is present, the model is removed and nothing is
        // shown.
        if (Env.play.exclusions.Has<UI_HidePlayerBike>())
        {
            UnloadModel();
            return;
        }
		// With force false this only refreshes a model that is already shown, never creates one.
		if (force || Model != null) {
			ShowVehicle(Env.play.info.GetSelectedVehicle().vehicle);
			// Renders at once instead of waiting for the next frame.
			BackgroundCamera.Render();
		}
	}

	private void UpdateSceneDecals(VehicleBuildProfile vbp) {
		if (DecalsMeshRenderer != null) {

			Material m = null;

			// For this helmet texture id the curtain keeps only its first material, the profile is
			// replaced by a fresh one whose only decal id is "Monster", and the
			// MonsterMeshRenderer is shown in place of the regular decals.
			if (vbp.bikerHelmTextureId == "Monster_Energy") {
				var noMonster = new Material[] { _originalCurtainMaterials[0] };
				Curtain.sharedMaterials = noMonster;
				vbp = new VehicleBuildProfile();
				vbp.vehicleDecalsId = "Monster";
				MonsterMeshRenderer.gameObject.SetActive(true);
				DecalsMeshRenderer.gameObject.SetActive(false);
				m = MonsterMeshRenderer.sharedMaterial;
			} else {
				Curtain.sharedMaterials = _originalCurtainMaterials;
				MonsterMeshRenderer.gameObject.SetActive(false);
				DecalsMeshRenderer.gameObject.SetActive(true);
				m = DecalsMeshRenderer.sharedMaterial;
			}

			// Sets the texture on the shared material, so every renderer using that material shows
			// the new decal.
			m.SetTexture("_MainTex", VehicleBuilder.GetDecalTexture(vbp));
		}
	}

	/// <summary>
	/// Builds the profile from the vehicle ref, then reuses the current model when the vehicle type
	/// is unchanged and otherwise destroys and rebuilds it. Owned vehicles take their saved
	/// customization (and scene decals); others keep the built profile. The model is then parented
	/// and reset to the ModelsParent origin with a 130 degree yaw.
	/// </summary>
	private void LoadModel(Game.VehicleRef vehRef)
	{
		// Apply customization deltas (ex: sponsors)
		var initialVbp = new VehicleBuildProfile { vehicleModelId = vehRef.model, vehicleType = vehRef.vehType };
		var vbp = VehicleBuilder.ApplyCustomizationDataToProfile(
			vehRef,
			initialVbp
		);

		// try to reuse the model if still compatible. If incompatible, destroy it & recreate.
		if (null != Model && _curVehicleType == vehRef.vehType) {
			VehicleBuilder.UpdateVehicle(Model, vbp);
		}
		else {
			_curVehicleType = vehRef.vehType;

			if (Model != null) {
				Destroy(Model);
			}

			Model = VehicleBuilder.BuildVehicleWithDriver(vbp);
			// Only refreshed on rebuild; a reused model keeps its cached animator.
			_vehicleAnimator = Model.GetComponentInChildren<Animator>();
		}

		// replace the current customization state with the one from the VehicleState
		var ownedState = Env.play.info.GetOwnedVehicleState(vehRef);
		if (ownedState != null) {
			_curVehicleCustomization = VehicleBuilder.FillProfileWithCustomizationData(ownedState, new VehicleBuildProfile());
			UpdateSceneDecals(_curVehicleCustomization);
		}
		else {
			_curVehicleCustomization = vbp;
		}

		// apply even when incompatible to reset state
		VehicleBuilder.ApplyCustomization(Model, _curVehicleCustomization);

		Model.transform.parent = ModelsParent;
		Model.transform.localScale = Vector3.one;
		Model.transform.localPosition = Vector3.zero;
		Model.transform.localRotation = Quaternion.Euler(new Vector3(0, 130, 0));

		if (needUnloadUnusedAssets) {
			Resources.UnloadUnusedAssets();
		}
		needUnloadUnusedAssets = !needUnloadUnusedAssets;
	}

	public void SetBikerPose(BikerPose pose) {
		if (_vehicleAnimator) {
			_vehicleAnimator.SetInteger(_poseHash, (int)pose);
		}
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// A press stops any easing by retargeting to the current pose. A release without a drag counts
	/// as a click; a release after a drag applies the last drag delta once more as momentum, so a
	/// last delta of (10, 4) moves angles.x by -2 and angles.y by +10.
	/// </summary>
	private void OnBackgroundPress(GameObject go, bool pressed)
	{
		if (BackType.None == _backType) {
			return;
		}
		_pressed = pressed;

		if (_pressed) {
			_wasDragging = false;
			SetCameraTarget(cameraCurrent);
		}
		else
		{
			// go to pressed status
			if (!_wasDragging) {
				OnBackgroundClick();
			}
			else {
				// A vertical drag is halved and inverted into angles.x, and a horizontal drag is
				// added unchanged to angles.y, matching OnBackgroundDrag.
				cameraTarget.angles.x += -_offsetDelta.y * 0.5f;
				cameraTarget.angles.y += _offsetDelta.x;
				SetCameraTarget(cameraTarget);
			}
		}
	}

	private void OnBackgroundDrag (GameObject go, Vector2 delta) 
	{
		if (BackType.None == _backType) {
			return;
		}
        _wasDragging = true;
		//avoid weird twists happening some times
		if (delta.x > 360) {
			delta.x = 360;
		}

		if (delta.x < -360) {
			delta.x = -360;
		}

		if (delta.y > 360) {
			delta.y = 360;
		}

		if (delta.y < -360) {
			delta.y = -360;
		}

		cameraTarget.angles.x += -delta.y * 0.5f;
		cameraTarget.angles.y += delta.x;
		SetCameraTarget(cameraTarget);

		// Kept for the momentum step applied on release.
		_offsetDelta = delta;
	}

	void Update()
	{
		// Each frame closes a fraction of the gap equal to deltaTime: at 60 fps about 1.7%, and
		// never more than half even after a long stall.
		float lerpStep = Mathf.Clamp(Time.deltaTime, 0, 0.5f);

		if (Mathf.Abs(cameraTarget.distance - cameraCurrent.distance) > 0.001f) {
			cameraCurrent.distance = Mathf.Lerp(cameraCurrent.distance, cameraTarget.distance, lerpStep);
		}

		if ((cameraTarget.lookAt - cameraCurrent.lookAt).sqrMagnitude > 0.001f) {
			cameraCurrent.lookAt = Vector3.Lerp(cameraCurrent.lookAt, cameraTarget.lookAt, lerpStep);
		}
		
		// The angle threshold is a squared magnitude, so easing stops once the combined difference
		// is about 0.1 degrees.
		if ((cameraTarget.angles - cameraCurrent.angles).sqrMagnitude > 0.01f) {
			cameraCurrent.angles = Vector3.Lerp(cameraCurrent.angles, cameraTarget.angles, lerpStep);
		}

		if (Mathf.Abs(cameraTarget.fov - cameraCurrent.fov) > 0.001f) {
			cameraCurrent.fov = Mathf.Lerp(cameraCurrent.fov, cameraTarget.fov, lerpStep);
		}

		// At 60 fps the step is about 0.27; on slow frames it passes 1 and Mathf.Lerp snaps
		// straight to the limit.
		float panStep = lerpStep * 16f;	// pan should be really strong to provide enough feedback
		float tiltStep = lerpStep * 16f;	// tilt should be really strong to provide enough feedback

		//clamp regarding the defined limits
		if (tiltMax > tiltMin) {
			if (cameraTarget.angles.y > tiltMax) {
				cameraTarget.angles.y = Mathf.Lerp(cameraTarget.angles.y, tiltMax, tiltStep);
			}

			if (cameraTarget.angles.y < tiltMin) {
				cameraTarget.angles.y = Mathf.Lerp(cameraTarget.angles.y, tiltMin, tiltStep);
			}
		}

		if (panMax > panMin) {
			if (cameraTarget.angles.x > panMax) {
				cameraTarget.angles.x = Mathf.Lerp(cameraTarget.angles.x, panMax, panStep);
			}
			
			if (cameraTarget.angles.x < panMin) {
				cameraTarget.angles.x = Mathf.Lerp(cameraTarget.angles.x, panMin, panStep);
			}
		}

		SetCameraParameters(cameraCurrent);
	}

	/// <summary>
	/// Hard clamp at limit plus extra. With panMin -10 and panExtra 5, an angles.x of -20 becomes
	/// -15, and Update then eases it back to -10.
	/// </summary>
	private void SetCameraTarget(CameraParameters targetParams) {
		cameraTarget = targetParams;

		//clamp regarding the defined limits
		if (panMax > panMin) {
			if (cameraTarget.angles.x < panMin - panExtra) {
				cameraTarget.angles.x = panMin - panExtra;
			}
			
			if (cameraTarget.angles.x > panMax + panExtra) {
				cameraTarget.angles.x = panMax + panExtra;
			}
		}

		if (tiltMax > tiltMin) {
			if (cameraTarget.angles.y < tiltMin - tiltExtra) {
				cameraTarget.angles.y = tiltMin - tiltExtra;
			}
			
			if (cameraTarget.angles.y > tiltMax + tiltExtra) {
				cameraTarget.angles.y = tiltMax + tiltExtra;
			}
		}
	}

	private void SetCameraParameters(CameraParameters camParams) {
		Vector3 direction = Quaternion.Euler(camParams.angles) * Vector3.forward;
		// The camera sits distance units behind lookAt along the view direction given by the Euler
		// angles.
		Vector3 newPos = camParams.lookAt - direction * camParams.distance;

		//handle horizon-crossing corner case
		if (newPos.y < 0 && camParams.lookAt.y >= 0)
		{
			float distance = (camParams.distance) * (1 + newPos.y / (camParams.lookAt.y - newPos.y));
			newPos = camParams.lookAt - direction * distance;
		}

		BackgroundCamera.transform.position = newPos;
		BackgroundCamera.transform.LookAt(camParams.lookAt);
		BackgroundCamera.fov = camParams.fov;

		// Update passes cameraCurrent itself, so this keeps it in step with what the camera shows.
		cameraCurrent = camParams;
	}

	/// <summary>
	/// Equips the customization on clones of the selected vehicle state and of the rules, so the
	/// player's real state is untouched, and applies the result to the current Model, which must
	/// already exist.
	/// </summary>
	public void Preview (Game.CustomizationRef customization)
	{
		var newPlayerState = Env.play.info.GetSelectedVehicle().Clone();
		var cgs = Env.play.cgsRules.Clone();
		cgs.EquipCustomization(newPlayerState, customization);
		var vbp = VehicleBuilder.FillProfileWithCustomizationData(newPlayerState, new VehicleBuildProfile(), cgs);
		VehicleBuilder.ApplyCustomization(Model, vbp);

		Game.CustomizationKitRef monsterKit = Env.play.reference.Get<Game.CustomizationKitRef>(Env.play.config.monsterKit);
		if (vbp.bikerHelmTextureId == "Monster_Energy") {
			cgs.EquipCustomization(newPlayerState, monsterKit);
			Game.CustomizationItemRef monsterDecal = cgs.GetEquippedCustomizationItem(newPlayerState, Game.CustomizationSlot.Bike);
			vbp.vehicleDecalsId = monsterDecal.customTexture;
		}

		UpdateSceneDecals(vbp);
	}

	private bool IsMonsterKit (VehicleBuildProfile vbp)
	{
		return vbp.bikerHelmTextureId.Equals("Monster_Energy");
	}

	private bool IsMonsterBike(Game.VehicleRef vehicle)
	{
		// A vehicle counts as this special bike only when its id equals the configured
		// monsterVehicle.
		return vehicle.id == Env.play.config.monsterVehicle;
	}

	/// <summary>
	/// Loads the model, then works on a cloned PlayRules: a vehicle the player does not own is
	/// installed on the clone so it can be selected, and the customization is equipped on a clone
	/// of that state for display only.
	/// </summary>
	public void ShowVehicleWithCustomization(
		Game.VehicleRef vehicleRef, 
		Game.CustomizationRef customizationRef
	) {
		LoadModel(vehicleRef);
		Game.PlayRules cgs = Env.play.cgsRules.Clone();

		// Remember the current equip bike state
		Game.VehicleState currentCheckoutVehicle = cgs.GetSelectedVehicle();
		bool alreadyOwned = (cgs.GetOwnedVehicleState(vehicleRef) != null);

		// Auto-install the vehicle
		if (!alreadyOwned) {
			cgs.InstallVehicle(vehicleRef);
		}

		// Create a parallel checkout state to do the updates
		cgs.SelectVehicle(cgs.GetOwnedVehicleState(vehicleRef));
		Game.VehicleState newPlayerState = cgs.GetSelectedVehicle().Clone();

		//Temporarily install the customization item & apply to the vehicle
		cgs.EquipCustomization(newPlayerState, customizationRef);
		var vbp = VehicleBuilder.FillProfileWithCustomizationData(newPlayerState, new VehicleBuildProfile(), cgs);
		VehicleBuilder.ApplyCustomization(Model, vbp);
		UpdateSceneDecals(vbp);
	}

	/// <summary>
	/// Same cloned-rules flow as ShowVehicleWithCustomization without an extra item. A configured
	/// special vehicle that is not owned shows the monsterKit profile instead of its own state;
	/// every path then refreshes the scene decals.
	/// </summary>
	public void ShowVehicle(
		Game.VehicleRef vehicleRef
	) {
		LoadModel(vehicleRef);
		Game.PlayRules cgs = Env.play.cgsRules.Clone();

		// Remember the current equip bike state
		Game.VehicleState currentCheckoutVehicle = cgs.GetSelectedVehicle();
		bool alreadyOwned = (cgs.GetOwnedVehicleState(vehicleRef) != null);

		// Auto-install the vehicle
		if (!alreadyOwned) {
			cgs.InstallVehicle(vehicleRef);
		}

		// Create a parallel checkout state to do the updates
		cgs.SelectVehicle(cgs.GetOwnedVehicleState(vehicleRef));
		Game.VehicleState newPlayerState = cgs.GetSelectedVehicle().Clone();

		// Use the current customization state in case the vehicle is being
		// previewed after checking out a parts-only deal
		VehicleBuildProfile vbp = null;

		// In the shop, if we're not the player's bike, override with the Monster Kit
		if(IsMonsterBike(vehicleRef) && !alreadyOwned)
		{
			Game.CustomizationKitRef monsterKit = Env.play.reference.Get<Game.CustomizationKitRef>(Env.play.config.monsterKit);
			vbp = VehicleBuilder.FillProfileWithCustomizationData(vehicleRef, monsterKit, new VehicleBuildProfile());
		}
		// All other cases
		else {
			vbp = VehicleBuilder.FillProfileWithCustomizationData(newPlayerState, new VehicleBuildProfile(), cgs);
			UpdateSceneDecals(vbp);
		}
		VehicleBuilder.ApplyCustomization(Model, vbp);
		UpdateSceneDecals(vbp);
	}
}
