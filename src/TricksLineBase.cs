/*
 * Holds the state and helpers shared by the three trick line kinds (simple tap, tap-and-hold,
 * endless hold). Show loads a PhaseInputProfile, resets the phase and scale and lets the subclass
 * pick its visuals; afterwards the controller drives the line through DoUpdate, while Awake wires
 * the button's tap and release to the virtual handlers. Subclasses end a trick by calling Hide and
 * then OnEndProcess, which the controller uses to hand the line its next trick.
 */
using UnityEngine;
using Racing;

public class TricksLineBase : MonoBehaviour
{	
    const float HOLDLINE_PIXELLENGTH = 600f;
    protected const float FORBUTTONS_OFFSET = 85f;

    #region External Variables
    public Camera OwnCamera;
    public ButtonHelper TrickButton;
    public TrickTapEndless TapEndless;
    public TrickTapHoldTube TapHold;
    public GameObject TapSimple;

    public delegate void OnEndProcessDelegate(TricksLineBase trickLine);
    public delegate bool CheckCurrent(PhaseInputProfile trickInfo);

    /// <summary>
    /// Both delegates start as no-ops, so until the controller wires CheckCurrentTrickInfo the
    /// input handlers treat every trick as not current.
    /// </summary>
    public OnEndProcessDelegate OnEndProcess = delegate(TricksLineBase trickLine) { };
    public CheckCurrent CheckCurrentTrickInfo = delegate(PhaseInputProfile trickInfo) { return false; };
    #endregion

    #region Internal Variables
    protected float _perfect1Coeff;
    protected float _perfect2Coeff;
    protected float _scale = 1f;
    protected bool _turnedOn;
    protected int _phase;
    protected bool _pressed;
    protected bool _allowInput;

    TricksLineSimpleTap _stCached;
    TricksLineTapAndHold _thCached;
    TricksLineTapEndless _teCached;
    float _screenWorkLength;

    protected PhaseInputProfile _info;
    #endregion

    #region Helpers
    /// <summary>
    /// Looks up the sibling component once and caches it; if the component is absent the lookup
    /// repeats on each access.
    /// </summary>
    public TricksLineSimpleTap st
    {
        get
        {
            if (_stCached == null)
                _stCached = GetComponent<TricksLineSimpleTap>();
            return _stCached;
        }
    }

    public TricksLineTapAndHold th
    {
        get
        {
            if (_thCached == null)
                _thCached = GetComponent<TricksLineTapAndHold>();
            return _thCached;
        }
    }

    public TricksLineTapEndless te
    {
        get
        {
            if (_teCached == null)
                _teCached = GetComponent<TricksLineTapEndless>();
            return _teCached;
        }
    }
    #endregion

    public bool IsWork()
    {
        return _turnedOn;
    }

    public bool isCurrent { get; set; }

    public void Show(PhaseInputProfile info)
    {
        gameObject.SetActive(true);

        _info = info;
        _phase = 1;
        _turnedOn = true;

        CalculateScale(info);

        ShowElements();

        TurnPulsation(false);
    }

    void Awake()
    {
        _turnedOn = false;
        _screenWorkLength = GetScreenWorkLength();

        TrickButton.AddOnTapDelegate(OnTrickButtonDown);
        TrickButton.AddOnReleaseDelegate(OnTrickButtonUp);
    }

    void Start()
    {
    }

    protected void TurnPulsation(bool pulseEnable)
    {
        TapHold.State = pulseEnable;
        TapEndless.State = pulseEnable;
    }

    float GetScreenWorkLength()
    {
        // Computed once in Awake: with an aspect of 1.5 and a local x of 100 this gives 1.5 × 1280
        // − 100 = 1820.
        return OwnCamera.aspect * 1280f - transform.localPosition.x;
    }

    protected void SetTransformX(Transform tr, float X)
    {
        var scaledX = X * _scale;
        tr.localPosition = new Vector3(scaledX, tr.localPosition.y, tr.localPosition.z);        
    }

    protected Color GetColorByPerfectCoeff(float pc)
    {
        // The coefficient is doubled and made positive, then blended: 0 gives pure green, 0.5
        // (doubled to 1) pure yellow, 1 (doubled to 2) pure red, and 0.25 an even green and yellow
        // mix.
        pc = Mathf.Abs(pc * 2f);

        float gva = Mathf.Clamp01(1f - pc);
        float rva = Mathf.Clamp01(pc - 1f);
        float yva = 1f - gva - rva;

        return Color.green * gva + Color.yellow * yva + Color.red * rva;
    }

    protected float GetZonePerfectCoeff(float distance, float width)
    {
        // Distance over half the zone width: distance 30 in a zone 120 wide gives 0.5; values
        // above 1 mean the target has not yet reached the zone, values below −1 that it has passed
        // it.
        return distance / (0.5f * width);
    }

    protected void TurnElements(bool? NeedTapHold, bool? NeedTapEndless, bool? NeedTapSimple)
    {
        // A null argument leaves that element's active state unchanged.
        if (NeedTapHold.HasValue)
            TapHold.gameObject.SetActive(NeedTapHold.Value);
        if (NeedTapEndless.HasValue)
            TapEndless.gameObject.SetActive(NeedTapEndless.Value);
        if (NeedTapSimple.HasValue)
            TapSimple.SetActive(NeedTapSimple.Value);
    }

    protected void CalculateScale(PhaseInputProfile info)
    {
        // A zone 55 wide gives a scale of 2; a zero width gives an infinite scale.
        _scale = 110f / info.taps1AreaWidth;
    }

    protected void CheckInputAllow(PhaseInputProfile info)
    {
        // Input is allowed once the near edge of zone 1, in scaled units, lies within the screen
        // work length: distance 500, width 50 and scale 2 give 900, allowed when the work length
        // is 1820.
        _allowInput = (info.distanceToPerfect1Tap - info.taps1AreaWidth) * _scale < _screenWorkLength;
    }

    #region VirtualFunctions
    protected virtual void OnTrickButtonDown() { }
    protected virtual void OnTrickButtonUp() { }

    protected virtual void ShowElements() { }

    public virtual void Hide() { }

    public virtual void DoUpdate(float position) { }
    #endregion
    
    protected PhaseInputProfile GetPhaseInputProfileClone(PhaseInputProfile prof)
    {
        // Builds a new profile with these five fields, so the per-frame shifts in DoUpdate leave
        // _info untouched; any other fields keep their defaults.
        return new PhaseInputProfile()
            {
                tapScenario = prof.tapScenario,
                distanceToPerfect1Tap = prof.distanceToPerfect1Tap,
                distanceToPerfect2Tap = prof.distanceToPerfect2Tap,
                taps1AreaWidth = prof.taps1AreaWidth,
                taps2AreaWidth = prof.taps2AreaWidth
            };
    }
}
