// Stand-in for the NGUI UI toolkit's UIFont: a font that can hand on to a replacement font; holds no glyphs.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public UIFont replacement { get; set; }
}
