/*
 * Serves as one Bezier control point, whose child "Lever" offset is added for the outgoing handle
 * and subtracted for the incoming one, so both handles stay mirrored through the node.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BezierNode : MonoBehaviour
{
	private Transform _ownLever;
	
	void Awake()
	{
		_ownLever = transform.FindChild("Lever");
	}
	
	public Vector3 GetNodePosition()
	{
		return transform.localPosition;
	}

	public Vector3 GetPrevLeverPosition()
	{
		return GetNodePosition() - _ownLever.transform.localPosition;
	}

	public Vector3 GetNextLeverPosition()
	{
		return GetNodePosition() + _ownLever.transform.localPosition;
	}
	
	void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
		Gizmos.DrawSphere(this.transform.position, 0.02f);
		
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(_ownLever.transform.position, 0.02f);
		Gizmos.DrawLine(this.transform.position, _ownLever.transform.position);
	}
}
