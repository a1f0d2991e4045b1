using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("TALLALOR/Reflections/Mirror Reflection")]
public class MirrorReflection : SlavedOffscreenCamera
{
	public Transform reflectionPlane;

	private Renderer m_Renderer;

	/// <summary>
	/// Static on purpose: it blocks every mirror, not just this one, while a reflection render is
	/// running, so mirrors cannot render inside one another.
	/// </summary>
	private static bool s_InsideRendering = false;
	
	override protected void Awake()
	{
		base.Awake();
		
		m_Renderer = renderer;
	}
		
	// This is called when it's known that the object will be rendered by some
	// camera. We render reflections and do other updates here.
	public void OnWillRenderObject()
	{
		if( !enabled || null == m_Renderer || null == m_Renderer.sharedMaterial || !m_Renderer.enabled )
			return;
		
		Camera cam = Camera.current;
		if( null == cam )
			return;
		
		// Safeguard from recursive reflections.		
		if( s_InsideRendering )
			return;
		s_InsideRendering = true;

		SlaveCamera reflectionCamera;
		UpdateCameraModes( cam, out reflectionCamera );
		
		Transform masterTransform = cam.transform;
		if( null == masterTransform )
		{
			Debug.LogError("MirrorReflection.MirrorReflection: masterTransform has been GCed!");
			// Every early return after the flag is set must clear it again, or all mirrors stop
			// rendering.
			s_InsideRendering = false;
			return;
		}
		Transform planeTransform = reflectionPlane ? reflectionPlane : CachedTransform;
		
		// Reflect camera around reflection plane
		Vector3 pNeb = planeTransform.position;
		Vector3 nHat = planeTransform.up;
		
		Vector3 masterPos = masterTransform.position;
		// Point reflection across the plane: distance d = dot(p - plane, n); moving 2d back along
		// n gives the mirror image, e.g. 3 units above the plane becomes 3 below.
		Vector3 reflectionPos = masterPos - 2 * Vector3.Dot(masterPos-pNeb, nHat) * nHat;
		reflectionCamera.transform.position = reflectionPos;
		
		Vector3 masterLook = masterTransform.forward;
		Vector3 masterUp = masterTransform.up;
		// Directions are reflected without the plane offset, because only positions need
		// translating.
		masterLook = -2 * Vector3.Dot(masterLook, nHat) * nHat + masterLook;
		masterUp = -2 * Vector3.Dot(masterUp,nHat) * nHat + masterUp;

		reflectionCamera.transform.LookAt( reflectionPos+masterLook, masterUp );

		// Setup oblique projection matrix so that near plane is our reflection
		// plane. This way we clip everything below/above it for free.
		ObliqueNearClip( cam, planeTransform, 0.0f );
		
		reflectionCamera.camera.Render();
		
		Material[] materials = renderer.sharedMaterials;
		for( int i = 0; i < materials.Length; ++i )
		{
			// Every shared material gets the texture, so other renderers using the same materials
			// see it too.
			materials[i].SetTexture("_ReflectTex", reflectionCamera.texture);
		}
		
		s_InsideRendering = false;
	}
}
