/*
 * Applies per-object motion blur as a camera image effect. Objects join a static registry shared
 * by every instance, and each frame OnRenderImage renders a velocity buffer through a hidden,
 * disabled camera with a replacement shader. It brackets that render with PreMotionRender and
 * PostMotionRender calls on each registered object, handing them the previous frame's view
 * matrices. It then blits the source through the blur material, which reads the buffer as
 * _Velocity. OnEnable must run first because it creates the material and velocity camera, and
 * OnDisable destroys them along with the buffer.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("TALLALOR/Motion Blur/Velocity Buffer Motion Blur")]
public class VelocityFieldMotionBlur : MonoBehaviour
{
	/// <summary>
	/// Created lazily on the first registration; while it is null or empty, OnRenderImage copies
	/// the source straight to the destination.
	/// </summary>
	static ObjectRegistry<CaptureObjectVelocityField> g_BlurredObjects;

	public Shader blurShader;
	
	static Shader g_VelocityCaptureShader = null;
	public static Shader VelocityCaptureShader
	{
		get
		{
			if( null == g_VelocityCaptureShader )
			{
				g_VelocityCaptureShader = Shader.Find("TALLALOR/Motion Blur/Capture Object Velocity Field");
			}
			return g_VelocityCaptureShader;
		}
	}
	
	public float blurScale = 1f;
	public bool blurEqualSampleWeighting = true;
	public bool velocityPerspectiveCorrection = false;
	public int velocityBufferScale = 1;
	public bool stretchBlurredGeometry = true;
	public bool debugVelocityBuffer = false;
	
	bool m_FirstTime = true;
	
	bool m_LastBlurEqualSampleWeighting;
	bool m_LastVelocityPerspectiveCorrection;
	bool m_LastStretchBlurredGeometry;

	Camera m_Camera;
	Camera m_VelocityCamera;
	Material m_Material;
	RenderTexture m_VelocityField;
	
	Matrix4x4 m_View, m_ViewProjection;
	Matrix4x4 m_PrevView, m_PrevViewProjection;
	
	public static void RegisterObject( CaptureObjectVelocityField obj )
	{
		if( null == g_BlurredObjects )
		{
			g_BlurredObjects = new ObjectRegistry<CaptureObjectVelocityField>();
		}
		g_BlurredObjects.Add(obj);
	}

	public static void DeregisterObject( CaptureObjectVelocityField obj )
	{
		if( null != g_BlurredObjects )
		{
			g_BlurredObjects.Remove(obj);
		}
	}
	
	/// <summary>
	/// Makes the next rendered frame reuse its own matrices as the previous ones, so camera
	/// movement contributes no velocity on that frame.
	/// </summary>
	public void Reset()
	{
		m_FirstTime = true;
	}

	void Awake()
	{
		if( null == blurShader )
		{
			blurShader = Shader.Find("TALLALOR/Motion Blur/Velocity Field Motion Blur");
		}
		
		m_Camera = camera;
	}

	void OnEnable()
	{
		if( null == blurShader )
		{
			enabled = false;
			return;
		}
		
		m_Material = new Material(blurShader);
		
		GameObject velCamObj = new GameObject( name+"__Velocity Camera__", typeof(Camera) );
		velCamObj.hideFlags = HideFlags.HideAndDontSave;
		m_VelocityCamera = velCamObj.camera;
		m_VelocityCamera.enabled = false;
		
		// Storing the opposite values forces OnRenderImage to set all three global keyword pairs
		// on the first frame after enabling, whatever the settings are.
		m_LastBlurEqualSampleWeighting = !blurEqualSampleWeighting;
		m_LastVelocityPerspectiveCorrection = !velocityPerspectiveCorrection;
		m_LastStretchBlurredGeometry = !stretchBlurredGeometry;
	}
	
	void OnDisable()
	{
		if( null != m_Material )
		{
			DestroyImmediate( m_Material );
			m_Material = null;
		}

		if( null != m_VelocityCamera )
		{
			DestroyImmediate( m_VelocityCamera.gameObject );
			m_VelocityCamera = null;
		}
		
		if( null != m_VelocityField )
		{
			if( RenderTexture.active == m_VelocityField )
			{
				RenderTexture.active = null;
			}
			DestroyImmediate( m_VelocityField );
			m_VelocityField = null;
		}
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		int nBlurred = 0;
		if( null == g_BlurredObjects || 0 == (nBlurred = g_BlurredObjects.Size) )
		{
			Graphics.Blit( source, destination );
			return;
		}
		
		// Clamped to the range 1 to 4. For example, a 1920 by 1080 source at scale 2 gives a 960
		// by 540 velocity buffer.
		if( velocityBufferScale < 1 )
			velocityBufferScale = 1;
		else if( velocityBufferScale > 4 )
			velocityBufferScale = 4;

		// The buffer is rebuilt only when the width differs, and _Velocity is rebound because the
		// material must point at the new texture.
		if( null == m_VelocityField || source.width/velocityBufferScale != m_VelocityField.width )
		{
			if( null != m_VelocityField )
				DestroyImmediate( m_VelocityField );
						
			m_VelocityField = new RenderTexture( source.width/velocityBufferScale, source.height/velocityBufferScale, 16, RenderTextureFormat.ARGB32 );
			m_VelocityField.filterMode = FilterMode.Bilinear;
			m_Material.SetTexture( "_Velocity", m_VelocityField );
		}

		// Keywords are global, so they are switched only when a setting changes, and the opposite
		// keyword of each pair is always disabled.
		if( blurEqualSampleWeighting != m_LastBlurEqualSampleWeighting )
		{
			if( blurEqualSampleWeighting )
			{
				Shader.EnableKeyword( "MOTION_BLUR_EQUAL_WEIGHTING_ON" );
				Shader.DisableKeyword( "MOTION_BLUR_EQUAL_WEIGHTING_OFF" );
			}
			else
			{
				Shader.EnableKeyword( "MOTION_BLUR_EQUAL_WEIGHTING_OFF" );
				Shader.DisableKeyword( "MOTION_BLUR_EQUAL_WEIGHTING_ON" );
			}
			m_LastBlurEqualSampleWeighting = blurEqualSampleWeighting;
		}

		if( velocityPerspectiveCorrection != m_LastVelocityPerspectiveCorrection )
		{
			if( velocityPerspectiveCorrection )
			{
				Shader.EnableKeyword( "MOTION_BLUR_PERSPECTIVE_CORRECT_VELOCITY_ON" );
				Shader.DisableKeyword( "MOTION_BLUR_PERSPECTIVE_CORRECT_VELOCITY_OFF" );
			}
			else
			{
				Shader.EnableKeyword( "MOTION_BLUR_PERSPECTIVE_CORRECT_VELOCITY_OFF" );
				Shader.DisableKeyword( "MOTION_BLUR_PERSPECTIVE_CORRECT_VELOCITY_ON" );
			}
			m_LastVelocityPerspectiveCorrection = velocityPerspectiveCorrection;
		}

		if( stretchBlurredGeometry != m_LastStretchBlurredGeometry )
		{
			if( stretchBlurredGeometry )
			{
				Shader.EnableKeyword( "MOTION_BLUR_STRETCH_GEOMETRY_ON" );
				Shader.DisableKeyword( "MOTION_BLUR_STRETCH_GEOMETRY_OFF" );
			}
			else
			{
				Shader.EnableKeyword( "MOTION_BLUR_STRETCH_GEOMETRY_OFF" );
				Shader.DisableKeyword( "MOTION_BLUR_STRETCH_GEOMETRY_ON" );
			}
			m_LastStretchBlurredGeometry = stretchBlurredGeometry;
		}

		// build model-view-projection matrix with the right depth
		if( m_FirstTime )
		{
			// On the first frame the previous matrices equal the current ones, so the objects see
			// no camera motion instead of a difference from unset matrices.
			m_View = m_Camera.worldToCameraMatrix;
			m_ViewProjection = GL.GetGPUProjectionMatrix(m_Camera.projectionMatrix,true) * m_View;
			m_PrevView = m_View;
			m_PrevViewProjection = m_ViewProjection;
			m_FirstTime = false;
		}
		else
		{
			// The current matrices move into the previous slots before they are refreshed, so the
			// objects receive last frame's view and view-projection.
			m_PrevView = m_View;
			m_PrevViewProjection = m_ViewProjection;

			m_View = m_Camera.worldToCameraMatrix;
			m_ViewProjection = GL.GetGPUProjectionMatrix(m_Camera.projectionMatrix,true) * m_View;
		}

		int i;
		for( i = 0; i < nBlurred; ++i )
		{
			g_BlurredObjects[i].PreMotionRender(ref m_PrevView, ref m_PrevViewProjection);
		}

		// Copying the main camera makes the velocity render match its view, culling and
		// projection; only the background and target differ.
		m_VelocityCamera.CopyFrom(m_Camera);
		m_VelocityCamera.backgroundColor = new Color(0.498039216f,0.5f,0.498039216f,0.5f);	// 0.5 is linear neutral, it becomes 0.488 after gamma correction.  We add 0.01 to prevent round off.
		m_VelocityCamera.targetTexture = m_VelocityField;
		m_VelocityCamera.RenderWithShader( VelocityCaptureShader, "RenderType" );
		m_VelocityCamera.targetTexture = null;

		for( i = 0; i < nBlurred; ++i )
		{
			g_BlurredObjects[i].PostMotionRender();
		}
		
		// The debug path shows the raw velocity buffer in place of the blurred image.
		if( debugVelocityBuffer )
		{
			Graphics.Blit( m_VelocityField, destination );
		}
		else
		{
			// Set on every frame so that edits to blurScale take effect at once.
			m_Material.SetFloat("_BlurScale",blurScale);
		
			Graphics.Blit( source, destination, m_Material );
		}
	}
}
