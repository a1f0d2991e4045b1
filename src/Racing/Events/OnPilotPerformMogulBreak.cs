namespace Racing.Events
{
	/// <summary>
	/// A vehicle brakes before a mogul section.
	/// </summary>
	public class OnPilotPerformMogulBreak
	{
		public Vehicle vehicle;
	}
}
