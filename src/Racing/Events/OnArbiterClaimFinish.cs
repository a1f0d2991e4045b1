namespace Racing.Events
{
	/// <summary>
	/// The arbiter declares the race finished.
	/// </summary>
	public class OnArbiterClaimFinish
	{
	}
}
