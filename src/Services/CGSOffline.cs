/*
 * Answers game-server commands locally when there is no server, with progress kept in one JSON
 * file through StorageManager. SaveOfflineGame encodes Env.play.state into that file, and
 * LoadOfflineGame reads it back or builds a default play state if anything fails. Most
 * state-changing commands save the current state and then report "OK" at once. Nickname change,
 * IAP validation and mystery box opening respond first and save afterwards, so the file includes
 * what the response handler applies. Load, session start, ranked opponent search, box opening and
 * leaderboard sync build their response inside an ActionSequence, and some of them wait one
 * real-time second first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Zenmetor.JSON;
using Game;
using Server;


namespace Services
{
	/// <summary>
	/// Each SendCmd override builds its response here instead of sending a request; most ignore
	/// their args.
	/// </summary>
	public class CGSOffline : CGS
	{
		public CGSOffline()
		{
		}

		/// <summary>
		/// With SaveProgressionInOfflineBuild set, writes the current play state where
		/// LoadOfflineGame reads it.
		/// </summary>
		public void SaveOfflineGame()
		{
			// Both conditions must hold; with the flag off or no state yet, nothing is written and
			// an earlier save stays as it was.
			if (Env.flags.Has(EnvFlags.SaveProgressionInOfflineBuild) && Env.play.state != null)
			{
				// The file name must match the one LoadOfflineGame reads; the state is wrapped in
				// PlayStateTransferable before being encoded as JSON and stored as UTF-8 bytes.
				StorageManager.Write("offline_progress.json", Encoding.UTF8.GetBytes(JSONCodec.Encode(new PlayStateTransferable(Env.play.state))));
			}
		}
		
		/// <summary>
		/// Never returns null: either the decoded and deployed save comes back, or the catch
		/// supplies a fresh default. The save flag is not checked here, so a file written earlier
		/// is still loaded.
		/// </summary>
		public PlayStateTransferable LoadOfflineGame()
		{
			PlayStateTransferable offlineProgress = null;
			
			try{
				offlineProgress = JSONCodec.Decode<PlayStateTransferable>(Encoding.UTF8.GetString(StorageManager.Read("offline_progress.json")));
				// Deployed once here, so that an empty or null save, or a value of the wrong type,
				// fails inside the try too.
				offlineProgress.Deploy(Env.play.reference);
			}
			catch(Exception)
			{
				// Any failure in reading, decoding or deploying lands here: rules are built from
				// the reference data and game code with a default server-synced profile, and their
				// initial play state is returned instead.
				offlineProgress = new PlayStateTransferable(new PlayRules(Env.play.reference, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerSynced()).GetPlayState());
			}
			
			return offlineProgress;
		}

		/// <summary>
		/// The file is read when the sequence runs its call, not when the request is made.
		/// </summary>
		public override void SendCmd_load(Cmd_load.Request.Parameters args, Action<Cmd_load.Response> onResponse)
		{
			new ActionSequence(
				new ActionCall(() =>
				{
					LangUtils.InvokeEvent(
						onResponse, 
						new Cmd_load.Response()
						{
							data = LoadOfflineGame()
						}
					);
				})
			).Start();
		}
		
		/// <summary>
		/// Same load as SendCmd_load, with serverTime taken from the device clock in UTC.
		/// </summary>
		public override void SendCmd_startSession(Cmd_startSession.Request.Parameters args, Action<Cmd_startSession.Response> onResponse)
		{
			new ActionSequence(
				new ActionCall(() =>
				{
					LangUtils.InvokeEvent(
						onResponse, 
						new Cmd_startSession.Response()
						{
							data = LoadOfflineGame(),
							serverTime = DateTime.UtcNow
						}
					);
				})
			).Start();
		}
		
		/// <summary>
		/// Save-then-OK pattern used by most overrides below: the file gets the play state as it
		/// stands before onResponse runs, then the response reports "OK" with args unused.
		/// </summary>
		public override void SendCmd_purchaseVehicle(Cmd_purchaseVehicle.Request.Parameters args, Action<Cmd_purchaseVehicle.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseVehicle.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseVehiclePart(Cmd_purchaseVehiclePart.Request.Parameters args, Action<Cmd_purchaseVehiclePart.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseVehiclePart.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseTrickGrade(Cmd_purchaseTrickGrade.Request.Parameters args, Action<Cmd_purchaseTrickGrade.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseTrickGrade.Response(){result = "OK"});
		}
		public override void SendCmd_selectVehicle(Cmd_selectVehicle.Request.Parameters args, Action<Cmd_selectVehicle.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_selectVehicle.Response(){result = "OK"});
		}
		
		public override void SendCmd_deEquipTrick(Cmd_deEquipTrick.Request.Parameters args, Action<Cmd_deEquipTrick.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_deEquipTrick.Response(){result = "OK"});
		}
		
		public override void SendCmd_deEquipTrickAt(Cmd_deEquipTrickAt.Request.Parameters args, Action<Cmd_deEquipTrickAt.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_deEquipTrickAt.Response(){result = "OK"});
		}
		
		public override void SendCmd_equipTrick(Cmd_equipTrick.Request.Parameters args, Action<Cmd_equipTrick.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipTrick.Response(){result = "OK"});
		}
		
		public override void SendCmd_equipVehiclePart(Cmd_equipVehiclePart.Request.Parameters args, Action<Cmd_equipVehiclePart.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipVehiclePart.Response(){result = "OK"});
		}
		
		public override void SendCmd_forceTrickGradeDelivering(Cmd_forceTrickGradeDelivering.Request.Parameters args, Action<Cmd_forceTrickGradeDelivering.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_forceTrickGradeDelivering.Response(){result = "OK"});
		}
		
		public override void SendCmd_forceVehicleDelivering(Cmd_forceVehicleDelivering.Request.Parameters args, Action<Cmd_forceVehicleDelivering.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_forceVehicleDelivering.Response(){result = "OK"});
		}
		
		public override void SendCmd_forceVehiclePartDelivering(Cmd_forceVehiclePartDelivering.Request.Parameters args, Action<Cmd_forceVehiclePartDelivering.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_forceVehiclePartDelivering.Response(){result = "OK"});
		}
		
		public override void SendCmd_markNotificationAsRead(Cmd_markNotificationAsRead.Request.Parameters args, Action<Cmd_markNotificationAsRead.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_markNotificationAsRead.Response(){result = "OK"});
		}
		
		public override void SendCmd_finishEvent(Cmd_finishEvent.Request.Parameters args, Action<Cmd_finishEvent.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_finishEvent.Response(){result = "OK"});
		}
		
		public override void SendCmd_startEvent(Cmd_startEvent.Request.Parameters args, Action<Cmd_startEvent.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_startEvent.Response(){result = "OK"});
		}
		
		/// <summary>
		/// After a one-second real-time delay, a fresh default play state with an unsynced profile
		/// stands in for the opponent.
		/// </summary>
		public override void SendCmd_findRankedPvpEvent(Cmd_findRankedPvpEvent.Request.Parameters args, Action<Cmd_findRankedPvpEvent.Response> onResponse)
		{
			new ActionSequence(
				new ActionDelayRealtimeSec(1),
				new ActionCall(() =>
				{
					var CGSRules = new PlayRules(Env.play.reference, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced());
					PlayState playState = CGSRules.GetPlayState();
					// The ranked event is picked on a clone of Env.play.cgsRules for the fixed
					// opponent id and the requested race mode; only its static event id is sent
					// back.
					RankedPVPEventState rankedPVP_EVENT = Env.play.cgsRules.Clone().FindRankedPVPEvent("happyJimmy_userId", args.raceMode, playState);
					
					LangUtils.InvokeEvent(
						onResponse, 
						new Cmd_findRankedPvpEvent.Response(){
							opponentName = "Happy Jim",
							opponentPlayState = new PlayStateTransferable(playState),
							staticEventId = rankedPVP_EVENT.staticEvent.id
						}
					);
				})
			).Start();
		}
		
		/// <summary>
		/// Starting a ranked event follows the same save-then-OK pattern as the other commands.
		/// </summary>
		public override void SendCmd_startRankedPvpEvent(Cmd_startRankedPvpEvent.Request.Parameters args, Action<Cmd_startRankedPvpEvent.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(
				onResponse, 
				new Cmd_startRankedPvpEvent.Response(){result = "OK"}
			);
		}
		
		public override void SendCmd_finishRankedPvpEvent(Cmd_finishRankedPvpEvent.Request.Parameters args, Action<Cmd_finishRankedPvpEvent.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_finishRankedPvpEvent.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseResourceRefill(Cmd_purchaseResourceRefill.Request.Parameters args, Action<Cmd_purchaseResourceRefill.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseResourceRefill.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseMechanicAssistance(Cmd_purchaseMechanicAssistance.Request.Parameters args, Action<Cmd_purchaseMechanicAssistance.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseMechanicAssistance.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseIAP(Cmd_purchaseIAP.Request.Parameters args, Action<Cmd_purchaseIAP.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseIAP.Response(){result = "OK"});
		}
		
		public override void SendCmd_cheat(Cmd_cheat.Request.Parameters args, Action<Cmd_cheat.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_cheat.Response(){result = "OK"});
		}
		
		public override void SendCmd_changeTutorialState(Cmd_changeTutorialState.Request.Parameters args, Action<Cmd_changeTutorialState.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_changeTutorialState.Response(){result = "OK"});
		}
		
		public override void SendCmd_changePvpTutorialState(Cmd_changePvpTutorialState.Request.Parameters args, Action<Cmd_changePvpTutorialState.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_changePvpTutorialState.Response(){result = "OK"});
		}
		
		public override void SendCmd_purchaseMysteryBox(Cmd_purchaseMysteryBox.Request.Parameters args, Action<Cmd_purchaseMysteryBox.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseMysteryBox.Response(){result = "OK"});
		}
		/// <summary>
		/// The drop is rolled at request time on a clone of Env.play.cgsRules, with the box looked
		/// up in the reference data by args.mysteryBox; only the reply waits one second.
		/// </summary>
		public override void SendCmd_openMysteryBox(Cmd_openMysteryBox.Request.Parameters args, Action<Cmd_openMysteryBox.Response> onResponse)
		{
			List<MysteryBoxDropNotification> mboxDrop = Env.play.cgsRules.Clone().OpenMysteryBox(Env.play.reference.Get<MysteryBoxRef>(args.mysteryBox));
			
			new ActionSequence(
				new ActionDelayRealtimeSec(1),
				new ActionCall(() =>
				{
					LangUtils.InvokeEvent(
						onResponse, 
						new Cmd_openMysteryBox.Response(){
							drop = mboxDrop
						}
					);
					// Saving after onResponse captures any changes the handler makes to the play
					// state from the drop.
					SaveOfflineGame();
				})
			).Start();
		}
		
		public override void SendCmd_equipInventoryTrickSocketItem(Cmd_equipInventoryTrickSocketItem.Request.Parameters args, Action<Cmd_equipInventoryTrickSocketItem.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipInventoryTrickSocketItem.Response(){result = "OK"});
		}
		
		public override void SendCmd_equipInventoryVehicleSocketItem(Cmd_equipInventoryVehicleSocketItem.Request.Parameters args, Action<Cmd_equipInventoryVehicleSocketItem.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipInventoryVehicleSocketItem.Response(){result = "OK"});
		}
		
		public override void SendCmd_consumeInventoryItem(Cmd_consumeInventoryItem.Request.Parameters args, Action<Cmd_consumeInventoryItem.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_consumeInventoryItem.Response(){result = "OK"});
		}
		
		public override void SendCmd_denyOneTimeOffer(Cmd_denyOneTimeOffer.Request.Parameters args, Action<Cmd_denyOneTimeOffer.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_denyOneTimeOffer.Response(){result = "OK"});
		}
		
		/// <summary>
		/// Chosen at request time: the first weekly leaderboard in the reference data. First throws
		/// if there is none, before any sequence starts.
		/// </summary>
		public override void SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			String sampleLeaderboard = Env.play.reference.GetAll<LeaderboardRef>().First(l =>
				{
					return l.timeScope == TimeScope.Week;
				}
			).id;

			new ActionSequence(
				new ActionDelayRealtimeSec(1),
				new ActionCall(() =>
				{
					LangUtils.InvokeEvent(
						onResponse, 
						new Cmd_leaderboardsSync.Response(){
							lastLeaderboardSync = Env.playTime.UtcNow,
							activeLeaderboards = new List<LeaderboardInfo>(){new LeaderboardInfo{
									// One active leaderboard running from now to one hour later,
									// on Env.playTime rather than the device clock; the completed
									// list is always empty.
									start = Env.playTime.UtcNow,
									end = Env.playTime.UtcNow + new TimeSpan(1, 0, 0),
									leaderboard = sampleLeaderboard
								}
							},
							completedLeaderboards = new List<LeaderboardCompleteNotification>()
						}
					);
				})
			).Start();
		}
		
		public override void SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, Action<Cmd_changeNickname.Response> onResponse)
		{
			// The new name is applied in the response handler, so the save comes after it.
			LangUtils.InvokeEvent(onResponse, new Cmd_changeNickname.Response());
			SaveOfflineGame();
		}
		
		public override void SendCmd_restartRace(Cmd_restartRace.Request.Parameters args, Action<Cmd_restartRace.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_restartRace.Response() { result = "OK" });
		}

		/// <summary>
		/// Answered at once from the device clock, without a save or a delay.
		/// </summary>
		public override void SendCmd_serverUtcTime(Cmd_serverUtcTime.Request.Parameters args, Action<Cmd_serverUtcTime.Response> onResponse)
		{
			LangUtils.InvokeEvent(
				onResponse, 
				new Cmd_serverUtcTime.Response()
				{
					serverTime = DateTime.UtcNow
				}
			);
		}

		public override void SendCmd_purchaseCustomization(Cmd_purchaseCustomization.Request.Parameters args, Action<Cmd_purchaseCustomization.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseCustomization.Response() { result = "OK" });
		}

		public override void SendCmd_forceCustomizationDelivering(Cmd_forceCustomizationDelivering.Request.Parameters args, Action<Cmd_forceCustomizationDelivering.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_forceCustomizationDelivering.Response() { result = "OK" });
		}

		public override void SendCmd_equipCustomization(Cmd_equipCustomization.Request.Parameters args, Action<Cmd_equipCustomization.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipCustomization.Response() { result = "OK" });
		}

		public override void SendCmd_purchaseItemToInventory(Cmd_purchaseItemToInventory.Request.Parameters args, Action<Cmd_purchaseItemToInventory.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_purchaseItemToInventory.Response() { result = "OK" });
		}

		public override void SendCmd_forceInventoryItemDelivering(Cmd_forceInventoryItemDelivering.Request.Parameters args, Action<Cmd_forceInventoryItemDelivering.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_forceInventoryItemDelivering.Response() { result = "OK" });
		}

		/// <summary>
		/// productId and args are not used.
		/// </summary>
		public override void SendCmd_validateIAP(string productId, Cmd_validateIAP.Request.Parameters args, Action<Cmd_validateIAP.Response> onResponse)
		{
			// The purchase is granted in the response, so the game is saved after it.
			LangUtils.InvokeEvent(onResponse, new Cmd_validateIAP.Response());
			SaveOfflineGame();
		}

		/// <summary>
		/// Saves first like most commands, but the response is sent without a result value.
		/// </summary>
		public override void SendCmd_consumeTJCurrency(Cmd_consumeTJCurrency.Request.Parameters args, Action<Cmd_consumeTJCurrency.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_consumeTJCurrency.Response());
		}

		/// <summary>
		/// Nothing to poll offline; base.Update is not called either.
		/// </summary>
		public override void Update()
		{
			return;
		}
	}
}
