/*
 * Shows a fading indicator sprite at the touch point when one of two full-screen press areas is
 * pressed, and forwards press-down events to the assigned callbacks. Start hooks both listeners'
 * onPress. Each handler moves and rotates the one shared sprite and sets the fade value. Update
 * lowers that value every frame and uses it as the sprite's alpha, so the sprite stays opaque
 * while held and fades out after release.
 */
using UnityEngine;
using System;

public class FullScreenGearButtons : MonoBehaviour
{
    public UIEventListener LeftEventListener = null;
    public UIEventListener RightEventListener = null;

    public UISprite ButtonSprite;
    /// <summary>
    /// Fade value that Update turns into alpha after clamping to 0..1. Left and right presses both
    /// write it.
    /// </summary>
    private float _butSpriteColor;

    public Action OnLeftButtonClick = null;
    public Action OnRightButtonClick = null;

    void Start()
    {
        LeftEventListener.onPress = OnLeftListener;
        RightEventListener.onPress = OnRightListener;
    }

    /// <summary>
    /// Maps screen pixels to UI units with the origin at the screen centre. For example, a touch at
    /// x=960 on a 1920-pixel-wide screen gives (0.5 - 0.5) * width = 0, the centre.
    /// </summary>
    private Vector2 GetLastTouchPoint()
    {
        float x = ((UICamera.lastTouchPosition.x / Screen.width) - 0.5f) * UIManager.ActiveScreenWidth;
        float y = ((UICamera.lastTouchPosition.y / Screen.height) - 0.5f) * UIManager.ActiveScreenHeight;
        return new Vector2(x, y);
    }

    void OnLeftListener(GameObject go, bool touchstate)
    {
        // With no callback assigned, the press is ignored, including the visual feedback.
        if (OnLeftButtonClick == null)
            return;
       
        // While held, infinity keeps the alpha at 1 whatever Update subtracts. On release, 2.0
        // stays opaque for about 10 frames and then fades to zero over about 10 more.
        _butSpriteColor = touchstate ? float.PositiveInfinity : 2.0f;
        ButtonSprite.transform.localPosition = GetLastTouchPoint();
        // A left press turns the sprite 180 degrees about Z. A right press resets it to no
        // rotation.
        ButtonSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));

        if (touchstate)
        {
            OnLeftButtonClick();
        }
        
    }

    void OnRightListener(GameObject go, bool touchstate)
    {
        if (OnRightButtonClick == null)
            return;

        _butSpriteColor = touchstate ? float.PositiveInfinity : 2.0f;
        ButtonSprite.transform.localPosition =  GetLastTouchPoint();
        ButtonSprite.transform.localRotation = Quaternion.identity;

        if (touchstate)
        {
            OnRightButtonClick();
        }
    }

    void Update()
    {
        // The step is per frame, not scaled by deltaTime, so the fade speed depends on frame rate.
        _butSpriteColor -= 0.1f;
        ButtonSprite.color = new Color(1, 1, 1, Mathf.Clamp01(_butSpriteColor));
    }
}
