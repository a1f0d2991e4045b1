using UnityEngine;

/// <summary>
/// Window frame of a message box: Update sizes the sliced frame sprite to WndWidth by WndHeight
/// (old NGUI sizes a sliced sprite by its scale); anchors inside the box read the size from here.
/// </summary>
public class MessageBoxBackground : MonoBehaviour
{
	public int WndWidth = Mathf.RoundToInt(MessageBox.DEF_MESSAGEBOX_WIDTH);
	public int WndHeight = Mathf.RoundToInt(MessageBox.DEF_MESSAGEBOX_HEIGHT);

	public UISlicedSprite Frame;

	public void Update()
	{
		if (null == Frame)
			return;
		Vector3 scale = Frame.transform.localScale;
		if (scale.x != WndWidth || scale.y != WndHeight)
			Frame.transform.localScale = new Vector3(WndWidth, WndHeight, scale.z);
	}
}
