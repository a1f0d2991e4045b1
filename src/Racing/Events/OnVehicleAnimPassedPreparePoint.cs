namespace Racing.Events
{
	/// <summary>
	/// A vehicle is close enough to its next action to prepare for it.
	/// </summary>
	public class OnVehicleAnimPassedPreparePoint
	{
		public Vehicle vehicle;
		public PreparePoint preparePoint;
		public TrajectoryNode targetNode;
	}
}
