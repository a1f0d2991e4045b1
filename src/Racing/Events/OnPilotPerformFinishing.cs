namespace Racing.Events
{
	/// <summary>
	/// A vehicle crosses the finish line for the last time.
	/// </summary>
	public class OnPilotPerformFinishing
	{
		public Vehicle vehicle;
	}
}
