namespace Racing.Events
{
	/// <summary>
	/// A vehicle's stunt is scored.
	/// </summary>
	public class OnStuntScoreAcheived
	{
		public Vehicle vehicle;
		public float score;
	}
}
