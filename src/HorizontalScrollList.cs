using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolls ListParent sideways with drag and inertia, hides items outside a visible window and
/// optionally mirrors the position on a scrollbar.
/// </summary>
public class HorizontalScrollList : MonoBehaviour
{
    /// <summary>
    /// объект элемента у которого задаються позиции
    /// </summary>
	public Transform ListParent;
    public UIEventListener ScrollEventListener;

    /// <summary>
    /// ширина списка
    /// </summary>
	public float ListWidth = 1200.0f;

    /// <summary>
    /// полная ширина
    /// </summary>
	private float _fullWidth = 0.0f;
    /// <summary>
    /// обрабатывать ли нажатия и оттягивание
    /// </summary>
	public bool TurnedOn = true;

    /// <summary>
    /// минимальное и максимальное смещение, за которыми будет отключаться отображение
    /// </summary>
	public float MinVisibleOffset = -620;
	public float MaxVisibleOffset = 1480;

	private bool _nowPressed = false;
	private Vector2 _currentOffset;
	private Vector2 _lastOffsetDelta;

    /// <summary>
    /// элементы списка
    /// </summary>
	private List<GameObject> _objects = new List<GameObject>();

    /// <summary>
    /// ширина списка во весь экран
    /// </summary>
	public bool FullScreenWidth;

    /// <summary>
    /// спрайт линии скролла
    /// </summary>
	public UISprite ScrollLineSprite;
    /// <summary>
    /// спрайт кружочка скролла
    /// </summary>
	public UISprite ScrollPointSprite;
    /// <summary>
    /// ивентлистенер для кружка скролла
    /// </summary>
	public UIEventListener ScrollerEventListener;

	private bool _scrollBarEnabled;
	private bool _canScroll;

	public bool ForcedCanScroll;

	private float addScVal;

    public float GetFullWidth()
    {
        return _fullWidth;
    }

    /// <summary>
    /// установка текущего смещения
    /// </summary>
    /// <param name="newOffsetX"></param>
	public void SetCurrentOffset(float newOffsetX)
	{
		_currentOffset.x = newOffsetX;
		
		// Runs Update at once so clamping and item visibility apply without waiting a frame.
		Update();
	}
	
	
    public void Awake()
    {
        _lastOffsetDelta = Vector2.zero;
        _currentOffset = Vector2.zero;

		if(null != ScrollEventListener)
		{
			ScrollEventListener.onPress = OnPress;
			ScrollEventListener.onDrag = OnDrag;
		}

		if(FullScreenWidth)
        {
        	ListWidth = UIManager.ActiveScreenWidth;
        } 
		
		
		if(ScrollLineSprite!=null && ScrollPointSprite!=null && ScrollerEventListener!=null)
        {
			_scrollBarEnabled = true;
			
        	ScrollerEventListener.onDrag = OnDragSlider;	
		} 
		else
		{
			_scrollBarEnabled = false;
		}

    }

    /// <summary>
    /// очистка, можно юзать между переключениями
    /// </summary>
    public void Clear()
    {
        if (null != ScrollEventListener)
        {
            ScrollEventListener.onPress = OnPress;
            ScrollEventListener.onDrag = OnDrag;
        }
		
		if(_scrollBarEnabled && null!=ScrollerEventListener)
		{
			ScrollerEventListener.onDrag = OnDragSlider;
		}

        _lastOffsetDelta = Vector2.zero;
        _currentOffset = Vector2.zero;

        for (int i = 0; i < _objects.Count; ++i)
        {
            GameObject.Destroy(_objects[i]);
        }
        _objects.Clear();
        _fullWidth = 0;
		
		// With no items, scrolling is off unless ForcedCanScroll is set.
		_canScroll = ForcedCanScroll;
    }

    /// <summary>
    /// скролл на элемент
    /// </summary>
    /// <param name="go"></param>
    public void ScrollToElement(GameObject go)
    {
        // Items that are not direct children of ListParent are ignored.
        if (!go.transform.parent.Equals(ListParent.transform))
        {
            return;
        }

        _lastOffsetDelta = Vector2.zero;
        _currentOffset.x = -go.transform.localPosition.x;

        Update();
    }
    
    /// <summary>
    /// плавный скролл на элемент
    /// </summary>
    public void ScrollToElement(GameObject go, bool smooth)
    {
        if(!go.transform.parent.Equals(ListParent.transform))
        {
            return;
        }

        if(!smooth)
        {
            ScrollToElement(go);
        }
        else
        {
            // Sets a velocity that the 0.95 per-frame damping in Update spends as the list glides
            // toward the item; the 0.05 factor over that decay sums to the full distance.
            _lastOffsetDelta.x = -(_currentOffset.x + go.transform.localPosition.x - ListWidth / 2.0f) * 0.05f;
            Update();
        }
    }

    /// <summary>
    /// добавить элемент
    /// </summary>
    /// <param name="go"></param>
    /// <param name="width"></param>
    public void AddElement(GameObject go, float width)
    {
        _objects.Add(go);
        go.transform.parent = ListParent.transform;
        // Items are laid out left to right in the order they are added, each starting where the
        // previous width ended.
        go.transform.localPosition = new Vector3(_fullWidth, 0.0f, 0.0f);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;

        _fullWidth += width;

		// Scrolling is allowed only once the total width is wider than the screen, unless forced.
		_canScroll = ForcedCanScroll || _fullWidth>UIManager.ActiveScreenWidth;

		if(null!=ScrollPointSprite && null!=ScrollLineSprite)
		{
			ScrollLineSprite.gameObject.SetActive(_canScroll);
			ScrollPointSprite.gameObject.SetActive(_canScroll);
		}
      
    }
    
	public bool
	IsScrollEnable()
	{
		return _canScroll;
	}

    /// <summary>
    /// центрировать скролл 
    /// </summary>
    public void CentrateScroll()
    {
         // Centres the content on the screen and keeps that value, because SetScrollValue holds
         // the list there while scrolling is off.
         _currentOffset.x = (UIManager.ActiveScreenWidth - _fullWidth) * 0.5f;
         addScVal = GetScrollValue();
    }

    /// <summary>
    /// получить список объектов
    /// </summary>
    /// <returns></returns>
    public List<GameObject> GetElements()
    {
        return _objects;
    }

    /// <summary>
    /// обновление
    /// </summary>
    void Update()
    {
        if (_nowPressed)
        {
            _lastOffsetDelta = Vector2.zero;
        }
        else
        {
            _currentOffset += _lastOffsetDelta;
            // Inertia decays by 5% a frame after release, so the glide depends on frame rate.
            _lastOffsetDelta *= 0.95f;
        }
        _currentOffset.y = 0;


       
		// Clamping through the scroll value keeps the offset between 0 and -(fullWidth -
		// ListWidth).
		SetScrollValue(Mathf.Clamp01(GetScrollValue()));

        ListParent.transform.localPosition = new Vector3(_currentOffset.x, _currentOffset.y, ListParent.transform.localPosition.z);



        UpdateElements();
    }

	
	public void
	AddTouchEventListener(UIEventListener evl)
	{
		// These handlers add to the listener, so calling it twice doubles the drag speed.
		evl.onPress += OnPress;
		evl.onDrag += OnDrag;
	}
	
    /// <summary>
    /// вид нажатия по списку
    /// </summary>
    /// <param name="go"></param>
    /// <param name="pressed"></param>
    void OnPress(GameObject go, bool pressed)
    {
        if(!TurnedOn)
        {
            return;
        }
        _nowPressed = pressed;
    }

    /// <summary>
    /// вид действия при оттягивании по списку
    /// </summary>
    /// <param name="go"></param>
    /// <param name="dragVector"></param>
    void OnDrag(GameObject go, Vector2 dragVector)
    {
        if (!TurnedOn)
        {
            return;
        }

		// Drag is converted from screen pixels to UI units, then added both to the velocity and to
		// the offset.
		_lastOffsetDelta+=new Vector2(dragVector.x*UIManager.ScreenSizeCorrector.x,dragVector.y*UIManager.ScreenSizeCorrector.y);
		        
        _currentOffset += _lastOffsetDelta;
    }

    /// <summary>
    /// обновление всех элементов
    /// </summary>
    void UpdateElements()
    {
        for (int i = 0; i < _objects.Count; ++i)
        {
            float elementPos = _objects[i].transform.localPosition.x;
            bool visible = true;
            // Items are placed by their left edge, so the visible range is checked against that
            // point.
            if (elementPos + _currentOffset.x < MinVisibleOffset)
            {
                visible = false;
            }
            if (elementPos + _currentOffset.x > MaxVisibleOffset)
            {
                visible = false;
            }
            if (_objects[i].activeSelf != visible)
            {
                _objects[i].SetActive(visible);
            }
        }
    }

    /// <summary>
    /// получить текущее смещение
    /// </summary>
    /// <returns></returns>
    public float GetCurrentOffset()
    {
        return _currentOffset.x;
    }
	
    /// <summary>
    /// получить значение полоски
    /// </summary>
    /// <returns></returns>
	
    public float GetScrollValue()
    {
        // 0 is the left end and 1 the right end; when the content is exactly ListWidth wide this
        // divides by zero.
        return -_currentOffset.x/(_fullWidth-ListWidth);
    }

    /// <summary>
    /// задать значение полоски
    /// </summary>
    /// <returns></returns>
    public void SetScrollValue(float val)
    {
		
		if(!_canScroll)
		{
			val = addScVal;
		}
		
		_currentOffset.x = -val*(_fullWidth-ListWidth);
		
		if(_scrollBarEnabled)
		{
			float fs = Mathf.Clamp01(val);
			
			Vector3 p = ScrollPointSprite.transform.localPosition;
			
			// Maps 0..1 along the line sprite, whose scale is its width and which is centred on
			// its origin.
			p.x = fs * (ScrollLineSprite.transform.localScale.x) - ScrollLineSprite.transform.localScale.x*0.5f;
			 
			ScrollPointSprite.transform.localPosition = p;
			
		}
    }
	
	

    /// <summary>
    /// вид действия при захвате полоски скролла
    /// </summary>
    /// <param name="go"></param>
    /// <param name="vec"></param>
    private void OnDragSlider(GameObject go, Vector2 vec)
    {

		if(_scrollBarEnabled)
		{		

		// The drag is converted from screen pixels to UI units before moving the knob.
		vec.x *= UIManager.ActiveScreenWidth/ (float)Screen.width;
		
        var k = ScrollLineSprite.transform.localScale.x;
         var max = ScrollPointSprite.transform.localPosition.x + vec.x;

       // Adding half the line width turns the knob position into a distance from the line's left
       // end, so dividing by the line width gives a 0..1 value.
       var wtf = max + ScrollLineSprite.transform.localScale.x * 0.5f;
			
        SetScrollValue(Mathf.Clamp01(wtf / k));
		}
	}
	
	
	
	
}
