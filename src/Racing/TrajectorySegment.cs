using System;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The piece of a racing line between two consecutive nodes.
	/// </summary>
	[Serializable]
	public class TrajectorySegment
	{
		public int index;
		public TrajectoryNode[] nodes;
		public float length;

		public TrajectorySegment(int index, TrajectoryNode from, TrajectoryNode to)
		{
			this.index = index;
			nodes = new TrajectoryNode[] { from, to };
			length = Vector3.Distance(from.position, to.position);
		}
	}
}
