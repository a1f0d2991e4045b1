namespace Racing.Events
{
	/// <summary>
	/// A vehicle's finish animation is over.
	/// </summary>
	public class OnVehicleAnimFinishAnimationEnded
	{
		public Vehicle vehicle;
	}
}
