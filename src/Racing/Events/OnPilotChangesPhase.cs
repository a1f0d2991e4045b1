namespace Racing.Events
{
	/// <summary>
	/// A vehicle enters a new race phase.
	/// </summary>
	public class OnPilotChangesPhase
	{
		public Vehicle vehicle;
		public Phase phase;
	}
}
