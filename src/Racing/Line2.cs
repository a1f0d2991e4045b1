using UnityEngine;

namespace Racing
{
	/// <summary>
	/// A straight line in the plane, a * x + b * y = c.
	/// </summary>
	public struct Line2
	{
		public float a;
		public float b;
		public float c;

		public Line2(float a, float b, float c)
		{
			this.a = a;
			this.b = b;
			this.c = c;
		}

		/// <summary>
		/// The line through two points. Equal points give a = b = 0, which intersects nothing.
		/// </summary>
		public static Line2 ByPoints(Vector2 p1, Vector2 p2)
		{
			float a = p2.y - p1.y;
			float b = p1.x - p2.x;
			return new Line2(a, b, a * p1.x + b * p1.y);
		}

		/// <summary>
		/// Returns the crossing point, or NaN in both coordinates for parallel or degenerate lines.
		/// </summary>
		public static Vector2 GetLines2Intersection(Line2 l1, Line2 l2)
		{
			float det = l1.a * l2.b - l2.a * l1.b;
			if (Mathf.Abs(det) < 1e-6f)
			{
				return new Vector2(float.NaN, float.NaN);
			}

			return new Vector2((l2.b * l1.c - l1.b * l2.c) / det, (l1.a * l2.c - l2.a * l1.c) / det);
		}
	}
}
