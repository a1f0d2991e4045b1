namespace Racing.Events
{
	/// <summary>
	/// The intro camera sequence is over.
	/// </summary>
	public class OnRaceIntroCameraFinished
	{
	}
}
