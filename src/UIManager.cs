/*
 * Scene-level UI root that publishes its UI camera, layers and screen metrics, plus the HUD, GUI
 * and post-gameplay managers, through static properties. Awake fills these statics and sets
 * Instance, then calls AfterUIManagerAwake on each manager present, so those callbacks can already
 * read the camera and metrics. OnDestroy resets the references, so IsOnGUI, IsOnHUD,
 * IsOnPostGameplay and IsLoaded report false once the scene is gone.
 */
using UnityEngine;

public class UIManager: MonoBehaviour
{
    static UIManager _ui = null;
    public static UIManager Instance { get { return _ui; } }
    
    static HUDManagerBase _hud = null;
    public static HUDManagerBase HUDManager { get { return _hud; } }

    static GUIManager _gui = null;
    public static GUIManager GUIManager { get { return _gui; } }

    static UIMessages _uim = null;
    public static UIMessages UIMessages { get { return _uim; } }

    static PostGameplayManager _pgm = null;
    public static PostGameplayManager PostGameplayManager { get { return _pgm; } }

    static Camera _uicamera = null;
    public static Camera Camera { get { return _uicamera; } }

    static int _guiLayer = 0;
    public static int LayerGUI { get { return _guiLayer; } }

    static int _invisibleLayer = 0;
    public static int LayerInvisible { get { return _invisibleLayer; } }

    static CameraEffects _camEffects = null;
    public static CameraEffects CameraEffects { get { return _camEffects; } }

    public static float ActiveScreenHeight { get; private set; }
    public static float ActiveScreenWidth { get; private set; }

    public static float NearCamDepth { get; private set; }
    public static Vector2 ScreenSizeCorrector { get; private set; }

    public static UINotificationManager NotificationManager { get; private set; }

    static UIEventListener _backgroundTouchesRect;
    public static UIEventListener BackgroundTouchListener {get { return _backgroundTouchesRect; }}
    
    static CameraForegroundTouch _foregroundTouch;
    public static CameraForegroundTouch ForegroundTouch {get { return _foregroundTouch; }}

    
    void Awake()
    {
        // Requires a UIRoot on the same object; without one, it logs an error and destroys this
        // component.
        if(gameObject.GetComponent<UIRoot>() == null)
        {
            Debug.LogError("GUIManager requires that it was placed at UIRoot");
            DestroyImmediate(this);
        }
        _guiLayer = LayerMask.NameToLayer("GUI");
        _invisibleLayer = LayerMask.NameToLayer("Invisible");
        _uicamera = transform.FindChild("Camera").gameObject.GetComponent<Camera>();
        ActiveScreenHeight = gameObject.GetComponent<UIRoot>().activeHeight;
        // The width in UI units keeps the screen's aspect: activeHeight 720 on a 1920x1080 screen
        // gives 1280. The corrector is then about (0.667, 0.667) UI units per pixel.
        ActiveScreenWidth = ActiveScreenHeight * Screen.width / (float)Screen.height;
        ScreenSizeCorrector = new Vector2( ActiveScreenWidth / (float)Screen.width , ActiveScreenHeight / (float)Screen.height);
        NearCamDepth = gameObject.GetComponent<UIRoot>().manualHeight * 0.5f * _uicamera.near;
        _camEffects  = new CameraEffects(_uicamera
                                       , gameObject.GetComponent<UIRoot>().manualHeight * _uicamera.aspect
                                       , gameObject.GetComponent<UIRoot>().manualHeight);
        var backgroundTouch = transform.FindChild("Camera/BackgroundTouch/AnchorCenter/Panel/TouchableRect");
        _backgroundTouchesRect = (null == backgroundTouch ) ? null : backgroundTouch.gameObject.GetComponent<UIEventListener>();
        
        NotificationManager = new UINotificationManager();
        
        _uim = new UIMessages();
        _hud = gameObject.GetComponent<HUDManagerBase>();
        _gui = gameObject.GetComponent<GUIManager>();
        _pgm = gameObject.GetComponent<PostGameplayManager>();

        // Instance is set before the managers' callbacks run, so they see a loaded UI manager.
        _ui = this;
        
        if(_uim!=null)
            _uim.AfterUIManagerAwake();

        if (null != _hud)
            _hud.AfterUIManagerAwake();

        if (null != _gui)
            _gui.AfterUIManagerAwake();

        if (null!=_pgm)
            _pgm.AfterUIManagerAwake();
            
        // On a HUD scene, the UI camera clears depth only and keeps the rendered scene behind it;
        // OnDestroy restores SolidColor.
        if(IsOnHUD())
            _uicamera.clearFlags = CameraClearFlags.Depth;
            
        // Reuses an existing CameraForegroundTouch or adds one, then initialises it and activates
        // it with an empty callback.
        _foregroundTouch = _uicamera.gameObject.GetComponent<CameraForegroundTouch>();
        if( _foregroundTouch == null)
            _foregroundTouch = _uicamera.gameObject.AddComponent<CameraForegroundTouch>();
        _foregroundTouch.Init();
        _foregroundTouch.Activate(() => { });
    }

    
    /// <summary>
    /// Requires the background touch rect to have been found in Awake and to carry a BoxCollider.
    /// </summary>
    public static void TurnBackgroundTouchEnable(bool isEnable)
    {
        BackgroundTouchListener.gameObject.GetComponent<BoxCollider>().enabled = isEnable;
    }


    /// <summary>
    /// Each IsOn check reports whether that manager was found on this UIRoot in Awake.
    /// </summary>
    public static bool IsOnGUI()
    {
        return null != GUIManager;
    }

    public static bool IsOnHUD()
    {
        return null != HUDManager;
    }

    public static bool IsOnPostGameplay()
    {
        return null != PostGameplayManager;
    }
    
    public static bool IsLoaded()
    {
        return null != Instance;
    }

    /// <summary>
    /// Foreground touch is deactivated when loading ends only in the GUI scene.
    /// </summary>
    public static void OnLoadingFinished()
    {
        if(IsOnGUI())
            ForegroundTouch.DeactivateBy(0);
    }
    
    /// <summary>
    /// Scales both touch thresholds by screen dpi over 480, so at 320 dpi both shrink to two
    /// thirds. A dpi of 0 leaves them unchanged. The scaling multiplies in place, and Start calls
    /// it once.
    /// </summary>
    private void SetThreshold()
    {
        float dpi = Screen.dpi;
        float assumedDpi = 480f;

        if(dpi > 0)
        {
            _uicamera.gameObject.GetComponent<UICamera>().touchDragThreshold *= dpi / assumedDpi;
            _uicamera.gameObject.GetComponent<UICamera>().touchClickThreshold *= dpi / assumedDpi;
        }
    }
    
    void Start()
    {
        SetThreshold();

        Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceUILoaded());
        
        BadgeNewCountController.ForcedUpdate();
    }
    
    void Update()
    {
        CameraEffects.DoUpdate();
    }
    
    void OnDestroy()
    {
        // UIMessages is told about the scene close before its reference is dropped.
        _uim.OnSceneClose();
        _uicamera.clearFlags = CameraClearFlags.SolidColor;
        NotificationManager = null;
        _ui = null;
        _hud = null;
        _gui = null;
        _pgm = null;
        _uim = null;
        _uicamera = null;
    }
    
}
