/*
 * A sprite button built on ButtonHelper. At Awake it finds the "Background" sprite and either a
 * "BackgroundPressed" child or a pressed sprite name, then registers tap and release handlers that
 * switch between the idle and pressed looks. Setting Width or Height resizes both backgrounds and
 * fits the BoxCollider to the sprite scale times the tap-zone factors.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Button : ButtonHelper
{
	public float width = 500f;
	public float height = 216f;

	/// <summary>
	/// The collider size is the factor times the sprite scale, so width 500 with factor 1.2 gives a
	/// 600-wide tap zone.
	/// </summary>
	public float tapZoneXScaleFactor = 1.0f;
	public float tapZoneYScaleFactor = 1.0f;

	private UISprite _backgroundSprite;
	private Transform _backgroundPressedSprite;
	private UILabel _label;
	public bool HideMainSpriteOnTap = false;

	private string _spriteNameIdle;
	public string spriteNamePressed = string.Empty;

	private BoxCollider _ownBoxCollider;
	
	private bool _enable = false;
	public bool Enable
	{
		get{return _enable;}
		set
		{
			// Skips only when both the flag and the active state already match, so setting the
			// property also resyncs an object toggled elsewhere.
			if(value == _enable && value == gameObject.activeSelf) return;
			
			_enable = value;
			gameObject.SetActive( _enable );
		}
	}

	void Awake()
	{
		// Repeats ButtonHelper's emphasizer setup, which this Awake would otherwise not perform.
		OnAwake();

		transform.localScale = Vector3.one;

		Transform background = transform.FindChild("Background");
		this._backgroundSprite = null != background ? background.gameObject.GetComponent<UISprite>() : null;
		if(null == _backgroundSprite)
		{
			Debug.LogError("Button script can't find Background sprite");
			// Returning here leaves the tap and release handlers unregistered.
			return;
		}
        this._spriteNameIdle = this._backgroundSprite.spriteName;

		background = transform.FindChild("BackgroundPressed");
		this._backgroundPressedSprite = background;
		// The pressed child is required only when no pressed sprite name is set.
		if(null == _backgroundPressedSprite && string.IsNullOrEmpty(this.spriteNamePressed))
		{
			Debug.LogError("Button script can't find BackgroundPressed sprite");
			return;
		}	
		
		this._label = null;
		
		this._ownBoxCollider = gameObject.GetComponent<BoxCollider>();
		
		// Add removes the handler first, so it is never registered twice.
		AddOnTapDelegate(OnTap);
		AddOnReleaseDelegate(OnRelease);
		
		// Starts in the idle look.
		OnRelease();
	}

	void OnTap()
	{
		// The pressed look comes either from toggling the child object or from swapping the
		// background sprite name.
		if (string.IsNullOrEmpty(this.spriteNamePressed))
        {
            this._backgroundPressedSprite.gameObject.SetActive(true);
			if (this.HideMainSpriteOnTap)
			{
				this._backgroundSprite.gameObject.SetActive(false);
			}
		}
        else
        {
            this._backgroundSprite.spriteName = this.spriteNamePressed;
        }
	}

	void OnRelease()
	{
		if (string.IsNullOrEmpty(this.spriteNamePressed))
		{
			if (this.HideMainSpriteOnTap)
			{
				this._backgroundSprite.gameObject.SetActive(true);
			}
			this._backgroundPressedSprite.gameObject.SetActive(false);
		}
        else
        {
            this._backgroundSprite.spriteName = this._spriteNameIdle;
        }
	}

	void Start()
	{
		CheckChanges();
	}
	
	bool CheckChanges()
	{
		// Acts only when the sprite scale differs from width and height and reports whether it
		// resized. A change to the tap factors alone does not refit the collider.
		if(_backgroundSprite.transform.localScale.x != width ||
		   _backgroundSprite.transform.localScale.y != height)
		{
			_backgroundSprite.transform.localScale = new Vector3(width, height, 1f);
			if(_backgroundPressedSprite != null)
			{
				_backgroundPressedSprite.transform.localScale = new Vector3(width, height, 1f);
			}
			
			_ownBoxCollider.center = Vector3.zero;
			float tapZoneWidth = tapZoneXScaleFactor * _backgroundSprite.transform.localScale.x;
			float tapZoneHeight = tapZoneYScaleFactor * _backgroundSprite.transform.localScale.y;
			_ownBoxCollider.size = new Vector3(tapZoneWidth, tapZoneHeight, 1f);
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Forwarding to the base keeps the emphasizer update running each frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
			CheckChanges();
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
			CheckChanges();
		}
	}

	public string Caption
	{
		get
		{
			return null == _label ? "" : _label.text;
		}
		set
		{
			if(null != _label)
				_label.text = value;
		}
	}
}
