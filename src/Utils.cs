using UnityEngine;

/// <summary>
/// Geometry and hierarchy helpers for the race. The race runs along X and up Y (the 2D plane);
/// turns happen in the XZ plane.
/// </summary>
public static class Utils
{
	/// <summary>
	/// The transform named name at any depth under root, or root itself when it has the name.
	/// </summary>
	public static Transform FindTransform(Transform root, string name)
	{
		if (root == null)
		{
			return null;
		}

		if (root.name == name)
		{
			return root;
		}

		return UnityUtils.FindTransform(root, name);
	}

	/// <summary>
	/// The object named name at any depth under root, or root itself when it has the name.
	/// </summary>
	public static GameObject FindObject(GameObject root, string name)
	{
		if (root == null)
		{
			return null;
		}

		Transform found = FindTransform(root.transform, name);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// Distance between the points, ignoring height.
	/// </summary>
	public static float GetDistanceXZ(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	/// <summary>
	/// Signed angle in degrees from a to b in the XY plane, counter-clockwise positive; 0 when
	/// either is zero there.
	/// </summary>
	public static float Angle2D(Vector3 a, Vector3 b)
	{
		if ((a.x == 0f && a.y == 0f) || (b.x == 0f && b.y == 0f))
		{
			return 0f;
		}

		return Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Signed angle in degrees that turns a into b about the up axis (Unity's sense: positive
	/// turns +Z towards +X); 0 when either is zero in the XZ plane.
	/// </summary>
	public static float Angle2DXZ(Vector3 a, Vector3 b)
	{
		if ((a.x == 0f && a.z == 0f) || (b.x == 0f && b.z == 0f))
		{
			return 0f;
		}

		return Mathf.Atan2(a.z * b.x - a.x * b.z, a.x * b.x + a.z * b.z) * Mathf.Rad2Deg;
	}

	public static void SetLocalX(Transform t, float x)
	{
		Vector3 p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}
}
