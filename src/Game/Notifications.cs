/*
 * Defines notification payloads. Each is a subclass of Notification or CumulativeNotification that
 * stores plain string or number fields and turns its string ids into typed references on demand,
 * through an IReference the caller passes in. Each class overrides GetSpecificId to build a key
 * from its own fields, joining several values with "+" when it holds more than one. Lookups go
 * through reference.Get<T>, so the stored ids must match entries that the given IReference can
 * resolve to the requested type.
 */
using UnityEngine;
using System;

namespace Game {
	// Event to notify the player that he is not allowed to play anymore a event chain because of the daily cooldown
	public class DailyEventCooldownNotification : Notification {

		/// <summary>
		/// Id of the chain under cooldown; CooldownedChain resolves it, and GetSpecificId returns
		/// it unchanged.
		/// </summary>
		public string cooldownedChain;

		public StaticEventChainRef CooldownedChain( IReference reference ) {
			return reference.Get<StaticEventChainRef>( cooldownedChain );
		}

		protected override string GetSpecificId () {
			return cooldownedChain;
		}
	}

	public class FTBOfferNotification : Notification {

		public string vehicleId;

		public string customizationId;

		/// <summary>
		/// Resolves vehicleId through the supplied IReference on every call; nothing is cached on
		/// the notification.
		/// </summary>
		public VehicleRef Vehicle( IReference reference ){
			return reference.Get<VehicleRef>( vehicleId );
		}

		public CustomizationRef Customization( IReference reference ){
			return reference.Get<CustomizationRef>( customizationId );
		}

		/// <summary>
		/// Joins both ids, so vehicleId "v1" with customizationId "c2" yields "v1+c2".
		/// </summary>
		protected override string GetSpecificId ()
		{
			return vehicleId+"+"+customizationId;
		}
	}
	
	public class GCLeaderboardsUpdateNotification : CumulativeNotification
	{
		/// <summary>
		/// The class carries no fields, so merging another instance leaves this one unchanged.
		/// </summary>
		public override void MergeData(CumulativeNotification other)
		{

		}

		/// <summary>
		/// Every instance returns the same value here, because the class holds no data of its own.
		/// </summary>
		protected override string GetSpecificId()
		{
			return string.Empty;
		}
	}
	public class InventoryItemDeliveryNotification : Notification {

		public string itemId;

		public int count;

		public ItemRef Item(IReference reference){
			return reference.Get<ItemRef>( itemId );
		}

		protected override string GetSpecificId ()
		{
			// The count is part of the key, so itemId "gem" with count 3 gives "gem+3", and a
			// delivery of 5 of the same item gives a different id.
			return itemId + "+" + count;
		}
	}


	public class LeaderboardCompleteNotification : Notification {

		public long leaderboardRank;
		public string leaderboardTelbeToName;

        public string leaderboard;

        /// <summary>
        /// Stored with the notification but not part of the specific id.
        /// </summary>
        public DateTime timeEnded;

		public LeaderboardRef Leaderboard(IReference reference){
			return reference.Get<LeaderboardRef>( leaderboard );
		}

		protected override string GetSpecificId ()
		{
			// Joins leaderboard, name field and rank in that order; leaderboard "lb", name "n" and
			// rank 12 yield "lb+n+12".
			return  leaderboard + "+" + leaderboardTelbeToName + "+" + leaderboardRank;
		}
	}


	public class LevelUpNotification : Notification {

		public int newLevel;
		/// <summary>
		/// Not part of the specific id, so two notifications for the same level share an id
		/// whatever their reward.
		/// </summary>
		public int reward_HC;


		protected override string GetSpecificId ()
		{
			return newLevel.ToString();
		}
		

	}

	public class MysteryBoxDropNotification : Notification {

		public string mysteryBox;

		public string droppedItem;

		public MysteryBoxRef MysteryBox( IReference reference){
			return reference.Get<MysteryBoxRef>( mysteryBox );
		}

		public PackageItemRef DroppedItem( IReference reference ){
			return reference.Get<PackageItemRef>( droppedItem );
		}

		protected override string GetSpecificId ()
		{
			return mysteryBox+"+"+droppedItem;
		}

	}

	public class SeasonPrizeNotification : Notification {

		public string season;

		public string prize;

		public SeasonRef Season( IReference reference){
			return reference.Get<SeasonRef>( season );
		}

		public SeasonPrizeRef Prize (IReference reference ){
			return reference.Get<SeasonPrizeRef>( prize );
		}

		protected override string GetSpecificId ()
		{
			return season + "+" + prize;
		}
	}


	public class TapjoyConsumeNotification : Notification {

		public int gain_HC;

		/// <summary>
		/// Every new instance starts with CurrencySource.TAPJOY unless a caller overwrites it.
		/// </summary>
		public CurrencySource source = CurrencySource.TAPJOY;

		protected override string GetSpecificId ()
		{
			// Only the gained amount forms the id, so two grants of 50 both produce "50".
			return  gain_HC.ToString();
		}
	}


    public class TimedBonusReceivedNotification : Notification {

        /// <summary>
        /// Resolved and used as the id exactly as in TimedBonusStartNotification; the two classes
        /// differ only by type.
        /// </summary>
        public string bonus;

        public TimedBonusRef Bonus(IReference reference)
        {
            return reference.Get<TimedBonusRef>(bonus);
        }

        protected override string GetSpecificId()
        {
            return bonus;
        }

    }


    public class TimedBonusStartNotification : Notification {

        public string bonus;

        public TimedBonusRef Bonus(IReference reference)
        {
            return reference.Get<TimedBonusRef>(bonus);
        }
        
        protected override string GetSpecificId()
        {
            return bonus;
        }

    }

    public class TrickGradeDeliveryNotification : Notification {

		public string deliveredTrickGrade;

		public TrickGradeRef DeliveredTrickGrade( IReference reference ){
			return reference.Get<TrickGradeRef>( deliveredTrickGrade );
		}

		protected override string GetSpecificId ()
		{
			return deliveredTrickGrade;
		}

	}


	public class TrickUnlockedByRPNotification : Notification {

		public string unlockedTrickId;

		public TrickRef UnlockedTrick( IReference reference){
			return reference.Get<TrickRef>( unlockedTrickId );
		}

		public TrickGradeRef FirstGrade( IReference reference ) {
			// Resolves the trick again and takes index 0 of its grades, so the id must resolve and
			// the trick must have at least one grade.
			return UnlockedTrick(reference).grades[0];
		}

		protected override string GetSpecificId ()
		{
			return unlockedTrickId;
		}
	}


	public class UnlockEventGroupNotification : Notification {

		public string unlockedEventGroup;

		public StaticEventGroupRef UnlockedEventGroup( IReference reference ){
			return reference.Get<StaticEventGroupRef>( unlockedEventGroup );
		}
		protected override string GetSpecificId ()
		{
			return unlockedEventGroup;
		}

	}

	public class VehicleDeliveryNotification : Notification {

		public string deliveredVehicle;

		public VehicleRef DeliveredVehicle( IReference reference ){
			return reference.Get<VehicleRef>( deliveredVehicle );
		}

		protected override string GetSpecificId ()
		{
			return deliveredVehicle;
		}

	}

	public class VehiclePartDeliveryNotification : Notification {

		public string vehicle;

		public string deliveredVehiclePart;

		public VehicleRef Vehicle( IReference reference ){
			return reference.Get<VehicleRef>( vehicle );
		}

		public VehiclePartRef DeliveredVehiclePart( IReference reference ){
			return reference.Get<VehiclePartRef>( deliveredVehiclePart );
		}

		protected override string GetSpecificId ()
		{
			// Joins vehicle and part ids, so vehicle "bike" with part "engine" gives
			// "bike+engine".
			return vehicle +"+" + deliveredVehiclePart;
		}
	}


	public class WinStreakAchieveNotification : Notification {

		public string winStreakTier;

		public WinStreakTierRef WinStreakTier( IReference reference){
			return reference.Get<WinStreakTierRef>( winStreakTier );
		}

		protected override string GetSpecificId ()
		{
			return winStreakTier;
		}
					
	}
}
