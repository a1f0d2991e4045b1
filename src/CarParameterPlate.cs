/*
 * Draws one stat bar that compares an old and a new value against a full-scale value, with a
 * change segment and a signed label. It keeps drawn values (_fullValue, _oldValue, _newValue) and
 * targets (the _n-prefixed fields). SetValues only sets targets, and each Update eases the drawn
 * new value toward its target and redraws through Reset. SetValuesImmediate sets both and redraws
 * at once. Update also eases scale, shadow, label tint, border and segment alphas toward states
 * chosen by whether the value rose, fell or stayed.
 */
using UnityEngine;
using Game;

public class CarParameterPlate : MonoBehaviour {
    private const float SCALEFACTOR_X = 1.35f;
    private const float SCALEFACTOR_Y = 1.1f;

    public UISlicedSprite LineBackgroundSprite;
    public UISlicedSprite LineValueSprite;
    public UISlicedSprite LineBorder;
    public UISlicedSprite ShadowSprite;

    public UISlicedSprite GreenValueSprite;
    public UISlicedSprite GreenValueSpriteEnd;
    public UISlicedSprite RedValueSprite;
    public UISlicedSprite RedValueSpriteEnd;

    public UILabel ParameterNameLabel;
    public UILabel ParameterDeltaValueLabel;

    public ButtonHelper InfoButton;

    public CarParameterHint Hint;

    private int _fullValue = 100;
    private int _oldValue;
    private int _newValue;
    private int _nfullValue = 100;
    private int _noldValue;
    private int _nnewValue;

    /// <summary>
    /// Starts true so the first SetValues call draws immediately instead of animating.
    /// </summary>
    private bool _firstSet = true;

    /// <summary>
    /// Colors for a rise and a fall. SwapRedGreen exchanges them for stats where lower is better.
    /// </summary>
    private Color _plusColor = Color.green;
    private Color _minusColor = Color.red;

    /// <summary>
    /// Sprite references as assigned in the scene, kept so SwapRedGreen can restore or exchange the
    /// public fields any number of times.
    /// </summary>
    private UISlicedSprite _originalGreenValueSprite;
    private UISlicedSprite _originalGreenValueSpriteEnd;
    private UISlicedSprite _originalRedValueSprite;
    private UISlicedSprite _originalRedValueSpriteEnd;

    private string _parameterName;

    void Awake() {
        GreenValueSprite.color = new Color(1f, 1f, 1f, 0f);
        GreenValueSpriteEnd.color = new Color(1f, 1f, 1f, 0f);
        RedValueSprite.color = new Color(1f, 1f, 1f, 0f);
        RedValueSpriteEnd.color = new Color(1f, 1f, 1f, 0f);

        _originalGreenValueSprite = GreenValueSprite;
        _originalGreenValueSpriteEnd = GreenValueSpriteEnd;
        _originalRedValueSprite = RedValueSprite;
        _originalRedValueSpriteEnd = RedValueSpriteEnd;

        if (null != InfoButton) {
            InfoButton.AddOnTapDelegate(() => {
                Hint.ShowHint();
            });
        }
    }

    /// <summary>
    /// With normal false, the green fields point at the red sprites and the red fields at the green
    /// ones, all four turn 180 degrees around z, and the two colors swap. With normal true, the
    /// originals come back.
    /// </summary>
    private void SwapRedGreen(bool normal) {
        if (normal) {
            GreenValueSprite = _originalGreenValueSprite;
            GreenValueSpriteEnd = _originalGreenValueSpriteEnd;
            RedValueSprite = _originalRedValueSprite;
            RedValueSpriteEnd = _originalRedValueSpriteEnd;


            GreenValueSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
            GreenValueSpriteEnd.transform.localRotation = Quaternion.Euler(Vector3.zero);
            RedValueSprite.transform.localRotation = Quaternion.Euler(Vector3.zero);
            RedValueSpriteEnd.transform.localRotation = Quaternion.Euler(Vector3.zero);

            _plusColor = Color.green;
            _minusColor = Color.red;
        } else {
            RedValueSprite = _originalGreenValueSprite;
            RedValueSpriteEnd = _originalGreenValueSpriteEnd;
            GreenValueSprite = _originalRedValueSprite;
            GreenValueSpriteEnd = _originalRedValueSpriteEnd;

            GreenValueSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));
            GreenValueSpriteEnd.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));
            RedValueSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));
            RedValueSpriteEnd.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180f));

            _plusColor = Color.red;
            _minusColor = Color.green;
        }
    }

    public void SetValuesImmediate(int fullValue, int oldValue, int newValue, bool needSwapColors, string parameterName) {
        // needSwapColors true means a decrease should read as good, which CarParametersPlate
        // requests for weight.
        SwapRedGreen(!needSwapColors);

        _fullValue = _nfullValue = fullValue;
        _oldValue = _noldValue = oldValue;
        _newValue = _nnewValue = newValue;

        _parameterName = parameterName;

        Reset();
    }

    public void SetValues(int fullValue, int oldValue, int newValue, bool needSwapColors, string parameterName) {
        // Draws immediately, without animation, on the first call or when both the current targets
        // and the incoming values show no change.
        _firstSet = (_noldValue == _nnewValue && oldValue == newValue) || _firstSet;

        if (_nnewValue < oldValue) {
            _nnewValue = oldValue;
        }

        if (_firstSet) {
            _firstSet = false;
            SetValuesImmediate(fullValue, oldValue, newValue, needSwapColors, parameterName);
            return;
        }

        // Only targets change here. _fullValue and _oldValue are copied on the next Update, and
        // _newValue eases toward the new target over several frames.
        SwapRedGreen(!needSwapColors);

        _parameterName = parameterName;

        _nfullValue = fullValue;
        _noldValue = oldValue;
        _nnewValue = newValue;
    }

    void Reset() {
        // Every redraw closes an open hint, including each eased step driven by Update.
        if (null != Hint) {
            Hint.HideHint();
        }
        // Clamping to 0.._fullValue keeps the value bar no wider than the background.
        _newValue = Mathf.Clamp(_newValue, 0, _fullValue);
        var maxScaleX = LineBackgroundSprite.transform.localScale.x;
        // Bar width is the value's share of the background width; for example, background 200,
        // value 30 and full 120 give 50. The 0.001 keeps the scale from reaching zero.
        LineValueSprite.transform.localScale = new Vector3(0.001f + maxScaleX * _newValue / _fullValue, LineValueSprite.transform.localScale.y,
                                                           LineValueSprite.transform.localScale.z);
        ParameterNameLabel.text = _parameterName + " " + _newValue.ToString();
        ParameterDeltaValueLabel.text = string.Empty;
        if (_newValue > _oldValue) {
            // On a rise, the green segment starts 4 units before the value bar's end (its x plus
            // its width) and is as wide as the rise's share of the background.
            GreenValueSprite.transform.localPosition = new Vector3(
                LineValueSprite.transform.localPosition.x + LineValueSprite.transform.localScale.x - 4.0f,
                GreenValueSprite.transform.localPosition.y,
                GreenValueSprite.transform.localPosition.z
                );
            GreenValueSprite.transform.localScale = new Vector3(
                0.001f + maxScaleX * (_newValue - _oldValue) / _fullValue,
                GreenValueSprite.transform.localScale.y,
                GreenValueSprite.transform.localScale.z
                );
            // The end cap is at most 55 wide. Shorter segments shrink it in proportion and pull it
            // back left. For example, segment width 25 gives cutoffFactor about 0.45, cap width
            // about 25 and offset 17 - 30 * 0.33 = 7.1.
            const float MAXDELTASIZE = 55f;
            float deltaSize = (_newValue - _oldValue);
            float startSize = maxScaleX * deltaSize / _fullValue;
            float cutoffFactor = 1f;
            if (startSize < MAXDELTASIZE) {
                cutoffFactor = startSize / MAXDELTASIZE;
            } else {
                startSize = MAXDELTASIZE;
            }
            GreenValueSpriteEnd.transform.localPosition = GreenValueSprite.transform.localPosition + new Vector3(17f - (MAXDELTASIZE - startSize) * 0.33f, 0f, 0f);
            GreenValueSpriteEnd.transform.localScale = new Vector3(0.001f + MAXDELTASIZE * cutoffFactor,
                                                                   GreenValueSpriteEnd.transform.localScale.y,
                                                                   GreenValueSpriteEnd.transform.localScale.z);
            ParameterDeltaValueLabel.transform.localPosition = GreenValueSpriteEnd.transform.localPosition + new Vector3(0f, -5f, 0f);
            ParameterDeltaValueLabel.text = "+" + (_newValue - _oldValue).ToString();
            ParameterDeltaValueLabel.color = _plusColor;
        }

        if (_newValue < _oldValue) {
            // A fall mirrors the rise: the red segment starts 7 before the bar's end and is 7
            // wider than the fall's share, and its end cap is placed to the left.
            RedValueSprite.transform.localPosition = new Vector3(
                LineValueSprite.transform.localPosition.x + LineValueSprite.transform.localScale.x - 7.0f,
                RedValueSprite.transform.localPosition.y,
                RedValueSprite.transform.localPosition.z
                );
            RedValueSprite.transform.localScale = new Vector3(
                7f + maxScaleX * (_oldValue - _newValue) / _fullValue,
                RedValueSprite.transform.localScale.y,
                RedValueSprite.transform.localScale.z
                );
            const float MAXDELTASIZE = 55f;
            float deltaSize = (_oldValue - _newValue);
            float startSize = maxScaleX * deltaSize / _fullValue;
            float cutoffFactor = 1f;
            if (startSize < MAXDELTASIZE) {
                cutoffFactor = startSize / MAXDELTASIZE;
            } else {
                startSize = MAXDELTASIZE;
            }
            RedValueSpriteEnd.transform.localPosition = RedValueSprite.transform.localPosition - new Vector3(17f - (MAXDELTASIZE - startSize) * 0.33f, 0f, 0f);
            RedValueSpriteEnd.transform.localScale = new Vector3(0.001f + MAXDELTASIZE * cutoffFactor,
                                                                 RedValueSpriteEnd.transform.localScale.y,
                                                                 RedValueSpriteEnd.transform.localScale.z);
            ParameterDeltaValueLabel.transform.localPosition = RedValueSprite.transform.localPosition + new Vector3(RedValueSprite.transform.localScale.x, -5f, 0f);
            // The difference is negative here, so ToString supplies the minus sign.
            ParameterDeltaValueLabel.text = (_newValue - _oldValue).ToString();
            ParameterDeltaValueLabel.color = _minusColor;
        }
    }

    /// <summary>
    /// Moves a fifth of the way from _from to _to, truncated to int, and snaps to _to once a step
    /// would be under 1. Going from 50 to 100 gives 60, 68, 74, 79 and so on. At 96, 96.8 truncates
    /// back to 96, so it snaps to 100.
    /// </summary>
    private int MoveValue(int _from, int _to, int speed) {
        var newValue = (int)(((4f * _from + _to) * 0.2f));
        return Mathf.Abs(newValue - _from) < 1 ? _to : newValue;
    }

    void Update() {
        // Redraws only while a drawn value differs from its target. Full and old jump straight to
        // their targets, and only new is eased.
        if (_fullValue != _nfullValue || _oldValue != _noldValue || _newValue != _nnewValue) {
            _fullValue = _nfullValue;
            _oldValue = _noldValue;
            _newValue = MoveValue(_newValue, _nnewValue, (int)(Time.deltaTime * 1000f));
            Reset();
        }

        var changeProcess = 0f;
        var textProcess = 0.7f;
        if (_newValue != _oldValue) {
            // Eases per frame, a quarter of the way each frame, toward an enlarged 1.35 by 1.1
            // plate while a change is shown and back to normal size otherwise.
            transform.localScale = (transform.localScale * 3f + new Vector3(SCALEFACTOR_X, SCALEFACTOR_Y, 1f)) * 0.25f;
            changeProcess = 1f;
            textProcess = 1f;
        } else {
            transform.localScale = (transform.localScale * 3f + Vector3.one) * 0.25f;
        }
        var curAlpha = ShadowSprite.color.a;
        // Shadow alpha and label brightness move a tenth of the way each frame: toward 1 during a
        // change, and toward 0 and 0.7 otherwise.
        curAlpha = (curAlpha * (10.0f - 1) + changeProcess) * 0.1f;
        ShadowSprite.color = new Color(1, 1, 1, curAlpha);

        var curColor = ParameterNameLabel.color.r;
        curColor = (curColor * (10.0f - 1) + textProcess) * 0.1f;
        ParameterNameLabel.color = new Color(curColor, curColor, curColor, 1.0f);

        var borderColor = Color.black;
        var greenPlateProcess = 0f;
        var redPlateProcess = 0f;
        if (_newValue > _oldValue) {
            borderColor = _plusColor;
            greenPlateProcess = 1f;
            redPlateProcess = 0f;
        }
        if (_newValue < _oldValue) {
            borderColor = _minusColor;
            greenPlateProcess = 0f;
            redPlateProcess = 1f;
        }
        // The border eases toward the rise color, the fall color or black, so with swapped colors
        // a rise ends red.
        LineBorder.color = (LineBorder.color * 3f + borderColor) * 0.25f;

        // Only the segment matching the direction of change fades in and the other fades out.
        // After SwapRedGreen the fields name the sprites by role, not by hue.
        curAlpha = GreenValueSprite.color.a;
        curAlpha = (curAlpha * (10.0f - 1) + greenPlateProcess) * 0.1f;
        GreenValueSprite.color = new Color(1, 1, 1, curAlpha);
        GreenValueSpriteEnd.color = new Color(1, 1, 1, curAlpha);

        curAlpha = RedValueSprite.color.a;
        curAlpha = (curAlpha * (10.0f - 1) + redPlateProcess) * 0.1f;
        RedValueSprite.color = new Color(1, 1, 1, curAlpha);
        RedValueSpriteEnd.color = new Color(1, 1, 1, curAlpha);
    }
}
