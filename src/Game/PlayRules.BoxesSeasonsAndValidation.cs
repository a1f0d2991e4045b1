/*
 * Runs the mystery box, prize, leaderboard, achievement, season, one-time offer and timed bonus
 * rules of PlayRules, reading static definitions through reference and changing playState. Opening
 * a box rolls weighted drops from its prize content and returns notifications; the drops are
 * granted later through GrantMysteryBoxDrop. Season, leaderboard and timed bonus rewards go
 * through AcquireReward and queue entries on playState.pendingNotifications. Each Validate helper
 * first resets the PlayRulesValidationResult it is given with SetNoError, so a result shared
 * between checks holds only the outcome of the last one. Achievement reports are gated by flags
 * and profile, and completions are sent through CumulativeNotify.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game {
	public partial class PlayRules : IPlayInfo{



		//// FUNCTIONS

		public List<MysteryBoxDropNotification> OpenMysteryBox (MysteryBoxRef mbox) {

			// One drop notification per rolled item; the item is granted when its notification is
			// marked as read.
			var notifications = GetMysteryBoxDrop(mbox).Select(pi => new MysteryBoxDropNotification { mysteryBox = mbox.id, droppedItem = pi.id }).ToList();

			// The drops are rolled before the box leaves the inventory, and the counter grows by
			// keysCount rather than by 1, so a box with 3 keys adds 3.
			RemoveItemFromInventory(mbox);
			playState.mysteryBoxOpened +=  mbox.keysCount;

			// Passes the cumulative total, not the increment, so each matching achievement
			// receives the running count through SetNewValue.
			ReportAchievement(AchievementType.OpenNMBoxes, playState.mysteryBoxOpened);
			return notifications;

		}

		/// <summary>
		/// A null mbox yields the null-parameter error; only a non-null box is checked for
		/// ownership, and ValidateItem resets the same result before doing so.
		/// </summary>
		public PlayRulesValidationResult OpenMysteryBoxValidation (MysteryBoxRef mbox) {
			var vr = new PlayRulesValidationResult();

			if (ValidateParam (mbox, "mbox", vr).result) {
				ValidateItem(mbox, ValidationCase.Own, vr);
			}
			return vr;
		}

		/// <summary>
		/// Resolves the dropped item through reference and grants it as a one-entry package, dated
		/// at the moment of granting rather than the moment the box was opened.
		/// </summary>
		void GrantMysteryBoxDrop(MysteryBoxDropNotification drop) {
			GrantPackageItems(new List<PackageItemRef>() { drop.DroppedItem(reference) }, DateTimeUtcNow());
		}

		
		/// <summary>
		/// Worked example: two entries with weights 1 and 3 give weightsSum 4, shares 0.25 and
		/// 0.75, so 250 and 750 copies in a 1000-entry table. Each key then draws one entry
		/// uniformly with replacement, so the same item can drop more than once.
		/// </summary>
		private List<PackageItemRef> GetMysteryBoxDrop (MysteryBoxRef mbox) {

			// Uses GetPrizeContent at the current time, so seasonal tokens are left out of the
			// roll table whenever no season is running.
			var itemPackage = GetPrizeContent(mbox, DateTimeUtcNow());

			// Normalizing probabilities
			float weightsSum = 0f;
			foreach (var pi in itemPackage) {
				weightsSum += pi.weight;
			}

			var itemsWithWeights = new List<PackageItemRef>();
			foreach (var pi in itemPackage) {
				// Each entry is listed in proportion to its share of weightsSum: a share of 0.25
				// gives 250 copies, 1.0 gives 1000. Anything that rounds to 0 still gets 1 copy.
				int timesToRoll = Mathf.Clamp(Mathf.RoundToInt(pi.weight / weightsSum * 1000), 1, 1000);
				for(int i = 0; i < timesToRoll; i++) {
					itemsWithWeights.Add(pi);
				}
			}

			var droppedItems = new List<PackageItemRef>();
			// One draw per key: a box with keysCount 0 returns an empty list, and an empty roll
			// table makes the indexing below throw as soon as one key is drawn.
			for (int i = 0; i < mbox.keysCount; i++) {
				// The integer overload of Random.Range excludes its upper bound, so the index
				// always falls in 0 to Count - 1.
				droppedItems.Add(itemsWithWeights[UnityEngine.Random.Range(0, itemsWithWeights.Count)]);
			}

			return droppedItems;
		}

		/// <summary>
		/// Items are granted in package order, each with its own quantity and the category derived
		/// from its item.
		/// </summary>
		public void GrantPackageItems (List<PackageItemRef> package, DateTime dateGranted) {
			foreach (var i in package) {
				AcquireReward(i.item, i.item.GetItemCategory(), i.quantity, dateGranted);
			}
		}

		public List<MysteryBoxRef> GetAllMysteryBoxesInStore () {
			return reference.GetAll<MysteryBoxRef>().Where(mb => mb.inStore).ToList();
		}

		public List<MysteryBoxSaleRef> GetAllMysteryBoxSalesInStore () {
			
			// Two passes: the first makes one entry per in-store box with no discountFor, and the
			// second attaches every discounted box as saleBox of the entry whose singleBox id
			// equals its discountFor. First throws if that base box is not in the store, and a
			// second discounted box pointing at the same base overwrites the first.
			var boxSales = new List<MysteryBoxSaleRef>();

			// Mboxes not having sale
			var mboxes = GetAllMysteryBoxesInStore();
			foreach (var mb in mboxes) {
				if (string.IsNullOrEmpty(mb.discountFor)) {
					boxSales.Add(new MysteryBoxSaleRef() { singleBox=mb });
				}
			}

			// Mboxes having sale
			foreach (var mb in mboxes) {
				if (!string.IsNullOrEmpty(mb.discountFor)) {
					boxSales.First(i => i.singleBox.id == mb.discountFor).saleBox = mb;
				}
			}
			return boxSales;
		}



		public List<PackageItemRef> GetPrizeContent (PrizeRef prize) {

			// Same as the dated overload, using the current UTC time.
			return GetPrizeContent(prize, DateTimeUtcNow ());
		}

		public List<PackageItemRef> GetPrizeContent (PrizeRef prize, DateTime dateGranted) {

			// A new list is built so that RemoveAll below leaves the list returned by
			// get_itemsPackage untouched.
			var prizeContent = new List<PackageItemRef>(prize.get_itemsPackage());

			// Remove all seasonal tokens if no season is running at the grant date
			var season = GetSeasonByDate (dateGranted);
			if (season == null) {
				prizeContent.RemoveAll (i => i.item.GetItemCategory() == ItemCategory.token);
			}
			return prizeContent;
		}

		/// <summary>
		/// Only records the result; the prize itself is granted later by GrantLeaderboardPrize,
		/// which uses timeEnded as the grant date.
		/// </summary>
		private LeaderboardCompleteNotification CompleteLeaderboard (string leaderboardTelbeToName, LeaderboardRef leaderboard, int rank, DateTime timeEnded) {

			var notification = new LeaderboardCompleteNotification () { leaderboardRank = rank, leaderboard = leaderboard.id, leaderboardTelbeToName = leaderboardTelbeToName, timeEnded = timeEnded };

			playState.pendingNotifications.Add (notification);
			return notification;
		}


		private void GrantLeaderboardPrize (LeaderboardCompleteNotification prize) {

			var leaderboard = prize.Leaderboard(reference);
			// Tiers are 1-based and 0 means no range matched. With prizes ranging 1 to 1 and 2 to
			// 10, rank 5 gives tier 2 and prizes[1] is granted.
			var prizeTier = GetLeaderboardPrizeTier(leaderboard, prize.leaderboardRank);
			if (prizeTier > 0) {
				GrantPrize(leaderboard.prizes[prizeTier - 1].prize, prize.timeEnded);
			}
		}

		/// <summary>
		/// Ranges are inclusive at both ends and scanned in list order, so if ranges overlap the
		/// first matching one wins.
		/// </summary>
		public int GetLeaderboardPrizeTier (LeaderboardRef leaderboard, long rank) {
			for (int i = 0; i < leaderboard.prizes.Count; i++) {
				if (rank >= leaderboard.prizes[i].from && rank <= leaderboard.prizes[i].to) {
					return i + 1;
				}
			}
			return 0;
		}

		public PrizeRef GetLeaderboardPrize (LeaderboardRef leaderboard, long rank) {
			var prizeTier = GetLeaderboardPrizeTier(leaderboard, rank);
			// Returns null, not an empty prize, when the rank is outside every range.
			if (prizeTier == 0) {
				return null;
			} else {
				return leaderboard.prizes[prizeTier - 1].prize;
			}
		}

		public List<AchievementGCState> GetAllAchievementStates () {
			// Returns the live list from playState, so changes made by a caller change the saved
			// state.
			return playState.achievements;
		}

		public List<AchievementGCRef> GetAchievementsByType (AchievementType type) {
			return reference.GetAll<AchievementGCRef>().FindAll(a => a.type == type).ToList();
		}

		public List<AchievementGCRef> GetAchievementsByTypeAndParameter (AchievementType type, string param1) {
			// Matches type exactly and param1 by string equality; a null param1 only matches
			// achievements whose param1 is also null.
			return reference.GetAll<AchievementGCRef>().FindAll(a => a.type == type && a.param1 == param1).ToList();
		}

		/// <summary>
		/// GetAchievementState creates states with value -1, before any value has been reported.
		/// </summary>
		private AchievementGCState AddAchievement (AchievementGCRef achievementRef, float value) {
			var a = new AchievementGCState();

			a.achievementRef = achievementRef;
			a.value = value;
			playState.achievements.Add(a);

			return a;
		}
		
		private void ReportAchievementWithParam(AchievementType type, string param1, float value) {
			ReportAchievementWithParam(type, param1, value, null);
		}

		private void ReportAchievement(AchievementType type, float value) {
			ReportAchievement(type, value, null);
		}

		private void ReportAchievementWithParam(AchievementType type, string param1, float value, Func<float, float> valueModifier) {

			// Reports stop here when grants are ignored or analytics tracking is off;
			// ReportAchievements then also requires trackAchievements, so both profile flags must
			// be set for any value to land.
			if (flags.ignoreAchievementsGrant || !profile.trackAnalytics) {
				return;
			}

			var selectedAchievements = GetAchievementsByTypeAndParameter(type, param1);

			ReportAchievements(selectedAchievements, value, valueModifier);
		}

		private void ReportAchievement (AchievementType type, float value, Func<float, float> valueModifier) {

			if (flags.ignoreAchievementsGrant || !profile.trackAnalytics) {
				return;
			}

			var selectedAchievements = GetAchievementsByType(type);

			ReportAchievements(selectedAchievements, value, valueModifier);
		}

		private AchievementGCState GetAchievementState (AchievementGCRef achievementRef) {

			// States are matched by ref id, and a missing state is created on first lookup, so
			// every looked-up ref ends up with exactly one state entry.
			var achievement = playState.achievements.Find(a => a.achievementRef.id == achievementRef.id);
	
			if (achievement == null) {
				achievement = AddAchievement(achievementRef, -1);
			}
			return achievement;
		}

		private void ReportAchievements(List<AchievementGCRef> selectedAchievements, float value, Func<float, float> valueModifier) {

			if (selectedAchievements == null || selectedAchievements.Count == 0 || flags.ignoreAchievementsGrant || !profile.trackAchievements) {
				return;
			}

			var achievementsInProgress = new Dictionary<string, float>();
			var achievementsCompleted = new List<string>();

			foreach (var achievementRef in selectedAchievements) {

				var achievement = GetAchievementState(achievementRef);
				// Completed achievements are skipped, so their value no longer changes once
				// complete.
				if (achievement == null || achievement.IsCompleted()) {
					continue;
				}

				// The state is created before this check, so an achievement skipped during the
				// tutorial still gets a -1 entry, and the value reported now is not kept for
				// later.
				if (!achievementRef.reportDuringTutorial && !IsTutorialComplete()) {
					continue;
				}

				// When a valueModifier is given it transforms the reported value first; how the
				// new value combines with the old one is decided by SetNewValue.
				achievement.SetNewValue(valueModifier == null ? value : valueModifier(value));


				if (!achievement.IsCompleted()) {

					//Achievement is still in progress
					achievementsInProgress.Add(achievement.achievementRef.id, achievement.GetProgress());

				} else {

					//Achievement is completed
					achievementsCompleted.Add(achievement.achievementRef.id);
				}
			}

			// All ids completed in this one report go out together in a single notification.
			if (achievementsCompleted.Count > 0) {
				CumulativeNotify(new AchievementCompleteNotification { achievements = achievementsCompleted});
			}
		}


		private int GetTokensOwned (TokenRef token) {
			// A token that was never recorded counts as 0 owned.
			if (playState.tokensOwned.ContainsKey(token)) {
				return playState.tokensOwned[token];
			} else {
				return 0;
			}
		}

		public int GetSeasonTokensOwned(SeasonRef season) {
			return GetTokensOwned(season.token);
		}

		public int GetOngoingSeasonTokensOwned() {
			// Returns 0 when no season is running at the current time.
			var season = GetOngoingSeason();
			if (season != null) {
				return GetSeasonTokensOwned(season);
			} else {
				return 0;
			}
		}

		public SeasonPrizeRef GetOngoingSeasonMainPrize() {
			var season =  GetOngoingSeason();
			// The main prize is the first TokensEnough prize of the season; null when no season is
			// running or the season has none.
			return season != null ? GetSeasonMainPrize(season) : null;
		}

		public List<SeasonPrizeRef> GetOngoingSeasonSecondaryPrizes() {
			var season =  GetOngoingSeason();
			// Secondary prizes are the SeasonEnd ones; with no running season this returns null
			// rather than an empty list.
			return season != null ? season.prizes.Where(p => p.grantScenario == SeasonGrant.SeasonEnd).ToList() : null;
		}

		private SeasonPrizeRef GetSeasonMainPrize(SeasonRef season) {
			return season.prizes.FirstOrDefault(i => i.grantScenario == SeasonGrant.TokensEnough);
		}

		private SeasonRef GetSeasonByDate(DateTime date) {
			// Takes the first season whose open interval contains the date, so if seasons overlap
			// the earlier one in GetAll order wins.
			return GetAllSeasons().FirstOrDefault(s => s.dateStarting < date && date < s.dateEnding);
		}

		private List<SeasonRef> GetAllSeasons() {
			// Only seasons whose tag equals gameCfg.seasons_tag take part in any season rule here.
			return reference.GetAll<SeasonRef>().Where(s => s.tag == gameCfg.seasons_tag).ToList();
		}

		public SeasonRef GetOngoingSeason() {
			return GetSeasonByDate(DateTimeUtcNow());
		}

		/// <summary>
		/// First grants the running season's main prize once enough tokens are held, then settles
		/// every ended season exactly once. The only guards against granting the same prize twice
		/// are the vehicle ownership check and the token sink inside GrantSeasonPrize.
		/// </summary>
		public void SyncSeasons() {

			//Grant main prize if enough tokens
			var season = GetOngoingSeason();

			if (season != null) {

				var prize = GetSeasonMainPrize(season);

				// A running season may have no TokensEnough prize. If it has none, prize is
				// null and nothing is granted here.
				if (prize != null && prize.tokensRequired <= GetTokensOwned(season.token)) {

					// A vehicle prize the player already owns is skipped entirely, with no tokens
					// sunk and no notification.
					bool vehicleAleadyOwned = prize.item is VehicleRef && playState.vehiclesOwned.Exists(v => v.vehicle == prize.item);

					if (!vehicleAleadyOwned) {
						GrantSeasonPrize(season, prize);		
					}
				}
			}

			//Handle completed seasons' remains
			var allSeasons = GetAllSeasons();
			// Seasons whose end has passed and that are not yet in completedSeasons; adding each
			// one at the end of its loop makes every season settle only once.
			var notCompletedYetSeasons = allSeasons.Where(s => s.dateEnding < DateTimeUtcNow() && !playState.completedSeasons.Contains(s)).ToList();
			foreach (var s in notCompletedYetSeasons) {

				var token = s.token;
				foreach (var prize in s.prizes) {

					// Every prize of the ended season is checked, the TokensEnough one included,
					// and the token count is read again for each prize, after any earlier
					// GrantSeasonPrize call in this loop.
					if (prize.tokensRequired <= GetTokensOwned(token)) {

						bool vehicleAleadyOwned = prize.item is VehicleRef && playState.vehiclesOwned.Exists(v => v.vehicle == prize.item);

						if (!vehicleAleadyOwned) {
							GrantSeasonPrize(s, prize);
						}
					}
				}
				playState.completedSeasons.Add(s);
			}
		}

		private void GrantSeasonPrize(SeasonRef season, SeasonPrizeRef prize) {
			// Sinks tokensRequired of the season token, then grants the item dated at the season's
			// end even when granted mid-season, then queues the notification.
			SinkCurrency(prize.item, prize.itemsAmount, prize.item.GetItemCategory(), CurrencyType.Token, prize.tokensRequired, season.token);
			AcquireReward(prize.item, prize.item.GetItemCategory(), prize.itemsAmount, season.dateEnding);
			playState.pendingNotifications.Add(new SeasonPrizeNotification { season = season.id, prize = prize.id });
		}

		private bool ItemIsMainPrizeOfAnySeason(ItemRef item) {
			var allSeasons = GetAllSeasons();
			// True if the item is the main prize of any tagged season, whether past, running or
			// future.
			return allSeasons.Exists(s => {var p = GetSeasonMainPrize(s); return p != null ? p.item == item : false;} );
		}

		//////

		private bool IsSpender() {
			// A player counts as a spender after any hard or soft currency purchase.
			return playState.totalHCPurchased > 0 || playState.totalSCPurchased > 0;
		}

		private bool IsNonSpender() {
			return !IsSpender();
		}

		public OfferRef GetActiveOneTimeOffer() {
			// Only the first active offer is shown; the rest wait in list order.
			return playState.activeOffers.Count > 0 ? playState.activeOffers[0] : null;
		}

		private void CloseOneTimeOffer (OfferRef offer) {
			// Moving the offer to closedOffers keeps CheckOffers from activating it again.
			playState.closedOffers.Add(offer);
			playState.activeOffers.Remove(offer);
		}

		public void DenyOneTimeOffer (OfferRef offer) {
			// Iterates a snapshot because CloseOneTimeOffer removes from activeOffers, which would
			// break a foreach over the live list. Every active offer for the same item is closed,
			// not only the one passed in.
			playState.activeOffers.ToList().ForEach(i => {if (i.item==offer.item) { CloseOneTimeOffer(i); }});
		}

		public bool IsItemSoldAsOffer(ItemRef item) {
			return playState.activeOffers.Exists(i => i.item == item);
		}

		private OfferRef GetRelatedActiveOffer (ItemRef item) {
			return playState.activeOffers.FirstOrDefault(i => i.item == item);
		}

		private void CheckOffers(StaticEventRef evt, EventSummary evtSummary) {

			if (evt.parentEvtChain.tier != GetCurrentTier()) {
				// The off-tier race counter only grows here; nothing in this code resets it.
				playState.racesPlayedOffTier += 1;
			}

			bool spender = IsSpender();
			int tier = GetCurrentTier();

			bool garage1car = playState.vehiclesOwned.Exists(i => i.vehicle.tier == tier);

			// An SC_cap or HC_cap of 0 means no cap; otherwise the owned amount must not exceed
			// it, so with a cap of 500, owning 500 passes and 501 fails. Offers already active or
			// closed are excluded, so each offer is activated at most once.
			var offers = reference.GetAll<OfferRef>().Where(i => {
					bool roleMatch = spender ? i.activeForSpenders : i.activeForNonSpenders;
					bool SC_capMatch = i.SC_cap == 0 || !(playState.softCurrencyOwned > i.SC_cap);
					bool HC_capMatch = i.HC_cap == 0 || !(playState.hardCurrencyOwned > i.HC_cap);
					bool isAlreadyKnownOrProccessed = playState.activeOffers.Contains(i) || playState.closedOffers.Contains(i);

					bool isRelatedItemPurchased = playState.vehiclesOwned.Exists(vs => vs.vehicle == i.item);

					return roleMatch && SC_capMatch && HC_capMatch && !isAlreadyKnownOrProccessed
						&& !isRelatedItemPurchased;
				}).ToList();

			// A tier unlock offer activates when the current tier equals its tierPlaying and the
			// off-tier race count has reached its racesPlayed.
			var tierOffers = offers.OfType<TierUnlockOfferRef>().Where(i => tier == i.tierPlaying && playState.racesPlayedOffTier >= i.racesPlayed).ToList();
			if (tierOffers.Count > 0) {
				playState.activeOffers.AddCollection(tierOffers.Cast<OfferRef>());
			}

			// Race lost offers are only considered after a lost race, and only those tied to the
			// event just played.
			if (evtSummary.winLose == WinLose.Lose) {
				var raceLostOffers = offers.OfType<RaceLostOfferRef>().Where(i => evt == i.evt).ToList();
				if (raceLostOffers.Count > 0) {
					playState.activeOffers.AddCollection(raceLostOffers.Cast<OfferRef>());
				}
			}
		}

		private void StartTimedBonus(TimedBonusRef timedBonus) {
			// Duration is whole hours from timeHours; start and end come from two separate reads
			// of the clock.
			playState.durables.Add(new TimedBonus () { timedBonus = (timedBonus.id), durableStarted = DateTimeUtcNow (), durableToBeFinished = DateTimeUtcNow () + new TimeSpan(timedBonus.timeHours, 0, 0) });
			playState.pendingNotifications.Add(new TimedBonusStartNotification () { bonus = timedBonus.id });
		}

		private void StartTimedBonus(string bonus) {
			var timedBonus = reference.Get<TimedBonusRef>(bonus);
			// An unknown bonus id is ignored without error.
			if (timedBonus != null) {
				StartTimedBonus(timedBonus);
			}
		}

		private void StartNextTimedBonus() {
			var bonuses = reference.GetAll<TimedBonusRef>();
			// With no previous bonus the index starts at 0, so the first bonus started here is
			// bonuses[1]. A lastTimedBonus missing from the list gives -1 from IndexOf, so
			// bonuses[0] is started.
			int lastStartedBonusId = playState.lastTimedBonus == null ? 0 : bonuses.IndexOf(playState.lastTimedBonus);

			// After the last bonus in the list has been started, further calls start nothing.
			if (lastStartedBonusId < bonuses.Count - 1) {
				var nextBonus = bonuses[lastStartedBonusId + 1];

				playState.durables.Add(new TimedBonus () { timedBonus = (nextBonus.id), durableStarted = DateTimeUtcNow (), durableToBeFinished = DateTimeUtcNow () + new TimeSpan(nextBonus.timeHours, 0, 0) });
				playState.pendingNotifications.Add(new TimedBonusStartNotification () {bonus = nextBonus.id});
				playState.lastTimedBonus = nextBonus;
			}
		}

		private void HandleTimedBonusReceive(TimedBonus timedBonus) {
			var timeBonus = timedBonus.TimeBonus(reference);
			// Queues the notification, then grants one unit of the bonus item at the current time.
			playState.pendingNotifications.Add(new TimedBonusReceivedNotification { bonus = timeBonus.id });
			AcquireReward(timeBonus.item, timeBonus.item.GetItemCategory(), 1, DateTimeUtcNow());
		}

		///////////// ValidationHelpers

		PlayRulesValidationResult ValidateParam<T> (T param, string paramName) {
			// Uses a fresh result, so nothing from an earlier check carries over.
			return ValidateParam<T>(param, paramName, new PlayRulesValidationResult());
		}

		PlayRulesValidationResult ValidateParam<T> (T param, string paramName, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();
			// For a value-type T the parameter is never null, so this check only fails for
			// reference types.
			if (param == null) {
				validationResult.SetError("Parameter " + paramName + " is null");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateRef (EntityRef reference, string type, string referenceId, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();
			if (reference == null) {
				validationResult.SetError(type + " with id " + referenceId + " not found");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidatePurchase (Purchase purchase, PricedRef pricedRef, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();
			// CanPurchaseItem returns one Solvency value, so at most one of the two errors below
			// is set; the cost is looked up again only to build the message.
			Solvency solvency = CanPurchaseItem(pricedRef, purchase);
			if (solvency == Solvency.NotEnoughSC) {
				SetErrorNotEnoughtSC(GetPurchaseItemCost(pricedRef, purchase).SC, validationResult);
			}
			if (solvency == Solvency.NotEnoughHC) {
				SetErrorNotEnoughtHC(GetPurchaseItemCost(pricedRef, purchase).HC, validationResult);
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateForce (PricedRef pricedRef, PlayRulesValidationResult validationResult) {
			// Checks the forced-delivery hard currency cost against the hard currency owned.
			return ValidateHardCurrency(GetPurchaseItemForcedDevlieryCost(pricedRef).HC, validationResult);
		}

		PlayRulesValidationResult ValidateSoftCurrency (int price, PlayRulesValidationResult validationResult) {
			return ValidateCurrency(GetSoftCurrencyOwned(), price, "soft", validationResult);
		}

		PlayRulesValidationResult ValidateHardCurrency (int price, PlayRulesValidationResult validationResult) {
			return ValidateCurrency(GetHardCurrencyOwned(), price, "hard", validationResult);
		}

		PlayRulesValidationResult ValidateCurrency (int amount, int price, string currencyName, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

			// A price equal to the amount owned passes.
			if (price > amount) {
				SetErrorNotEnoughtCurrency(amount, price, currencyName, validationResult);
			}
			return validationResult;
		}

		/// <summary>
		/// Each case requires exactly one PurchaseState; any ValidationCase without a case here
		/// throws.
		/// </summary>
		PlayRulesValidationResult ValidateVehicle (VehicleRef vehicleRef, ValidationCase validationCase, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

			var purchaseState = GetVehiclePurchaseState(vehicleRef);

			switch(validationCase) {
				case ValidationCase.Purchase:
					if (purchaseState != PurchaseState.Available) {
						validationResult.SetError("Vehicle " + vehicleRef.id + " can't be purchased. Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Delivery:
					if (purchaseState != PurchaseState.Delivering) {
						validationResult.SetError("Vehicle " + vehicleRef.id + " is not delivering. Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Own:
					if (purchaseState != PurchaseState.Purchased) {
						validationResult.SetError("Vehicle " + vehicleRef.id + " is not purchased. Current state is " + purchaseState);
					}
					break;
				default:
					throw new Exception("unhandled enum state");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateVehiclePart (VehicleState vehicle, VehiclePartRef vehiclePartRef, ValidationCase validationCase, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

			var purchaseState = GetVehiclePartPurchaseState(vehicle, vehiclePartRef);

			switch(validationCase) {
				case ValidationCase.Purchase:
					if (purchaseState != PurchaseState.Available) {
						validationResult.SetError("Vehicle part " + vehiclePartRef.id + " can't be purchased for vehicle " + vehicle.vehicle.id + ". Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Delivery:
					if (purchaseState != PurchaseState.Delivering) {
						validationResult.SetError("Vehicle part " + vehiclePartRef.id + " is not delivering for vehicle " + vehicle.vehicle.id + ". Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Own:
					if (purchaseState != PurchaseState.Purchased) {
						validationResult.SetError("Vehicle part " + vehiclePartRef.id + " is not purchased for vehicle " + vehicle.vehicle.id + ". Current state is " + purchaseState);
					}
					break;
				default:
					throw new Exception("unhandled enum state");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateTrickGrade (TrickGradeRef trickGrade, ValidationCase validationCase, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

			var purchaseState = GetTrickGradePurchaseState(trickGrade);

			switch(validationCase) {
				case ValidationCase.Purchase:
					// Unlike vehicles and parts, a trick grade that is free also counts as
					// purchasable.
					if (purchaseState != PurchaseState.Available && purchaseState != PurchaseState.AvailableForFree) {
						validationResult.SetError("Trick grade " + trickGrade.id + " can't be purchased. Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Delivery:
					if (purchaseState != PurchaseState.Delivering) {
						validationResult.SetError("Trick grade " + trickGrade.id + " is not delivering. Current state is " + purchaseState);
					}
					break;
				case ValidationCase.Own:
					if (purchaseState != PurchaseState.Purchased) {
						validationResult.SetError("Trick grade " + trickGrade.id + " is not purchased. Current state is " + purchaseState);
					}
					break;
				default:
					throw new Exception("unhandled enum state");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateTrick(TrickRef trick, ValidationCase validationCase, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();
			switch(validationCase) {
				// A trick counts as owned when it has a current grade; Own is the only case
				// handled.
				case ValidationCase.Own:
					if (GetTrickCurrentGrade(trick) == null) {
						validationResult.SetError("Trick " + trick.id + " is not purchased");
					}
					break;
				default:
					throw new Exception("unhandled enum state");
			}

			return validationResult;			
		}

		PlayRulesValidationResult ValidateItem (ItemRef item, ValidationCase validationCase, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

			switch(validationCase) {
				// Own is the only case handled; any other case throws.
				case ValidationCase.Own:
					if (!IsItemInInventory(item)) {
						validationResult.SetError("Item " + item.id + " is not purchased");
					}
					break;
				default:
					throw new Exception("unhandled enum state");
			}
			return validationResult;
		}

		PlayRulesValidationResult ValidateResourcesForEvent (StaticEventRef evt, ValidationCase validationCase, bool boosted, PlayRulesValidationResult validationResult) {
			validationResult.SetNoError();

				var playerResources = GetResources();
				Resource requiredResources;
			// boosted only changes the PVP requirement; the PVE requirement ignores it.
			switch(validationCase) {
				case ValidationCase.StartPVE:
					requiredResources = GetResourcesRequiredToStartEvent(evt);
					break;
				case ValidationCase.StartPVP:
					requiredResources = GetResourcesRequiredToStartPVPEvent(evt, boosted);
					break;
				default:
					throw new Exception("unhandled enum state");
			}

			if (!IsEnoughResources(playerResources, requiredResources)) {
				validationResult.SetError("Not enough resources. Player has " + playerResources + ". Requared " + requiredResources);
			}

			return validationResult;
		}

		void SetErrorNotEnoughtSC(int price, PlayRulesValidationResult validationResult) {
			// The message uses the soft currency owned at the moment of the call.
			SetErrorNotEnoughtCurrency(GetSoftCurrencyOwned(), price, "soft", validationResult);
		}

		void SetErrorNotEnoughtHC(int price, PlayRulesValidationResult validationResult) {
			SetErrorNotEnoughtCurrency(GetHardCurrencyOwned(), price, "hard", validationResult);
		}

		void SetErrorNotEnoughtCurrency (int amount, int price, string currencyName, PlayRulesValidationResult validationResult) {
			validationResult.SetError("Not enought " + currencyName + " currency: " + price + " > " + amount);
		}

		// Code for updates
		public void Customization040to100 () {
			var conversions = reference.GetAll<Customization040to100Ref>();

			foreach (var v in playState.vehiclesOwned) {
				foreach (var cmz in v.customizationsOwned) {

					if (IsDefaultCustomization(cmz)) {
						continue;
					}

					var conversion = conversions.Find(i => i.fromIds.Contains(cmz.id));

					var to = conversion.to;

					// Css / Bike - move to garage
					if (cmz is CustomizationKitRef || (cmz as CustomizationItemRef).type == CustomizationSlot.Bike) {
						if (!v.gearOwned.Contains(to)) {
							v.gearOwned.Add(to);
						}
					} else { //...item
						if (!playState.gearOwned.Contains(to)) {
							playState.gearOwned.Add(to);
						}						
					}

					// Сменить бэк, если он используется на оттранслируемом айтеме
					if (v.customizationsEquipped.ContainsKey(CustomizationSlot.Bike)) {
						var bike = v.customizationsEquipped[CustomizationSlot.Bike];
						if (bike == cmz) {
							EquipCustomization(v, to);
						}
					}

					// On the selected vehicle, kits and non-Bike items are equipped as their
					// replacement whether or not the old one was equipped.
					if (v.vehicle == playState.vehicleSelected) {
						if (cmz is CustomizationKitRef || (cmz as CustomizationItemRef).type != CustomizationSlot.Bike) {
							EquipCustomization(v, to);
						}
					}
				}
			}
		}

		public IAPRef GetRecommendedSoftIAP() {
			// The badge field checked depends on payer type, and any other payer type uses the
			// non-payer field. Returns the first Recommended soft IAP in list order, or null if
			// none.
			PayerType payer = GetPayerType();
			return GetSoftIAPs().FirstOrDefault(i => {
				switch (payer) {
					case PayerType.NonPayer:
						return i.badgeType == IAPBadgeType.Recommended;
					case PayerType.Payer:
						return i.badgeTypeForPayers == IAPBadgeType.Recommended;
					case PayerType.Whale:
						return i.badgeTypeForWhales == IAPBadgeType.Recommended;
					default: return i.badgeType == IAPBadgeType.Recommended;
				}
			});
		}

		public IAPRef GetRecommendedHardIAP() {
			// Same selection as GetRecommendedSoftIAP, applied to the hard currency IAP list.
			PayerType payer = GetPayerType();
			return GetHardIAPs().FirstOrDefault(i => {
				switch (payer) {
					case PayerType.NonPayer:
						return i.badgeType == IAPBadgeType.Recommended;
					case PayerType.Payer:
						return i.badgeTypeForPayers == IAPBadgeType.Recommended;
					case PayerType.Whale:
						return i.badgeTypeForWhales == IAPBadgeType.Recommended;
					default: return i.badgeType == IAPBadgeType.Recommended;
				}
			});
		}

	}
}
