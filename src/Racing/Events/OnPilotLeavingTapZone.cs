namespace Racing.Events
{
	/// <summary>
	/// A vehicle has left every tap zone of its phase.
	/// </summary>
	public class OnPilotLeavingTapZone
	{
		public Vehicle vehicle;
	}
}
