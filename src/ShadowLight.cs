using UnityEngine;

/// <summary>
/// An augmentation to a Light directional light source that allows the generation
/// of "depth" information to be written to a texture.
/// </summary>
/// <remarks>
/// Currently, only Directional lights are supported by this script.  However,
/// there's nothing stopping Spot lights from being supported.
/// This class assumes that only one of these will be active at a time.  It
/// writes some values as global shader properties.  If multiple instances of
/// this script are active at a time, their results will be in contention.  The
/// script will only pick one.
/// </remarks>
[RequireComponent(typeof(Light))]
[ExecuteInEditMode]
public class ShadowLight : MonoBehaviour
{
	public Shader shadowMapShader;
	
	// the global shader property names this script will set
	public string shadowReplacementTag = "ShadowMap";
	public string shadowDepthBiasName = "_GlobalShadowDepthBias";
	public string shadowColorAndStrengthName = "_GlobalShadowColorAndStrength";
	public string shadowMapName = "_GlobalShadowMap";
	public string shadowMatrixName = "_GlobalShadowMatrix";
	
	[SerializeField] int m_ShadowMapSize = 512;
	[SerializeField] Transform m_POI;				// point-of-interest for where to point light
	[SerializeField] float m_ShadowDistance = 300f;
	[SerializeField] float m_ShadowSize = 100f;		// in meters, the size of the shadow region projected to ground
	[SerializeField] Color m_ShadowColor = Color.black; // the color of the shadow
	[SerializeField] float m_ShadowStrength = 1f;	// the Shadow strength
	[SerializeField] float m_ShadowDepthBias = 0.01f;
	[SerializeField] LayerMask m_CullingMask = ~0;	// the layers that cast shadows
	
	[SerializeField] float m_ShadowCameraDepth = -10f;
	
	/// <summary>
	/// One texture is shared by all instances, yet any single instance's OnDestroy frees it; the
	/// next SetDummyShadowMapTexture call recreates it.
	/// </summary>
	static Texture2D WHITE_TEXTURE = null;
	/// <summary>
	/// The map is cleared to white, which also fills the dummy texture, so "no shadow" reads the
	/// same from both.
	/// </summary>
	static readonly Color CLEAR_COLOR = new Color(1, 1, 1, 1);
	
	
	bool m_HavePOI;
	Light m_Light;
	Transform m_Transform;
	Transform m_ShadowCameraTransform;
	Camera m_ShadowCamera;
	RenderTexture m_ShadowMap;
	bool m_HasStarted;
	
	
	/// <summary>
	/// Sets the shadow map resolution.
	/// </summary>
	/// <remarks>
	/// Resolutions on the order of 256 or 128 are starting to produce noticeably
	/// low resolution shadows.  Don't be surprised if upping your shadow map
	/// resolution is the solution to your low resolution shadows.
	/// </remarks>
	public int shadowMapSize
	{
		get
		{
			return this.m_ShadowMapSize;
		}
		set
		{
			if( m_ShadowMapSize != value )
			{
				m_ShadowMapSize = value;
				
				// only create the shadow map if it was already being shadowed
				if( null != m_ShadowCamera )
				{
					CreateShadowMap();
				}
			}
		}
	}
	
	public Transform pointOfInterest
	{
		get
		{
			return m_POI;
		}
		set
		{
			if( m_POI != value )
			{
				m_POI = value;
				// Cached so LateUpdate does not have to compare the Unity object with null every
				// frame.
				m_HavePOI = null != m_POI;
			}
		}
	}
	
	public float shadowDistance
	{
		get
		{
			return m_ShadowDistance;
		}
		set
		{
			if( m_ShadowDistance != value )
			{
				m_ShadowDistance = value;
				
				if( null != m_ShadowCamera )
				{
					// The near plane is kept at 1/1000 of the far distance, e.g. 0.3 for the
					// default 300.
					m_ShadowCamera.nearClipPlane = m_ShadowDistance * 0.001f;
					m_ShadowCamera.farClipPlane = m_ShadowDistance;
				}
			}
		}
	}
	
	public float shadowSize
	{
		get
		{
			return m_ShadowSize;
		}
		set
		{
			if( m_ShadowSize != value )
			{
				m_ShadowSize = value;
				
				if( null != m_ShadowCamera )
				{
					m_ShadowCamera.orthographicSize = m_ShadowSize;
				}
			}
		}
	}
	
	public Color shadowColor
	{
		get
		{
			return m_ShadowColor;
		}
		set
		{
			if( m_ShadowColor != value )
			{
				m_ShadowColor = value;
				UpdateShadowColor();
			}
		}
	}
	
	public float shadowStrength
	{
		get
		{
			return m_ShadowStrength;
		}
		set
		{
			if( m_ShadowStrength != value )
			{
				m_ShadowStrength = value;
				UpdateShadowColor();
			}
		}
	}
	
	public float shadowDepthBias
	{
		get
		{
			return m_ShadowDepthBias;
		}
		set
		{
			if( value != m_ShadowDepthBias )
			{
				m_ShadowDepthBias = value;
				Shader.SetGlobalFloat( shadowDepthBiasName, m_ShadowDepthBias );
			}
		}
	}
	
	public LayerMask cullingMask
	{
		get
		{
			return m_CullingMask;
		}
		set
		{
			if( m_CullingMask != value )
			{
				m_CullingMask = value;
				
				if( null != m_ShadowCamera )
				{
					m_ShadowCamera.cullingMask = m_CullingMask;
				}
			}
		}
	}
	
	public float shadowCameraDepth
	{
		get
		{
			return m_ShadowCameraDepth;
		}
		set
		{
			if( m_ShadowCameraDepth != value )
			{
				m_ShadowCameraDepth = value;
				
				if( null != m_ShadowCamera )
				{
					m_ShadowCamera.depth = m_ShadowCameraDepth;
				}
			}
		}
	}
	
	public RenderTexture shadowMap { get { return m_ShadowMap; } }
	
#region MONO_BEHAVIOUR ===================================================
	void Awake()
	{
		// Start has not yet run, so pause handling does nothing until the object has fully
		// started.
		m_HasStarted = false;	// in case we get disabled/enabled
		m_Light = light;
		m_Transform = transform;
		
		if( null == shadowMapShader )
		{
			shadowMapShader = Shader.Find("TALLALOR/Shadow/ShadowMap");
		}
		
	}
	
	void Start()
	{
		m_HasStarted = true;
	}

	void OnDestroy()
	{
		if( null != WHITE_TEXTURE )
		{
			DestroyImmediate(WHITE_TEXTURE);
			WHITE_TEXTURE = null;
		}
	}
	
	void OnApplicationPause( bool pause )
	{
		if( m_HasStarted && enabled )
		{
			if( null != m_ShadowMap )
			{
				DestroyShadowMap();
			}

			// On pause the map is released; on resume it is built again at the current size.
			if( !pause )
			{
				CreateShadowMap();
			}
		}
	}
	
	void SetDummyShadowMapTexture()
	{
		if( null == WHITE_TEXTURE )
		{
			WHITE_TEXTURE = new Texture2D(1,1,TextureFormat.ARGB32,false);
			WHITE_TEXTURE.name = GetType() + " WHITE_TEXTURE";
			WHITE_TEXTURE.hideFlags = HideFlags.HideAndDontSave;
			WHITE_TEXTURE.SetPixel(0,0,Color.white);
			WHITE_TEXTURE.Apply(false);
		}
		
		Shader.SetGlobalTexture( shadowMapName, WHITE_TEXTURE );
	}
	
	void CreateShadowMap()
	{
		if( null != m_ShadowMap )
		{
			// The map is square, so checking the width is enough to detect a size change.
			if( m_ShadowMap.width == m_ShadowMapSize )
			{
				return;
			}

			DestroyShadowMap();
		}

		// This local hides the shadowMapName field; the global property below is set through
		// this.shadowMapName.
		string shadowMapName = name + "[" + GetInstanceID() + "] " + GetType() + " Shadowmap";	
		m_ShadowMap = new RenderTexture( m_ShadowMapSize, m_ShadowMapSize, 16, RenderTextureFormat.ARGB32 );
		m_ShadowMap.name = shadowMapName;
		m_ShadowMap.hideFlags = HideFlags.HideAndDontSave;
		m_ShadowMap.filterMode = FilterMode.Bilinear;
		m_ShadowMap.wrapMode = TextureWrapMode.Clamp;
		m_ShadowMap.useMipMap = false;
		
		if( !m_ShadowMap.Create() )
		{
			// Wow...that failed.  Try again with defaults
			m_ShadowMap = new RenderTexture( m_ShadowMapSize, m_ShadowMapSize, 16 );
			m_ShadowMap.name = shadowMapName;
			m_ShadowMap.hideFlags = HideFlags.HideAndDontSave;
			m_ShadowMap.filterMode = FilterMode.Bilinear;
			m_ShadowMap.wrapMode = TextureWrapMode.Clamp;
			m_ShadowMap.useMipMap = false;
			if( !m_ShadowMap.Create() )
			{
				enabled = false;
				Debug.LogError( GetType()+"["+name+"]: Failed to create shadowmap." );
				return;
			}
		}
		
		m_ShadowCamera.targetTexture = m_ShadowMap;
		Shader.SetGlobalTexture( this.shadowMapName, m_ShadowMap );
		
		// A one pixel border stays outside the viewport, so the Update clear leaves the edges
		// white and clamped sampling beyond the map reads as unshadowed.
		m_ShadowCamera.pixelRect = new Rect( 1, 1, m_ShadowMapSize - 2, m_ShadowMapSize - 2 );
		
		// Seems the Adreno (TM) 225 GPU can't do shadows without artififcating.  Disable the script if it's being used.
		if( SystemInfo.graphicsDeviceName.IndexOf("Adreno (TM) 225") != -1 )
		{
			enabled = false;
		}
	}
	
	void DestroyShadowMap()
	{
		if( RenderTexture.active == m_ShadowMap )
		{
			RenderTexture.active = null;
		}
		DestroyImmediate(m_ShadowMap);
		m_ShadowMap = null;
		// After the map is destroyed, shaders still get a valid white texture under the global
		// name.
		SetDummyShadowMapTexture();
	}
	
	void OnEnable()
	{
		if( m_Light.type != LightType.Directional )
		{
			enabled = false;
			SetDummyShadowMapTexture();
			Debug.LogError( GetType()+"["+name+"]: only directional lights are supported." );
			return;
		}
		
		GameObject shadowCameraGO = new GameObject( name+"["+GetInstanceID()+"] "+GetType()+" Camera", typeof(Camera) );
		shadowCameraGO.hideFlags = HideFlags.HideAndDontSave;
		
		m_ShadowCameraTransform = shadowCameraGO.transform;
		m_ShadowCamera = shadowCameraGO.camera;
		m_ShadowCamera.orthographic = true;
		m_ShadowCamera.aspect = 1.0f;
		// The camera never clears by itself; Update clears the map each frame before rendering.
		m_ShadowCamera.clearFlags = CameraClearFlags.Nothing;
		
		UpdateSerializedProperties();
	}

	void OnDisable()
	{
		if( null != m_ShadowCamera )
		{
			DestroyImmediate( m_ShadowCamera.gameObject );
			m_ShadowCamera = null;
		}
		
		if( null != m_ShadowMap )
		{
			DestroyShadowMap();
		}
	}
	
	void Update()
	{
		// Leaves the shadow map as the active render target after the clear.
		RenderTexture.active = m_ShadowMap;
		GL.Viewport( new Rect(0,0,m_ShadowMapSize,m_ShadowMapSize) );
		GL.Clear( true, true, CLEAR_COLOR );
	}
	
	void LateUpdate()
	{
		if( m_HavePOI )
		{
			// Because this method is directional-light specific, we can be clever.  We don't need to place the
			// shadow camera behind the target.  We only need to place the shadow camera so that it's contained
			// within a plane that includes the ShadowLight's up and right and irrespective of forward vectors.
			// We just need to place the shadow camera far enough behind so it's far-plane includes the POI.
			
			// By placing the Shadow Camera behind the POI by the distance to our actual position (traveled along our forward), we should
			// ensure we're behind that POI for all view rotations.
			Vector3 poiPos = m_POI.position;			// point-o-interest
			Vector3 lightPos = m_Transform.position;	// light position
			Vector3 lightFwdVec = m_Transform.forward;	// fwd vector of light
			// This is the POI's depth along the light direction minus the light's depth.
			// Subtracting sep moves the camera sideways so it lines up with the POI while keeping
			// the light's own depth along forward.
			float lightDist = Vector3.Dot(poiPos,lightFwdVec) - Vector3.Dot(lightPos,lightFwdVec);
			Vector3 sep = lightPos + lightDist * lightFwdVec - poiPos;
			m_ShadowCameraTransform.position = m_Transform.position - sep;
		}
		else
		{
			m_ShadowCameraTransform.position = m_Transform.position;
		}
		m_ShadowCameraTransform.rotation = m_Transform.rotation;
		m_ShadowCameraTransform.localScale = m_Transform.localScale;
		Shader.SetGlobalMatrix( shadowMatrixName, m_ShadowCamera.projectionMatrix * m_ShadowCamera.worldToCameraMatrix );
	}
	
	void UpdateShadowColor()
	{
		Color sc;
		sc.r = m_ShadowColor.r * m_ShadowStrength;
		sc.g = m_ShadowColor.g * m_ShadowStrength;
		sc.b = m_ShadowColor.b * m_ShadowStrength;
		// Alpha is the inverse of strength: strength 1 gives 0, strength 0.25 gives 0.75.
		sc.a = 1f - m_ShadowStrength;	// when the renderTarget is off, the leaves must be shadowed by this amount
		Shader.SetGlobalColor( shadowColorAndStrengthName, sc );
	}
	
	public void UpdateSerializedProperties()
	{
		m_HavePOI = null != m_POI;

		Shader.SetGlobalFloat( shadowDepthBiasName, m_ShadowDepthBias );
		UpdateShadowColor();
		
		if( null != m_ShadowCamera )
		{
			m_ShadowCamera.SetReplacementShader(shadowMapShader, shadowReplacementTag);
			
			m_ShadowCamera.nearClipPlane = m_ShadowDistance * 0.001f;
			m_ShadowCamera.farClipPlane = m_ShadowDistance;
			m_ShadowCamera.orthographicSize = m_ShadowSize;
			m_ShadowCamera.cullingMask = m_CullingMask;
			m_ShadowCamera.depth = m_ShadowCameraDepth;
			m_ShadowCamera.clearFlags = CameraClearFlags.Nothing;
			
			// CreateShadowMap can disable the component or fail; the global texture is then set to
			// whatever map exists, possibly null.
			CreateShadowMap();
			Shader.SetGlobalTexture( shadowMapName, m_ShadowMap );

			// Called directly so the camera pose and the global matrix are correct before the
			// first frame renders.
			LateUpdate();
		}
	}
#endregion	// MONO_BEHAVIOUR
}
