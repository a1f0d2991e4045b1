/*
 * Fades a localized hint panel in and out for one vehicle parameter. ShowHint fills the label from
 * parameterType and sets a show flag, each Update moves the panel alpha toward that flag, and a
 * tap on any listed button clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class CarParameterHint : MonoBehaviour {
    public enum ParameterType {
        noset = 0,
        power,
        weight,
        grip,
        control
    };

    public UIPanel OwnPanel;
    public UILabel OwnLabel;

    public ParameterType parameterType;

    public List<ButtonHelper> ButtonsToHide;

    private bool _needShow = false;

    void Awake() {
        OwnPanel.alpha = 0f;

        // Each listed button's tap clears the show flag, and the panel then fades out over the
        // following frames.
        int lenght = ButtonsToHide.Count;
        for (int i = 0; i < lenght; i++) {
            ButtonsToHide[i].AddOnTapDelegate(() => { HideHint(); });
        }
    }

    public void ShowHint() {
        string text = string.Empty;

        // noset has no case, so it leaves the label empty while the panel still fades in.
        switch (parameterType) {
            case ParameterType.weight:
                text = Zenmetor.Localization.Strings.GetParticularString("Bike parameter hint text", "Weight text \n weight description weight description weight description");
                break;
            case ParameterType.power:
                text = Zenmetor.Localization.Strings.GetParticularString("Bike parameter hint text", "Power text \n power description power description power description");
                break;
            case ParameterType.control:
                text = Zenmetor.Localization.Strings.GetParticularString("Bike parameter hint text", "Control text \n control description control description control description");
                break;
            case ParameterType.grip:
                text = Zenmetor.Localization.Strings.GetParticularString("Bike parameter hint text", "Grip text \n grip description grip description grip description");
                break;
        }

        OwnLabel.text = text;
        _needShow = true;
    }

    public void HideHint() {
        _needShow = false;
    }

    void Update() {
        // Alpha rises at 4 per second and falls at 2 per second, clamped to 0..1, so a full
        // fade-in takes 0.25 s and a fade-out 0.5 s.
        float newAlpha = _needShow ? 4f : -2f;
        OwnPanel.alpha = Mathf.Clamp01(OwnPanel.alpha + newAlpha * Time.deltaTime);
    }
}
