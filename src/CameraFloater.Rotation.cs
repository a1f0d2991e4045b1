using UnityEngine;

public partial class CameraFloater
{
	/// <summary>
	/// Turns vector about axis by angle degrees, in place.
	/// </summary>
	private static void RotateVector(ref Vector3 vector, Vector3 axis, float angle)
	{
		vector = Quaternion.AngleAxis(angle, axis) * vector;
	}
}
