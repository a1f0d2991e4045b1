/*
 * Lays out buttons and dividers as a horizontal looping strip, CellWidth apart, that the user
 * drags and that then eases to center a button. Awake interleaves both kinds into _elements and
 * hooks drag and press on each button. OnDrag and OnPress set the scroll delta and the scroll
 * mode. Each frame, Update moves every element, rotates the array so the strip wraps, applies the
 * motion of the current mode, and clicks the button nearest local x = 0.
 */
using UnityEngine;

public class ScrollButtons : MonoBehaviour 
{
	public float                CellWidth		= 100.0f;
	public UIBottomButton[]     Buttons			= null;
	public Transform[]          Dividors			= null;

	private enum ScrollType
	{
		NoScroll,
		ScrollToCenter,
		ScrollByInertia,
	}

	[HideInInspector]
	public Transform[]   _elements			= new Transform[0];	

	[HideInInspector]
	public float         ActiveScreenWidth	= 1000.0f;

	private bool         _pressed;
	private float        _oldCellWidth		= -1;

	private bool         _wasmoves;
	private float        _scrollValue;
	private float        _scrollDelta;
	private bool         _needSelectCenter;
	private ScrollType   _scrollType;
	private Transform    _toCenterElement;

	public bool		     CanClick;
	private bool         _scrollDeltaWasNoZero;

	void Awake()
	{
		int elementsCount		= Buttons.Length + Dividors.Length;

		int elementIndex		= 0;
		int elementButtonIndex	= 0;
		int elementDevidorIndex	= 0;

		// Для поддержания порядка последовательности применяется этот итератор
		// Вначале и дальше всегда Кнопка, Разделитель, Кнопка, Разделитель ... 
		_elements				= new Transform[elementsCount];
		// Even slots take buttons and odd slots take dividers, so Buttons must hold as many
		// entries as Dividors or one more; otherwise an index runs past its array.
		for ( int index = 0; index < elementsCount; ++index )
		{
			if ( index % 2 == 0 )
			{
				_elements[elementIndex++]	= Buttons[elementButtonIndex].transform;
				Buttons[elementButtonIndex].gameObject.GetComponent<UIEventListener>().onDrag  = OnDrag;
				Buttons[elementButtonIndex].gameObject.GetComponent<UIEventListener>().onPress = OnPress;
				++elementButtonIndex;
			}
			else
			{
				_elements[elementIndex++]	= Dividors[elementDevidorIndex];
				++elementDevidorIndex;
			}
		}

	}

	void Start()
	{
		_pressed	= false;
		_scrollDelta= 0;
	}

	/// <summary>
	/// Wraps the strip by one cell. If the last element sits too far right, it is moved to the
	/// front; if the first sits too far left, it is moved to the back. _scrollValue shifts by
	/// CellWidth so the remaining elements keep their positions. Example: 3 elements, CellWidth
	/// 100, _scrollValue 0 give x values 0, 100, 200; 199 &gt; 100, so the array rotates and
	/// _scrollValue becomes -100, giving -100, 0, 100, and both tests then fail.
	/// </summary>
	bool Cicler() 
	{
		float posMax		= _elements[0].localPosition.x;
		float posMin		= _elements[_elements.Length - 1].localPosition.x;
		if ( posMin - 1 > -(posMax - CellWidth) ) 
		{
			Transform lastElement	= _elements[_elements.Length - 1];
			for ( int index = 1; index < _elements.Length; ++index ) 
			{
				_elements[_elements.Length - index]	= _elements[_elements.Length - index - 1];
			}
			_elements[0]	= lastElement;
			_scrollValue   -= CellWidth;
			return true;
		}

		if ( posMax + 1 < -(posMin + CellWidth) ) 
		{
			Transform firstElement	= _elements[0];
			for ( int index = 1; index < _elements.Length; ++index ) 
			{
				_elements[index - 1]	= _elements[index];
			}
			_elements[_elements.Length - 1]	= firstElement;
			_scrollValue		+= CellWidth;
			return true;
		}
		
		return false;
	}

	public void ScrollToButton( GameObject obj )
	{
		for ( int elemIdx = 0; elemIdx < _elements.Length; elemIdx++ )
		{
			if ( _elements[elemIdx].gameObject == obj )
			{
				// An element's x is _scrollValue + CellWidth * index, so this puts the matched
				// element at x = 0; the index is its current slot after wrapping.
				_scrollValue = -CellWidth * elemIdx;
				Update();
				return;
			}
		}
	}

	void Update() 
	{
		// Repositions and wraps repeatedly until Cicler reports no more rotation, so one large
		// jump can shift the strip by several cells.
		while ( true )
		{
			for ( int index = 0; index < _elements.Length; index++ ) 
			{
				_elements[index].localPosition = new Vector3( _scrollValue + CellWidth * index, _elements[index].localPosition.y, _elements[index].localPosition.z );
			}	
			
			if ( !Cicler() ) 
			{
				break;
			}
		}	
		
		if ( CellWidth < 1 ) 
		{
			CellWidth = 1;
		}

		// Collider widths are set to twice CellWidth, and only when CellWidth has changed since
		// the last resize.
		if ( Mathf.Abs( _oldCellWidth - CellWidth ) > 0.0001f ) 
		{
			_oldCellWidth   = CellWidth;

			for ( int index = 0; index < _elements.Length; index++ ) 
			{
				BoxCollider box = _elements[index].gameObject.GetComponent<BoxCollider>();
				if ( null != box )
				{
					box.size = new Vector3( CellWidth * 2, box.size.y, box.size.z );
				}
			}
		}
		
		switch ( _scrollType ) 
		{
			// Drag mode applies the drag delta once and then clears it, so the strip moves only
			// while drag events arrive.
			case ScrollType.NoScroll:		
			    _scrollValue += _scrollDelta;
				_scrollDelta  = 0;
				break;
			case ScrollType.ScrollByInertia: 
				_scrollValue += _scrollDelta;
				_scrollDelta *= 0.90f;
				break;
			// Eases toward the target by 10% of its distance from x = 0, capped at 50 per frame.
			// Example: a target at x = 300 moves by -30, while one at 1000 moves by -50.
			case ScrollType.ScrollToCenter   :
				_scrollDelta  = -0.1f * _toCenterElement.localPosition.x;
				_scrollDelta  = Mathf.Clamp( _scrollDelta, -50.0f, 50.0f );
				_scrollValue += _scrollDelta;
				_scrollDelta *= 0.90f;
				break; 
		}

		for ( int index = 0; index < _elements.Length; index++ ) 
		{
			_elements[index].localPosition = new Vector3( _scrollValue + CellWidth * index, _elements[index].localPosition.y, _elements[index].localPosition.z );
		}

		// After a motion has once exceeded 0.5 per frame, the center button is clicked as soon as
		// the motion falls below 1. While the strip is pressed, it is clicked on every frame
		// instead.
		if ( Mathf.Abs(_scrollDelta) > 0.5f )
		{
			_scrollDeltaWasNoZero = true;
		}

		if ( _pressed )
		{
			SelectCenterNearest();

			_scrollDeltaWasNoZero = false;
		}
		else
		{
			if ( _scrollDeltaWasNoZero && Mathf.Abs(_scrollDelta) < 1.0f )
			{
				SelectCenterNearest();

				_scrollDeltaWasNoZero = false;
			}
		}
	}

	/// <summary>
	/// Выделяем Центральную кнопку скроллера.
	/// </summary>
	void SelectCenterNearest()
	{
		UIBottomButton centerButton = FindCenterNearestButton();
		if ( !centerButton.Selected )
			centerButton.EmulateClick();		
	}

	/// <summary>
	/// Ищем кнопку скроллера, ближайшую по X позиции к нулю локальных координат.
	/// </summary>
	UIBottomButton FindCenterNearestButton()
	{
		// Needs at least one button. On equal distances the earlier button wins.
		UIBottomButton center	= Buttons[0];
		float distance			= Mathf.Abs( center.transform.localPosition.x );

		for ( int index = 1; index < Buttons.Length; ++index )
		{
			float newDistace	= Mathf.Abs( Buttons[index].transform.localPosition.x ); 
			if ( distance > newDistace )
			{
				distance		= newDistace;
				center			= Buttons[index];
			}			
		}

		return center;
	}

	public void OnPress( GameObject go, bool pressed ) 
	{
		if ( Env.play.exclusions.IsInactive( Game.UIElement.UPGRADES_SCROLLER ))
			return;

		_pressed   = pressed;
		if ( pressed ) 
		{
			CanClick        = true;
	       	_wasmoves       = false;
	        _scrollType     = ScrollType.NoScroll;
		} 
		else 
		{
			// A release without a drag centers the pressed element. A release after a drag centers
			// the nearest button and clears CanClick, so the drag is not taken as a click.
			if ( !_wasmoves ) 
			{
			    _scrollType	    = ScrollType.ScrollToCenter;
			    _toCenterElement= go.transform;
			    _needSelectCenter=  false;
			    CanClick        = true;
			}
			else 
			{
				_scrollType	= ScrollType.ScrollToCenter;
				UIBottomButton centerButton = FindCenterNearestButton();
				_toCenterElement = centerButton.transform;
				_needSelectCenter = false;
				
				// было использовано перемещение скорллера, при этом не желательно обрабатывать выбор кнопки.
				CanClick       = false;
			}
		}
	}
	
	void OnDrag( GameObject sender, Vector2 vector )
	{
		if ( Env.play.exclusions.IsInactive( Game.UIElement.UPGRADES_SCROLLER ))
			return;

		// Scales the horizontal drag by the screen size corrector; Update consumes it as the
		// scroll delta.
		_scrollDelta  = vector.x * UIManager.ScreenSizeCorrector.x;
        _wasmoves     = true;
	}
	

}
