namespace Racing.Events
{
	/// <summary>
	/// The race scene is being set up.
	/// </summary>
	public class OnRaceInitializing
	{
	}
}
