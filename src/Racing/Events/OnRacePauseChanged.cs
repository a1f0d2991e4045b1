namespace Racing.Events
{
	/// <summary>
	/// The race is paused or resumed.
	/// </summary>
	public class OnRacePauseChanged
	{
		public bool paused;
	}
}
