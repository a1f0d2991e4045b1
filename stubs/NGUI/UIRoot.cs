// Stand-in for the NGUI UI toolkit's UIRoot: the root of the UI, with the virtual screen height the UI is laid out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	/// <summary>The height the UI is laid out for: the manual height, as the UI keeps it fixed.</summary>
	public int activeHeight { get { return manualHeight; } }
}
