/*
 * Animates localScale from ScaleFrom to ScaleTo, with the same delay-then-ease-out timing as the
 * position mover: a fourth root of progress over ShowingPeriod. MoveToStartPosition is not
 * overridden, so calling it only runs the empty base hook and leaves the animation running. Editor
 * flags capture the current scale or preview either end.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateScaler : AnimateMoveOrColor
{
	private const float ShowingPeriod = 0.35f;
	public bool SetScaleFrom;
	public bool SetScaleTo;
	public bool MoveToFromInAwake = true;
	public bool MoveToFinishOnMessage = true;
	public float TimeToShow;
	/// <summary>
	/// Defaults to zero, so with MoveToFromInAwake set and no authored value, the object starts at
	/// zero scale.
	/// </summary>
	public Vector3 ScaleFrom = Vector3.zero;
	public Vector3 ScaleTo = Vector3.zero;
	private float _delayForShowStart;
	public bool ScaleToStart;
	public bool ScaleToFinish;

	
	//---------------------------------------------------------------------------------------------
	void Awake()
	{
		if (Application.isPlaying)
		{
			// Example: TimeToShow 2 becomes 1.6, giving a 1.25 s delay before scaling starts.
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
		if (MoveToFinishOnMessage) 
		{
			MoveToStep(1.0f);
			//once started it can not be forced start it
			this.enabled = false;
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
				// step counts periods past the delay, and the clamped fourth root eases the scale
				// out toward ScaleTo.
				float step = -_delayForShowStart / ShowingPeriod;
				float showing = Mathf.Clamp01(step);
				showing = Mathf.Sqrt(showing);
				showing = Mathf.Sqrt(showing);
				MoveToStep(showing);
				
				if (step >= 1)
				{
					this.enabled = false;
				}
			}
		}
		else
		{
			// One-shot editor buttons: capture the current scale into either end, or apply either
			// end for preview.
			if (SetScaleFrom)
			{
				ScaleFrom = this.transform.localScale;
				SetScaleFrom = false;
			}
			if (SetScaleTo)
			{
				ScaleTo = this.transform.localScale;
				SetScaleTo = false;
			}
			if (ScaleToStart)
			{
				this.transform.localScale = ScaleFrom;
				ScaleToStart = false;
			}
			if (ScaleToFinish)
			{
				this.transform.localScale = ScaleTo;
				ScaleToFinish = false;
			}
		}
	}
	
	//---------------------------------------------------------------------------------------------
	private void MoveToStep(float step)
	{
		// Linear blend of the two scales, applied per axis.
		this.transform.localScale = ScaleFrom * (1 - step) + ScaleTo * step;
	}
}
