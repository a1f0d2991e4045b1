namespace Racing.Events
{
	/// <summary>
	/// A vehicle lands after a finished stunt.
	/// </summary>
	public class OnPilotPerformStuntLanding
	{
		public Vehicle vehicle;
	}
}
