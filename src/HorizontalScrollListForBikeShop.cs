/*
 * Lays objects out side by side under one parent and scrolls that parent horizontally by drag,
 * with decaying inertia, clamped to the content width. AddElement calls build the row, and
 * FinishAddingElements decides whether scrolling is allowed. Each Update applies momentum, clamps
 * the offset, moves the parent and switches elements on or off by position. Clear resets
 * everything for a new fill.
 */
using UnityEngine;
using System.Collections.Generic;

public class HorizontalScrollListForBikeShop : MonoBehaviour {

    public Transform ListParent;	
    public UIEventListener ScrollEventListener;

    float _fullWidth;
    bool _nowPressed;
    Vector2 _currentOffset;
    Vector2 _lastOffsetDelta;
    public bool FullScreenWidth;
    bool _canScroll;

    /// <summary>
    /// The visible width that the content is compared against. Awake replaces it with the active
    /// screen width when FullScreenWidth is set.
    /// </summary>
    public float ListWidth = 1200;

    /// <summary>
    /// UpdateElements deactivates any element whose center plus the current offset falls outside
    /// this range.
    /// </summary>
    public float MinVisibleOffset = -620;
    public float MaxVisibleOffset = 1480;
    
    List<GameObject> _objects = new List<GameObject>();
    
    public bool TurnedOn = true;
    
    public float GetFullWidth()
    {
        return _fullWidth;
    }

    public float GetCurrentOffset()
    {
        return _currentOffset.x;
    }

    /// <summary>
    /// This is ignored when the content fits. Update runs at once so that the new value is clamped
    /// and the parent moves.
    /// </summary>
    public void SetCurrentOffset( float newOffsetX )
    {
        if( !_canScroll )
            return;

        _currentOffset.x = newOffsetX;
        Update( );
    }

    public void Awake()
    {
        _lastOffsetDelta = Vector2.zero;
        _currentOffset = Vector2.zero;
        if( null != ScrollEventListener )
        {
            ScrollEventListener.onPress = OnPress;
            ScrollEventListener.onDrag = OnDrag;
        }

        if( FullScreenWidth )
            ListWidth = UIManager.ActiveScreenWidth;
    }
    
    public void Clear()
    {
        if( null != ScrollEventListener )
        {
            // Assigning with = drops any other handlers on this listener.
            ScrollEventListener.onPress = OnPress;
            ScrollEventListener.onDrag = OnDrag;
        }
        _lastOffsetDelta = Vector2.zero;
        _currentOffset = Vector2.zero;	
        for( int i = 0; i < _objects.Count; ++i )
        {
            Destroy( _objects[i] );
        }
        _objects.Clear();
        _fullWidth = 0;
        _canScroll = false;
    }

    public void ScrollToElement( GameObject go )
    {
        if( ! go.transform.parent.Equals( ListParent.transform ) )
            return;

        _lastOffsetDelta = Vector2.zero;
        // Negating the element's center moves that center to the parent's origin, subject to the
        // clamp in Update.
        _currentOffset.x = - go.transform.localPosition.x;
        Update( );
    }

    public void AddElement( GameObject go, float width )
    {
        _objects.Add( go );
        go.transform.parent = ListParent.transform;
        // Each element is centered at the running width. For example, widths 300 and 200 give
        // centers 150 and 400 and a full width of 500.
        go.transform.localPosition = new Vector3( _fullWidth + width * 0.5f, 0, 0 );
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        _fullWidth += width;
    }
    
    public void FinishAddingElements()
    {
        _canScroll = _fullWidth > ListWidth;
        if( !_canScroll )
        {
            // Content that fits is centered on screen. For example, screen 1200 and width 500 give
            // offset 350. When ListWidth equals the screen width, Update's clamp keeps this value,
            // since it maps to a scroll value of 0.5.
            _currentOffset.x = ( UIManager.ActiveScreenWidth - _fullWidth ) * 0.5f;
        }
    }

    public List<GameObject> GetElements()
    {
        return _objects;
    }

    void Update()
    {
        if( !_nowPressed )
        {
            // After release, the last drag speed keeps moving the list and loses 5% each frame.
            // While pressed, the speed is zeroed every frame, so only drags since the previous
            // frame count as fling speed.
            _currentOffset += _lastOffsetDelta;
            _lastOffsetDelta *= 0.95f;
        }
        else
        {
            _lastOffsetDelta = Vector2.zero;
        }

        _currentOffset.y = 0;
        // Clamping the scroll value to 0..1 keeps the offset between 0 and -(fullWidth -
        // ListWidth). For example, content 2000 wide in a list 1200 wide allows -800 to 0.
        SetScrollValue( Mathf.Clamp01( GetScrollValue() ) );

        ListParent.transform.localPosition = new Vector3( _currentOffset.x, _currentOffset.y, ListParent.transform.localPosition.z );
        
        UpdateElements();
    }
    
    public void AddTouchEventListener(UIEventListener evl)
    {
        // Handlers are added with += so that touches on other objects also scroll this list.
        evl.onPress += OnPress;
        evl.onDrag += OnDrag;
    }
    
    void OnPress(GameObject go, bool pressed)
    {
        if( !TurnedOn )
            return;
        
        if( ! _canScroll )
            return;

        _nowPressed = pressed;
    }
    
    void OnDrag(GameObject go, Vector2 dragVector)
    {
        if( !TurnedOn )
            return;
        
        if( ! _canScroll )
            return;
        
        // The drag is scaled by the screen size corrector and applied at once, and it also
        // accumulates into the fling speed.
        _lastOffsetDelta += new Vector2( dragVector.x * UIManager.ScreenSizeCorrector.x, dragVector.y * UIManager.ScreenSizeCorrector.y );
        _currentOffset += _lastOffsetDelta;
    }
    
    void UpdateElements()
    {
        for( int i = 0; i < _objects.Count; ++i )
        {
            float elemOffset = _objects[i].transform.localPosition.x;
            bool activeFlag = ( ( elemOffset + _currentOffset.x >= MinVisibleOffset ) && ( elemOffset + _currentOffset.x <= MaxVisibleOffset ) );
            if( _objects[i].activeSelf != activeFlag )
                _objects[i].SetActive( activeFlag );
        }
    }

    public float GetScrollValue()
    { 
        if( _fullWidth == ListWidth )
            return 0;
        return -_currentOffset.x / (_fullWidth - ListWidth);
    }

    public void SetScrollValue( float val )
    {
        _currentOffset.x = -val * ( _fullWidth - ListWidth );
    }
}
