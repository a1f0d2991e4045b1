// Stand-in for the NGUI UI toolkit's UICamera: the camera that would turn touches into UI events; keeps its thresholds and the last touch.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Where the last touch was, in screen pixels; set by whoever plays the touch.</summary>
	public static Vector2 lastTouchPosition = Vector2.zero;

	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;
}
