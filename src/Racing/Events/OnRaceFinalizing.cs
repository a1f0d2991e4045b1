namespace Racing.Events
{
	/// <summary>
	/// The race is about to be torn down and its results built.
	/// </summary>
	public class OnRaceFinalizing
	{
	}
}
