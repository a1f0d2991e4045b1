using System;
using System.Collections.Generic;

namespace Racing
{
	/// <summary>
	/// A racing line: its nodes in driving order and the segments between them.
	/// </summary>
	[Serializable]
	public class Trajectory
	{
		public List<TrajectoryNode> nodes = new List<TrajectoryNode>();
		public List<TrajectorySegment> segments = new List<TrajectorySegment>();

		/// <summary>
		/// Distance from the first node to the last, by their milestones; 0 with fewer than two
		/// nodes.
		/// </summary>
		public float GetMilestoneLength()
		{
			if (nodes.Count < 2)
			{
				return 0f;
			}

			return nodes[nodes.Count - 1].milestone - nodes[0].milestone;
		}

		/// <summary>
		/// The first node carrying the flag, or null.
		/// </summary>
		public TrajectoryNode FindNode(PathFlag flag)
		{
			foreach (TrajectoryNode node in nodes)
			{
				if (node.HasFlag(flag))
				{
					return node;
				}
			}

			return null;
		}
	}
}
