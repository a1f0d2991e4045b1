/*
 * Colours a child sprite named "LampSprite" with one of two colours, in edit mode too. TurnOn,
 * TurnOff and Switch set TurnedON and then repaint through Reset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LampIndicator : MonoBehaviour
{
    public bool TurnedON = false;
    public Color32 turnOnColor;
    public Color32 turnOffColor;

    private UISprite _lampSprite;

    void Awake()
    {
        _lampSprite = transform.FindChild("LampSprite").gameObject.GetComponent<UISprite>();
    }

    /// <summary>
    /// Start calls this so the initial TurnedON value is painted.
    /// </summary>
    void Reset()
    {
        _lampSprite.color = TurnedON ? turnOnColor : turnOffColor;
    }

    public void TurnOn()
    {
        TurnedON = true;
        Reset();
    }

    public void TurnOff()
    {
        TurnedON = false;
        Reset();
    }

    public void Switch(bool turnOn)
    {
        if (turnOn)
            TurnOn();
        else
            TurnOff();
    }

    void Start()
    {
        Reset();
    }
}
