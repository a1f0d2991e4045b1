/*
 * Converts integer R, G and B channels to a Unity Color by dividing each by 255, so 255, 128, 0
 * gives about 1, 0.502, 0; values outside 0–255 are not clamped.
 */
using UnityEngine;

namespace Game
{
    public class ColorRef : EntityRef
    {
        public int R;
        public int G;
        public int B;

        public Color RGB()
        {
            return new Color((float)R / 255, (float)G / 255, (float)B / 255);
        }
    }
}
