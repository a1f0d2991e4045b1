/*
 * Turns a BoxCollider on the camera's GameObject into a full-screen touch catcher that forwards
 * presses to registered callbacks. Init sizes the collider and disables it, and Activate enables
 * it and adds handlers. Deactivate, called directly or after a frame countdown set by
 * DeactivateBy, disables the collider, drops the touch handlers and fires the deactivation
 * handlers once.
 */
using UnityEngine;

public class CameraForegroundTouch : MonoBehaviour
{
	BoxCollider _ownCollider;
	
	/// <summary>
	/// Both events start as empty lambdas, so they can be invoked without null checks.
	/// </summary>
	event System.Action _onBackgroundTouch = ()=>{};
	event System.Action _onDeactivated = ()=>{};
	
	int? deactivateByUpdates=null;
	
	
	public void
	Init()
	{
		var cam = gameObject.GetComponent<Camera>();
		
		if(null==cam)
		{
			 Debug.LogError("CameraBackgroundTouch can not find own camera");
		}  


	_ownCollider = gameObject.GetComponent<BoxCollider>();
	
		if(null!=_ownCollider)
		{
			_ownCollider.size = new Vector3(UIManager.ActiveScreenWidth,UIManager.ActiveScreenHeight,1);
			_ownCollider.center = new Vector3(0,0,-UIManager.ActiveScreenHeight+1);
		
			_ownCollider.enabled=false;
		}
	}
	
	public void 
	Activate(System.Action onTouchDelegate,System.Action onDeactivatedDelegate)
	{
		if(null!=_ownCollider)
		{
			
				_ownCollider.enabled=true;
		}
		
		// Handlers accumulate across Activate calls until Deactivate resets them.
		if(onTouchDelegate!=null) _onBackgroundTouch+=onTouchDelegate;
		
		if(onDeactivatedDelegate!=null) _onDeactivated+=onDeactivatedDelegate;
		
	}
	
	public void 
	Activate(System.Action onTouchDelegate)
	{
		Activate(onTouchDelegate,null);
	}
	
	
	void Update()
	{
		if(!deactivateByUpdates.HasValue) return;
		
		// Counting down, DeactivateBy(2) deactivates on the third Update after the call.
		if(0>=deactivateByUpdates.Value)
		{
			deactivateByUpdates=null;
			Deactivate();
					
			return;
		}
		
			deactivateByUpdates -= 1;
		
	}
	
	public void
	DeactivateBy(int updates)
	{
		deactivateByUpdates=updates;
	}
	
	public void
	Deactivate()
	{
		if(null!=_ownCollider)
		{
			
				_ownCollider.enabled=false;
		}
		
		_onBackgroundTouch = ()=>{};
		
		// The handlers are swapped out before they are invoked, so a handler that calls Activate
		// again keeps the handlers it adds.
		var act  = _onDeactivated;
		_onDeactivated = ()=>{};
		
		act();
		
	}
	
	
	
	void OnPress(bool pressed)
	{
		if(pressed)
		{	
			var a = _onBackgroundTouch;
			
			a();
			
		} 
		
		
	}
	
}
