// Stand-in for the NGUI UI toolkit's UITexture: keeps its material and UV rectangle; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material { get; set; }
	public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
