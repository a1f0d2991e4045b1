namespace Game
{
	public enum UIElement
	{
		/// <summary>
		/// Name prefixes group elements by screen.
		/// </summary>
		GARAGE_BACK_BTN,
		GARAGE_BIKES_BTN,
		GARAGE_UPGRADES_BTN,
		GARAGE_SKILLS_BTN,
		GARAGE_CUSTOM_BTN,
		GARAGE_NEXT_BTN,
		BIKESHOP_BACK_BTN,
		STORE_PURCHASE_BIKE,
		STORE_PURCHASE_UPGRADE,
		STORE_PURCHASE_TRICK,
		SKILLSHOP_TRICKPLATE1_BTN,
		SKILLSHOP_TRICKPLATE2_BTN,
		SKILLSHOP_TRICKPLATE3_BTN,
		SKILLSHOP_EQUIP_BTN,
		LOCALMAP_BACK_BTN,
		GLOBALMAP_NEXT_BTN,
		LOCALMAP_NEXT_BTN,
		UPGRADES_BACK_BTN,
		UPGRADES_SCROLLER,
		SKILLSHOP_BACK_BTN,
		TOPPLATE_REFILL,
		TOPPLATE_IAPS,
		TRICKS_SCROLLER,
		POST_RACE_NEXT,
		COLLECT_LEVELUP_BTN,
		PVP_STEP_UP_BTN,
		PVP_FRESTYLE_BTN,
		PVP_MOTOCROSS_BTN,
		PVP_SPEED_N_STYLE_BTN,
		PVP_RE_EQUIP_TRICKS_BTN,
		PVP_BTN,
		
		
		/// <summary>
		/// PvP main screen buttons.
		/// </summary>
		PVP_GO_RACE_BTN,
		PVP_ButtonPVPRules,
		PVP_ButtonPVPStandings,
		PVP_ButtonPrizes,
		PVP_ButtonMechanic,
		PVP_ButtonGoRandomRace,
		PVP_ButtonGo_NormalRace,
		PVP_ButtonGo_BoostedRace,
		
		/// <summary>
		/// Back buttons named by the screen they leave.
		/// </summary>
		PVP_MAINSCR_BACK_BTN, // Back button - PvP main screen to Actions
		PVP_CONSUMABLESSCR_BACK_BTN, // Back button - PvP consumables screen to Main
		PVP_Consumables_ButtonBoostBike, // Boost bike tab Consumables -> upgrades store	
		PVP_Consumables_ButtonBoostTricks, // as above but tricks 
		PVP_Consumables_ButtonInventory, // Inentory storage - show inventory popup
		PVP_Consumables_ButtonGetMore, // Consumables -> Get more tab
		PVP_Consumables_Inventory_ButtonTabAll, // All items category button for inventory
		PVP_Consumables_Inventory_ButtonTabBikes, 
		PVP_Consumables_Inventory_ButtonTabTricks,
		PVP_Consumables_Inventory_ButtonTabBoxes,
		/// <summary>
		/// Nested in the boxes tab rather than a standalone element.
		/// </summary>
		PVP_Consumables_SelectedMysteryBox, // is contained inside PVP_Consumables_Inventory_ButtonTabBoxes. 
							   // Not an explaicit element in PVP.
		PVP_Consumables_UnselectedMysteryBox, // same as above
		/// <summary>
		/// Depends on the selection state.
		/// </summary>
		PVP_ButtonMysteryboxClaim, // visible only if one box selected ( UI state ).
		PVP_ButtonMysteryboxOpen, // visible if one box selected ( UI state )
		
		/// <summary>
		/// Shown only when the inventory tab is empty.
		/// </summary>
		PVP_Consumables_Inventory_GetMoreCard, // visible only in empty inventory tab
							  // acts as button to get more tab.
		PVP_MysteryboxRoulette_BACK_BTN, // Back button to Consumables screen/Inventory tab

		
	}
}
