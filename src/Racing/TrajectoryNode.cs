using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// One point of a racing line, built from an editor node and moved sideways by the line's
	/// shift. Milestones are the XZ distance from the line's start; unifiedMilestone is the
	/// distance along the centre between the two lines, the same for paired nodes.
	/// </summary>
	[Serializable]
	public class TrajectoryNode
	{
		public int index;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public float vehicleAngle;
		public List<PathFlag> flags = new List<PathFlag>();
		public float milestone;
		public float unifiedMilestone;

		/// <summary>
		/// Set by TimeScaleZone: how much faster time runs for a vehicle on this line here, so that
		/// both lines take the same time through the zone. 1 outside zones.
		/// </summary>
		public float timeScale = 1f;

		private List<TrajectoryNodeAttribute> _attributes;

		private TrajectoryNode()
		{
		}

		/// <summary>
		/// The shift moves the node along the editor node's forward axis, which points across the
		/// track (as PathEditor.GetNodePositionForOpponentIndex does).
		/// </summary>
		public TrajectoryNode(int index, PathNodeEditor editorNode, float pathShift)
		{
			this.index = index;
			Transform t = editorNode.transform;
			position = t.position + t.forward * pathShift;
			rotation = t.rotation;
			vehicleAngle = editorNode.VehicleAngle;
			flags = new List<PathFlag>(editorNode.Flags);
			_attributes = editorNode.GetAttributes();
		}

		public bool HasFlag(PathFlag flag)
		{
			return flags.Contains(flag);
		}

		/// <summary>
		/// The first attribute of type T, or null when the node has none.
		/// </summary>
		public T GetAttribute<T>() where T : TrajectoryNodeAttribute
		{
			if (_attributes == null)
			{
				return null;
			}

			foreach (TrajectoryNodeAttribute attr in _attributes)
			{
				T found = attr as T;
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}

		/// <summary>
		/// A node to insert after this one: same angle, rotation and time scale, but no flags and
		/// no attributes, since those belong to the editor node.
		/// </summary>
		public TrajectoryNode CloneForTesselation()
		{
			TrajectoryNode node = new TrajectoryNode();
			node.index = index;
			node.position = position;
			node.rotation = rotation;
			node.vehicleAngle = vehicleAngle;
			node.milestone = milestone;
			node.unifiedMilestone = unifiedMilestone;
			node.timeScale = timeScale;
			return node;
		}

		public override string ToString()
		{
			return string.Format("#{0} {1} m{2:0.0} [{3}]", index, position, milestone, string.Join(",", flags));
		}
	}
}
