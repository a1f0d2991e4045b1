/*
 * Turns game events into ad placement requests for a PlayHaven SDK and relays PlayHaven-started
 * virtual-good purchases back to the game. Mission-end, tier and win-streak events only flag
 * placements in _showPlacementsMap. FlushQueue moves the flagged ones into _placementsQueue, and
 * Update shows them one at a time, waiting for a dismiss or error callback or a timeout.
 * Screen-launch events collect into _instantPlacements; once instantWindow's Check() passes,
 * Update shows only the lowest-valued one. StartUp must run before the rest, because it creates
 * instantWindow and subscribes the SDK and store callbacks.
 */
using UnityEngine;
using Game;
using Zenmetor.Localization;
using Zenmetor.Plugins;
using Zenmetor.Plugins.AAds;
using System;
using System.Collections.Generic;


namespace Services
{
	public class Playhaven : Service
	{
		/// <summary>
		/// Enum names are sent to the SDK through ToString and parsed back from callback ids, so a
		/// name must match its placement id exactly. The numeric values set the order: instant
		/// placements and flushed placements are ordered by them.
		/// </summary>
		public enum PlacementType
		{
			undefined = -1,
			pvp_fail_mx = 0,
			pvp_fail_fs = 1,
			pvp_fail_ss = 2,
			pvp_fail_su = 3,
			story_fail_1 = 4,
			story_fail_2 = 5,
			story_fail_3 = 6,
			story_fail_4 = 7,
			story_fail_5 = 8,
			story_fail_6 = 9,
			story_fail_7 = 10,
			story_fail_8 = 11,
			story_fail_9 = 12,
			story_fail_10 = 13,
			story_fail_11 = 14,
			story_fail_12 = 15,
			story_fail_13 = 16,
			story_fail_14 = 17,
			story_fail_15 = 18,
			story_fail_16 = 19,
			story_fail_17 = 20,
			story_fail_18 = 21,
			story_fail_19 = 22,
			story_fail_20 = 23,
			story_fail_21 = 24,
			story_fail_22 = 25,
			story_fail_23 = 26,
			story_fail_24 = 27,
			story_fail_25 = 28,
			story_fail_26 = 29,
			story_fail_27 = 30,
			story_fail_28 = 31,
			story_fail_29 = 32,
			story_fail_30 = 33,
			story_fail_31 = 34,
			story_fail_32 = 35,
			story_fail_33 = 36,
			story_fail_34 = 37,
			story_fail_35 = 38,
			story_win_1 = 39,
			story_win_2 = 40,
			story_win_3 = 41,
			story_win_4 = 42,
			story_win_5 = 43,
			story_win_6 = 44,
			story_win_7 = 45,
			story_win_8 = 46,
			story_win_9 = 47,
			story_win_10 = 48,
			story_win_11 = 49,
			story_win_12 = 50,
			story_win_13 = 51,
			story_win_14 = 52,
			story_win_15 = 53,
			story_win_16 = 54,
			story_win_17 = 55,
			story_win_18 = 56,
			story_win_19 = 57,
			story_win_20 = 58,
			story_win_21 = 59,
			story_win_22 = 60,
			story_win_23 = 61,
			story_win_24 = 62,
			story_win_25 = 63,
			story_win_26 = 64,
			story_win_27 = 65,
			story_win_28 = 66,
			story_win_29 = 67,
			story_win_30 = 68,
			story_win_31 = 69,
			story_win_32 = 70,
			story_win_33 = 71,
			story_win_34 = 72,
			story_win_35 = 73,
			fail_1 = 74,
			fail_3 = 75,
			fail_5 = 76,
			win_1 = 77,
			win_3 = 78,
			win_5 = 79,
			tier_2 = 80,
			tier_3 = 81,
			tier_4 = 82,
			tier_5 = 83,
			winstreak_fail_2 = 84,
			winstreak_fail_3 = 85,
			winstreak_fail_4 = 86,
			winstreak_fail_5 = 87,
			winstreak_fail_6 = 88,
			winstreak_fail_7 = 89,
			winstreak_fail_8 = 90,
			winstreak_fail_9 = 91,
			winstreak_fail_10 = 92,
			story_fail_6plus = 93,
			story_win_6plus = 94,
			fail_6plus = 95,
			win_6plus = 96,
			iap_cancelled_in_store = 97,
			bank_launch = 98,
			tj_closed = 99,
			tutorial_start = 100,
			tutorial_end = 101,
			bikesstore_launch = 102,
			upgradesstore_launch = 103,
			tricksstore_launch = 104,
			sponsorshipstore_launch = 105,
			game_launch = 106,
			more_games = 107
		}

		/// <summary>
		/// Input to Handle_MissionEnd; pvMode picks the PvP path, otherwise isStory chooses between
		/// story and regular counters.
		/// </summary>
		public struct MissionEndProfile
		{
			public bool isStory;
			public WinLose result;
			public int totalStoryFails;
			public int totalStoryWins;
			public int totalFails;
			public int totalWins;
			public RaceMode raceMode;
			public PvMode pvMode;
		}

		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				LoggerSingleton<Logger>.SetLoggerName("Services.Playhaven");
			}
		}

		/// <summary>
		/// Seconds, compared against Time.realtimeSinceStartup in Update.
		/// </summary>
		public const float PLACEMENT_REQUEST_TIMEOUT = 15.0f;

		/// <summary>
		/// Set only when the game_launch placement is actually queued, so a call that returns early
		/// does not use up the once-per-instance launch placement.
		/// </summary>
		private bool _gameLaunchShown = false;
		/// <summary>
		/// A true value means the placement is pending; FlushQueue queues every true entry, and
		/// HandlePlacementShown sets it back to false.
		/// </summary>
		private Dictionary<PlacementType, bool> _showPlacementsMap = new Dictionary<PlacementType, bool>();
		/// <summary>
		/// Rebuilt by FlushQueue and drained by Update one entry at a time.
		/// </summary>
		private Queue<PlacementType> _placementsQueue = new Queue<PlacementType>();

		/// <summary>
		/// Kept free of duplicates by QueueInstantPlacement; cleared after one of its entries is
		/// shown.
		/// </summary>
		private List<PlacementType> _instantPlacements = new List<PlacementType>();
		/// <summary>
		/// Zero means no request is outstanding; otherwise it holds the realtimeSinceStartup value
		/// at which the current request was made.
		/// </summary>
		private float _lastPlacementShownTime = 0.0f;

		/// <summary>
		/// Reset when the first instant placement arrives, so all instant placements that arrive
		/// before Check() passes compete in one batch.
		/// </summary>
		private Timer instantWindow;

		public event Action<IAPRef> OnVGPSuccess;
		public event Action<IAPRef, int> OnVGPError;
		public event Action<IAPRef> OnVGPCancel;
		public event Action<IAPRef> OnVGPDenial;
		public event Action<IAPRef> OnVGPCanNotBuy;

		public Playhaven()
		{
		}

		/// <summary>
		/// Set true in StartUp; CanShowPlacement reads it at show time.
		/// </summary>
		public bool PlacementsEnabled { get; set; }

		#region Event Handlers

		#region Playhaven Events
		/// <summary>
		/// The three store transaction handlers report the outcome of a real-money purchase to
		/// PlayHaven as Cancel, Buy or Error.
		/// </summary>
		private void Handle_TransactionCanceled(string productID)
		{
			Handle_SendIAPTracking(productID, PlayHaven.PurchaseResolution.Cancel);
		}

		private void Handle_TransactionCompleted(IAPs.Transaction t)
		{
			Handle_SendIAPTracking(t.productId, PlayHaven.PurchaseResolution.Buy);
		}

		private void Handle_TransactionFailed(string productID, string localizedErrorDescription, int errorCode)
		{
			Handle_SendIAPTracking(productID, PlayHaven.PurchaseResolution.Error);
		}

		/// <summary>
		/// Zeroing the time lets Update dequeue the next placement on the following frame. Clearing
		/// the map flag stops the next FlushQueue from queuing this placement again.
		/// </summary>
		private void Handle_Dismiss(string placementId)
		{
			_lastPlacementShownTime = 0.0f;

			PlacementType placement = PlacementFromString(placementId);

			if (placement == PlacementType.undefined)
			{
				return;
			}

			HandlePlacementShown(placement);
		}

		/// <summary>
		/// Treated the same as a dismiss, so a failed placement is neither retried nor allowed to
		/// block the queue.
		/// </summary>
		private void Handle_Error(string placementId, string errorDesc)
		{
			_lastPlacementShownTime = 0.0f;

			PlacementType placement = PlacementFromString(placementId);

			if (placement == PlacementType.undefined)
			{
				return;
			}

			HandlePlacementShown(placement);
		}

		private void Handle_Reward(string rewardName, int rewardQuantity)
		{
		}
		#endregion

		private PlacementType GetMissionEndPlacement(bool isStory, bool isWin, int loseAmount, int winAmount)
		{
			int missionAmount = isWin ? winAmount : loseAmount;
			if (missionAmount == 0 || missionAmount == 2 || missionAmount == 4)
			{
				return PlacementType.undefined;
			}

			string story = isStory ? "story_" : string.Empty;
			string missionNumber = missionAmount < 6 ? "_" + missionAmount.ToString() : "_6plus";

			return LangUtils.StringToEnum<PlacementType>(story + (isWin ? "win" : "fail") + missionNumber);
		}

		/// <summary>
		/// Any id that is not an enum name (a null, empty or unknown string, including one built
		/// from an out-of-range count) becomes undefined instead of throwing.
		/// </summary>
		private PlacementType PlacementFromString(string placementId)
		{
			PlacementType placement = PlacementType.undefined;
			try
			{
				placement = (PlacementType)Enum.Parse(typeof(PlacementType), placementId);
			}
			catch (Exception)
			{
				placement = PlacementType.undefined;
			}

			return placement;
		}

		/// <summary>
		/// Looks up the product id among the game's IAPRef entries and ignores ids it cannot find.
		/// When the player cannot buy the item, the CanNotBuy path runs and no purchase starts.
		/// </summary>
		private void Handle_PurchaseInitiated(string productID)
		{
			IAPRef iap = Env.play.reference.GetAll<IAPRef>().Find(i => { return i.productId == productID; } );

			if (iap == null)
			{
				return;
			}

			if (!Env.play.info.CanPurchaseVGP(iap))
			{
				Handle_VGPCanNotBuy(iap);

				return;
			}

			// Each purchase outcome goes to the matching Handle_VGP method. That method reports a
			// resolution to PlayHaven first and then raises the public event.
			Env.netflow.ExecuteOperation(new IAPPurchase(iap)
				{
					OnSucceed = () => { Handle_VGPSuccess(iap); },
					OnCanceled = () => { Handle_VGPCancel(iap); },
					OnTransactionFailed = (int errorCode) => { Handle_VGPFail(iap, errorCode); },
					OnDeniedByParentalControl = () => { Handle_VGPDenial(iap); }
				});
		}

		private void Handle_VGPSuccess(IAPRef iap)
		{
			Handle_SendVGPTracking(PlayHaven.PurchaseResolution.Buy);

			LangUtils.InvokeEvent<IAPRef>(OnVGPSuccess, iap);
		}

		private void Handle_VGPCancel(IAPRef iap)
		{
			Handle_SendVGPTracking(PlayHaven.PurchaseResolution.Cancel);

			LangUtils.InvokeEvent<IAPRef>(OnVGPCancel, iap);
		}

		private void Handle_VGPFail(IAPRef iap, int errorCode)
		{
			Handle_SendVGPTracking(PlayHaven.PurchaseResolution.Error);

			LangUtils.InvokeEvent<IAPRef, int>(OnVGPError, iap, errorCode);
		}

		/// <summary>
		/// Parental denial and the CanNotBuy case are both reported to PlayHaven as Cancel; only
		/// the raised event tells them apart.
		/// </summary>
		private void Handle_VGPDenial(IAPRef iap)
		{
			Handle_SendVGPTracking(PlayHaven.PurchaseResolution.Cancel);

			LangUtils.InvokeEvent<IAPRef>(OnVGPDenial, iap);
		}

		private void Handle_VGPCanNotBuy(IAPRef iap)
		{
			Handle_SendVGPTracking(PlayHaven.PurchaseResolution.Cancel);

			LangUtils.InvokeEvent<IAPRef>(OnVGPCanNotBuy, iap);
		}

		#endregion

		#region Service Virtuals
		/// <summary>
		/// The SDK is initialised before any handler is attached, and instantWindow is created
		/// here, so Update and QueueInstantPlacement depend on this having run.
		/// </summary>
		public override void StartUp()
		{
			base.StartUp();

			PlacementsEnabled = true;

			PlayHavenInterface.Init(Env.ids.playhavenAppToken, Env.ids.playhavenSecretCode);

			#region Playhaven Events Init
			PlayHavenInterface.OnDismiss += Handle_Dismiss;
			PlayHavenInterface.OnError += Handle_Error;
			PlayHavenInterface.OnRewarded += Handle_Reward;
			PlayHavenInterface.OnPurchaseInitiated += Handle_PurchaseInitiated;

			Zenmetor.IAP.onTransactionCancelled += Handle_TransactionCanceled;
			Env.iaps.OnPurchaseCompleted += Handle_TransactionCompleted;
			Zenmetor.IAP.onTransactionFailed += Handle_TransactionFailed;
			#endregion

			// Resetting the counters makes the PvP every-third-loss rule count losses per run of
			// StartUp rather than over the player's lifetime.
			ResetSessionCounters();

			instantWindow = Env.playTime.CreateTimer(2000f);
		}

		/// <summary>
		/// Detaches exactly the seven handlers that StartUp attached.
		/// </summary>
		public override void ShutDown()
		{
			base.ShutDown();

			#region Playhaven Events Unregister
			PlayHavenInterface.OnDismiss -= Handle_Dismiss;
			PlayHavenInterface.OnError -= Handle_Error;
			PlayHavenInterface.OnRewarded -= Handle_Reward;
			PlayHavenInterface.OnPurchaseInitiated -= Handle_PurchaseInitiated;

			Zenmetor.IAP.onTransactionCancelled -= Handle_TransactionCanceled;
			Env.iaps.OnPurchaseCompleted -= Handle_TransactionCompleted;
			Zenmetor.IAP.onTransactionFailed -= Handle_TransactionFailed;
			#endregion
		}

		/// <summary>
		/// Runs only on resume, and before the base class call, so each return to the app can queue
		/// a game_launch placement.
		/// </summary>
		public override void OnApplicationPause(bool pause)
		{
			if (!pause)
			{
				Handle_Resume();
			}

			base.OnApplicationPause(pause);
		}

		/// <summary>
		/// The regular queue always takes precedence: instant placements are looked at only on
		/// frames when _placementsQueue is empty.
		/// </summary>
		public override void Update()
		{
			if (_placementsQueue.Count > 0)
			{
				// if latest placement was shown, show next
				if (_lastPlacementShownTime == 0.0f)
				{ // if latest placement falied, the value will be changed to 0

					PlacementType placement = _placementsQueue.Dequeue();
					_lastPlacementShownTime = Time.realtimeSinceStartup;
					ShowPlacement(placement);
				}
				else
				{ // wait for response or timeout
					// For example, a request made at 100.0 s with no callback is cancelled on the
					// first frame after 115.0 s, and the next entry is dequeued on the frame after
					// that.
					if (Time.realtimeSinceStartup - _lastPlacementShownTime > PLACEMENT_REQUEST_TIMEOUT)
					{
						CancelCurrentContentRequest();
						_lastPlacementShownTime = 0.0f;
					}
				}
			}
			else if (_instantPlacements.Count > 0)
			{
				// Only one placement from the batch is shown. For example, if
				// iap_cancelled_in_store (97) and game_launch (106) are both waiting, only
				// iap_cancelled_in_store is shown and game_launch is discarded.
				if (instantWindow.Check())
				{
					if (_instantPlacements.Count > 1)
					{
						// sorting by priority giveup
						_instantPlacements.Sort((i, j) => { return (int)i - (int)j; });
					}

					ShowPlacement(_instantPlacements[0]);

					_instantPlacements.Clear();
				}
			}
		}
		#endregion

		public void CancelCurrentContentRequest()
		{
			PlayHavenInterface.CancelCurrentContentRequest();
		}

		/// <summary>
		/// Checked at show time rather than at queue time, so a placement that was queued while the
		/// Tapjoy offerwall was open is dropped if the offerwall is still open when its turn comes.
		/// </summary>
		private bool CanShowPlacement()
		{
			return PlacementsEnabled && !Env.tapjoy.IsShown();
		}

		#region Regular Placement Processing
		/// <summary>
		/// A placement skipped here still leaves _lastPlacementShownTime set in Update, so the next
		/// queued placement waits for the timeout.
		/// </summary>
		private void ShowPlacement(PlacementType placementId)
		{
			// check again when it comes to showning
			if (!CanShowPlacement())
			{
				return;
			}

			AAds.PlayHaven.Show(placementId.ToString());
		}

		/// <summary>
		/// Goes straight to the more-games screen, bypassing both queues and CanShowPlacement.
		/// </summary>
		private void ShowImmidiatePlacement(PlacementType placement)
		{
			Advertising.LaunchGetMoreGames();
		}

		/// <summary>
		/// Only flags the placement; nothing is shown until FlushQueue runs. Returns false without
		/// flagging while either exclusion is active or for undefined.
		/// </summary>
		private bool QueueRegularPlacement(PlacementType placement)
		{
			if (Env.play.exclusions.Has<UI_DisablePlayhavenPlacements>())
			{
				return false;
			}

			if (Env.play.exclusions.Has<UI_SuspendPlacementBecauseIAP>())
			{
				return false;
			}

			if (placement == PlacementType.undefined)
			{
				return false;
			}

			_showPlacementsMap[placement] = true;

			return true;
		}

		/// <summary>
		/// The timer is restarted only when the batch is empty, so later additions do not extend
		/// the window.
		/// </summary>
		private void QueueInstantPlacement(PlacementType placement)
		{
			if (_instantPlacements.Count == 0)
			{
				instantWindow.Reset();
			}

			if (!_instantPlacements.Contains(placement))
			{
				_instantPlacements.Add(placement);
			}
		}

		private void HandlePlacementShown(PlacementType placement)
		{
			_showPlacementsMap[placement] = false;
		}

		/// <summary>
		/// The pending request is cancelled, but _lastPlacementShownTime is left unchanged, so
		/// Update still waits for a callback or the timeout before it shows the first rebuilt
		/// entry.
		/// </summary>
		public void FlushQueue()
		{
			CancelCurrentContentRequest();

			_placementsQueue.Clear();

			bool shouldDisplay = false;

			// Flagged entries are queued in the order Enum.GetValues returns. For example, a
			// flagged fail_1 (74) is queued ahead of tier_2 (80), whatever order they were flagged
			// in.
			foreach (PlacementType placementType in Enum.GetValues(typeof(PlacementType)))
			{
				if (_showPlacementsMap.TryGetValue(placementType, out shouldDisplay) && shouldDisplay)
				{
					_placementsQueue.Enqueue(placementType);
				}
			}
		}
		#endregion

		#region Instant Placement Processing

		/// <summary>
		/// The tutorial gate applies only once the play state is loaded; before that, the placement
		/// is allowed through.
		/// </summary>
		public void Handle_GameLaunchPlacement()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			if (UIManager.IsOnHUD() || Loading.IsGameplayLoadingProgress())
			{
				return;
			}

			// Queued at most once per service instance; Handle_Resume has no such limit.
			if (!_gameLaunchShown)
			{
				QueueInstantPlacement(PlacementType.game_launch);
				_gameLaunchShown = true;
			}
		}

		private void Handle_Resume()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.game_launch);
		}

		/// <summary>
		/// The store and bank launch handlers share the same tutorial gate and differ only in the
		/// placement they queue.
		/// </summary>
		public void Handle_BankStart()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.bank_launch);
		}

		public void Handle_BikesStore_Launch()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.bikesstore_launch);
		}

		public void Handle_UpgradesStore_Launch()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.upgradesstore_launch);
		}

		public void Handle_TricksStore_Launch()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.tricksstore_launch);
		}

		public void Handle_CustomizationStore_Launch()
		{
			// Hack: find better way to check if placement should be enabled
			if (Env.flags.Has(EnvFlags.PlayStateLoaded) && !Env.play.info.IsTutorialComplete())
			{
				return;
			}

			QueueInstantPlacement(PlacementType.sponsorshipstore_launch);
		}

		public void Handle_MoreGamesClick()
		{
			ShowImmidiatePlacement(PlacementType.more_games);
		}

		/// <summary>
		/// These four handlers have no tutorial gate.
		/// </summary>
		public void Handle_TutorialStart()
		{
			QueueInstantPlacement(PlacementType.tutorial_start);
		}

		public void Handle_TutorialEnd()
		{
			QueueInstantPlacement(PlacementType.tutorial_end);
		}

		public void Handle_IAPCancelledInStore()
		{
			QueueInstantPlacement(PlacementType.iap_cancelled_in_store);
		}

		public void Handle_TapJoyClosed()
		{
			QueueInstantPlacement(PlacementType.tj_closed);
		}
		#endregion

		/// <summary>
		/// PvP wins produce no placement.
		/// </summary>
		public void Handle_MissionEnd(MissionEndProfile profile)
		{
			if (profile.pvMode == PvMode.PvP)
			{
				if (profile.result == WinLose.Lose)
				{
					Handle_PvPRaceModeFail(profile.raceMode);
				}
			}
			else
			{
				if (profile.isStory)
				{
					Handle_StoryMission(profile);
				}
				else
				{
					Handle_RegularMission(profile);
				}
			}
		}

		/// <summary>
		/// Nothing is counted until the PvP tutorial is complete.
		/// </summary>
		private void Handle_PvPRaceModeFail(RaceMode mode)
		{
			if (Env.play.state.pvpTutorialState != PvpTutorialState.COMPLETE)
			{
				return;
			}

			// A race mode outside the four cases leaves the suffix empty; the resulting id
			// pvp_fail_ does not parse, so only the counter under key pvp_fail__count changes.
			string raceModeStr = string.Empty;

			switch(mode)
			{
				case RaceMode.Freestyle:
					raceModeStr = "fs";
					break;
				case RaceMode.Motocross:
					raceModeStr = "mx";
					break;
				case RaceMode.SpeedAndStyle:
					raceModeStr = "ss";
					break;
				case RaceMode.StepUp:
					raceModeStr = "su";
					break;
			}

			string keyPvPCount = "pvp_fail_" + raceModeStr + "_count";
			// The count is kept per race mode in PlayerPrefs; StartUp resets it to zero.
			int count = PlayerPrefs.GetInt(keyPvPCount);
			count += 1;
			PlayerPrefs.SetInt(keyPvPCount, count);
			PlayerPrefs.Save();

			// For example, the third Freestyle loss since startup gives count 3 and flags
			// pvp_fail_fs; the fourth and fifth losses flag nothing.
			if (count % 3 == 0)
			{
				PlacementType pvpPlacement = PlacementFromString("pvp_fail_" + raceModeStr);

				if (pvpPlacement != PlacementType.undefined)
				{
					QueueRegularPlacement(pvpPlacement);
				}
			}
		}

		/// <summary>
		/// Can flag two placements: a per-mission placement, and a 6plus placement once the
		/// relevant total reaches 6.
		/// </summary>
		private void Handle_StoryMission(MissionEndProfile profile)
		{
			// A loss is tied to the mission after the last win. For example, with 3 wins a loss
			// gives story_fail_4, while a win gives story_win_3. Mission numbers above 35 do not
			// parse and flag nothing.
			int missionNumber = profile.result == WinLose.Win ? profile.totalStoryWins : profile.totalStoryWins + 1;
			int emotionAmount = profile.result == WinLose.Win ? profile.totalStoryWins : profile.totalStoryFails;
			string prefix = "story_" + (profile.result == WinLose.Win ? "win_" : "fail_");

			PlacementType missionPlacement = PlacementFromString(prefix + missionNumber.ToString());
			if (missionPlacement != PlacementType.undefined)
			{
				QueueRegularPlacement(missionPlacement);
			}

			// For a win this is the same count as missionNumber, so story_win_6 and
			// story_win_6plus are both flagged at 6 wins.
			if (emotionAmount >= 6)
			{
				missionPlacement = PlacementFromString(prefix + "6plus");
				if (missionPlacement != PlacementType.undefined)
				{
					QueueRegularPlacement(missionPlacement);
				}
			}
		}

		/// <summary>
		/// Uses overall totals instead of story totals.
		/// </summary>
		private void Handle_RegularMission(MissionEndProfile profile)
		{
			int emotionAmount = profile.result == WinLose.Win ? profile.totalWins : profile.totalFails;
			string prefix = (profile.result == WinLose.Win ? "win_" : "fail_");

			// Only counts 1, 3 and 5 match an enum name. For example, totalFails 4 flags nothing,
			// and totalFails 7 flags only fail_6plus.
			PlacementType missionPlacement = PlacementFromString(prefix + emotionAmount.ToString());
			if (missionPlacement != PlacementType.undefined)
			{
				QueueRegularPlacement(missionPlacement);
			}

			if (emotionAmount >= 6)
			{
				missionPlacement = PlacementFromString(prefix + "6plus");
				if (missionPlacement != PlacementType.undefined)
				{
					QueueRegularPlacement(missionPlacement);
				}
			}
		}

		/// <summary>
		/// Only tiers 2 to 10 have a placement; any other tier flags nothing.
		/// </summary>
		public void Handle_WinstreakEnd(int wsTier)
		{
			PlacementType missionPlacement = PlacementFromString("winstreak_fail_" + wsTier.ToString());
			if (missionPlacement != PlacementType.undefined)
			{
				QueueRegularPlacement(missionPlacement);
			}
		}

		/// <summary>
		/// Only tiers 2 to 5 have a placement.
		/// </summary>
		public void Handle_TierUnlocked(int tier)
		{
			PlacementType missionPlacement = PlacementFromString("tier_" + tier.ToString());
			if (missionPlacement != PlacementType.undefined)
			{
				QueueRegularPlacement(missionPlacement);
			}
		}

		/// <summary>
		/// These keys must match the ones built in Handle_PvPRaceModeFail for the four known race
		/// modes.
		/// </summary>
		private void ResetSessionCounters()
		{
			PlayerPrefs.SetInt("pvp_fail_mx_count", 0);
			PlayerPrefs.SetInt("pvp_fail_fs_count", 0);
			PlayerPrefs.SetInt("pvp_fail_ss_count", 0);
			PlayerPrefs.SetInt("pvp_fail_su_count", 0);
			PlayerPrefs.Save();
		}

		private void Handle_SendIAPTracking(string productId, PlayHaven.PurchaseResolution purchaseResolution)
		{
			PlayHavenInterface.SendIapTrackingRequest(productId, purchaseResolution);
		}

		/// <summary>
		/// VGP resolutions carry no product id, unlike the IAP tracking call above.
		/// </summary>
		private void Handle_SendVGPTracking(PlayHaven.PurchaseResolution purchaseResolution)
		{
			PlayHavenInterface.SendVgpResolutionRequest(purchaseResolution);
		}
	}
}
