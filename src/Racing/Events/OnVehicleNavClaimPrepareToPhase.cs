namespace Racing.Events
{
	/// <summary>
	/// A vehicle is about to enter a phase.
	/// </summary>
	public class OnVehicleNavClaimPrepareToPhase
	{
		public Vehicle vehicle;
		public Phase phase;
	}
}
