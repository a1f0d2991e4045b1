namespace Racing.Events
{
	/// <summary>
	/// The race scene is set up.
	/// </summary>
	public class OnRaceInitialized
	{
	}
}
