using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vertical counterpart of HorizontalScrollList: rows are laid top to bottom under ListParent,
/// dragged up and down with inertia, and rows outside the visible window are switched off. The
/// scroll value runs from 0 (first row at the top) to 1 (last row at the bottom of the window).
/// </summary>
public class VerticalScrollList : MonoBehaviour
{
    /// <summary>
    /// Object whose local position moves the rows; rows are its children.
    /// </summary>
    public Transform ListParent;
    /// <summary>
    /// Touch area of the list; its press and drag scroll the list.
    /// </summary>
    public UIEventListener ScrollEventListener;

    /// <summary>
    /// Height of the visible window.
    /// </summary>
    public float ListHeight = 800.0f;

    /// <summary>
    /// Whether presses and drags are handled.
    /// </summary>
    public bool TurnedOn = true;

    /// <summary>
    /// Rows whose top lies further than this above the window top, or further below its bottom,
    /// are switched off.
    /// </summary>
    public float VisibleMargin = 200.0f;

    /// <summary>
    /// Inertia kept from one frame to the next after the finger is lifted.
    /// </summary>
    public float Damping = 0.95f;

    private float _fullHeight = 0.0f;
    private bool _nowPressed = false;
    /// <summary>
    /// How far the list is moved up: 0 shows the first row at the top.
    /// </summary>
    private float _currentOffset;
    private float _lastOffsetDelta;
    /// <summary>
    /// A drag came since the last Update; while the finger rests, the inertia is dropped.
    /// </summary>
    private bool _draggedSinceUpdate;

    private readonly List<GameObject> _objects = new List<GameObject>();

    void Awake()
    {
        _currentOffset = 0.0f;
        _lastOffsetDelta = 0.0f;
        SetListeners();
    }

    private void SetListeners()
    {
        if (null != ScrollEventListener)
        {
            ScrollEventListener.onPress = OnPress;
            ScrollEventListener.onDrag = OnDrag;
        }
    }

    /// <summary>
    /// Destroys every row and goes back to the top.
    /// </summary>
    public void Clear()
    {
        SetListeners();

        _nowPressed = false;
        _lastOffsetDelta = 0.0f;
        _currentOffset = 0.0f;

        for (int i = 0; i < _objects.Count; ++i)
        {
            GameObject.Destroy(_objects[i]);
        }
        _objects.Clear();
        _fullHeight = 0.0f;

        ApplyOffset();
    }

    /// <summary>
    /// Adds a row of the given height below the last one.
    /// </summary>
    public void AddElement(GameObject go, float height)
    {
        _objects.Add(go);
        go.transform.parent = ListParent.transform;
        go.transform.localPosition = new Vector3(0.0f, -_fullHeight, 0.0f);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;

        _fullHeight += height;

        UpdateElements();
    }

    /// <summary>
    /// Rows are taller together than the window.
    /// </summary>
    public bool CanScroll()
    {
        return _fullHeight > ListHeight;
    }

    public List<GameObject> GetElements()
    {
        return _objects;
    }

    /// <summary>
    /// Scrolls at once so that the row stands in the middle of the window, or as near as the ends
    /// of the list allow. Rows that are not children of ListParent are ignored.
    /// </summary>
    public void ScrollToElement(GameObject go)
    {
        if (null == go || go.transform.parent != ListParent.transform)
        {
            return;
        }

        _lastOffsetDelta = 0.0f;
        _currentOffset = -go.transform.localPosition.y - ListHeight * 0.5f;
        ApplyOffset();
    }

    /// <summary>
    /// 0 at the top, 1 at the bottom; 0 when the rows fit in the window.
    /// </summary>
    public float GetScrollValue()
    {
        if (!CanScroll())
        {
            return 0.0f;
        }
        return _currentOffset / (_fullHeight - ListHeight);
    }

    /// <summary>
    /// Moves the list to the given value (clamped to 0..1) and stops any inertia.
    /// </summary>
    public void SetScrollValue(float val)
    {
        _lastOffsetDelta = 0.0f;
        _currentOffset = CanScroll() ? Mathf.Clamp01(val) * (_fullHeight - ListHeight) : 0.0f;
        ApplyOffset();
    }

    void Update()
    {
        if (_nowPressed)
        {
            // The last drag's speed is kept for the release; a finger held still stops the list.
            if (!_draggedSinceUpdate)
            {
                _lastOffsetDelta = 0.0f;
            }
            _draggedSinceUpdate = false;
        }
        else
        {
            _currentOffset += _lastOffsetDelta;
            _lastOffsetDelta *= Damping;
            if (Mathf.Abs(_lastOffsetDelta) < 0.01f)
            {
                _lastOffsetDelta = 0.0f;
            }
        }

        ApplyOffset();
    }

    /// <summary>
    /// Clamps the offset to the list's ends, moves ListParent and switches rows on and off.
    /// </summary>
    private void ApplyOffset()
    {
        float maxOffset = Mathf.Max(0.0f, _fullHeight - ListHeight);
        if (_currentOffset < 0.0f || _currentOffset > maxOffset)
        {
            _currentOffset = Mathf.Clamp(_currentOffset, 0.0f, maxOffset);
            _lastOffsetDelta = 0.0f;
        }

        if (null != ListParent)
        {
            Vector3 pos = ListParent.localPosition;
            ListParent.localPosition = new Vector3(pos.x, _currentOffset, pos.z);
        }

        UpdateElements();
    }

    private void UpdateElements()
    {
        for (int i = 0; i < _objects.Count; ++i)
        {
            // Position of the row's top relative to the window's top.
            float elementPos = _objects[i].transform.localPosition.y + _currentOffset;
            bool visible = elementPos <= VisibleMargin && elementPos >= -ListHeight - VisibleMargin;
            if (_objects[i].activeSelf != visible)
            {
                _objects[i].SetActive(visible);
            }
        }
    }

    void OnPress(GameObject go, bool pressed)
    {
        if (!TurnedOn)
        {
            return;
        }
        _nowPressed = pressed;
        _draggedSinceUpdate = false;
    }

    /// <summary>
    /// A drag upwards moves the rows up, bringing later rows into view.
    /// </summary>
    void OnDrag(GameObject go, Vector2 dragVector)
    {
        if (!TurnedOn || !CanScroll())
        {
            return;
        }

        float delta = dragVector.y * UIManager.ScreenSizeCorrector.y;
        _lastOffsetDelta = delta;
        _draggedSinceUpdate = true;
        _currentOffset += delta;
        ApplyOffset();
    }
}
