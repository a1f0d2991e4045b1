using UnityEngine;

/// <summary>
/// Base of the menu screens. GUIManager finds every screen among its children, calls Init once all
/// of them are known (so OnAwake can already name other screens as its back target) and shows one
/// screen at a time. Show makes this screen the visible one; back goes to DefBackwardScreen, or,
/// when a screen has none, to the screen it was opened from.
/// </summary>
public class GUIScreen : MonoBehaviour
{
    /// <summary>
    /// Screen that the back button leads to; null means back returns to the screen this one was
    /// opened from, and on the first screen shown there is no way back.
    /// </summary>
    protected GUIScreen DefBackwardScreen;

    /// <summary>
    /// The screen that was visible when this one was opened forward; going back does not change it.
    /// </summary>
    private GUIScreen _openedFrom;

    private bool _initialized;
    private bool _wasShown;

    public bool IsShown { get; private set; }

    /// <summary>
    /// Called by GUIManager once every screen is registered; runs OnAwake once and hides the screen.
    /// </summary>
    public void Init()
    {
        if (_initialized)
            return;
        _initialized = true;
        OnAwake();
        IsShown = false;
        gameObject.SetActive(false);
    }

    void Start()
    {
        OnStart();
    }

    void Update()
    {
        if (IsShown)
            OnAfterUpdate();
    }

    /// <summary>
    /// Makes this screen the visible one; showing the visible screen again does nothing.
    /// </summary>
    public void Show()
    {
        GUIManager.Instance.ShowScreen(this, false);
    }

    public void Hide()
    {
        if (!IsShown)
            return;
        IsShown = false;
        OnHide();
        gameObject.SetActive(false);
    }

    public void SetDefaultBackwardScreen(GUIScreen screen)
    {
        DefBackwardScreen = screen;
    }

    /// <summary>
    /// Where back leads from this screen, or null when there is no way back.
    /// </summary>
    public GUIScreen GetBackwardScreen()
    {
        return null != DefBackwardScreen ? DefBackwardScreen : _openedFrom;
    }

    /// <summary>
    /// Called by GUIManager: a forward show records the screen it came from, a backward one keeps it.
    /// </summary>
    internal void ShowFrom(GUIScreen previous, bool backward)
    {
        Init();
        if (!backward)
            _openedFrom = previous;
        gameObject.SetActive(true);
        IsShown = true;
        if (!_wasShown)
        {
            _wasShown = true;
            BeforeFirstShow();
        }
        OnShow();
    }

    /// <summary>
    /// Told when a notification concerning this screen was queued.
    /// </summary>
    public virtual void OnNotification()
    {
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void BeforeFirstShow()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnHide()
    {
    }

    protected virtual void OnAfterUpdate()
    {
    }
}
