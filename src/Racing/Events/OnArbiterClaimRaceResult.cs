namespace Racing.Events
{
	/// <summary>
	/// The arbiter announces the race result.
	/// </summary>
	public class OnArbiterClaimRaceResult
	{
	}
}
