/*
 * Swaps mesh and material data on a vehicle's object hierarchy for data taken from visual prefabs,
 * one prefab per LOD level, matching target children by object name. ReplaceVisual clones the
 * prefabs, passes the clones to ReplaceVisualFromInstance and destroys them afterwards. The
 * instance path hides the base's "Bike_lod" skinned meshes, then copies meshes, skinned meshes and
 * "VisualDummy" transforms from each clone into the base, and finally re-enables every LODGroup
 * and forces the requested level. A separate helper merges several rigid mesh renderers into one
 * skinned mesh, with one bone per source renderer.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Racing {

	public class VehicleVisualBuilder {
		
		// Replace all '_lod' visuals on baseObject with new visual for specific LOD, set forceLod for new visual after replacing.
		public static void ReplaceVisual(GameObject baseObject, GameObject[] visualPrefabs, int forceLod) {
			// A null prefab array or a missing base object leaves the base untouched.
			if(visualPrefabs == null) { return; }
			if(!baseObject) { return; }
			
			// Slots after a missing prefab stay null, and ReplaceVisualFromInstance reads a null
			// slot as the end of the LOD list.
			GameObject[] clonedVisualPrefabs = new GameObject[visualPrefabs.Length];
			
			for(int i = 0; i < visualPrefabs.Length; i++) {
				// Cloning stops at the first missing prefab, so [A, null, C] clones only A and C
				// is ignored.
				if(!visualPrefabs[i]) { break; }
				clonedVisualPrefabs[i] = (GameObject) Object.Instantiate(visualPrefabs[i]);
			}
			
			// The array index becomes the LOD level: element 0 matches plain names, element 1
			// matches names ending in "_lod1".
			ReplaceVisualFromInstance(baseObject, clonedVisualPrefabs, forceLod);
			
			// The clones only serve as sources; the targets keep the shared mesh and material
			// references already copied from them.
			foreach(GameObject o in clonedVisualPrefabs) {
				if(o != null) {
					Object.Destroy(o);
				}
			}
		}

		// Helper. Disables sources of _Bike_lodX skinned meshes
		static void DisableBikeLodSkinnedRenderers(GameObject baseObject) {
			// Without the includeInactive flag, only renderers on active objects are found.
			SkinnedMeshRenderer[] sourceSkinnedRenderers = baseObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(SkinnedMeshRenderer sourceSkinnedRenderer in sourceSkinnedRenderers) {
				// This is a substring match, so a name such as "Rider_Bike_lod1" is also cleared
				// and disabled.
				if(sourceSkinnedRenderer.name.Contains("Bike_lod")) {
					sourceSkinnedRenderer.sharedMesh = null;
					sourceSkinnedRenderer.enabled = false;
				}
			}
		}

		// Replace all '_lod' visuals on baseObject with instantiated! visual for specific LOD, set forceLod for new visual after replacing.
		public static void ReplaceVisualFromInstance(GameObject baseObject, GameObject[] visualPrefabInstances, int forceLod) {
			if(visualPrefabInstances == null) { return; }
			if(!baseObject) { return; }
			
			// This runs before the copy loop so that it cannot clear meshes the loop has just
			// assigned.
			DisableBikeLodSkinnedRenderers(baseObject);

			// Inactive objects are included here, so LOD groups on hidden children are also
			// re-enabled and forced below.
			LODGroup[] allLodComponents = baseObject.GetComponentsInChildren<LODGroup>(true);
			
			for(int i = 0; i < visualPrefabInstances.Length; i++) {
				GameObject cloneRoot = visualPrefabInstances[i];
				// A null slot ends the loop and drops the forced level to 0; with [A, B, null] and
				// forceLod 2 every group ends at ForceLOD(0).
				if(!cloneRoot) { 
					forceLod = 0; break; 
				}

				MeshRenderer[] prefabMeshRenderers = cloneRoot.GetComponentsInChildren<MeshRenderer>();
				SkinnedMeshRenderer[] prefabSkinnedMeshRenderers = cloneRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
				Transform[] prefabTransforms = cloneRoot.GetComponentsInChildren<Transform>();

				foreach(MeshRenderer prefabMeshRenderer in prefabMeshRenderers) {
					// Objects tagged "VisualNotUse" stay on the prefab and are never copied.
					if(!prefabMeshRenderer.gameObject.CompareTag("VisualNotUse")) {
						ReplaceMesh(baseObject, prefabMeshRenderer, i);
					}
				}
				
				foreach(SkinnedMeshRenderer prefabSkinnedMeshRenderer in prefabSkinnedMeshRenderers) {
					if(!prefabSkinnedMeshRenderer.gameObject.CompareTag("VisualNotUse")) {
						ReplaceSkinnedMesh(baseObject, prefabSkinnedMeshRenderer, i);
					}
				}
				
				// The root of the clone is in this list too, so a tagged root is handled like any
				// other dummy.
				foreach(Transform prefabTransform in prefabTransforms) {
					// Only replace VisualDummy objects (e.g. spark spawnpoints)
					if(prefabTransform.CompareTag("VisualDummy")) {
						ReplaceDummy(baseObject, prefabTransform);
					}
				}
			}

			// Bounds are recalculated after the meshes change; ForceLOD with a negative index
			// returns the group to normal distance switching.
			foreach(LODGroup lodComponent in allLodComponents) {
				lodComponent.enabled = true;
				lodComponent.RecalculateBounds();
				lodComponent.ForceLOD(forceLod);
			}
		}


		// Replace model objects not specified as materials only.
		protected static void ReplaceMesh(GameObject baseObject, MeshRenderer prefabMeshRenderer, int asLod) {
			if(!prefabMeshRenderer) { return; }
			
			string targetModelName = prefabMeshRenderer.gameObject.name;
			
			// The target name gains the LOD suffix, so "Wheel" from element 2 looks for
			// "Wheel_lod2".
			if(asLod > 0) {
				targetModelName = targetModelName + "_lod" + asLod;
			}
			
			// When no object with that name is found, nothing changes for this renderer.
			Transform targetModelTransform = Utils.FindTransform(baseObject.transform, targetModelName);
			
			if(targetModelTransform) {
				
				MeshFilter prefabMeshFilter = prefabMeshRenderer.GetComponent<MeshFilter>();
				
				MeshRenderer targetMeshRenderer = targetModelTransform.GetComponent<MeshRenderer>();
				MeshFilter targetMeshFilter = targetModelTransform.GetComponent<MeshFilter>();
				
				// A target that lacks a filter or renderer gets one added, and a newly added
				// renderer uses light probes.
				if(!targetMeshFilter) {
					targetMeshFilter = targetModelTransform.gameObject.AddComponent<MeshFilter>();
				}
				
				if(!targetMeshRenderer) {
					targetMeshRenderer = targetModelTransform.gameObject.AddComponent<MeshRenderer>();
					targetMeshRenderer.useLightProbes = true;
				}
				
				// Shared references are assigned rather than copies, so the target draws the
				// prefab's own mesh and materials.
				targetMeshFilter.sharedMesh = prefabMeshFilter.sharedMesh;
				targetMeshRenderer.sharedMaterials = prefabMeshRenderer.sharedMaterials;
				
				targetMeshRenderer.enabled = true;
			}
			
		}
		
		// Replace model objects not specified as materials only.
		protected static void ReplaceSkinnedMesh(GameObject baseObject, SkinnedMeshRenderer prefabMeshRenderer, int asLod) {
			if(!prefabMeshRenderer) { return; }
			
			string targetModelName = prefabMeshRenderer.gameObject.name;
			
			if(asLod > 0) {
				targetModelName = targetModelName + "_lod" + asLod;
			}
			
			Transform targetModelTransform = Utils.FindTransform(baseObject.transform, targetModelName);
			
			if(targetModelTransform) {
				
				SkinnedMeshRenderer targetSkinnedMeshRenderer = targetModelTransform.GetComponent<SkinnedMeshRenderer>();
				
				// Bones are wired only when the component is created here; an existing renderer
				// keeps its bones, so the new mesh must fit that bone layout.
				if(!targetSkinnedMeshRenderer) {
					targetSkinnedMeshRenderer = targetModelTransform.gameObject.AddComponent<SkinnedMeshRenderer>();
					
					targetSkinnedMeshRenderer.rootBone = Utils.FindTransform(baseObject.transform, prefabMeshRenderer.rootBone.name);
					
					Transform[] boneTransforms = new Transform[prefabMeshRenderer.bones.Length];
					
					// Bone order follows the prefab, so the prefab mesh's bone weights still point
					// to the matching slots; names not found in the base give null entries.
					for(int boneIndex = 0; boneIndex < prefabMeshRenderer.bones.Length; boneIndex++) {
						boneTransforms[boneIndex] = Utils.FindTransform(baseObject.transform, prefabMeshRenderer.bones[boneIndex].name);
					}
					
					targetSkinnedMeshRenderer.bones = boneTransforms;
				}
				
				targetSkinnedMeshRenderer.sharedMesh = prefabMeshRenderer.sharedMesh;
				targetSkinnedMeshRenderer.sharedMaterials = prefabMeshRenderer.sharedMaterials;
			}
		}
		
		/// <summary>
		/// Dummy names get no LOD suffix; if no object of that name exists, one is created under
		/// the base object that has the same name as the prefab dummy's parent, and if that parent
		/// is missing too nothing happens.
		/// </summary>
		protected static void ReplaceDummy(GameObject baseObject, Transform prefabDummyTransform) {
			if(!prefabDummyTransform) { return; }
			
			string targetModelName = prefabDummyTransform.gameObject.name;
			
			Transform targetModelTransform = Utils.FindTransform(baseObject.transform, targetModelName);
			
			if(!targetModelTransform) {
				if(prefabDummyTransform.parent) {
					Transform parentTransformOnBase = Utils.FindTransform(baseObject.transform, prefabDummyTransform.parent.name);
					if(parentTransformOnBase) {
						GameObject newModelGameObject = new GameObject(targetModelName);
						targetModelTransform = newModelGameObject.transform;
						targetModelTransform.parent = parentTransformOnBase;
					}
				}
			}
			
			// Only the local transform is copied, so the dummy sits relative to its parent on the
			// base as it did on the prefab.
			if(targetModelTransform) {
				targetModelTransform.localPosition = prefabDummyTransform.localPosition;
				targetModelTransform.localRotation = prefabDummyTransform.localRotation;
				targetModelTransform.localScale = prefabDummyTransform.localScale;
			}
		}
		
		#region Skinned Preparation Stuff

		protected static void CopyArrayToList<T>(LinkedList<T> list, T[] array) {
			for(int i = 0; i < array.Length; i++) {
				list.AddLast(array[i]);
			}
		}
		
		protected static T[] ListToArray<T>(LinkedList<T> list) {
			T[] array = new T[list.Count];
			list.CopyTo(array, 0);
			return array;
		}
		
		/// <summary>
		/// Compaunds renderers into skinned mesh renderer, can change materials and transform values.
		/// </summary>
		/// <returns><c>true</c>, if renderers to skinned mesh was compaunded, <c>false</c> otherwise.</returns>
		/// <param name="objectForCompound">Object for compound.</param>
		/// <param name="targetObject">Target object.</param>
		/// <param name="targetSkinnedMeshObjName">Target skinned mesh object name.</param>
		/// <param name="targetSkinnedMeshRootBoneName">Target skinned mesh root bone name.</param>
		protected static bool CompaundRenderersToSkinnedMesh(GameObject objectForCompound, GameObject targetObject, string targetSkinnedMeshObjName, string targetSkinnedMeshRootBoneName) {
			
			Material skinnedMaterial = null;
			
			MeshRenderer[] meshRenderers = objectForCompound.GetComponentsInChildren<MeshRenderer>();
			Transform targetTransform = targetObject.transform;

			// The method returns false with no change when there are no renderers, no root bone or
			// no target object; otherwise a skinned renderer is added if missing.
			if(meshRenderers.Length <= 0) {
				return false;
			}
			
			Transform rootTransform = Utils.FindTransform(targetTransform, targetSkinnedMeshRootBoneName);
			if(rootTransform == null) {
				return false;
			}
			
			Transform skinnedMeshTransform = Utils.FindTransform(targetTransform, targetSkinnedMeshObjName);
			if(skinnedMeshTransform == null) {
				return false;
			}
			
			SkinnedMeshRenderer skinnedRenderer = skinnedMeshTransform.GetComponent<SkinnedMeshRenderer>();
			
			if(skinnedRenderer == null) {
				skinnedRenderer = skinnedMeshTransform.gameObject.AddComponent<SkinnedMeshRenderer>();
			}
			
			skinnedMaterial = meshRenderers[0].sharedMaterial;
			
			LinkedList<Vector3> verticesList = new LinkedList<Vector3>();
			LinkedList<Vector3> normalsList = new LinkedList<Vector3>();
			LinkedList<Vector2> uvList = new LinkedList<Vector2>();
			LinkedList<Vector2> uv2List = new LinkedList<Vector2>();
			LinkedList<int> triangleList = new LinkedList<int>();
			LinkedList<BoneWeight> boneWeightsList = new LinkedList<BoneWeight>();
			LinkedList<Matrix4x4> bindPosesList = new LinkedList<Matrix4x4>();
			LinkedList<Transform> bonesList = new LinkedList<Transform>();

			int indexOffset = 0;
			int currentBoneIndex = 0;
			
			// Each renderer that has a mesh and a same-named transform under the target becomes
			// one bone; the others are skipped without using a bone index.
			for(int i = 0; i < meshRenderers.Length; i++) {
	
				MeshRenderer mr = meshRenderers[i];
				
				MeshFilter mf = mr.GetComponent<MeshFilter>();
				if(mf == null) { continue; }
				
				Mesh mesh = mf.sharedMesh;
				if(mesh == null) { continue; }
				
				Transform bone = Utils.FindTransform(targetTransform, mr.name);
				
				if(bone == null) { continue; }
				
				Vector3[] vertices = mesh.vertices;
				int[] triangles = mesh.triangles;
				
				CopyArrayToList(verticesList, vertices);
				CopyArrayToList(normalsList, mesh.normals);
				CopyArrayToList(uvList, mesh.uv);
				CopyArrayToList(uv2List, mesh.uv2);
				
				// Every vertex is weighted fully to the bone of its own renderer, so each part
				// moves rigidly with that transform.
				for(int j = 0; j < vertices.Length; j++) {
					BoneWeight bw = new BoneWeight();
					
					bw.boneIndex0 = currentBoneIndex;
					bw.weight0 = 1;
					
					bw.boneIndex3 = bw.boneIndex2 = bw.boneIndex1 = 0;
					bw.weight3 = bw.weight2 = bw.weight1 = 0;
					
					boneWeightsList.AddLast(bw);
				}
				
				// Triangle indices are shifted by the vertices already gathered; if the first mesh
				// has 24 vertices, index 0 of the second mesh becomes 24.
				for(int j = 0; j < triangles.Length; j++) {
					triangleList.AddLast(triangles[j] + indexOffset);
				}
				
				indexOffset = verticesList.Count;
				
				// An identity bind pose takes the vertices as they are, in the local space of
				// their bone.
				Matrix4x4 inverseMatrix = Matrix4x4.identity;
				
				bindPosesList.AddLast(inverseMatrix);
				bonesList.AddLast(bone);
				
				currentBoneIndex++;
			}

			Mesh skinnedMesh = new Mesh();
			
			// Copying lists to the mesh
			skinnedMesh.vertices = ListToArray<Vector3>(verticesList);
			skinnedMesh.normals = ListToArray<Vector3>(normalsList);
			skinnedMesh.uv = ListToArray<Vector2>(uvList);
			skinnedMesh.uv2 = ListToArray<Vector2>(uv2List);
			skinnedMesh.triangles = ListToArray<int>(triangleList);
			skinnedMesh.bindposes = ListToArray<Matrix4x4>(bindPosesList);
			skinnedMesh.boneWeights = ListToArray<BoneWeight>(boneWeightsList);
			skinnedMesh.RecalculateBounds();
			
			skinnedRenderer.sharedMesh = skinnedMesh;
			skinnedRenderer.rootBone = rootTransform;
			skinnedRenderer.bones = ListToArray<Transform>(bonesList);
			// The first renderer's material is used for the whole merged mesh.
			skinnedRenderer.sharedMaterial = meshRenderers[0].sharedMaterial;
			skinnedRenderer.localBounds = skinnedMesh.bounds;
			// One bone per vertex matches the single-weight layout built above.
			skinnedRenderer.quality = SkinQuality.Bone1;
			skinnedRenderer.useLightProbes = true;
			skinnedRenderer.enabled = true;
			
			return true;
		}
		#endregion
	}
	
}
