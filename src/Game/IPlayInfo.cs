// Get info about the player's state and
// ramapping between the game and server
using System;
using System.Collections.Generic;


namespace Game
{
	/// <summary>
	/// Read-only view of the player's saved state, plus catalogue lookups resolved against it.
	/// Callers get answers through these methods and never change state through them.
	/// </summary>
	public interface IPlayInfo
	{
		//-------------------------------------------
		// Basic
		string GetNickname();
		/// <summary>
		/// Only checks a candidate name. Length is bounded by GetMaxNicknameLength, and nothing is
		/// stored here.
		/// </summary>
		bool ValidateNickname(string nickname);
		int GetMaxNicknameLength();
		bool FreeNickChangeIsAvailable();
		// is this item purchasable. Need to take into account
		// player chosen item Purchase option. Can be
		// used on back end before purchase with validation.
		Solvency CanPurchaseItemForcedDelivery( PricedRef item );

		// is this item purchasable. Optionally takes Purchase option (SC,HC,RP)
		// into account. Uses default Purchase option if it is undefined.
		// Can be used on backend before purchase with validation.
		Solvency CanPurchaseItem( PricedRef item, Purchase purchase );
		

		// cost of this item. Optionally uses Purchase option (SC, HC)
		// Can be used on back end before purchase with validation.
		Paycount GetPurchaseItemCost( PricedRef item, Purchase purchase );

		/// <summary>
		/// The forced-delivery counterpart of GetPurchaseItemCost, for items that
		/// CanPurchaseItemForcedDelivery checked.
		/// </summary>
		Paycount GetPurchaseItemForcedDevlieryCost( PricedRef item );
		

		//-------------------------------------------
		// Currency
		Paycount GetCurrencyOwned();
		// Returns soft currency in-app purchases for recommended group.
		// If recommended not found of has unsufficient item count then
		// returns all IAPs of the group.
		List<IAPRef> GetSoftIAPs();
		
		// Returns hard currency incurring in-app purchases for recommended group.
		// If recommended not found of has unsufficient item count then
		// returns all IAPs of the group.
		List<IAPRef> GetHardIAPs();
		/// <summary>
		/// The single IAP that GetSoftIAPs and GetHardIAPs use to pick the recommended group.
		/// </summary>
		IAPRef GetRecommendedSoftIAP();
		IAPRef GetRecommendedHardIAP();

		/// <summary>
		/// Shortcut for the hard currency part of GetCurrencyOwned.
		/// </summary>
		int GetHardCurrencyOwned();
		int GetSoftCurrencyOwned();
		

		//--------------------------------------------
		// Patches
		PatchState GetSaleStateForGroup( PatchGroup group );
		/// <summary>
		/// Per-item counterpart of GetSaleStateForGroup; an item's patch may differ from its
		/// group's.
		/// </summary>
		PatchState GetSaleStateForItem( PricedRef item );
		/// <summary>
		/// VGP means an IAP sold against a resource shortfall, see IsEnoughResourcesToStartEvent.
		/// </summary>
		bool CanPurchaseVGP( IAPRef iap );
		
		//--------------------------------------------
		// Vehicle (bike)

		VehicleState GetSelectedVehicle();

		// get state of owned vehicle
		List<VehicleState> GetVehiclesOwned();
		
		
		/// <summary>
		/// Whole store catalogue, owned or not; GetVehiclesOwned gives states for owned bikes only.
		/// </summary>
		List<VehicleRef> GetAllVehiclesInStore();
		
		// Get vehicle entity of specified tier
		List<VehicleRef> GetAllVehiclesForTier( int tier );
		
		// Get upgrades for selected vehicle, adjusting for part availability
		// category == undefined equals to all categores
		List<VehiclePartRef> GetVehicleUpgradeChain( VehicleRef vehicle,
													 VehiclePart category );
		
		// Get state of owned vehicle
		// returns null if vehicle is not owned
		VehicleState GetOwnedVehicleState( VehicleRef vehicle );

		// Check if this specfified vehiclePart is equipped
		bool IsVehiclePartEquipped( VehicleState vehicle,
									VehiclePartRef vehiclePart );

		// Can this specified vehicle be purchesed?
		PurchaseState GetVehiclePurchaseState( VehicleRef vehicle );
		// Can this specified upgrade be purchesed?
		PurchaseState GetVehiclePartPurchaseState( VehicleState vehicle,
												   VehiclePartRef vehiclePart );

		// Get predcessor vehiclePart reference
		// from upgrade chain.
		// Chain pointer will be taken from
		// vehicle's current engine, intake chambers,
		// wheels, brakes, & suspencion.
		// Returns null if no predcessor found.
		VehiclePartRef GetVehiclePartPredcessor( VehicleRef vehicle,
												 VehiclePartRef vehiclePart );

		// Get successor vehiclePart reference
		// from vehiclePart upgrade chain.
		// Chain reference will be taken from
		// vehicle's current engine, intake chambers,
		// wheels, brakes, & suspencion.
		// Returns null if no successor found.
		VehiclePartRef GetVehiclePartSuccessor( VehicleRef vehicle,
												VehiclePartRef vehiclePart );
		// get physical parameters for specified vehicle state
		VehicleParams GetVehicleParams( VehicleState vehicle,
										StatsContext context );

		/// <summary>
		/// Same context rules as GetVehicleParams: UI shows store stats, PvE and PvP add modifiers.
		/// </summary>
		VehicleStats GetVehicleStats(VehicleState vehicle,
									 StatsContext context );

		/// <summary>
		/// Difference the upgrade would make if equipped, for showing gain before purchase.
		/// </summary>
		VehicleStats GetVehicleStatsDeltaForSpecifiedUpgrade(
								VehicleState vehicle,
								VehiclePartRef upgrade );

		// Get vehicle state with only default upgrades
		VehicleState GetDefaultVehicleState( VehicleRef vehicle );
		
		// Get vehicle state with random upgrades
		VehicleState GetRandomVehicleState( int tier );
		
		// Get current vehicle params		
		VehicleEngineRef GetVehicleEngine( VehicleState vehicle );
		/// <summary>
		/// Each getter returns the part currently fitted in that category of the given state.
		/// </summary>
		VehicleBodyRef GetVehicleBody( VehicleState vehicle );
		VehicleSuspensionRef GetVehicleSuspension( VehicleState vehicle );
		VehicleWheelsRef GetVehicleWheels( VehicleState vehicle );
		VehicleBrakesRef GetVehicleBrakes( VehicleState vehicle );
		VehicleIntakeRef GetVehicleIntake( VehicleState vehicle );
		
		

		// New energy
		VehicleDelivery GetVehicleDeliveryState( VehicleRef vehicle );
		/// <summary>
		/// Delivery state of one part for one bike; the same part can be delivering on one bike and
		/// not on another.
		/// </summary>
		VehiclePartDelivery GetVehiclePartDeliveryState( VehicleRef vehilce, VehiclePartRef vehiclePart );

		// Level-up upgrade
		UpgradeRecommendation CheckUpgradeRecommendation();
		/// <summary>
		/// Like CheckUpgradeRecommendation but narrowed to the part category about to be bought.
		/// </summary>
		UpgradeRecommendation CheckUpgradeRecommendationBeforePurchase( VehiclePart vehiclePart );




		//--------------------------------------------
		// Events
		StaticEventGroupRef GetEventGroupForTier( int tier );
		/// <summary>
		/// The PvP event group, looked up apart from the per-tier groups.
		/// </summary>
		StaticEventGroupRef GetPVPGauntletGroup();

		/// <summary>
		/// Locked and visible are separate: a group can be shown while still locked.
		/// </summary>
		bool IsEventGroupLocked( StaticEventGroupRef evtGroup );
		bool IsEventGroupVisible( StaticEventGroupRef evtGroup );
		bool IsEventChainComplete( StaticEventChainRef evtChain );
		/// <summary>
		/// True once a chain has been started, even if it is not complete.
		/// </summary>
		bool IsEventChainRunned( StaticEventChainRef evtChain );
		bool IsEventChainLocked( StaticEventChainRef evtChain );
		bool IsEventChainVisible( StaticEventChainRef evtChain );
		bool IsEventChainHasStory( StaticEventChainRef evtChain );
		// PVP is  cooldown/throttle related resticted ?
		bool IsPVPLockedByRules();
		/// <summary>
		/// Throttle is kept apart from rule-based locking so the UI can show which one blocks PvP.
		/// </summary>
		bool IsPVPLockedByThrottle();
		
		// Get current cooldown period for all the daily events for this user for now
		TimeSpan GetDailyCooldownEstimated();
		
		// Find first runnable event for specifie chain
		// or last if all is ran already.
		StaticEventChainState GetEventChainRun( StaticEventChainRef evtChain );
		
		// Event group progress percent (%)
		float GetEventGroupProgress( StaticEventGroupRef evtGroup );
		
		// Event chain progress percent (%)
		float GetEventChainProgress( StaticEventChainRef evtChain );
		
		// Get event difficulty
		Difficulty GetEventDifficulty( StaticEventRef evt );

		// Navigation - Returns first event that is not completed for current chain.
		StaticEventRef GetCurrentEventInChain( StaticEventChainRef evtChain );
		
		/// <summary>
		/// Checks a concrete bike state, not just the model, so upgrades can change eligibility.
		/// </summary>
		bool IsVehicleEligeableForEventChain( VehicleState vehicle,
											  StaticEventChainRef evtChain );

		// Rewards
		EventReward GetEventReward( StaticEventRef evt, WinLose result );

		//--------------------------------------------
		// Cutscenes
		List<StoryCutsceneRef> GetEventIntroSequence(
										StaticEventRef evt );
		/// <summary>
		/// Win and lose sequences are separate lists; either may be empty.
		/// </summary>
		List<StoryCutsceneRef> GetEventWinSequence(
										StaticEventRef evt );
		List<StoryCutsceneRef> GetEventLoseSequence(
										StaticEventRef evt );
		
		//--------------------------------------------
		// Restart
		bool CanRestartPVEEventInRace( StaticEventRef evt );
		/// <summary>
		/// Post-race restart depends on the result, unlike the in-race check.
		/// </summary>
		bool CanRestartPVEEventPostRace( StaticEventRef evt,
										 WinLose result );
		
		//--------------------------------------------
		// Party
		StoryCharacterRef GetStoryBoss( int tier );
		/// <summary>
		/// Tier-indexed like GetStoryBoss.
		/// </summary>
		List<StoryCharacterRef> GetStoryMinions( int tier );
		
		//--------------------------------------------
		// Tricks
		List<TrickRef> GetAllTricksInStore();
		/// <summary>
		/// Tier-indexed like GetRandomVehicleState, for generated opponents.
		/// </summary>
		List<TrickGradeRef> GetRandomTrickGrades( int tier );

		// Owned trics
		List<TrickRef> GetOwnedTricks();
		// Get current trick grade
		// or null if trick is not aquired
		TrickGradeRef GetTrickCurrentGrade( TrickRef trick );
		// Get current trick grade
		// or default grade if trick is not aquired
		TrickGradeRef GetTrickCurrentOrDefaultGrade( TrickRef trick );
		
		// Get entity of trick grade
		TrickRef GetTrick( TrickGradeRef trickGrade );
		// Get trick rank, e.g. index of grade in upgrade chain
		int GetTrickRank( TrickRef trick );
		// Get next grade in upgrade chain
		// or null if next not found
		TrickGradeRef GetTrickNextGrade( TrickRef trick );
		// Get min rank limit for this trick
		int GetRPLimitForTrickGrade( TrickGradeRef trickGrade );

		/// <summary>
		/// Ties to Purchase.FreeByRPLimit and GetRPLimitForTrickGrade.
		/// </summary>
		bool CanTrickBePurchasedForFree( TrickGradeRef trickGrade );
		
		// Get trick own state,
		PurchaseState GetTrickGradePurchaseState( TrickGradeRef trickGrade );
		/// <summary>
		/// Delivery state of a grade bought as durable (DurableBySC).
		/// </summary>
		TrickGradeDelivery GetTrickGradeDeliveryState( TrickGradeRef trickGrade );

		// Get trick at specified slot
		// returns null if slot is empty
		TrickRef GetTrickAtSlot( TrickSlot slot );
		// Get all equiped tricks.
		SortedDictionary<TrickSlot, TrickRef> GetEquippedTricksBySlots();
		// Get all equiped tricks.
		List<TrickRef> GetEquippedTricks();
		/// <summary>
		/// Same order as GetEquippedTricks but as owned grades.
		/// </summary>
		List<TrickGradeRef> GetEquippedTricksGrades();
		
		// Against unlocks
		bool IsTrickEquipable( TrickRef trick );
		/// <summary>
		/// Lock is per slot; IsTrickEquipable covers the trick itself.
		/// </summary>
		bool IsTrickSlotLocked( TrickSlot slot );

		// Get trick score
		int GetTrickScore( TrickRef trick );
		/// <summary>
		/// Event-specific score; preferred tricks for the event may add points.
		/// </summary>
		int GetTrickScoreForEvent( TrickRef trick,
								   StaticEventRef evt );
		// Get avg trick score with given context
		int GetAvgTrickScore( List<TrickRef> tricks,
							  StatsContext context );
		/// <summary>
		/// Averaged with the same event rules as GetTrickScoreForEvent.
		/// </summary>
		int GetAvgTrickScoreForEvent( List<TrickRef> tricks,
									  StaticEventRef evt );
		
		// Get trick score
		int GetTrickScoreForEvent( TrickGradeRef grade,
								   StaticEventRef evt );

		// Get avg trick score with given context
		int GetAvgTrickScore( List<TrickGradeRef> trickGrades,
							  StatsContext context );
		/// <summary>
		/// Grade-list overload of the average above.
		/// </summary>
		int GetAvgTrickScoreForEvent( List<TrickGradeRef> trickGrades,
									  StaticEventRef evt );

		// Tricks preffered for given event
		// e.g. tricks that give additional points on the event.
		List<TrickRef> GetPrefferedTricksForEvent( StaticEventRef evt );

		// Get judges for given event
		// Returns non null value, but count can be zero
		// if no judges for the event found.
		List<JudgeRef> GetJudgesForEvent( StaticEventRef evt );

		// Get trick stats including individual modifiers
		TrickStats GetTrickStats( TrickRef trick, StatsContext context );
		/// <summary>
		/// Takes a specific grade, so stats for unowned grades can be previewed.
		/// </summary>
		TrickStats GetTrickStats( TrickGradeRef trickGrade, StatsContext context );


		//--------------------------------------------
		// Ongoing items
		List<T> GetOngoingDurables<T>()
			where T : Durable;
		
		// Notifications
		List<T> GetPendingNotifications<T>()
			where T : Notification;
		

		//--------------------------------------------
		// Resorces
		Resource GetResources();
		/// <summary>
		/// Caps bound GetResources for each resource type.
		/// </summary>
		Resource GetResourcesCaps();
		
		// Get resources to run specific event.
		Resource GetResourcesRequiredToStartEvent( StaticEventRef evt );
		
		// Get resources required to run specific PVP event.
		// NB: takes into account speed boost.
		Resource GetResourcesRequiredToStartPVPEvent( StaticEventRef evt,
													  Boolean boosted );

		// Checks if player has required amount of resources
		// to run given event.
		bool IsEnoughResources( Resource resources,
								Resource cost );
		
		// Check resource restrictions agains specific event.
		// Can be used before staring event or offering VGP purchase.
		bool IsEnoughResourcesToStartEvent( StaticEventRef evt );
		
		// Check resource restrictions agains specific event.
		// Can be used before staring event or offering VGP purchase.
		// NB: takes into account speed boost.		
		bool IsEnoughResourcesToStartPVPEvent( StaticEventRef evt,
											   Boolean boosted );
			
		// Get energy delivery state
		// Returns null if no deliveries aviailable.
		ResourceDelivery GetPVPEnergyDelivery();
		/// <summary>
		/// PvE counterpart; also null when nothing is delivering.
		/// </summary>
		ResourceDelivery GetPVEEnergyDelivery();
		// Check buying PVE energy
		bool IsPVEEnergyDelivering();
		/// <summary>
		/// PvP counterpart of IsPVEEnergyDelivering.
		/// </summary>
		bool IsPVPEnergyDelivering();
		
		// Get cost of refill from SC to hard currency
		Paycount GetResourceRefillCost( ResourceType resource );
		
		
		//--------------------------------------------
		// Progression
		int GetCurrentTier();
		/// <summary>
		/// Level and XP are separate from tier progression.
		/// </summary>
		int GetCurrentLevel();
		/// <summary>
		/// XP within the current level, compared against GetXPRequiredToNextLevel.
		/// </summary>
		int GetCurrentXP();
		/// <summary>
		/// Total needed to reach the next level, not the remaining difference.
		/// </summary>
		int GetXPRequiredToNextLevel();
		/// <summary>
		/// Lifetime rank points, used against RP limits of tricks.
		/// </summary>
		int GetLifetimeRP();
		/// <summary>
		/// Static setup for the tier from GetCurrentTier.
		/// </summary>
		TierSetupRef GetCurrentTierSetup();
		
		
		// NEW rank/leaderboard
		// Current PvP rank for win
		int GetCurrentPvPRankWin();
		// Current PvP rank for lose
		int GetCurrentPvPRankLose();
		
		// Get matching static event to run with ranked pvp for specifie discipline
		StaticEventRef GetMatchingRankedPVPRace( RaceMode raceMode );
		// Get current length of winstreaks
		int GetRankedPVPWinStreaksCount();
		// Get current tier of winstreaks
		WinStreakTierRef GetRankedPVPCurrentWinStreakTier();
		// Get next available tier of winstreaks
		// nullable if none
		WinStreakTierRef GetRankedPVPNextWinStreakTier();
		// Get rank points base reward
		// independent of king bonus or win streak.
		int GetRankedPVPBaseRankReward( WinLose raceResult );
		// Get game leveled-up buff or null
		RankPointsBuff GetOngoingRankPointsBuff();
		// Get wins left for TO NEXT TIER
		int GetRankedPVPWinsToNextWinStreakTier();
		
		
		
		//--------------------------------------------
		// Mechanic
		List<MechanicAssistanceRef> GetAllMechanicAssistances(
										PvMode pvMode );
		/// <summary>
		/// Time-limited assistance for the mode, if one is running.
		/// </summary>
		MechanicTimeAssistance GetOngoingMechanicTimeAssistance(
											PvMode pvMode );
		/// <summary>
		/// Assistance limited by use count instead of time.
		/// </summary>
		MechanicCountAssistance GetOngoingMechanicCountAssistance(
											PvMode pvMode );
		/// <summary>
		/// The running assistance whatever its kind.
		/// </summary>
		MechanicAssistanceRef GetOngoingMechanicAssistance(
											PvMode pvMode );
		
		// Single player stats
		// Map tap zone id to taps count
		Dictionary<TapZone,int> GetTapsCount();
		/// <summary>
		/// Crash counter, as TapsCount is for taps.
		/// </summary>
		int GetCrashesCount();
		
		
		// Tutorial
		TutorialState GetTutorialState();
		/// <summary>
		/// Complete means TutorialState reached its last value.
		/// </summary>
		bool IsTutorialComplete();
		
		
		
		//--------------------------------------------
		// Consumables
		List<ItemRef> GetInventotyItemsInStore();
		/// <summary>
		/// Owned items; duplicates collapse here, see GetInventoryByQuantity for counts.
		/// </summary>
		List<ItemRef> GetInventory();

		// Do we have item?
		bool IsItemInInventory( ItemRef item );

		// Get mapping of all owned items + their quantity
		Dictionary<ItemRef,int> GetInventoryByQuantity();
		
		// Get socketed buffs
		List<VehicleSocketItemBuff> GetOngoingVehicleSocketBuffs( VehicleState vehicle );
		/// <summary>
		/// Buffs from items socketed into a trick.
		/// </summary>
		List<TrickSocketItemBuff> GetOngoingTrickSocketBuffs( TrickRef trick );

		/// <summary>
		/// Items in sockets for a bike model, not a particular state.
		/// </summary>
		List<VehicleSocketItemRef> GetVehicleSocketedItems( VehicleRef vehicle );
		/// <summary>
		/// Keyed by Socket, so each socket holds at most one item.
		/// </summary>
		Dictionary<Socket,VehicleSocketItemRef> GetVehicleSocketedItemsBySockets( VehicleRef vehicle );
		/// <summary>
		/// Trick counterpart of GetVehicleSocketedItems.
		/// </summary>
		List<TrickSocketItemRef> GetTrickSocketedItems( TrickRef trick );

		//--------------------------------------------
		// Item deliveries
		InventoryItemDelivery GetInventoryItemDeliveryState( ItemRef item );

		// Mystery Box
		List<MysteryBoxSaleRef> GetAllMysteryBoxSalesInStore();
		/// <summary>
		/// Boxes themselves, while GetAllMysteryBoxSalesInStore lists sale entries.
		/// </summary>
		List<MysteryBoxRef> GetAllMysteryBoxesInStore();

		
		//--------------------------------------------
		// Prizes
		// Get prize for leaderboard for specific challange.
		// Returns null if no prize found for the tier.
		PrizeRef GetLeaderboardPrize( LeaderboardRef leaderboard,
									  long rank );
		
		// returns 0 if no prize found
		int GetLeaderboardPrizeTier( LeaderboardRef leaderboard,
									 long rank );
		
		// Get items that prize contains
		List<PackageItemRef> GetPrizeContent( PrizeRef prize );
		/// <summary>
		/// Content may depend on when the prize was granted.
		/// </summary>
		List<PackageItemRef> GetPrizeContent( PrizeRef prize,
											  DateTime dateGranted );
		
		
		//--------------------------------------------
		// Achievements
		List<AchievementGCState> GetAllAchievementStates();
		/// <summary>
		/// Catalogue entries filtered by type only.
		/// </summary>
		List<AchievementGCRef> GetAchievementsByType( AchievementType type );
		/// <summary>
		/// Adds a match on the achievement's first parameter.
		/// </summary>
		List<AchievementGCRef> GetAchievementsByTypeAndParameter( AchievementType type,
																  string param1 );



		//--------------------------------------------
		// Customization ( garish )
		List<CustomizationRef> GetAllCustomizationsInStore( VehicleRef vehicle );
		/// <summary>
		/// Kits only; GetAllCustomizationsInStore lists every kind.
		/// </summary>
		List<CustomizationKitRef> GetAllCustomizationKitsInStore( VehicleRef vehicle );
		/// <summary>
		/// Single items only, without kits.
		/// </summary>
		List<CustomizationItemRef> GetAllCustomizationItemsInStore( VehicleRef vehicle );
		/// <summary>
		/// Items for one slot.
		/// </summary>
		List<CustomizationItemRef> GetAllCustomizationItemsInStoreByType( VehicleRef vehicle,
																		  CustomizationSlot type );
		/// <summary>
		/// Equipped customization in a slot, for the given bike state.
		/// </summary>
		CustomizationRef GetEquippedCustomization( VehicleState vehicle,
											  CustomizationSlot type );
		/// <summary>
		/// Item form of GetEquippedCustomization.
		/// </summary>
		CustomizationItemRef GetEquippedCustomizationItem( VehicleState vehicle,
															CustomizationSlot type );
		
		/// <summary>
		/// Delivery is tracked per bike and customization pair.
		/// </summary>
		CustomizationDelivery GetCustomizationDeliveryState( VehicleRef vehicle,
															 CustomizationRef customization );
		/// <summary>
		/// Purchase state per bike, since the same customization may be owned on one bike only.
		/// </summary>
		PurchaseState GetCustomizationPurchaseState( VehicleRef vehicle,
													 CustomizationRef customization );

		// How many custmization bonuses ( SC 20%, HC 10%) were applied for specified vehicle
		int GetCustomizationBonus( VehicleState vehicle );
		// Is specified customization equipped?
		bool IsCustomizationEquipped( VehicleState vehicle,
									  CustomizationRef customization );
		/// <summary>
		/// Bonus total as if includeItem were also equipped, for preview before purchase.
		/// </summary>
		int GetTotalCustomizationBonus( VehicleState vehicle,
										CustomizationRef includeItem );
		
		//--------------------------------------------
		// FIRST TIME BUY / DOPMAMINE
		FTBOffer GetFTBOffer();



		//--------------------------------------------
		// SEASONS and TOKENS
		// get season which has not ended yet.
		// Can return null if no such season found
		SeasonRef GetOngoingSeason();
		/// <summary>
		/// Tokens owned for the ongoing season.
		/// </summary>
		int GetOngoingSeasonTokensOwned();
		/// <summary>
		/// Prize of the ongoing season; see PurchaseState.OngoingSeasonPrize.
		/// </summary>
		SeasonPrizeRef GetOngoingSeasonMainPrize();
		/// <summary>
		/// Other prizes of the ongoing season, besides the main prize.
		/// </summary>
		List<SeasonPrizeRef> GetOngoingSeasonSecondaryPrizes();
		
		
		//--------------------------------------------
		// OFFERS
		// Get sold offer that has not ended yet or null.
		OfferRef GetActiveOneTimeOffer();
		// Check if specified item is sold as ongoing offer.
		Boolean IsItemSoldAsOffer( ItemRef item );
	}
}
