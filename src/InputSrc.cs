/*
 * Input sources numbered in separate bands: devices 1 to 3, mouse buttons 10 to 12, and fingers 20
 * to 22.
 */
using UnityEngine;

    public enum InputSrc
    {
        PCKeyboard = 1,
        Mouse = 2,
        TouchPad = 3,
       
        MouseLeft = 10,
        MouseRight = 11,
        MouseMiddle = 12,
       
        Finger1 = 20,
        Finger2 = 21,
        Finger3 = 22,
    }
