/*
 * Moves this object, in local space, to a position measured from the edges or centre of the
 * AnchorBy transform. The anchor's size comes from a MessageBoxBackground on AnchorBy (WndWidth by
 * WndHeight) when there is one, and from AnchorBy's localScale otherwise. In the editor it
 * repositions on every Update. In play mode it repositions in Start and then only for the first
 * few Update calls.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Anchor : MonoBehaviour 
{
	public enum HorizontalOffsetFrom
	{
		None,
		Left,
		Right,
		Center
	}

	public enum VerticalOffsetFrom
	{
		None,
		Top,
		Bottom,
		Center
	}

	/// <summary>
	/// Its localPosition is combined directly with this object's localPosition, so both values are
	/// read as coordinates in the same space.
	/// </summary>
	public Transform AnchorBy;
	/// <summary>
	/// Looked up once, on the first UpdateAnchor that finds AnchorBy set, and cached after that.
	/// </summary>
	MessageBoxBackground mbBackground;

	public HorizontalOffsetFrom		horizontalOffsetFrom;
	public float					horizontalOffsetValue;

	public VerticalOffsetFrom		verticalOffsetFrom;
	public float					verticalOffsetValue;

	//this workaround for the race condition in the Unity.
	//-3 is a number of steps between NGUI frame updates and when
	//we take the size of our parents
	int		_steps = 3;

	public void ForcedUpdate()
	{
		UpdateAnchor();
	}

	void Update()
	{
		// _steps counts 3, 2, 1, 0, so play mode gets four Update repositions after Start before
		// this check returns early. In edit mode the check never returns.
		if (_steps < 0 && Application.isPlaying)
			return;

		--_steps;
		this.ForcedUpdate();
	}
	
	void Start()
	{
		UpdateAnchor();
	}

	void UpdateAnchor()
	{
		Vector3? parentSize = null;

		if ((null == mbBackground) && (null != AnchorBy))
		{
			mbBackground = AnchorBy.gameObject.GetComponent<MessageBoxBackground>();
		}

		if (null != mbBackground)
		{
			parentSize = new Vector3(mbBackground.WndWidth, mbBackground.WndHeight, 1.0f);
		}
		else
		{
			if(null == AnchorBy)
			{
				Debug.LogError("Can not find anchor for " + this.gameObject.name);
			}

			parentSize = AnchorBy.localScale;
		}

		Vector3	newpos = transform.localPosition;

		// None leaves newpos.x at the current local x, so only the configured axis moves.
		switch(horizontalOffsetFrom)
		{
		case HorizontalOffsetFrom.Left:
			// Left edge plus an inward offset. Example: anchor x 10, width 100, offset 5 gives 10
			// - 50 + 5 = -35.
			newpos.x = AnchorBy.localPosition.x - 0.5f * parentSize.Value.x + horizontalOffsetValue;
			break;

		case HorizontalOffsetFrom.Right:
			// The offset is subtracted here, so a positive value also moves inward from the right
			// edge.
			newpos.x = AnchorBy.localPosition.x + 0.5f * parentSize.Value.x - horizontalOffsetValue;
			break;

		case HorizontalOffsetFrom.Center:
			newpos.x = AnchorBy.localPosition.x + horizontalOffsetValue;
			break;
		}
		
		switch(verticalOffsetFrom)
		{
		case VerticalOffsetFrom.Bottom:
			newpos.y = AnchorBy.localPosition.y - 0.5f * parentSize.Value.y + verticalOffsetValue;
			break;
		case VerticalOffsetFrom.Top:
			// Top mirrors Right: top edge minus the offset, so a positive value moves down into
			// the anchor.
			newpos.y = AnchorBy.localPosition.y + 0.5f * parentSize.Value.y - verticalOffsetValue;
			break;
		case VerticalOffsetFrom.Center:
			newpos.y = AnchorBy.localPosition.y + verticalOffsetValue;
			break;
		}

		this.transform.localPosition = newpos;
	}
}
