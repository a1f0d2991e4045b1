namespace Racing.Events
{
	/// <summary>
	/// The race is over.
	/// </summary>
	public class OnRaceFinished
	{
	}
}
