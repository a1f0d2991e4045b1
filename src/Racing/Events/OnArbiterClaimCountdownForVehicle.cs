namespace Racing.Events
{
	/// <summary>
	/// The arbiter counts down for one vehicle; count runs 3, 2, 1, 0.
	/// </summary>
	public class OnArbiterClaimCountdownForVehicle
	{
		public Vehicle vehicle;
		public int count;
	}
}
