namespace Racing.Events
{
	/// <summary>
	/// The race HUD is loaded.
	/// </summary>
	public class OnRaceUILoaded
	{
	}
}
