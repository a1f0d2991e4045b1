/*
 * Moves localPosition from MoveFrom to MoveTo. Awake computes a start delay and Update runs the
 * move over ShowingPeriod, disabling itself when it is done. MoveToStep blends linearly, so the
 * fourth root taken in Update makes the motion fast at first and slow near the end. In the editor,
 * the booleans capture the current position or jump to either end and then clear themselves.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateMover : AnimateMoveOrColor
{
	private const float ShowingPeriod = 0.35f;
	public bool SetMoveFrom;
	public bool SetMoveTo;
	public bool MoveToFromInAwake = true;
	public bool MoveToFinishOnMessage = true;
	public float TimeToShow;
	public Vector3 MoveFrom = Vector3.zero;
	public Vector3 MoveTo = Vector3.zero;
	private float _delayForShowStart;
	public bool MoveToStart;
	public bool MoveToFinish;

	
	//---------------------------------------------------------------------------------------------
	void Awake()
	{
		if (Application.isPlaying)
		{
			// Example: TimeToShow 2 becomes 1.6, so the delay is 1.6 - 0.35 = 1.25 s. Zero gives
			// 0.65 s.
			TimeToShow *= 0.3f;
			++TimeToShow;
			_delayForShowStart = TimeToShow - ShowingPeriod;
			if (MoveToFromInAwake)
			{
				// Places the object at MoveFrom before the first frame, so it does not show at its
				// authored position during the delay.
				MoveToStep(0);
			}
		}
	}
	
	//---------------------------------------------------------------------------------------------
	public override void MoveToLastPosition()
	{
		// Disabling stops Update, so the timed move cannot overwrite the snapped position.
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
		MoveToStep(0.0f);
		//once started it can not be forced start it
		this.enabled = false;
	}

	//---------------------------------------------------------------------------------------------
	void Update()
	{
		if (Application.isPlaying)
		{
			_delayForShowStart -= Time.deltaTime;
			if (_delayForShowStart < 0)
			{
				// Example: delay -0.0875 gives step 0.25 and showing 0.25^0.25 ≈ 0.71, so the
				// object is already about 71% of the way there.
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
			// These flags are one-shot editor buttons. Set lets you author MoveFrom and MoveTo by
			// placing the object, and the start and finish flags preview them.
			if (SetMoveFrom)
			{
				MoveFrom = this.transform.localPosition;
				SetMoveFrom = false;
			}
			if (SetMoveTo)
			{
				MoveTo = this.transform.localPosition;
				SetMoveTo = false;
			}
			if (MoveToStart)
			{
				this.transform.localPosition = MoveFrom;
				MoveToStart = false;
			}
			if (MoveToFinish)
			{
				this.transform.localPosition = MoveTo;
				MoveToFinish = false;
			}
		}
	}

	//---------------------------------------------------------------------------------------------
	private void MoveToStep(float step)
	{
		// Plain linear blend. Callers pass step within 0 to 1.
		this.transform.localPosition = MoveFrom * (1 - step) + MoveTo * step;
	}
}
