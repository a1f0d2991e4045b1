/*
 * Scrolls a horizontal strip of equal-width child objects under ParentOffset. It can be moved by
 * touch drag with coasting, or by an automatic spin that speeds up, then slows down onto a chosen
 * object and highlights it as the prize. Each LateUpdate applies the touch scroll, then the spin,
 * then the highlight. It then either wraps elements from one end to the other (cycling mode) or
 * clamps the strip so its ends stay on screen. Callers fill the strip with AddElement and
 * FinishAdding, start the spin with StartAutoscroll, and later call StopAutoscroll with the target
 * and a callback. Every move goes through Roll, which also counts down the distance still left to
 * the target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MysteryBoxRoller : MonoBehaviour
{
    public Transform ParentOffset;
    public UIEventListener EventListener;
    public UISprite ForegroundGraySprite;

    public bool UserScrollAvail = true;
    /// <summary>
    /// Размер окна видимости
    /// </summary>
    const float VISIBLE_WINDOW_WIDTH = 1500.0f;
    /// <summary>
    /// Auto-spin speed in local units per second; growing by MAXSCROLLPLUSALPHA per second, the cap
    /// is reached after one second.
    /// </summary>
    const float MAXSCROLLSPEED = 10000.0f;      //Максимальная скорость автоскрола
    const float MAXSCROLLPLUSALPHA = 10000.0f;  //Ускорение ручного автоскрола
    const float MAXSCROLLMINUSALPHA = 1500.0f;   //Замедление ручного автоскрола
    const float MIN_SPEED_FOR_STOP = 4000.0f;


    /// <summary>
    /// Elements in left-to-right order; Cicler rotates this list as it wraps, so index 0 is the
    /// current leftmost element rather than the first one added.
    /// </summary>
    List<GameObject> _objects = new List<GameObject>();
    /// <summary>
    /// Sum of all added widths: the x where the next element goes, and the length of one full lap
    /// used by StopAutoscroll and Cicler.
    /// </summary>
    float _fullWidth = 0.0f;

    bool _nowPressed = false;
    bool _ciclerEnabled = false;

    /// <summary>
    /// Ends of the strip as added; read only by the clamp used while cycling is off, when Cicler
    /// does not rotate the list.
    /// </summary>
    Transform _firstElementTransform = null;
    Transform _lastElementTransform = null;

    Vector2 _lastOffsetDelta = Vector2.zero;
    Vector2 _currentOffset = Vector2.zero;
    /// <summary>
    /// Width of the most recently added element; Cicler and the clamp assume every element has this
    /// width.
    /// </summary>
    float _cellWidth = 520.0f;

    /// <summary>
    /// Inspector toggles read once per frame by UpdateForAutoscroll, each cleared as soon as it is
    /// handled.
    /// </summary>
    public bool START = false;
    public bool STOP = false;

    bool _autoscrollEnable = false;
    float _autoScrollSpeed = 0.0f;
    GameObject _objForStop = null;
    /// <summary>
    /// Distance the strip must still move left before the target reaches x = 0; Roll adds each
    /// shift to it, and the stop completes once it drops below zero.
    /// </summary>
    float _waitingObjDistance = 0.0f;
    bool _scrollWaitingForObject = false;
    /// <summary>
    /// Allowed overhang for the non-cycling clamp; FinishAdding replaces this default.
    /// </summary>
    float _nociclerMaxOffset = 500.0f;

    //to Rewarded
    GameObject _rewardedObject = null;
    bool _InShowRegardState = false;
    /// <summary>
    /// Progress of the prize highlight, counted from -1 up past 2 at two units per second.
    /// </summary>
    float _regardState = 0.0f;
    Action _onRollFinishedAction = null;

    void Awake()
    {
        // Presses only record whether a finger is down; drags are applied to the strip by
        // UpdateTouchScroll, and only while UserScrollAvail is set.
        EventListener.onPress = OnPress;
        EventListener.onDrag = OnGrag;

        //Set State At Start
        SetForegroundGraySpriteAlpha(0.0f);
    }

    /// <summary>
    /// Alpha below 0.001 hides the overlay object outright instead of drawing it transparent;
    /// otherwise the overlay is tinted white with the given alpha.
    /// </summary>
    void SetForegroundGraySpriteAlpha(float alpha)
    {
        if (alpha < 0.001f)
        {
            ForegroundGraySprite.gameObject.SetActive(false);
        }
        else
        {
            ForegroundGraySprite.gameObject.SetActive(true);
            ForegroundGraySprite.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
    }

    void OnPress(GameObject go, bool isPressed)
    {
        _nowPressed = isPressed;
    }

    void OnGrag(GameObject go, Vector2 dragVector)
    {
        // The drag is scaled by the screen correction and accumulated into the per-frame velocity,
        // and that velocity is added to the pending offset that UpdateTouchScroll applies.
        _lastOffsetDelta += new Vector2(dragVector.x * UIManager.ScreenSizeCorrector.x, dragVector.y * UIManager.ScreenSizeCorrector.y);
        _currentOffset += _lastOffsetDelta;
    }

    /// <summary>
    /// Destroys every element and returns the strip to empty and non-cycling, so AddElement starts
    /// again from x = 0.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < _objects.Count; ++i)
        {
            Destroy(_objects[i]);
        }
        _objects.Clear();
        _fullWidth = 0.0f;
        _ciclerEnabled = false;
        _firstElementTransform = null;
        _lastElementTransform = null;
    }

    /// <summary>
    /// Places each element at x = _fullWidth, so elements start at 0 and sit edge to edge; three
    /// 520-wide cells land at 0, 520 and 1040. Each element is named by its index and moved to the
    /// ParentOffset layer.
    /// </summary>
    public void AddElement(GameObject go, float width)
    {
        _objects.Add(go);
        go.transform.parent = ParentOffset.transform;
        go.transform.localPosition = new Vector3(_fullWidth, 0.0f, 0.0f);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        go.name = "item" + (_objects.Count - 1).ToString();
        UIUtils.ChangeObjectsIerarchyLayer(go, ParentOffset.gameObject.layer);
        _fullWidth += width;
        _cellWidth = width;
        if (null == _firstElementTransform) _firstElementTransform = go.transform;
        _lastElementTransform = go.transform;
    }

    /// <summary>
    /// Settles positions with ten LateUpdate passes, then sets the clamp overhang to half the
    /// screen minus half a cell minus 15; a 1920 screen with 520 cells gives 960 - 260 - 15 = 685.
    /// </summary>
    public void FinishAdding()
    {
        //compute last position
        for (int i = 0; i < 10; ++i)
        {
            LateUpdate();
        }
        _nociclerMaxOffset = UIManager.ActiveScreenWidth * 0.5f - _cellWidth * 0.5f - 15.0f;
    }

    /// <summary>
    /// Wraps at most one element per call to keep the strip centred on x = 0. If first + last
    /// exceeds one cell width (plus 1), the strip has drifted right and the last element moves
    /// before the first. If the sum is below minus one cell width, the first moves after the last.
    /// Five 520 cells spanning -1640 to 440 sum to -1200, so the first moves to 960. Returns
    /// whether a wrap happened; fewer than two elements never wrap.
    /// </summary>
    bool Cicler()
    {
        bool result = false;

        if (_objects.Count < 2) return result;

        float firstPosX = _objects[0].transform.localPosition.x;
        float lastPosX = _objects[_objects.Count - 1].transform.localPosition.x;

        float objForStopX = 0.0f;
        if (null != _objForStop)
        {
            objForStopX = _objForStop.transform.localPosition.x;
        }

        //left part nearest to left border? move last to first
        if (lastPosX - 1.0f > -(firstPosX - _cellWidth))
        {
            _objects.Insert(0, _objects[_objects.Count - 1]);
            _objects.RemoveRange(_objects.Count - 1, 1);
            _objects[0].transform.localPosition = _objects[1].transform.localPosition - new Vector3(_cellWidth, 0.0f, 0.0f);
            ResetVisibles();
            result = true;
        }
        //right part nearest to right boarder? move first to last
        else if (firstPosX + 1.0f < -(lastPosX + _cellWidth))
        {
            _objects.Add(_objects[0]);
            _objects.RemoveRange(0, 1);
            _objects[_objects.Count - 1].transform.localPosition = _objects[_objects.Count - 2].transform.localPosition + new Vector3(_cellWidth, 0.0f, 0.0f);
            ResetVisibles();
            result = true;
        }
        // If the stop target itself crossed zero while wrapping, the remaining distance is
        // corrected. A jump of exactly _fullWidth, such as -1300 to 1300 with width 2600, gives
        // 2600 - 1300 + (-1300) = 0.
        if (null != _objForStop)
        {
            float objForStopNewX = _objForStop.transform.localPosition.x;
            if (objForStopX < 0.0f && objForStopNewX > 0.0f)
            {
                float changes = _fullWidth - objForStopNewX + objForStopX;
                _waitingObjDistance -= changes; 
            }
            else if (objForStopNewX < 0.0f && objForStopX > 0.0f)
            {
                _waitingObjDistance -= (objForStopNewX + objForStopX);
            }
        }
        return result;
    }

    void Start()
    {
    }

    /// <summary>
    /// Shifts every element by deltaX, forcing y and z to 0 and scale to 1, and adds the same shift
    /// to the remaining stop distance, so leftward rolls count it down.
    /// </summary>
    void Roll(float deltaX)
    {
        for (int i = 0; i < _objects.Count; ++i)
        {
            GameObject go = _objects[i];
            go.transform.localPosition = new Vector3(go.transform.localPosition.x + deltaX, 0.0f, 0.0f);
            go.transform.localScale = Vector3.one;
        }
        _waitingObjDistance += deltaX;
    }

    /// <summary>
    /// Activates only elements whose x lies within 1500 units of 0, calling SetActive only when the
    /// state changes.
    /// </summary>
    void ResetVisibles()
    {
        for (int i = 0; i < _objects.Count; ++i)
        {
            GameObject go = _objects[i];
            bool active = Mathf.Abs(go.transform.localPosition.x) < VISIBLE_WINDOW_WIDTH;
            if (go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }
    }

    /// <summary>
    /// While a finger is down, the velocity is cleared each frame, so the strip follows only the
    /// drag events. After release, the leftover velocity keeps adding to the offset and shrinks by
    /// 5% per frame, which gives a coasting scroll.
    /// </summary>
    void UpdateTouchScroll()
    {
        if (UserScrollAvail == false) return;
        if (_nowPressed)
        {
            _lastOffsetDelta = Vector2.zero;
        }
        _currentOffset += _lastOffsetDelta;
        _lastOffsetDelta *= 0.95f;

        if (_currentOffset.magnitude > 0.001f)
        {
            Roll(_currentOffset.x);
            ResetVisibles();
        }
        // The applied x offset is cleared so it is not rolled again next frame.
        _currentOffset.x = 0.0f;

    }

    /// <summary>
    /// All movement runs first, then wrapping or clamping, so the strip is corrected in the same
    /// frame it moved.
    /// </summary>
    void LateUpdate()
    {
        UpdateTouchScroll();
        UpdateForAutoscroll();
        UpdateForShowRegardState();

        if (_ciclerEnabled)
        {
            Cicler();
        }
        else
        {
            // Without cycling, the first element may not sit right of -_nociclerMaxOffset, and the
            // last may not sit left of +_nociclerMaxOffset. With the first at -600 and an overhang
            // of 685, the excess of 85 is rolled back so it lands at -685. Hitting a limit also
            // drops any coasting velocity. Both end transforms are read, so at least one element
            // must have been added.
            float firstMaxOffset = _firstElementTransform.localPosition.x + _nociclerMaxOffset;
            if (firstMaxOffset > 0.0f)
            {
                Roll(-firstMaxOffset);
                ResetVisibles();
                _lastOffsetDelta = Vector2.zero;
            }

            float lastMinOffset = _lastElementTransform.localPosition.x - _nociclerMaxOffset;
            if (lastMinOffset < 0.0f)
            {
                Roll(-lastMinOffset);
                ResetVisibles();
                _lastOffsetDelta = Vector2.zero;
            }
        }
    }

    void UpdateForAutoscroll()
    {
        if (true == START)
        {
            START = false;
            StartAutoscroll();
        }
        if (true == STOP)
        {
            STOP = false;
            // STOP targets whatever element sits at index 5, so it needs at least six elements.
            StopAutoscroll(_objects[5], null);
        }

        if (false == _autoscrollEnable && null == _objForStop)
        {
            return;
        }

        if (_autoscrollEnable)
        {
            // Speed grows by 10000 per second up to 10000 and the strip moves left.
            _autoScrollSpeed = Mathf.Clamp(_autoScrollSpeed += Time.deltaTime * MAXSCROLLPLUSALPHA, 0.0f, MAXSCROLLSPEED);
            Roll(-_autoScrollSpeed * Time.deltaTime);
            ResetVisibles();
        }
        else
        {
            _scrollWaitingForObject = true;
            // Slowing down: speed scales with the square root of the remaining distance over 2000,
            // so it stays full beyond 2000 and is half at 500 (sqrt 0.25). The square root lets
            // the distance reach zero in finite time instead of only approaching it.
            float distAlpha = Mathf.Clamp01(_waitingObjDistance * 0.0005f);
            distAlpha = Mathf.Sqrt(distAlpha);
            distAlpha *= _autoScrollSpeed;
            Roll(-distAlpha * Time.deltaTime);
            ResetVisibles();
        }

        // Finishing needs the slowing phase to have run at least one frame and the target to have
        // passed x = 0; the target then becomes the prize, and all scroll state is reset.
        if (_scrollWaitingForObject && _waitingObjDistance < 0.0f)
        { 
            _rewardedObject = _objForStop;
            OnAutoscrollFinished();
            _autoScrollSpeed = 0.0f;
            _autoscrollEnable = false;
            _currentOffset = Vector3.zero;
            _lastOffsetDelta = Vector3.zero;
            _objForStop = null;
        }
    }

    void OnAutoscrollFinished()
    {
        // Moves the prize to z = -600, keeping x and y, and starts the highlight at -1, which
        // gives a 0.5 second pause before the fade.
        _rewardedObject.transform.localPosition = new Vector3(_rewardedObject.transform.localPosition.x, _rewardedObject.transform.localPosition.y, -600.0f);
        _InShowRegardState = true;
        _regardState = -1.0f;
    }

    //Show regard
    void UpdateForShowRegardState()
    {
        // The highlight lasts 1.5 seconds. For the first 0.5 s the state climbs from -1 to 0 with
        // nothing visible. Over the next 0.5 s the overlay fades to 0.6 alpha and the prize grows
        // to 1.2 times in x and y. The state then holds until it passes 2, when the finish
        // callback runs.
        if (_InShowRegardState == false) return;
        _regardState += Time.deltaTime * 2.0f;
        float regAlpha = Mathf.Clamp01(_regardState);
        SetForegroundGraySpriteAlpha(regAlpha * 0.6f);
        _rewardedObject.transform.localScale = new Vector3(1.0f + regAlpha * 0.2f, 1.0f + regAlpha * 0.2f, 1.0f);
        if (_regardState > 2.0f)
        {
            _InShowRegardState = false;
            if (_onRollFinishedAction != null) _onRollFinishedAction();
        }
    }

    /// <summary>
    /// Switches on cycling, which only Clear turns off again, hides the overlay and locks touch
    /// scrolling; UpdateForAutoscroll then accelerates the spin.
    /// </summary>
    public void StartAutoscroll()
    {
        _ciclerEnabled = true;
        SetForegroundGraySpriteAlpha(0.0f);
        _InShowRegardState = false;
        UserScrollAvail = false;
        _autoscrollEnable = true;
        _scrollWaitingForObject = false;
        _InShowRegardState = false;
    }

    /// <summary>
    /// Begins slowing down rather than stopping at once; objForStop must not be null. The distance
    /// is the target's x, plus _fullWidth when that x is negative or under 1000. With width 2600, x
    /// = 300 gives 2900 and x = -400 gives 2200.
    /// </summary>
    public void StopAutoscroll(GameObject objForStop, Action OnRollFinishedAction)
    {
        _onRollFinishedAction = OnRollFinishedAction;
        UserScrollAvail = false;
        _autoscrollEnable = false;
        _scrollWaitingForObject = false;
        _objForStop = objForStop;
        _waitingObjDistance = _objForStop.transform.localPosition.x;
        if (_waitingObjDistance < 0.0f)
        {
            _waitingObjDistance = _fullWidth + _waitingObjDistance;
        }
        else if(_waitingObjDistance < 1000.0f)
        {
            _waitingObjDistance += _fullWidth;
        }
    }
}
