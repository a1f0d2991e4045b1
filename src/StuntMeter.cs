/*
 * Shows a floating value-and-name label pair that follows a bike on screen during a stunt, then
 * slides it back to its rest position and deactivates it. Awake records the rest position, and
 * Init must run before the first Show, because the showing state reads the race camera and bike
 * transform that Init stores. The Show overloads format numbers and pass them on to the
 * string-and-color overload, which sets text and color and starts the showing state. Update runs a
 * three-state machine: hide does nothing, showing tracks the bike with drift and smoothing, and
 * hiding moves the labels back while fading them.
 */
using System;
using UnityEngine;
using Racing;


[ExecuteInEditMode]
public class StuntMeter : MonoBehaviour
{
    //============Members===========
    public UILabel ValueLabel;
    public UILabel NameLabel;

    public Camera OwnCamera;

    private Vector3 _onJumpPosition;
    private Transform _bikeTransform;

    private Camera _raceCamera;
    private float _scr2dheight;
    private float _scr2dwidth;
    private float _gswu1;
    private float _gshu1;
    private OwnState _state = OwnState.hide;

    private Vector2 _deltaOffset = Vector2.zero;
    private float _deltaScale = 1;
    private Vector3 _hidePosition;
    private Color _color = Color.white;

    //============Methods===========

    void Awake()
    {
        _hidePosition = transform.localPosition;
    }
    public void Init(Transform bikeTransform, Camera raceCamera)
    {
        _bikeTransform = bikeTransform;
        _raceCamera = raceCamera;
        // The 2D space is 1280 units tall, and its width follows OwnCamera's aspect; for example,
        // aspect 0.5625 gives a width of 720.
        _scr2dheight = 1280;
        _scr2dwidth = OwnCamera.aspect * _scr2dheight;
        // Reciprocals of the race camera's pixel size let World2Screen multiply instead of divide.
        _gswu1 = 1.0f / _raceCamera.GetScreenWidth();
        _gshu1 = 1.0f / _raceCamera.GetScreenHeight();
    }
    /// <summary>
    /// Returns at least 0.0001; for example, 0 or a negative input returns 0.0001.
    /// </summary>
    private float CorrectScaleValue(float scv)
    {
        if (scv < 0.0001f)
            return 0.0001f;
        else
            return scv;
    }
    Vector3 World2Screen(Vector3 worldPoint)
    {
        var point = _raceCamera.WorldToScreenPoint(worldPoint);

        // Pixels become 0..1 fractions, then 0.5 is subtracted so the screen centre is the origin
        // before scaling to 2D units; for example, a point at the right edge maps to x = width /
        // 2.
        return new Vector3((point.x * _gswu1 - 0.5f) * _scr2dwidth, (point.y * _gshu1 - 0.5f) * _scr2dheight, 0);
    }
    
    enum OwnState
    {
        hide,
        showing,
        hiding
    }
    /// <summary>
    /// The previous smoothed position, null until the first showing frame.
    /// </summary>
    private Vector3? _oldPosition = null;
    void Update()
    {
        // Skips all motion while the game is paused or nearly paused.
        if (Time.timeScale < 0.01f)
            return;
        if (_state == OwnState.hide)
            return;
        if (_state == OwnState.hiding)
        {
            var velocity = _hidePosition - transform.localPosition;
            velocity.Normalize();
            // Moves toward the rest position at 1000 units per second, whatever the distance.
            velocity *= 1000 * Time.deltaTime;

            var dst = Vector3.Distance(_hidePosition, transform.localPosition);
            // Alpha is 1 at 400 or more units away and 0 at 100 or less; for example, 250 units
            // gives 0.5.
            var showMeterColor = Mathf.Clamp01((dst - 100) / 300f);
            float scale = (NameLabel.transform.localScale.x + 9) * 0.1f;
            NameLabel.color = new Color(_color.r, _color.g, _color.b, showMeterColor);
            ValueLabel.color = new Color(_color.r, _color.g, _color.b, showMeterColor);
            // Within 5 units the meter switches to hide and deactivates its GameObject, so Update
            // stops running until Show reactivates it.
            if (dst < 5)
            {
                _state = OwnState.hide;
                gameObject.SetActive(false);
            }
            transform.localPosition += velocity;
        }
        if (_state == OwnState.showing)
        {
            // The label drifts 23 units per second left and 7 up, and grows by 0.6 scale per
            // second while shown.
            _deltaOffset.x -= Time.deltaTime*23;
            _deltaOffset.y += Time.deltaTime*7;
            
            _deltaScale += Time.deltaTime*0.6f;
            
            // Anchors to a point one unit behind the bike and 1.5 units above it, converted to 2D
            // space.
            Vector3 pos = World2Screen(_bikeTransform.position - _bikeTransform.forward + _bikeTransform.up * 1.5f) + new Vector3(_deltaOffset.x, _deltaOffset.y, 0);
            pos.x -= 150;
            if(_oldPosition == null)
                _oldPosition = pos;
            else
                _oldPosition = pos = (pos * 2 + _oldPosition.Value * 8) * 0.1f;
            transform.localPosition = pos;
            transform.localScale = new Vector3(_deltaScale, _deltaScale, 1);

            
            Vector3 pp = World2Screen(_bikeTransform.position);
            Vector3 pd = World2Screen(_bikeTransform.position - _bikeTransform.forward);

            // cf is 0.5 when the bike's rear point has the same screen x as the bike, and moves by
            // 0.5 for each 333 units of horizontal offset; the result is not clamped.
            float cf = (pd.x - pp.x) * 0.003f * 0.5f + 0.5f;

            var eu = transform.rotation.eulerAngles;
            // Yaw blends from 322 at cf 0 to 384 at cf 1; for example, cf 0.5 gives 353.
            eu.y = 322 * (1f - cf) + 384 * cf;
            
            transform.rotation = Quaternion.Euler(eu);
        }
    }

    /// <summary>
    /// Only changes state; Update performs the slide back and the fade.
    /// </summary>
    public void Hide()
    {
        _state = OwnState.hiding;
    }

    /// <summary>
    /// Rounds down to two decimals before formatting; for example, 3.149 becomes "3.14" and -1.234
    /// becomes "-1.24".
    /// </summary>
    public void Show(float val, string valName)
    {
        if(!HUDManagerBase.IsHUDVisible)
            return;
        
        Show(string.Format("{0:0.00}", Mathf.Floor(val * 100) / 100), valName);
    }
    public void Show(float val, string valName, Color color)
    {
        if (!HUDManagerBase.IsHUDVisible)
            return;
        
        Show(string.Format("{0:0.00}", Mathf.Floor(val * 100) / 100), valName, color);
    }
    public void Show(string val, string valName)
    {
        if(!HUDManagerBase.IsHUDVisible)
            return;
        
        Show(val, valName, Color.white);
    }
    
    public void Show(string val, string valName, Color color)
    {
        // Each overload returns early when the HUD is hidden, so no text, color or state changes.
        if(!HUDManagerBase.IsHUDVisible)
            return;
        
        _color = color;
        ValueLabel.text = val;
        NameLabel.text = valName;
        NameLabel.color = _color;
        ValueLabel.color = _color;
        // A repeated Show while already showing only updates text and color, and keeps the current
        // drift, scale and position.
        if (_state != OwnState.showing)
        {
            gameObject.SetActive(true);
            _deltaOffset = Vector2.zero;
            _deltaScale = 1f;
            _state = OwnState.showing;
        }
    }
}
