using UnityEngine;
using System;

/// <summary>
/// Shared tap, release and click handling with exclusion checks, click sound and tutorial emphasis.
/// </summary>
public class ButtonHelper : MonoBehaviour
{
	
	protected bool selfEnabled = true;	// An additional flag used by correspondent "RacingMenu" and "MapScreen" screens when updating ownly a "backEnabled" field referring screen canned as that screen has not button, instead a gesture event

	public bool IsPressed { get; private set; }
	public GUISounds.Sounds onClickSoundEffect;
	
	/// <summary>
	/// Handlers start as empty lambdas so they can be invoked without null checks; removing the
	/// last handler with -= can still leave null.
	/// </summary>
	private Action _onTapDelegate 		= () => {};
	private Action _onReleaseDelegate 	= () => {};
	private Action _onClickDelegate 	= () => {};
	
	
	private Game.UIElement? _whoAmI = null;	// UI element how type is corresponded to button's functional
	private UIEmphasizer _ownEmphasizer;
	
	void Awake()
	{
		OnAwake();
	}
	
	virtual protected void Update()
	{
		OnUpdate();
	}
	
	public void OnAwake()
	{
		Transform emphasizer = transform.FindChild("EmphasizerArrow");
		if(null != emphasizer) this._ownEmphasizer = emphasizer.gameObject.GetComponent<UIEmphasizer>();
		
		if (null != this._ownEmphasizer)
		{
			this._ownEmphasizer.Hide();
		}
	}
	
	public void OnUpdate()
	{
		// The emphasizer arrow shows while either the regular or the PVP exclusions mark this
		// element as emphasized.
		bool need_emphasize = _whoAmI.HasValue && ( Env.play.exclusions.IsEmphasized(_whoAmI.Value) || Env.play.pvpExclusions.IsEmphasized(_whoAmI.Value) );
		if (need_emphasize)
        {
			if (null != _ownEmphasizer)
			{
				_ownEmphasizer.Show();
			}
		}
		else if (null != _ownEmphasizer)
		{
			_ownEmphasizer.Hide();
		}
	}
	
	public void SetFlowType(Game.UIElement? id)
	{
		_whoAmI = id;
	}

	private bool IsMeActiveFromExclusions()
	{
		// A button with no flow type is never blocked by exclusions.
		if (!this._whoAmI.HasValue)
		{
			return true;
		}

		if (Env.play.exclusions.IsInactive(this._whoAmI.Value))
		{
			return false;
		}

		Game.UI_DeactivateAllItems inActive = Env.play.GetExclusion<Game.UI_DeactivateAllItems>();
		// A "deactivate all" exclusion blocks every element not in its exceptions list.
		if ((null != inActive) && !inActive.exceptions.Contains(this._whoAmI.Value))
		{
			return false;
		}
		
		return true;
	}

	public void SetOnTapDelegate(Action onTapDelegate)
	{
		_onTapDelegate = onTapDelegate;
	}

	public void RemoveOnTapDelegates()
	{
		_onTapDelegate = () => {};
	}

	public void RemoveOnTapDelegate(Action onTapDelegate)
	{
		_onTapDelegate -= onTapDelegate;
		if (null == _onTapDelegate) _onTapDelegate = () => {};
	}

	public void AddOnTapDelegate(Action onTapDelegate)
	{
		// Removing before adding keeps one subscription, so repeated adds do not call the handler
		// twice.
		_onTapDelegate -= onTapDelegate;
		_onTapDelegate += onTapDelegate;
	}

	public void SetOnReleaseDelegate(Action onReleaseDelegate)
	{
		_onReleaseDelegate = onReleaseDelegate;
	}
	
	public void RemoveOnReleaseDelegates()
	{
		_onReleaseDelegate = () => {};
	}

	public void RemoveOnReleaseDelegate(Action onReleaseDelegate)
	{
		_onReleaseDelegate -= onReleaseDelegate;
		if (null == _onReleaseDelegate) _onReleaseDelegate = () => {};
	}

	public void AddOnReleaseDelegate(Action onReleaseDelegate)
	{
		_onReleaseDelegate -= onReleaseDelegate;
		_onReleaseDelegate += onReleaseDelegate;
	}
	
	void OnPress(bool pressed)
	{
		// an additional "selfEnabled" flag check at this point needs for instance of "FuelScreen" that provides the FuelScreen's "Back" button be accessible for a key event listener from "GUI_Front" and "FuelScreen" simultaneously
		if (!this.selfEnabled)
		{
			return;
		}

		if(!IsMeActiveFromExclusions())
		{
			return;
		}
		
		IsPressed = pressed;
		if(pressed)
		{
			_onTapDelegate.Invoke();
		}
		else
		{
			_onReleaseDelegate.Invoke();
		}
	}
	
	public void SetOnClickDelegate(Action onClickDelegate)
	{
		_onClickDelegate = onClickDelegate;
	}

	public void RemoveOnClickDelegates()
	{
		_onClickDelegate = () => {};
	}

	public void RemoveOnClickDelegate(Action onClickDelegate)
	{
		_onClickDelegate -= onClickDelegate;
		if (null == _onClickDelegate) _onClickDelegate = () => {};
	}

	public void AddOnClickDelegate(Action onClickDelegate)
	{
		_onClickDelegate -= onClickDelegate;
		_onClickDelegate += onClickDelegate;
	}
	
	public void EmulateClick()
	{
		OnClick();
	}
	
	public void OnClick()
	{
		// an additional "selfEnabled" flag check at this point needs for instance of "FuelScreen" that provides the FuelScreen's "Back" button be accessible for a key event listener from "GUI_Front" and "FuelScreen" simultaneously
		if (!this.selfEnabled)
		{
			return;
		}

		if (!IsMeActiveFromExclusions())
		{
			// A blocked click still runs the exclusion's extended handler, but without sound or
			// click handlers.
			CheckExtendAction();
			return;
		}
		
		this.IsPressed = false;
		
		MonoSingleton<GUISounds>.Instance.Play(onClickSoundEffect);

		this._onClickDelegate();
		
		CheckExtendAction();
	}
	
	private void CheckExtendAction()
	{
		if (_whoAmI.HasValue)
		{
			// The regular exclusions' handler is used first; the PVP one only when that is null.
			Action inAction = Env.play.exclusions.GetExtendedHandler(_whoAmI.Value) ?? Env.play.pvpExclusions.GetExtendedHandler(_whoAmI.Value);
			if (null != inAction)
			{
				inAction();
			}
		}
	}
}
