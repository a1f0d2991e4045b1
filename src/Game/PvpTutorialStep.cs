namespace Game
{
	/// <summary>
	/// Number prefixes follow flow order.
	/// </summary>
	public enum PvpTutorialStep
	{
		/// <summary>
		/// Comments map each step to the state it leaves.
		/// </summary>
		_01_PVP_TUTORIAL_STARTED,	// User activity, moving from state 1.1
		_02_RACE_NOW_CLICKED,		// User activity, moving from state 1.2
		_03_RACE_BUTTON_CLICKED,	// User activity, moving from state 1.3
		_04_PVP_RACE_STARTED,		// User activity, moving from state 1.4
		_05_PVP_RACE_FINISHED,		// User activity, moving from state 1.5
		_06_POSTRACE_NEXT,			// User activity, moving from state 2.1 - ends action ( postrace screen ).
									// opens new popup shown from state 2.2
		
									// After clicking OK game gets refreshed and screen is instantly switches to Boosts.
		_07_BOOSTS_CLICKED,			// 2.2->3.1
		_08_INVENTORY_CLICKED,		// 3.1->3.2
		_09_MBOX_CLICKED,			// 3.2->3.3
		_10_MBOX_OPENED,			// 3.3->3.4
		_11_MBOX_REWARD_CLAIMED,	// 3.4->3.5
		
									// Boosts popup shown.				
		_12_BOOST_EQUIPPED,			// 3.5->4.1 {wait for equip.}
									// User is back at screen 3 & continues with 4.1 states
									// on R&D side ( & customer in 4.2, 4.3, & after ).
		_13_POPUP_SHOWN,			// 4.1 state reached (shows all related popups).
		_14_WINSTREAK_POPUP_SHOWN,	// After all is setup, and winstreak popup was shown
		_15_PVP_TUTORIAL_COMPLETED  // 4.2 {wait for win streak beat} -> 4.3 state reached
	}
}
