using System.Collections.Generic;

namespace Racing
{
	/// <summary>
	/// A stretch of track between TIME_ADJUST_START and TIME_ADJUST_END, holding the same nodes of
	/// every racing line. The longer lines get a higher time scale so every vehicle crosses the
	/// stretch in the same time.
	/// </summary>
	public class TimeScaleZone
	{
		private readonly List<Trajectory> _trajectories = new List<Trajectory>();

		public TimeScaleZone(int trajectoryCount)
		{
			for (int i = 0; i < trajectoryCount; ++i)
			{
				_trajectories.Add(new Trajectory());
			}
		}

		public int TrajectoryCount
		{
			get { return _trajectories.Count; }
		}

		public Trajectory GetTrajectory(int index)
		{
			return _trajectories[index];
		}

		public void AppendNodeToTrajectory(int trajectoryIndex, TrajectoryNode node)
		{
			Trajectory trajectory = _trajectories[trajectoryIndex];
			if (trajectory.nodes.Count > 0)
			{
				TrajectoryNode prev = trajectory.nodes[trajectory.nodes.Count - 1];
				trajectory.segments.Add(new TrajectorySegment(trajectory.segments.Count, prev, node));
			}
			trajectory.nodes.Add(node);
		}

		/// <summary>
		/// The length of the shortest line in the zone; a zone of one node has length 0.
		/// </summary>
		public float GetShortestTrajectoryLength()
		{
			float shortest = float.MaxValue;
			foreach (Trajectory trajectory in _trajectories)
			{
				float length = trajectory.GetMilestoneLength();
				if (length < shortest)
				{
					shortest = length;
				}
			}

			return _trajectories.Count > 0 ? shortest : 0f;
		}

		/// <summary>
		/// Sets the scale on the line's nodes in the zone. A NaN or infinite factor (a zone of
		/// zero length) leaves them at 1.
		/// </summary>
		public void SetTimeScaleForTrajectory(int trajectoryIndex, float timeScale)
		{
			if (float.IsNaN(timeScale) || float.IsInfinity(timeScale))
			{
				timeScale = 1f;
			}

			foreach (TrajectoryNode node in _trajectories[trajectoryIndex].nodes)
			{
				node.timeScale = timeScale;
			}
		}
	}
}
