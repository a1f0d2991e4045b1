/*
 * Switches parts of the scene on and off for testing. Start finds the HUD manager and its "Camera"
 * child and applies the main-camera and HUD flags to them. The helper methods toggle renderers on
 * vehicles, on the rider meshes, or on everything, split by whether the renderer lies under the
 * HUD. Objects are looked up on first use and cached in fields, so objects created later are not
 * seen. DelayedPause waits one frame, then applies the pause flag to the time scale and the fixed
 * physics step.
 */
using UnityEngine;
using System;
using System.Collections;
using Racing;

public class PartsDisablesTest : MonoBehaviour
{
    public bool enableGUI = true;
    public bool enableMainCamera = true;
    public bool enableHud = true;

    bool enableBikesRender = true;
    bool enableBikersRender = true;
    bool enableSceneRender = true;
    bool enableHudRender = true;
    bool enableLabelsAutoUpdate = true;

    void EnableBikesRender(bool enable)
    {
        if (_bikes == null)
            _bikes = FindObjectsOfType(typeof(Vehicle));

        foreach (object o in _bikes)
        {
            Vehicle bikeObj = o as Vehicle;
            GameObject bike = bikeObj.gameObject;
            Renderer[] rs = bike.GetComponentsInChildren<Renderer>();

            foreach (Renderer r in rs)
                r.enabled = enable;
        }
    }

    void EnableBikersRender(bool enable)
    {
        if (_bikers == null)
        {
            Vehicle[] bikes = (Vehicle[])FindObjectsOfType(typeof(Vehicle));
            _bikers = new SkinnedMeshRenderer[bikes.Length];

            for (int i = 0; i < bikes.Length; ++i)
            {
                // Each vehicle needs a child named Character_01 that carries a
                // SkinnedMeshRenderer; the array order follows the order returned by
                // FindObjectsOfType.
                _bikers[i] = UnityUtils.FindChild(bikes[i].gameObject, "Character_01").GetComponent<SkinnedMeshRenderer>();
            }
        }

        foreach (SkinnedMeshRenderer r in _bikers)
            r.enabled = enable;
    }

    private void EnableRenderers(bool enable, bool forHud)
    {
        if (_allRenderers == null)
            _allRenderers = FindObjectsOfType(typeof(Renderer));

        // _hud is assigned in Start, so this method needs Start to have run first.
        Transform hudTr = _hud.transform;
        foreach (object o in _allRenderers)
        {
            Renderer r = o as Renderer;

            // With forHud true only renderers under the HUD transform change, and with false only
            // those outside it, so one cached list serves both switches.
            bool shouldChange = forHud
                ? r.transform.IsChildOf(hudTr)
                : !r.transform.IsChildOf(hudTr);

            if (shouldChange)
                r.enabled = enable;
        }
    }

    private void SetLabelUpdateable(bool enable)
    {
        if (_allLabels == null)
            _allLabels = FindObjectsOfType(typeof(UILabel));

        foreach (UnityEngine.Object l in _allLabels)
        {
        }
    }

    bool pause = false;
    HUDManager2 _hud;
    Transform _hudCam;
    Camera _mainCam;
    UnityEngine.Object[] _bikes;
    UnityEngine.Object[] _allRenderers;
    UnityEngine.Object[] _allLabels;
    SkinnedMeshRenderer[] _bikers;

    void Start()
    {
        _hud = FindObjectOfType(typeof(HUDManager2)) as HUDManager2;
        _hudCam = _hud.transform.Find("Camera");
        _mainCam = Camera.mainCamera;
        
        _mainCam.enabled = enableMainCamera;
        _hudCam.gameObject.SetActive(enableHud);
    }

    IEnumerator DelayedPause()
    {
        // Yielding null postpones the time changes until the next frame.
        yield return null;

        Time.timeScale = pause ? 0f : 1f;
        Time.fixedDeltaTime = pause ? 0.02f : 0.002f;
    }
}
