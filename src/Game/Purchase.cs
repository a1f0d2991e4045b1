namespace Game
{
	// Applies only to expendables, e.g. all types of upgrades & tricks
	public enum Purchase
	{
		/// <summary>
		/// InstantByHC and DurableBySC differ in delivery, as the names show.
		/// </summary>
		InstantByHC,
		DurableBySC,
		/// <summary>
		/// Free once the rank point limit is met.
		/// </summary>
		FreeByRPLimit
	}
}
