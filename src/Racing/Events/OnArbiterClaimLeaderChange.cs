namespace Racing.Events
{
	/// <summary>
	/// The arbiter names a new race leader.
	/// </summary>
	public class OnArbiterClaimLeaderChange
	{
		public Vehicle leader;
	}
}
