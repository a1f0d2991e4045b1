namespace Racing.Events
{
	/// <summary>
	/// The race starts again after a respawn.
	/// </summary>
	public class OnRaceRestarted
	{
	}
}
