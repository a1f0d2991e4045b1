/*
 * Builds bike and quad GameObjects from Resources prefabs and dresses them from a
 * VehicleBuildProfile. The profile is filled by one of the FillProfile methods, from equipped
 * items, a kit or a random free kit, and they all go through ApplyCustomizationDataToProfile.
 * BuildVehicleWithDriver then instantiates the base prefab for the vehicle type and strips physics
 * outside races. Next, UpdateVehicle swaps in the model, clones materials and applies the cubemap,
 * decals, colour shift and biker textures. Material cloning must come before those setters,
 * because they write into sharedMaterials and would otherwise edit materials shared with other
 * objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Racing;

public class VehicleBuilder {
	/// <summary>
	/// Paths are Resources-relative and are passed to Resources.Load through LoadPrefab.
	/// </summary>
	public static string  CrossBase = "CarBase/CrossBikePhysAndAnimBase";
	public static string  CrossRaceAnimController = "CarBase/CrossBikeAnimController";
	public static string  CrossShopController = "CarBase/CrossBikeShopAnimController";
	public static string  CrossPostRaceController = "CarBase/CrossBikeWinLoseAnimController";
	
	public static string  QuadBase = "CarBase/QuadBikePhysAndAnimBase";
	/// <summary>
	/// Quads use one controller for race, shop and post-race alike.
	/// </summary>
	public static string  QuadRaceAnimController = "CarBase/QuadAnimController";
	public static string  QuadShopController = "CarBase/QuadAnimController";
	public static string  QuadPostRaceController = "CarBase/QuadAnimController";
	
	public static string  RaceCubemap = "Cubemaps/default_cubemap";
	public static string  ShopCubemap = "Cubemaps/SafeHouse_cubemap";
	/// <summary>
	/// Folder name under CharTextures used for any biker slot that has no item.
	/// </summary>
	public static string  DefaultBikerSet = "Default";
	
	/// <summary>
	/// Returns null when the path is missing or the asset is not of type T, so callers receive null
	/// rather than an exception.
	/// </summary>
	static private T LoadPrefab<T>(string prefabName) where T : UnityEngine.Object {
		T resource = Resources.Load(prefabName) as T;
		if (resource == null) {
		}
	   	return resource;
	}
	
	/// <summary>
	/// Includes inactive children. DestroyImmediate removes the components at once, so later
	/// lookups in the same call no longer see them.
	/// </summary>
	static private void RemoveComponents<T>(GameObject targetGO) where T : Component {
		T[] originalComponents = targetGO.GetComponentsInChildren<T>(true);
		foreach (T c in originalComponents) {
			UnityEngine.Object.DestroyImmediate(c);
		}
	}
	
	/// <summary>
	/// Removes only the T components whose own GameObject is on the given layer.
	/// </summary>
	static private void RemoveComponentsByLayer<T>(GameObject targetGO,int layer) where T : Component {
		T[] originalComponents = targetGO.GetComponentsInChildren<T>(true);
		foreach (T c in originalComponents) {
			if(c.gameObject.layer==layer) {
				UnityEngine.Object.DestroyImmediate(c);
			}
		}
	}
	
	/// <summary>
	/// Returns null without a profile or decal id. ApplyBikeDecals then writes that null into
	/// _DecalMap.
	/// </summary>
	public static Texture2D GetDecalTexture(VehicleBuildProfile vbp) {
		if(vbp == null || string.IsNullOrEmpty(vbp.vehicleDecalsId)) {
			return null;
		}
		return LoadPrefab<Texture2D>("Decals/" + vbp.vehicleDecalsId);
	}
	
	/// <summary>
	/// Out-of-range customization values mean "use the vehicle default". Example: HUEOffset 200
	/// (beyond ±180) takes the default while -30 is kept, and SaturationScale -1 takes the default
	/// while 0 is kept.
	/// </summary>
	public static VehicleBuildProfile FillColors(VehicleBuildProfile profile,VehicleRef vehRef,CustomizationItemRef bikeCustomization) {
		if(bikeCustomization == null) {
			// assign frame default color offset colors if no bike customization is active
			profile.vehicleColorHueOffset = vehRef.defaultColorHueOffset;
			profile.vehicleColorSaturationScale = vehRef.defaultColorSaturationScale;
			profile.vehicleColorValueScale = vehRef.defaultColorValueScale;
		} else {
			// assign frame color offset colors according to bike customization setting
			profile.vehicleColorHueOffset = Mathf.Abs(bikeCustomization.HUEOffset) > 180f ? vehRef.defaultColorHueOffset : bikeCustomization.HUEOffset;
			profile.vehicleColorSaturationScale = bikeCustomization.SaturationScale < 0f ? vehRef.defaultColorSaturationScale : bikeCustomization.SaturationScale;
			profile.vehicleColorValueScale = bikeCustomization.ValueScale < 0f ? vehRef.defaultColorValueScale : bikeCustomization.ValueScale;
		}
		return profile;
	}
	
	/// <summary>
	/// A null helmet, jersey or pants falls back to DefaultBikerSet. A null bike applies the
	/// vehicle's default decal and colours, the same values FillColors would give. Use the returned
	/// profile.
	/// </summary>
	public static VehicleBuildProfile ApplyCustomizationDataToProfile (VehicleRef vehRef, VehicleBuildProfile profile, CustomizationItemRef helmet = null, CustomizationItemRef jersey = null, CustomizationItemRef pants = null, CustomizationItemRef bike = null) {
		profile.bikerHelmTextureId = helmet == null ? DefaultBikerSet : helmet.customTexture;
		profile.bikerPantsTextureId = pants == null ? DefaultBikerSet : pants.customTexture;
		profile.bikerShirtTextureId = jersey == null ? DefaultBikerSet : jersey.customTexture;
		
		if(bike != null) {
			// Compared with string.Empty, so a null customTexture goes to GetCustomTexture
			// instead.
			if(bike.customTexture == string.Empty && vehRef.defaultDecalsId != string.Empty) {
				profile.vehicleDecalsId = vehRef.defaultDecalsId;
			} else {
				profile.vehicleDecalsId = bike.GetCustomTexture(vehRef);
			}
			profile = FillColors(profile,vehRef,bike);
		} else {
			profile.vehicleDecalsId = vehRef.defaultDecalsId;
			profile.vehicleColorHueOffset = vehRef.defaultColorHueOffset;
			profile.vehicleColorSaturationScale = vehRef.defaultColorSaturationScale;
			profile.vehicleColorValueScale = vehRef.defaultColorValueScale;
		}
		
		return profile;
	}
	
	/// <summary>
	/// Free default kits are those not in the store, priced 0 in both currencies and not limited to
	/// particular vehicles. Random.Range with int bounds excludes the upper bound, so every kit in
	/// the list can be picked. With none found it uses the player's equipped items.
	/// </summary>
	public static VehicleBuildProfile FillProfileWithRandomCustomization (VehicleState vehicle, VehicleBuildProfile profile) {
		List<CustomizationKitRef> storeKits = Env.play.reference.GetAll<CustomizationKitRef>();
		List<CustomizationKitRef> defaultKits = new List<CustomizationKitRef>();
		
		// Collect default, i.e. not purchable set ups
		foreach (CustomizationKitRef kit in storeKits) {
			// only default kits matter here, purchasable ones are left to the carousel
			if(!kit.inStore && kit.price_SC == 0 && kit.price_HC == 0 && kit.availableForVehicleIDs.Count == 0) {
				defaultKits.Add(kit);
			}
		}
		
		// No default set ups at all, select normal customization profile 
		if(defaultKits.Count == 0) {
			return FillProfileWithCustomizationData(vehicle,profile);
		}
		
		CustomizationKitRef randomKit = defaultKits[UnityEngine.Random.Range(0,defaultKits.Count)];
		CustomizationItemRef randomHelmet = Env.play.reference.Get<CustomizationItemRef>(randomKit.helmetId);
		CustomizationItemRef randomJersey = Env.play.reference.Get<CustomizationItemRef>(randomKit.jerseyId);
		CustomizationItemRef randomPants  = Env.play.reference.Get<CustomizationItemRef>(randomKit.pantsId);
		CustomizationItemRef randomBike   = Env.play.reference.Get<CustomizationItemRef>(randomKit.bikeId);
		
		// Any slot that comes back null falls back to its default inside
		// ApplyCustomizationDataToProfile.
		return ApplyCustomizationDataToProfile(vehicle.vehicle, profile, randomHelmet, randomJersey, randomPants, randomBike);
	}

	// kind of substitute to play.info.GetEquippedCustomizationset when
	// applying profile depending on info of other bikers from multiplayer
	public static VehicleBuildProfile FillProfileWithCustomizationData (VehicleState vehicle, VehicleBuildProfile profile, IPlayInfo playInfo) {
		CustomizationItemRef helmet = playInfo.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Helmet);
		CustomizationItemRef jersey = playInfo.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Jersey);
		CustomizationItemRef pants  = playInfo.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Pants);
		CustomizationItemRef bike   = playInfo.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Bike);
		return ApplyCustomizationDataToProfile(vehicle.vehicle, profile, helmet, jersey, pants, bike);
	}
	
	/// <summary>
	/// Same as the IPlayInfo overload, but reads the local player's equipped items from
	/// Env.play.info.
	/// </summary>
	public static VehicleBuildProfile FillProfileWithCustomizationData (VehicleState vehicle, VehicleBuildProfile profile) {
		CustomizationItemRef helmet = Env.play.info.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Helmet);
		CustomizationItemRef jersey = Env.play.info.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Jersey);
		CustomizationItemRef pants  = Env.play.info.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Pants);
		CustomizationItemRef bike   = Env.play.info.GetEquippedCustomizationItem(vehicle, CustomizationSlot.Bike);
		return ApplyCustomizationDataToProfile(vehicle.vehicle, profile, helmet, jersey, pants, bike);
	}
	
	/// <summary>
	/// Takes each slot from the kit itself instead of from what is equipped.
	/// </summary>
	public static VehicleBuildProfile FillProfileWithCustomizationData (VehicleRef vehRef, CustomizationKitRef custKitRef, VehicleBuildProfile profile) {
		CustomizationItemRef helmet = custKitRef.GetCustomizationItem(CustomizationSlot.Helmet);
		CustomizationItemRef jersey = custKitRef.GetCustomizationItem(CustomizationSlot.Jersey);
		CustomizationItemRef pants  = custKitRef.GetCustomizationItem(CustomizationSlot.Pants);
		CustomizationItemRef bike   = custKitRef.GetCustomizationItem(CustomizationSlot.Bike);
		
		return ApplyCustomizationDataToProfile(vehRef, profile, helmet, jersey, pants, bike);
	}

	/// <summary>
	/// The vehicle type picks the base prefab and the type plus context pick the animator
	/// controller. Outside Race, physics and simulation components are stripped. The controller is
	/// instantiated, so runtime changes do not touch the loaded asset, and it is assigned after
	/// UpdateVehicle, which turns the Animator off and back on.
	/// </summary>
	public static GameObject BuildVehicleWithDriver(
		VehicleBuildProfile vbp
	) {
		string baseName = string.Empty;
		string animationControllerName = string.Empty;
		
		switch (vbp.vehicleType) {
			case VehicleType.Cross: //Cross Bike
				baseName = CrossBase;
				
				switch (vbp.context) {
					case VehicleBuildProfile.Context.Race: //Race State
						animationControllerName = CrossRaceAnimController;
						break;
					case VehicleBuildProfile.Context.Shop: //Shop State
						animationControllerName = CrossShopController;
						break;
					case VehicleBuildProfile.Context.PostRace: //Post Race State
						animationControllerName = CrossPostRaceController;
						break;
					case VehicleBuildProfile.Context.TricksPreview: //Trick Preview State
						// The tricks preview reuses the race controller and differs from Race only
						// in stripping physics.
						animationControllerName = CrossRaceAnimController;
						break;
				}
				break;
				
			case VehicleType.Quad: //Quad Bike
				baseName = QuadBase;
				
				switch (vbp.context) {
					case VehicleBuildProfile.Context.Race: //Race State
						animationControllerName = QuadRaceAnimController;
						break;
					case VehicleBuildProfile.Context.Shop: //Shop State
						animationControllerName = QuadShopController;
						break;
					case VehicleBuildProfile.Context.PostRace: //Post Race State
						animationControllerName = QuadPostRaceController;
						break;
					case VehicleBuildProfile.Context.TricksPreview: //Trick Preview State
						animationControllerName = QuadRaceAnimController;
						break;
				}
				break;
		}

		GameObject loadedBase = LoadPrefab<GameObject>(baseName);
		GameObject vehicle = UnityEngine.Object.Instantiate(loadedBase) as GameObject;

		// Joints are removed before rigidbodies because a CharacterJoint requires a Rigidbody, and
		// Unity refuses to destroy a component that another still depends on.
		if (vbp.context == VehicleBuildProfile.Context.Shop || vbp.context == VehicleBuildProfile.Context.PostRace || vbp.context == VehicleBuildProfile.Context.TricksPreview) {
			//strip out things that need rigidbody
			RemoveComponents<CharacterJoint>(vehicle);
			RemoveComponents<Rigidbody>(vehicle);
			RemoveComponents<Collider>(vehicle);
			RemoveComponents<Engine>(vehicle);
			RemoveComponents<Wheel>(vehicle);
			RemoveComponents<Differential>(vehicle);
			
			RemoveComponents<VehicleAnimator>(vehicle);
			RemoveComponents<Vehicle>(vehicle);
			RemoveComponents<VehiclePh>(vehicle);
			RemoveComponents<VehiclePhaser>(vehicle);
			RemoveComponents<VehicleViewFX>(vehicle);
			RemoveComponents<VehicleAudio>(vehicle);
			RemoveComponents<VehicleNavigator>(vehicle);

			// NameToLayer returns -1 for an unknown layer name, in which case no renderer matches
			// and none is removed.
			RemoveComponentsByLayer<MeshRenderer>(vehicle,LayerMask.NameToLayer("ShadowReceivers"));
		}

		
		UnityEngine.Object loadedAnim = LoadPrefab<UnityEngine.Object>(animationControllerName);
		// The cast throws if the loaded asset is not a RuntimeAnimatorController.
		RuntimeAnimatorController overrideController = (RuntimeAnimatorController)UnityEngine.Object.Instantiate (loadedAnim);

		UpdateVehicle(vehicle, vbp);

		// Takes the first Animator in the hierarchy, the root included.
		Animator anim = vehicle.GetComponentInChildren<Animator>();
		anim.runtimeAnimatorController = overrideController ;

		return vehicle;
	}

	/// <summary>
	/// All three read and write the vehicle's sharedMaterials, which CloneMaterials has already
	/// made per-vehicle.
	/// </summary>
	public static void ApplyCustomization(GameObject vehicle, VehicleBuildProfile vbp) {
		ApplyBikeDecals(vehicle, vbp);
		ApplyBikeColor(vehicle, vbp);
		ApplyBikerTextures(vehicle, vbp);
	}

	/// <summary>
	/// With no vehicleModelId the base prefab's visuals, materials and customization are left
	/// untouched.
	/// </summary>
	public static void UpdateVehicle(GameObject vehicle, VehicleBuildProfile vbp) {
		// actually, authoring errors with no vehicleModelId defined
		// should be fixed in game reference data, not here
		if (!string.IsNullOrEmpty(vbp.vehicleModelId)) {
			
			Animator anim = vehicle.GetComponentInChildren<Animator>();
			// Kept off while the visuals are replaced and turned back on at the end.
			anim.enabled = false;
			
			// numLODLevels is 1 in every context, so only "CarModels/<id>" without an _LOD suffix
			// is loaded. Shop and PostRace differ only by passing skipLODLevel 0. If i reached 1
			// the path would be "CarModels/<id>_LOD1".
			int numLODLevels = 1;
			int skipLODLevel = -1;
			switch (vbp.context) {
			case VehicleBuildProfile.Context.Shop:
			case VehicleBuildProfile.Context.PostRace:
				skipLODLevel = 0;
				numLODLevels = 1;
				break;
			}
			
			var prefabs = new GameObject[numLODLevels];
			for (int i = 0; i < numLODLevels; ++i) {
				string lodSuffix = i > 0 ? "_LOD" + i : string.Empty;
				var loadedPrefab = LoadPrefab<GameObject>(
					string.Format("CarModels/{0}{1}", vbp.vehicleModelId, lodSuffix)
				);
				// A missing prefab ends the loop and leaves this slot and the later ones null.
				if (loadedPrefab == null) {
					break;
				}
				prefabs[i] = UnityEngine.Object.Instantiate(loadedPrefab) as GameObject;;
			}
			
			var viewBuilder = vehicle.GetComponent<VehicleView>();
			// The implicit Unity bool test adds a VehicleView when the vehicle has none.
			if (!viewBuilder) viewBuilder = vehicle.AddComponent<VehicleView>();
			viewBuilder.ReplaceTransformOffsetsFromInstance(prefabs[0], true);

			VehicleVisualBuilder.ReplaceVisualFromInstance(vehicle, prefabs, skipLODLevel);
			
			// The temporary instances are only sources for the copy. Destroy removes them at the
			// end of the frame.
			foreach (var prefab in prefabs) {
				if (prefab) UnityEngine.Object.Destroy(prefab);
			}

			// Cloning comes first so the cubemap, decals, colours and textures land on this
			// vehicle's own material copies.
			CloneMaterials(vehicle);
			ApplyCubemap(vehicle, vbp);
			ApplyCustomization(vehicle, vbp);

			anim.enabled = true;
		}
	}
	
	/// <summary>
	/// Shop and PostRace get the shop cubemap, while Race and TricksPreview get the race one. Only
	/// materials using one of the three listed shaders receive _Cube.
	/// </summary>
	static void ApplyCubemap(GameObject vehicle, VehicleBuildProfile vbp) {
		var cubeMapName = RaceCubemap;
		switch(vbp.context) {
		case VehicleBuildProfile.Context.Shop:
		case VehicleBuildProfile.Context.PostRace:
			cubeMapName = ShopCubemap;
			break;
		}
		var overbrightReflShader = Shader.Find("SR/Vehicle (Overbright Reflections)");
		var shaders = new[] {
			Shader.Find("SR/Biker"),
			Shader.Find("SR/Vehicle"),
			overbrightReflShader
		};
		var cube = LoadPrefab<Cubemap>(cubeMapName);
		var renderers = vehicle.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers) {
			foreach (var material in renderer.sharedMaterials) {
				foreach (var shader in shaders) {
					if (material != null && material.shader == shader) {
						material.SetTexture("_Cube", cube);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The cache maps each original material to its clone, so a material shared by several
	/// renderers is still shared afterwards, as one copy. Each clone has both dirt cutoffs set to
	/// -1. Instantiate appends "(Clone)" to names, so materials already named that way are left as
	/// they are.
	/// </summary>
	static void CloneMaterials(GameObject vehicle) {
		var renderersMatCache = new Dictionary<Material, Material>();
		var renderers = vehicle.GetComponentsInChildren<Renderer>();
		foreach (var r in renderers) {
			var materials = r.sharedMaterials;
			for (int i = 0; i < materials.Length; ++i) {
				// A null slot skips the lookup and then falls into the skip check below.
				if(materials[i] != null && renderersMatCache.ContainsKey(materials[i])) {
					materials[i] = renderersMatCache[materials[i]];
				} else {
					Material material = materials[i];
					if (material == null || material.name.Contains("(Clone)")) {
						continue;
					}
					Material variantMaterial = UnityEngine.Object.Instantiate(material) as Material;
					variantMaterial.SetFloat("_DirtVertCutoff", -1);
					variantMaterial.SetFloat("_DirtTexCutoff", -1);
					renderersMatCache.Add(material, variantMaterial);
					materials[i] = variantMaterial;
				}
			}
			// sharedMaterials returns a copy of the array, so the edited array must be assigned
			// back.
			r.sharedMaterials = materials;
		}
	}
	
	/// <summary>
	/// Every material on a vehicle shader gets the profile's decal texture, or null when there is
	/// none.
	/// </summary>
	static void ApplyBikeDecals(GameObject vehicle, VehicleBuildProfile vbp) {
		var shaders = new[] {
			Shader.Find("SR/Vehicle"),
			Shader.Find("SR/Vehicle (No Reflections)"),
			Shader.Find("SR/Vehicle (Overbright Reflections)"),
		};
		var buildProfileDecalsTexture = GetDecalTexture(vbp);
		var renderers = vehicle.GetComponentsInChildren<Renderer>();
		foreach (var r in renderers) {
			foreach (Material mat in r.sharedMaterials) {
				foreach (var shader in shaders) {
					if (mat != null && mat.shader == shader) {
						mat.SetTexture("_DecalMap", buildProfileDecalsTexture);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Example: set "Default" and part "body" load "CharTextures/Default/body". That texture is
	/// applied to every collected material whose name contains "body".
	/// </summary>
	static void ApplyBikerPartTexture(List<Material> materials, string partName, string texturePath) {
		if (string.IsNullOrEmpty(texturePath) || string.IsNullOrEmpty(partName)) {
			return;
		}
		
		string fullTexturePath = string.Format("CharTextures/{0}/{1}", texturePath, partName);
		var maintex = LoadPrefab<Texture2D>(fullTexturePath);
		
		foreach (var m in materials) {
			if (m.name.Contains(partName)) {
				m.SetTexture("_MainTex", maintex);
			}
		}
	}

	/// <summary>
	/// Only SkinnedMeshRenderer materials on the two biker shaders are collected. A material shared
	/// by several renderers is added once per renderer.
	/// </summary>
	public static void ApplyBikerTextures(GameObject vehicle, VehicleBuildProfile vbp) {
		var shaders = new[] {
			Shader.Find("SR/Biker"),
			Shader.Find("SR/Biker (No Reflections)"),
		};
		var materials = new List<Material>();
		
		// collect all biker materials (or parts)
		var bikerRenderers = vehicle.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var r in bikerRenderers) {
			foreach (var mat in r.sharedMaterials) {
				foreach (var shader in shaders) {
					if (mat != null && mat.shader == shader) {
						materials.Add(mat);
					}
				}	
			}
		}
		
		// then apply biker textures into them
		ApplyBikerPartTexture(materials, "head", vbp.bikerHelmTextureId);
		ApplyBikerPartTexture(materials, "body", vbp.bikerShirtTextureId);
		ApplyBikerPartTexture(materials, "legs", vbp.bikerPantsTextureId);
	}

	/// <summary>
	/// Both branches take the first TransformHSV found. One is added to the root only when a
	/// matching material exists and none was found. Only the first vehicle-shader material, in
	/// renderer order, is bound before the method returns.
	/// </summary>
	public static void ApplyBikeColor(GameObject vehicle, VehicleBuildProfile vbp) {
		TransformHSV hsv = null;
		TransformHSV[] transformList = vehicle.GetComponentsInChildren<TransformHSV>();
		
		if(transformList.Length > 1) {
			hsv = transformList[0];
		} else if (transformList.Length == 1) {
			hsv = transformList[0];
		}
		
		var shaders = new[] {
			Shader.Find("SR/Vehicle"),
			Shader.Find("SR/Vehicle (No Reflections)"),
			Shader.Find("SR/Vehicle (Overbright Reflections)"),
		};
		var renderers = vehicle.GetComponentsInChildren<Renderer>();
		foreach (var r in renderers) {
			foreach (Material m in r.sharedMaterials) {
				foreach (var shader in shaders) {
					if (m != null && m.shader == shader) {
						hsv = hsv != null ? hsv : vehicle.AddComponent<TransformHSV>();
						hsv.material = m;
						hsv.hueOffset = vbp.vehicleColorHueOffset;
						hsv.saturationScale = vbp.vehicleColorSaturationScale;
						hsv.valueScale = vbp.vehicleColorValueScale;
						hsv.enabled = true;
						hsv.UpdateHSVMatrix();
						return;
					}
				}				
			}
		}
	}
}
