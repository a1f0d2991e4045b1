namespace Game
{
	//
	// Game purchase validation helper.
	//
	public enum ValidationCase
	{
		/// <summary>
		/// Each case picks which checks run.
		/// </summary>
		Purchase, // should pass all tests.
		Own, // Avoids currency check
		Delivery, // Same as purchase.
		
		// Are used for PVE&PVP events
		StartPVE,
		/// <summary>
		/// Resource checks for starting events.
		/// </summary>
		StartPVP
	}
}
