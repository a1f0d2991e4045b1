namespace Racing.Events
{
	/// <summary>
	/// A vehicle passes the start or the end node of a turn.
	/// </summary>
	public class OnVehicleNavPassedTurnNode
	{
		public enum Phase { Start, End }

		public Vehicle vehicle;
		public TrajectoryNode node;
		public VehicleNavigator.TurnDirection turnDirection;
		public Phase turnPhase;
	}
}
