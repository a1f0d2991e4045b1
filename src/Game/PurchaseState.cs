namespace Game
{
	//
	// Sale/purchase state of a component or a collection
	//
	public enum PurchaseState
	{
		/// <summary>
		/// Purchased means owned.
		/// </summary>
		Purchased,
		
		/// <summary>
		/// Available means it can be bought now.
		/// </summary>
		Available,
		
		Delivering, // gradual extraction process
							
		Locked, // unlocks with progression
				// Do not provide a purchase option because progression is not enough.
		
		Invisible, // Retract forever,e.g. never should come up again & never purchasable.
	
		AvailableForFree, // ( = locked)  Available for free - promotion, level-up discount,etc.
	
		LockedByRPLimit, // ( = locked)  Locked by rank points limitation. Can be opened.
		
		OngoingSeasonPrize // season related feature, prize included in each ongoing season.
						   // during season e.g. condidered as owned, after season's end - becomes availible for purchase
	};
}
