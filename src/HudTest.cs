/*
 * Pushes sample data into the HUD every frame. When its flags are set, it writes the frame time as
 * motocross delta and result text, and rising counters as step-up scores. While enableGUI is true,
 * it also feeds an accumulated time value into the tricks line controller found at Start.
 */
using UnityEngine;
using System;

public class HudTest : MonoBehaviour
{
    public bool enableGUI = true;
    public bool updateGUI_MC = false;
    public bool updateGUI_SU = false;

    public bool labelsAutoRefresh = true;
    TricksLineController _tlc;

    void Start()
    {
        // Start must run before Update uses _tlc; the first TricksLineController in the scene is
        // the one used.
        _tlc = (TricksLineController)FindObjectOfType(typeof(TricksLineController));
    }

    float _dist = 0;
    int _oppSc = 1;
    int _plSc = 0;

    void Update()
    {
        if (updateGUI_MC)
            UpadteMotocrossHud();

        if (updateGUI_SU)
            UpadteStepupHud();

        if (!enableGUI)
            return;

        // _dist accumulates elapsed seconds rather than a distance from the scene; at 60 fps it
        // grows by about 0.0167 per frame.
        _dist += Time.deltaTime;
        _tlc.DoUpdate(_dist);
    }

    void UpadteMotocrossHud()
    {
        // The frame time is formatted to three decimals, so 0.016667 becomes "0.017".
        string deltaStr = string.Format("{0:0.000}", Time.deltaTime);
        UIManager.HUDManager.ShowInfoDelta(HUDTopPlate.WhosData.Player, deltaStr);
        UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Player, Color.green, deltaStr);
        UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Player, Color.green, deltaStr);
    }

    void UpadteStepupHud()
    {
        // Both counters climb by one per frame, and the opponent stays one ahead because it starts
        // at 1.
        _plSc += 1;
        _oppSc += 1;
        UIManager.HUDManager.ShowInfoParametersName(Zenmetor.Localization.Strings.GetParticularString("HUD best score label", "Best"));
        UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Player, Color.red, _plSc.ToString());
        UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Opponent, Color.red, _oppSc.ToString());
    }

    private void SetLabelUpdateable(bool enable)
    {
        UnityEngine.Object[] objs = FindObjectsOfType(typeof(UILabel));
        foreach (UnityEngine.Object l in objs)
        {
        }
    }
}
