namespace Game
{
	/// <summary>
	/// Keys for each stored piece of player state.
	/// </summary>
	public enum PlayStateAttribute
	{
		/// <summary>
		/// Version key of the stored state.
		/// </summary>
		Version,
		Nickname,
		NicknameChanges,
		HardCurrencyOwned,
		SoftCurrencyOwned,
		RealMoneySpent,
		Level,
		Xp,
		TutorialState,
		PvpTutorialState,
		Resources,
		VehiclesOwned,
		VehicleSelected,
		StaticEventGroupsUnLocked,	// repeatable event groups
		/// <summary>
		/// Chains that have been started, matching IsEventChainRunned.
		/// </summary>
		StaticEventChainsRunned,
		PVEEventState, 				// Like Daily runs counter,etc.
		
		DailyRacesCompleted,
		TotalDailyRacesPlayed,
		LastDailyRunRewardSC,
		CurrentDailyRunRewardSC,
		
		/// <summary>
		/// Current and lifetime ranks are stored apart.
		/// </summary>
		PvpRank,
		LifetimePVPRank,
		RankedPVPEvent,
		RankedPVPWinStreaks,

		/// <summary>
		/// Rating per race mode; the Cached_ keys hold derived totals.
		/// </summary>
		PvpRaiting_Motocross,
		PvpRaiting_FreeStyle,
		PvpRaiting_SpeedAndStyle,
		PvpRaiting_StepUp,
		
		/// <summary>
		/// Cached totals may be rebuilt from the other keys.
		/// </summary>
		Cached_selectedVehicleTier,
		Cached_totalPvpRaiting_Motocross,
		Cached_totalPvpRaiting_FreeStyle,
		Cached_totalPvpRaiting_SpeedAndStyle,
		Cached_totalPvpRaiting_StepUp,
		
		/// <summary>
		/// Owned and equipped tricks are separate keys.
		/// </summary>
		TricksOwned,
		TricksEquipped,
		
		DailyEventCooldowns,
		
		// Item deliveries
		TrickGradeDeliveries,
		/// <summary>
		/// One delivery list per item kind.
		/// </summary>
		VehicleDeliveries,
		VehiclePartDeliveries,
		ResourceDeliveries,
		
		// Mechanics assistance
		MechanicTimeAssistances,
		/// <summary>
		/// Count-limited assistances, beside the time-limited ones above.
		/// </summary>
		MechanicCountAssistances,
		
		// competitive buffs ( aka king bonus)
		RankBonusBuffs,
		
		// Sockets buffs
		TrickSocketItemBuffs,
		/// <summary>
		/// Socket buffs for bikes, beside those for tricks.
		/// </summary>
		VehicleSocketItemBuffs,
		
		/// <summary>
		/// Delivery list for customizations.
		/// </summary>
		CustomizationDeliveries,
				
		/// <summary>
		/// Delivery list for inventory items.
		/// </summary>
		InventoryItemDeliveries,
		
		/// <summary>
		/// First-time-buy offer state.
		/// </summary>
		FTBOffer,
		
		
		//----------------------------------------------
		// Dopamine mechanics
		
		// IAP-related bonus
		IAPPurchaseBuffs,
		
		// Special bonus that can be granted to the player.
		// Bonuses are never stacked, e.g. there is only one
		// ongoing bonus at any time.
		TimedBonuses,
		
		
		//----------------------------------------------
		// Notifications
		
		DailyEventCompleteNotifications,
		/// <summary>
		/// Notification lists are kept apart from the state they report.
		/// </summary>
		DailyEventCooldownNotifications,
		/// <summary>
		/// Notification for a finished trick grade delivery.
		/// </summary>
		TrickGradeDeliveryNotifications,
		/// <summary>
		/// Notification for an event group unlock.
		/// </summary>
		UnlockEventGroupNotifications,
		
		/// <summary>
		/// Notification for a finished bike delivery.
		/// </summary>
		VehicleDeliveryNotifications,
		
		/// <summary>
		/// Notification for a finished part delivery.
		/// </summary>
		VehiclePartDeliveryNotifications,
		
		/// <summary>
		/// Notification for reaching a win streak.
		/// </summary>
		WinStreakAcheiveNotifications,
		
		/// <summary>
		/// Advice notifications.
		/// </summary>
		AdviceNotifications,
		
		/// <summary>
		/// Notification for a finished leaderboard.
		/// </summary>
		LeaderboardCompleteNotifications,
		
		// O M G  Special reward!
		MysteryBoxDropNotification,
		
		// Customization item delivery
		CustomizationDeliveryNotification,
		
		/// <summary>
		/// Notification for an inventory item delivery.
		/// </summary>
		InventoryItemDeliveryNotification,
		
		// Notification about new tricks unlocked by RP.
		TrickUnlockedByRPNotifications,
		
		/// <summary>
		/// Notification for a Tapjoy consume.
		/// </summary>
		TapjoyConsumeNotification,
		
		/// <summary>
		/// Notifications for first-time-buy offers.
		/// </summary>
		FTBOfferNotifications,
		
		/// <summary>
		/// Achievement progress, beside completion below.
		/// </summary>
		AchievementProgressNotification,
		
		/// <summary>
		/// Achievement completion.
		/// </summary>
		AchievementCompleteNotification,
		
		/// <summary>
		/// Game Center leaderboard update.
		/// </summary>
		GCLeaderboardsUpdateNotification,

		/// <summary>
		/// Received and started timed bonuses are separate notices.
		/// </summary>
		TimedBonusReceivedNotifications,
		
		/// <summary>
		/// Notice that a timed bonus has begun.
		/// </summary>
		TimedBonusStartNotifications,

		// counters
		TapsCount,
		/// <summary>
		/// Counters below only grow unless reset.
		/// </summary>
		PerfectStartsCount,
		/// <summary>
		/// Crash counter, read by GetCrashesCount.
		/// </summary>
		CrashesCount,
		/// <summary>
		/// Mystery boxes opened.
		/// </summary>
		MysteryBoxOpened,
		/// <summary>
		/// Row-loss counters reset on a win.
		/// </summary>
		LosesAtRow,
		/// <summary>
		/// Same for freestyle races only.
		/// </summary>
		FreestyleLosesAtRow,
		/// <summary>
		/// IAPs purchased.
		/// </summary>
		IapsPurchased,
		/// <summary>
		/// Total HC purchased.
		/// </summary>
		TotalHCPurchased,
		/// <summary>
		/// Total SC purchased.
		/// </summary>
		TotalSCPurchased,
		/// <summary>
		/// Total races won.
		/// </summary>
		TotalRacesWon,
		/// <summary>
		/// Total races lost.
		/// </summary>
		TotalRacesLost,
		/// <summary>
		/// PvP wins.
		/// </summary>
		TotalPVPRacesWon,
		/// <summary>
		/// PvP losses.
		/// </summary>
		TotalPVPRacesLost,
		/// <summary>
		/// The ByType keys split totals per race type.
		/// </summary>
		TotalRacesWonByType,
		/// <summary>
		/// Losses per race type.
		/// </summary>
		TotalRacesLostByType,
		/// <summary>
		/// PvP wins per race type.
		/// </summary>
		TotalPVPRacesWonByType,
		/// <summary>
		/// PvP losses per race type.
		/// </summary>
		TotalPVPRacesLostByType,
		/// <summary>
		/// Per-trick ratings, as in EventSummary.tricksRating.
		/// </summary>
		TricksRating,
		/// <summary>
		/// Story and non-story results are counted apart.
		/// </summary>
		TotalStorySuccess,
		/// <summary>
		/// Non-story failures.
		/// </summary>
		TotalNotStoryFail,
		/// <summary>
		/// Non-story successes.
		/// </summary>
		TotalNotStorySuccess,
		/// <summary>
		/// Story failures.
		/// </summary>
		TotalStoryFail,
		/// <summary>
		/// Inventory contents.
		/// </summary>
		Inventory,
		/// <summary>
		/// Items socketed into tricks.
		/// </summary>
		TricksSockets,
		/// <summary>
		/// When the leaderboards last synced.
		/// </summary>
		LastLeaderboardSync,
		/// <summary>
		/// Achievement state.
		/// </summary>
		Achievements,
		CompletedSeasons, // when season ends it it flushed into this one, newest first
		TokensOwned, // amount
		ActiveOffers, // ongoing one. There can be provided list for future.
		ClosedOffers, // There can be provided list for future.
		
		/// <summary>
		/// Most recent timed bonus.
		/// </summary>
		lastTimedBonus,
		
		/// <summary>
		/// Owned and equipped gear are separate keys.
		/// </summary>
		GearOwned,
		/// <summary>
		/// Equipped gear.
		/// </summary>
		GearEquipped,
	}
}
