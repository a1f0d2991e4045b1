/*
 * Flags that record which input hardware the device offers, one bool per capability.
 */
using UnityEngine;
public struct InputCaps
{
    public bool HasMouse;
    public bool HasMultiTouchSensor;
    public bool HasTouchPad;
    public bool HasGyroscope;
    public bool HasMiddleMouseBotton;
    public bool HasSensor;   
}
