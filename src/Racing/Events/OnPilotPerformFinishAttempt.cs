namespace Racing.Events
{
	/// <summary>
	/// A vehicle crosses the finish line of an attempt that is not its last.
	/// </summary>
	public class OnPilotPerformFinishAttempt
	{
		public Vehicle vehicle;
	}
}
