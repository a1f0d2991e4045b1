namespace Racing.Events
{
	/// <summary>
	/// The finish cutscene is over.
	/// </summary>
	public class OnRaceCutsceneFinished
	{
	}
}
