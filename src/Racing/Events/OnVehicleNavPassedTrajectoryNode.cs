namespace Racing.Events
{
	/// <summary>
	/// A vehicle passes a node of its trajectory.
	/// </summary>
	public class OnVehicleNavPassedTrajectoryNode
	{
		public Vehicle vehicle;
		public TrajectoryNode node;
	}
}
