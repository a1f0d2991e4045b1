// Stand-in for Unity's Plane and GeometryUtility: the plane math and the frustum test, done for real.
namespace UnityEngine
{
	public struct Plane
	{
		public Plane(Vector3 inNormal, float d)
		{
			normal = inNormal.normalized;
			distance = d;
		}

		public Vector3 normal { get; }
		public float distance { get; }

		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes (left, right, bottom, top, near, far) of the camera's view, facing inwards.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				int row = i / 2;
				float sign = i % 2 == 0 ? 1f : -1f;
				Vector3 n = new Vector3(m[3, 0] + sign * m[row, 0], m[3, 1] + sign * m[row, 1], m[3, 2] + sign * m[row, 2]);
				float d = m[3, 3] + sign * m[row, 3];
				float length = n.magnitude;
				planes[i] = length > 0f ? new Plane(n / length, d / length) : new Plane(Vector3.zero, 0f);
			}
			return planes;
		}

		/// <summary>True when the box is inside or crosses every plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				Vector3 farthest = bounds.center + new Vector3(n.x >= 0f ? bounds.extents.x : -bounds.extents.x,
					n.y >= 0f ? bounds.extents.y : -bounds.extents.y, n.z >= 0f ? bounds.extents.z : -bounds.extents.z);
				if (p.GetDistanceToPoint(farthest) < 0f) return false;
			}
			return true;
		}
	}
}
