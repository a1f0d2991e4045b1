/*
 * Draws a full-screen colored quad on a camera's own GameObject and animates its alpha to fade the
 * view in or out. The constructor builds the renderer, material and quad mesh once. Fade arms a
 * time-based interpolation that DoUpdate advances each frame, while SetFadeAlpha jumps straight to
 * a value and RemoveFade hides the quad. SetBaseColor supplies the RGB used by later color
 * updates, and each fade stores one finish callback, which is cleared before it is invoked.
 */
using UnityEngine;

public class CameraEffects
{
	
	
	//class for camera effects
	Camera _ownCamera;
	float _ownCamWidth;
	float _ownCamHeight;
	
	
	float _fadeFromAlpha;
	float _fadeToAlpha;
	float _fadeCurrentAlpha;
	float _fadeDuration;
	float _fadeTime;
	
	bool _fadeInProgress;
	
	MeshRenderer _fadeMeshRenderer;
	MeshFilter _fadeMeshFilter;
	
	Color _fadeBaseColor = Color.black;
	Color _fadeCurrentColor = Color.black;
	
	bool _fadeClamp;
	
	System.Action _onFadeFinishAction;
	
	public CameraEffects(Camera uiCamera, float camWidth, float camHeight)
	{
		_ownCamera = uiCamera;	
		_ownCamWidth = camWidth;
		_ownCamHeight = camHeight;
	
		CreateFader();
		
	}
	
	public void DoUpdate()
	{
		UpdateFade();
	}
	
	void CreateFader()
	{
		_fadeCurrentColor = new Color(0,0,0,0);
		
		var goMesh = _ownCamera.gameObject;
		
		_fadeMeshRenderer = goMesh.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		
		if(_fadeMeshRenderer==null) 
		{
		
			_fadeMeshRenderer = goMesh.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
			
			_fadeMeshRenderer.receiveShadows =false;
			_fadeMeshRenderer.castShadows =false;
		}
		
		_fadeMeshRenderer.material = Object.Instantiate( new Material(Shader.Find("SR/UI/JustColor")) ) as Material;
		_fadeMeshRenderer.sharedMaterial.SetColor("_Color",_fadeCurrentColor);

		// The quad stays hidden until a fade or SetFadeAlpha makes it visible; the starting color
		// is fully transparent black.
		_fadeMeshRenderer.enabled = false;
		
		_fadeMeshFilter = _ownCamera.gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter;
		
		if(null == _fadeMeshFilter)
		{
			_fadeMeshFilter = _ownCamera.gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		}
		
		
		float hWidth = _ownCamWidth*0.5f;
		float hHeight = _ownCamHeight * 0.5f;
		
		
		float z = UIManager.NearCamDepth + 500f;
		
    
       // The quad is centered on the camera and spans camWidth by camHeight, so 1024x768 gives
       // corners at ±512, ±384, at depth 500 plus 0.001 beyond UIManager.NearCamDepth.
       Vector3[] newVertices = new Vector3[]{
                                  new Vector3 (-hWidth, -hHeight, z+0.001f),  
                                  new Vector3 (hWidth, -hHeight, z+0.001f), 
                                  new Vector3 ( hWidth,  hHeight, z+0.001f) , 
                                  new Vector3 (-hWidth, hHeight, z+0.001f)
                                   };
       
       // Two triangles, 0-1-2 and 0-2-3, cover the four corners.
       int[] newTriangles = new int[]{0,1,2,0,2,3};
       
    
			//construct the object
       Mesh aNewMesh = new Mesh();
			aNewMesh.vertices = newVertices;
			aNewMesh.triangles = newTriangles;
			

       _fadeMeshFilter.mesh = aNewMesh;
		
	}
	
	public CameraEffects SetBaseColor(Color newBaseColor)
	{
		_fadeBaseColor = newBaseColor;
	return this;	
	}
	
	
	
	/// <summary>
	/// The callback is cleared before it runs, so a callback that starts a new Fade keeps the
	/// callback it installs.
	/// </summary>
	void InvokeFinishAction()
	{	
		var action = _onFadeFinishAction;
		_onFadeFinishAction=null;
		if(action!=null) 	action.Invoke();
		
	}
	
	public void RemoveFade()
	{			
		_fadeCurrentAlpha=0;
		_fadeInProgress=false;
		_fadeMeshRenderer.enabled = false;
			
		InvokeFinishAction();
		
	}
	
	public void SetFadeAlpha(float alpha,bool force)
	{
		// This call is ignored while a fade runs unless force is set; forcing stops the fade
		// without invoking its callback.
		if(_fadeInProgress && !force) return;
		
		_fadeInProgress=false;
		// The renderer is enabled before SetFaderColor runs, because that method only writes to
		// the material while the renderer is visible.
		_fadeMeshRenderer.enabled =alpha>0;
		_fadeCurrentAlpha=alpha;
		
		_fadeCurrentColor = new Color(_fadeBaseColor.r,_fadeBaseColor.g,_fadeBaseColor.b,_fadeCurrentAlpha);
		
		SetFaderColor(_fadeCurrentColor);
		
	}
	
	public void Fade(float fromAlpha,float toAlpha,float duration,bool clamp,System.Action onFadeFinishAction)
	{		
		_fadeFromAlpha=fromAlpha;
		_fadeToAlpha=toAlpha;
		_fadeCurrentAlpha = fromAlpha;
		
		_fadeDuration = duration;
		// The minimum duration keeps the division in UpdateFade from being by zero; any duration
		// of 0.001 or less finishes on the first step.
		if(_fadeDuration<=0.001f) _fadeDuration=0.001f;
		
		_fadeClamp=clamp;
		
		_fadeInProgress = true;
		_fadeTime=0;
		
		_fadeMeshRenderer.enabled = true;
		
		_onFadeFinishAction=onFadeFinishAction;
		
		// The first step runs immediately and already adds this frame's deltaTime.
		UpdateFade();		
	}

	/// <summary>
	/// Starting from the current alpha lets an interrupted fade continue from where it stopped.
	/// </summary>
	public void Fade(float toAlpha,float duration,bool clamp, System.Action onFadeFinishAction)
	{		
		Fade(_fadeCurrentAlpha,toAlpha,duration,clamp,onFadeFinishAction);
	}
	
	
	public void Fade(float toAlpha,float duration,bool clamp)
	{		
		Fade(toAlpha,duration,clamp,null);
	}
	
	
	void UpdateFade()
	{
		
		if(!_fadeInProgress) return;
		
		_fadeTime+=Time.deltaTime;
		
		// Linear progress: a fade from 0 to 1 over 0.5 s is at val 0.4 and alpha 0.4 after 0.2 s.
		float val = _fadeTime/_fadeDuration;
		
		bool toFinishFade = false;
		
		// Past the duration, val is held at 1. With clamp set, the fade stays in progress and
		// keeps holding the target alpha, which also blocks unforced SetFadeAlpha. The callback
		// still fires only once, because it is cleared on first use.
		if(val>1) 
		{
			val=1;
			_fadeInProgress = _fadeClamp;
			
			toFinishFade = true;
		}
		
		_fadeCurrentAlpha = _fadeFromAlpha*(1f-val)+_fadeToAlpha*(val);
		
		SetFaderColor(new Color(_fadeBaseColor.r,_fadeBaseColor.g,_fadeBaseColor.b,_fadeCurrentAlpha));
		
		// At alpha 0.01 or below, the quad is hidden rather than drawn fully transparent.
		_fadeMeshRenderer.enabled = _fadeCurrentAlpha>0.01f;
		
		if(toFinishFade) InvokeFinishAction();
	}
	
	
	/// <summary>
	/// The color is always stored, but it is pushed to the material only while the renderer is
	/// enabled.
	/// </summary>
	public void SetFaderColor(Color fadeCurrentColor)
	{
		_fadeCurrentColor = fadeCurrentColor;
		
		if(_fadeMeshRenderer.enabled) _fadeMeshRenderer.sharedMaterial.SetColor("_Color",_fadeCurrentColor);
	}
	
}
