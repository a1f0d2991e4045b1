using UnityEngine;

namespace Racing
{
	/// <summary>
	/// A segment in the plane between two points.
	/// </summary>
	public struct Segment2
	{
		public Vector2 p1;
		public Vector2 p2;

		public Segment2(Vector2 p1, Vector2 p2)
		{
			this.p1 = p1;
			this.p2 = p2;
		}

		/// <summary>
		/// The line the segment lies on.
		/// </summary>
		public Line2 GetLine()
		{
			return Line2.ByPoints(p1, p2);
		}
	}
}
