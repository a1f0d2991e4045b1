/*
 * Fades the alpha of whichever UILabel, UISprite and UITexture sit on this GameObject, from
 * MoveFrom's alpha to MoveTo's alpha. In play mode, Awake turns TimeToShow into a start delay and
 * can snap to the start value. Update then counts the delay down and runs the fade over
 * ShowingPeriod, disabling itself when the fade is done. The two square roots in Update and the
 * two squarings in MoveToStep cancel out, so alpha changes linearly with time. In the editor, the
 * public booleans act as one-shot buttons: they capture the current colour or preview either end.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateColor : AnimateMoveOrColor 
{
	/// <summary>
	/// Length of the fade in seconds, counted from the moment the delay runs out.
	/// </summary>
	private const float ShowingPeriod = 0.4f;
	public bool SetMoveFrom;
	public bool SetMoveTo;
	public bool MoveToFromInAwake = true;
	public bool MoveToFinishOnMessage = true;
	/// <summary>
	/// Rescaled in Awake in play mode, so the inspector value is not the delay in seconds.
	/// </summary>
	public float TimeToShow;
	public Color MoveFrom = Color.white;
	public Color MoveTo = Color.white;
	private float _delayForShowStart;
	public bool MoveToStart;
	public bool MoveToFinish;

	private UISprite _ownSprite;
	private UILabel _ownLabel;
	private UITexture _ownTexture;

	//---------------------------------------------------------------------------------------------
	void Awake()
	{
		_ownSprite = this.gameObject.GetComponent<UISprite>();
		_ownLabel = this.gameObject.GetComponent<UILabel>();
		_ownTexture = this.gameObject.GetComponent<UITexture>();

		if (Application.isPlaying)
		{
			// Example: TimeToShow 2 becomes 0.6 + 1 = 1.6, so the delay is 1.6 - 0.4 = 1.2 s and
			// the fade ends 1.6 s in. TimeToShow 0 still gives a 0.6 s delay.
			TimeToShow *= 0.3f;
			++TimeToShow;
			_delayForShowStart = TimeToShow - ShowingPeriod;
			if (MoveToFromInAwake)
			{
				MoveToStep(0);
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	public override void MoveToLastPosition()
	{
		// When MoveToFinishOnMessage is false the call does nothing and the timed fade keeps
		// running.
		if (MoveToFinishOnMessage) 
		{
			MoveToStep(1.0f);
			//once started it can not be forced start it
			this.enabled = false;
		}
	}

	//---------------------------------------------------------------------------------------------
	public override void MoveToStartPosition()
	{
		// Disabling stops Update, so the timed fade cannot later overwrite the value snapped here.
		MoveToStep(0.0f);
		//once started it can not be forced start it
		this.enabled = false;
	}


	//---------------------------------------------------------------------------------------------
	Color GetOwnColor()
	{
		// Reads the label first, then the sprite, then the texture, and falls back to white when
		// none is present.
		if (null != _ownLabel)
		{
			return _ownLabel.color;
		}
		if (null != _ownSprite)
		{
			return _ownSprite.color;
		}
		if (null != _ownTexture)
		{
			return _ownTexture.color;
		}
		return Color.white;
	}

	//---------------------------------------------------------------------------------------------
	void SetOwnColor(Color clr)
	{
		// Only clr's alpha is used. Each component that is present keeps its own RGB.
		if (null != _ownLabel)
		{
			_ownLabel.color = new Color(_ownLabel.color.r, _ownLabel.color.g, _ownLabel.color.b, clr.a);
		}
		if (null != _ownSprite)
		{
			_ownSprite.color = new Color(_ownSprite.color.r, _ownSprite.color.g, _ownSprite.color.b, clr.a);
		}
		if (null != _ownTexture)
		{
			_ownTexture.color = new Color(_ownTexture.color.r, _ownTexture.color.g, _ownTexture.color.b, clr.a);
		}
	}

	//---------------------------------------------------------------------------------------------
	void Update()
	{
		if (Application.isPlaying)
		{
			_delayForShowStart -= Time.deltaTime;
			if (_delayForShowStart < 0)
			{
				// Example: delay -0.2 gives step 0.5 and showing 0.5^0.25 ≈ 0.84. MoveToStep
				// squares that twice, back to 0.5, so alpha is halfway.
				float step = -_delayForShowStart / ShowingPeriod;
				float showing = Mathf.Clamp01(step);
				showing = Mathf.Sqrt(showing);
				showing = Mathf.Sqrt(showing);
				MoveToStep(showing);

				// The unclamped step is tested, so the component turns off on the first frame past
				// the period, after MoveToStep has already received the clamped value 1.
				if (step >= 1)
				{
					this.enabled = false;
				}
			}
		}
		else
		{
			// Edit-mode branch: each flag is cleared right after it acts, so ticking it in the
			// inspector runs its action once.
			if (SetMoveFrom)
			{
				MoveFrom = GetOwnColor();
				SetMoveFrom = false;
			}
			if (SetMoveTo)
			{
				MoveTo = GetOwnColor();
				SetMoveTo = false;
			}
			if (MoveToStart)
			{
				MoveToStep(0);
				MoveToStart = false;
			}
			if (MoveToFinish)
			{
				MoveToStep(1.0f);
				MoveToFinish = false;
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	private void MoveToStep(float step)
	{
		step *= step;
		step *= step;
		// Colour arithmetic works per channel, but SetOwnColor keeps only the alpha of this blend.
		SetOwnColor(MoveFrom * (1 - step) + MoveTo * step);
	}
}
