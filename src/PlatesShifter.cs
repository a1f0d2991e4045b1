/*
 * Horizontal carousel of plates placed one CellSize apart. Listener press and drag events move an
 * offset, and Update applies it as the local x position. While the panel is pressed the carousel
 * does not coast. After release, DoInertia keeps the offset inside the ends, pulls it toward the
 * nearest plate and snaps once it passes that plate slowly enough. A tap without a drag either
 * steps toward the tapped plate or, on the centred plate, raises OnClick.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatesShifter : MonoBehaviour
{
	public float CellSize = 1400;
	/// <summary>
	/// Speed threshold for snapping, scaled by CellSize over 1400, so it is 150 at the default cell
	/// size.
	/// </summary>
	private float CRITSPEED = 150;

	private List<UIEventListener> _listeners = new List<UIEventListener>();
	private float _horizontalOffset = 0;
	private float _lastOffsetDelta = 0;
	private bool _isPanelPressed = false;
	/// <summary>
	/// Set on press and cleared by any drag, so a release counts as a tap only when no drag came in
	/// between.
	/// </summary>
	private bool _awaitingForTouchRelease = false;
	
	public System.Action OnClick {get; set;}
	
	public void Clear()
	{
		_listeners.Clear();
		_horizontalOffset = 0;
		_lastOffsetDelta = 0;
		_isPanelPressed = false;
		_awaitingForTouchRelease = false;
		transform.localPosition = Vector3.zero;
	}
	
	void Start () {
	}
	
	public List<UIEventListener> Listeners
	{
		get { return _listeners; }
	}
	
	public void AddElement( UIEventListener newListener)
	{
		// A duplicate listener is ignored, so its handlers are never subscribed twice.
		if (_listeners.Contains(newListener))
		{
			return;
		}
		
		newListener.transform.parent = this.transform;
		newListener.onDrag += OnDragPanel;
		newListener.onPress += OnPressPanel;
		
		_listeners.Add(newListener);
	}
	
	public void ArrangeElements()
	{
		for (int t=0; t < _listeners.Count; ++t)
		{
			Transform transf = _listeners[t].transform;
			
			transf.localRotation = Quaternion.identity;
			transf.localScale = Vector3.one;
			// Plate t sits at t times CellSize, so an offset of minus CellSize times n centres
			// plate n.
			transf.localPosition = new Vector3( t * CellSize, 0f, 0f );
		}
	}
	
	/// <summary>
	/// Only the target offset changes here. The move shows on the next Update, with the velocity
	/// reset.
	/// </summary>
	public void ShiftTo(int num)
	{
		_horizontalOffset = -CellSize * num;
		_lastOffsetDelta = 0;
		_isPanelPressed = false;
	}
	
	private void OnPressPanel(GameObject go, bool touchstate) 
	{
		_isPanelPressed = touchstate;
		
		if (touchstate)
		{
			_awaitingForTouchRelease = true;
		}
		else
		{
			// On release the last drag delta is doubled so the carousel keeps moving the way it
			// was flung.
			_lastOffsetDelta *= 2;
			
			if (_awaitingForTouchRelease)
			{
				for (int t=0; t < _listeners.Count; ++t)
				{
					if (_listeners[t].gameObject.Equals(go))
					{
						// For example, an offset of -2900 with CellSize 1400 rounds to plate 2.
						int selected = -Mathf.RoundToInt(_horizontalOffset / CellSize);
						if (t > selected)
						{
							// Tapping a plate to the right of the centred one pushes left at 1.3
							// times the snap speed, 195 at the default size, so the push passes
							// the snap threshold.
							_lastOffsetDelta = -CRITSPEED * 1.3f * (CellSize / 1400f);
						}
						if (t < selected)
						{
							_lastOffsetDelta = CRITSPEED * 1.3f * (CellSize / 1400f);
						}
						if ((t == selected) && (null != OnClick))
						{
							OnClick();
						}
						break;
					}
				}
			}
		}
	}
	
	private void OnDragPanel(GameObject go, Vector2 delta) //event function
	{
		// The drag is scaled by the screen-size corrector and applied at once, and it also becomes
		// the coasting velocity after release.
		_lastOffsetDelta = delta.x * UIManager.ScreenSizeCorrector.x;
		_horizontalOffset += _lastOffsetDelta;
		_awaitingForTouchRelease = false;
	}
	
	void Update()
	{
		// Holding the panel zeroes the velocity every frame, so pausing before release removes the
		// fling.
		if (_isPanelPressed)
		{	
			_lastOffsetDelta = 0;
		}
		else
		{
			DoInertia();
		}
		
		transform.localPosition = new Vector3( _horizontalOffset, transform.localPosition.y, transform.localPosition.z);
	}
	
	public int GetNearestPlateNum()
	{
		return -Mathf.RoundToInt(_horizontalOffset / CellSize);
	}
	
	/// <summary>
	/// One frame of coasting. Past either end, the offset moves a fifth of the way back and the
	/// velocity drops to 0.8 times. An offset of 100 past the right end becomes 80.
	/// </summary>
	private void DoInertia()
	{
		// borders
		float leftBorder = -(0 + ( (_listeners.Count - 1) * CellSize) );
		if (_horizontalOffset < leftBorder)
		{
			_horizontalOffset = ((_horizontalOffset * 4) + leftBorder) / 5.0f;
			_lastOffsetDelta *= 0.8f;
		}
		
		float rightBorder = 0;
		if (_horizontalOffset > rightBorder)
		{
			_horizontalOffset = ((_horizontalOffset * 4) + rightBorder) / 5.0f;
			_lastOffsetDelta *= 0.8f;
		}			
		
		
		// normalize to near grid cell
		float old_horizontalOffset = _horizontalOffset;
		
		int nearestGridCell = -Mathf.RoundToInt(_horizontalOffset / CellSize);
		// Clamped so the pull always targets an existing plate even while the offset is past an
		// end.
		nearestGridCell = Mathf.Clamp(nearestGridCell, 0, _listeners.Count-1);
		
		float destHorizontalOffset = -CellSize * nearestGridCell;
		// The spring adds 10 percent of the distance to the target, capped at 8 per frame. An
		// offset of -1500 targets -1400 and gets +10, capped to +8.
		float offsetDeadZone = (destHorizontalOffset - _horizontalOffset) * 0.1f;
		
		offsetDeadZone = Mathf.Clamp( offsetDeadZone, -8, 8);
		
		_lastOffsetDelta += offsetDeadZone;
		
		_lastOffsetDelta *= 0.95f;
		_horizontalOffset += _lastOffsetDelta;
		
		// Compares which side of the target the offset was on before and after this frame's step,
		// to detect crossing it.
		bool wasLastCrossedCell = -CellSize * nearestGridCell >= old_horizontalOffset;
		bool isLastCrossedCell = -CellSize * nearestGridCell >= _horizontalOffset;
		
		if (wasLastCrossedCell != isLastCrossedCell)
		{
			float speed = Mathf.Abs(_lastOffsetDelta);
			// A crossing below the threshold snaps exactly onto the plate and stops. A faster
			// crossing keeps moving and may reach the next plate.
			if (speed < (CRITSPEED * CellSize / 1400.0f))
			{
				_lastOffsetDelta = 0;
				_horizontalOffset = -CellSize * nearestGridCell;
			}
		}
	}
}
