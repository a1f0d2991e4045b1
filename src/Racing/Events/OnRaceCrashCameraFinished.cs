namespace Racing.Events
{
	/// <summary>
	/// The crash camera sequence is over.
	/// </summary>
	public class OnRaceCrashCameraFinished
	{
	}
}
