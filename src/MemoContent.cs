/*
 * Shows a scrollable memo in a modal box with one button, which closes the box and then runs an
 * optional action. Text taller than the 700-unit visible area scrolls in two ways: dragging the
 * text, which keeps moving with inertia after release, or dragging a scrollbar knob. Both write
 * _currentOffset, which UpdateScroll clamps and applies every frame. When the text fits, the
 * scrollbar is hidden and every input handler returns early.
 */
using System;
using UnityEngine;

public class MemoContent : MonoBehaviour
{
    private const float VISIBLE_RECT_HEIGHT = 700f;
    public UIEventListener TouchRect;

    public UIEventListener ScrollPointEventListener;
    public UISprite		ScrollPoint;
    public UISprite		ScrollLine;

    public UILabel CaptionLabel;
    public UILabel TextLabel;

    public ButtonHelper ButtonOk;
    public UILabel ButtonCaptionLabel;

    public Action OnClickAction;

    private string _text;
    private string _caption;
    private string _buttonCaption;
    private Action _buttonAction;

    private MessageBox _ownMBox;
    private float _textHeightDelta;

    private Vector2 _lastOffsetDelta = Vector2.zero;
    private Vector2 _currentOffset = Vector2.zero;

    private bool _trPressed = false;
    private bool _scPressed = false;
	
    public static MessageBox Show(string Text, string Caption, string ButtonCaption, Action ButtonAction = null)
	{	
        // Empty text and caption hide the box's own labels, because the memo prefab supplies its
        // own.
        MessageBox messagebox = MessageBox.Create(string.Empty, string.Empty, 1180f, 1070, true);
        messagebox.CloseButtonEnable = false;
        GameObject go = messagebox.AddPrefabFromResources("Prefabs/Elements/MemoContent");        
        MemoContent content = go.GetComponent<MemoContent>();
        content.Init(Text, Caption, ButtonCaption, ButtonAction, messagebox);
        UIMessages.AddMessageBoxOnTopOfStack(messagebox);
        return messagebox;
	}
	
    private void Awake()
    {
        TouchRect.onPress = OnPressTouchRect;
        TouchRect.onDrag = OnDragTouchRect;

        ScrollPointEventListener.onPress = OnPressScrollPoint;
        ScrollPointEventListener.onDrag = OnDragScrollPoint;
    }

    private void Init(string Text, string Caption, string ButtonCaption, Action ButtonAction, MessageBox OwnMBox)
    {
        TextLabel.text = Text;
        CaptionLabel.text = Caption;
        ButtonCaptionLabel.text = ButtonCaption;

        _ownMBox = OwnMBox;
        ButtonOk.SetOnClickDelegate(delegate
        {
            _ownMBox.Close();
            if (ButtonAction != null)
            {
                ButtonAction();
            }
        });
        TextLabel.transform.localPosition = Vector3.zero;

        // This is the scroll range in label units: a label scaled to 1000 gives a delta of 300, so
        // offset y runs from 0 to 300.
        _textHeightDelta = TextLabel.relativeSize.y * TextLabel.transform.localScale.y - VISIBLE_RECT_HEIGHT;
        if (_textHeightDelta <= 0.01f)
        {
            ScrollPoint.gameObject.SetActive(false);
            ScrollLine.gameObject.SetActive(false);
        }

    }

    void OnPressTouchRect(GameObject go, bool isPressed)
    {
        if (_textHeightDelta <= 0.01f)
        {
            return;
        }
        _trPressed = isPressed;
    }

    private void OnDragTouchRect(GameObject go, Vector2 dragVector)
    {
        if (_textHeightDelta <= 0.01f)
        {
            return;
        }
        // Drag deltas are scaled to UI units and build up a velocity that is also applied at once.
        // While the text is pressed, UpdateScroll zeroes this velocity every frame; after release,
        // whatever remains keeps moving the text.
        _lastOffsetDelta += new Vector2(dragVector.x * UIManager.ScreenSizeCorrector.x,
                                     dragVector.y * UIManager.ScreenSizeCorrector.y);
        _currentOffset += _lastOffsetDelta;
    }

    private void OnPressScrollPoint(GameObject go, bool isPressed)
    {
        if (_textHeightDelta <= 0.01f)
        {
            return;
        }
        _scPressed = isPressed;
        if (_scPressed)
        {
            // Grabbing the knob stops any inertial scrolling left over from an earlier text drag.
            _lastOffsetDelta = Vector2.zero;
        }
    }

    private void OnDragScrollPoint(GameObject go, Vector2 dragVector)
    {
        if (_textHeightDelta <= 0.01f)
        {
            return;
        }
        if (_scPressed)
        {
            // Knob y is zero at the top and negative going down, so negating it gives the distance
            // down the line. Dividing by the line's y scale turns that into a 0..1 fraction, which
            // maps onto the text range and is clamped later.
            float newpos = -ScrollPoint.transform.localPosition.y;
            newpos -= dragVector.y * UIManager.ScreenSizeCorrector.y;
            
			float p = newpos / ScrollLine.transform.localScale.y;
            _currentOffset.y = p * _textHeightDelta; 
		}
    }

    private void UpdateScroll()
    {
        if (_textHeightDelta <= 0.01f)
        {
            return;
        }

        if (_trPressed)
        {
            _lastOffsetDelta = Vector2.zero;
        }
        else
        {
            _currentOffset += _lastOffsetDelta;
            // Released inertia decays by 5% per frame.
            _lastOffsetDelta *= 0.95f;
        }

        _currentOffset.y = Mathf.Clamp(_currentOffset.y, 0.0f, _textHeightDelta);
        TextLabel.transform.localPosition = new Vector3(0, _currentOffset.y, 0);

        float p = _currentOffset.y / _textHeightDelta;
        // The knob tracks the scroll fraction: with delta 300, offset 150 and a line scaled to
        // 400, it sits at y -200.
        ScrollPoint.transform.localPosition = new Vector3(0, -p * ScrollLine.transform.localScale.y, -20);

    }

    private void Update()
    {
        UpdateScroll();
    }
}
