namespace Game
{
	// There is no strict order of TutorialState's, except for the first and
	// the last ones.
	public enum TutorialState
	{
		/// <summary>
		/// Only the first and last values have a fixed order; do not rely on order in between.
		/// </summary>
		RACING_RACE_1_EXPLAINING_BASICS, // ok. this one teach you how to brake/accelerate, selecting that race is your best option
		RACING_RACE_2_WITH_TRIVIAL_OPPONENT, // lame attraction which we want to put an end, no jumps, no real racing
		SHOP_PURCHASING_BIKE, // explain how to buy a bike
		// optinally custom bike stat tooltips and selecting "path towards T2/T3" for future races
		RACING_RACE_3_WITH_HARD_POSSIBLE_OPPONENT, // first real race with jumps. You have some for 1-3 jumps.
		SHOP_EXPLAINING_UPGRADE_1, // explain upgrading the bike with example upgrades
		RACING_RACE_4_MX, // 1m oneturn MX dirt track. First time you actually jump 5-6 times. Banked turns.
		RACING_RACE_5_MX, // 3 to 4 jumps & 2or3 turns banked turns. 1m + 10 extra seconds. second time you take your controls to the fullest.
		SHOP_EXPLAINING_UPGRADE_2, // something you have not encoutered during previous "upgrade" hints.
		RACING_RACE_6_MX, // 1m 15s 3 turns 7 jumps. 
		RACING_RACE_7_MX, // 1m 15s 3 turns 7 jumps. 
		RACING_RACE_8_EXPLAINING_STUNTS, // 1m30s 3turns 7jumps.
		SHOP_EXPLAIN_TRICKS, // explain stunts that give the winning power.
		CUSTOM_TUTORIAL, // change according to the players store preferences.
		SHOP_CONGRATULATIONS, // You are ready to fight. change according to the player preferences.
		/// <summary>
		/// Terminal state checked by IsTutorialComplete.
		/// </summary>
		SHOP_COMPLETE // tutorial completed.
	}
}
