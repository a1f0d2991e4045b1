namespace Game
{
	public enum PvpTutorialState
	{
		/// <summary>
		/// Runs from WELCOME_MESSAGE to COMPLETE in declared order.
		/// </summary>
		WELCOME_MESSAGE,			// PvP tutorial was not started yet. Show welcome message.
		PVP_EXPLAIN_MESSAGE, 		// Enter PVP
		GRANT_SPECIAL_BOOST,		// Grant boost item
		BOOST_MESSAGE,				// Boost equip prompt
		EQUIP_BOOST,				// Boost not equipped
		EQUIP_BOOST_COMPLETE,		// Boost equipped
		WIN_STREAK_EXPLAIN,			// Boost applied after PvP race
		COMPLETE					// PvP tutorial completed
	}
}
