namespace Racing.Events
{
	/// <summary>
	/// The arbiter asks everyone to get ready; isRestart is true for a later attempt.
	/// </summary>
	public class OnArbiterClaimReadyCheck
	{
		public bool isRestart;
	}
}
