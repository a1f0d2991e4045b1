/*
 * Queues typed server commands and sends them one at a time from the per-frame Update. Each
 * SendCmd_ method builds a command from its parameters, subscribes the caller's callback to the
 * command's OnResponse event, and passes it to AddCmdToQueue, which stamps and appends it. Update
 * starts the earliest pending command only when no queued command is awaiting a response and
 * netflow reports no ongoing operation, giving it the next message id. It then ticks every command
 * that is awaiting a response and trims the queue to 1000 entries. Restart terminates unfinished
 * commands and empties the list; RemoveFromQueue and GetQueue let other code act on that same
 * shared list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Server;

namespace Services
{
	public class CGS : Service
	{
		/// <summary>
		/// Message id counter, starting at 0. A command's request receives the current value only
		/// at the moment it is handed to netflow, and then the counter is incremented, so ids
		/// follow send order rather than queue order. Restart does not reset it.
		/// </summary>
		private int globalMsgIndex = 0;
		/// <summary>
		/// Shared list of commands in the order they were queued. Entries are not removed here when
		/// they get a response; they stay until trimmed in Update, removed through RemoveFromQueue,
		/// or cleared by Restart.
		/// </summary>
		private List<Cmd> cmdQueue = new List<Cmd>();

		/// <summary>
		/// Every SendCmd_ method below follows this pattern. The callback is attached before the
		/// command is queued, so it is already registered by the time Update can send it. Nothing
		/// goes to the server during this call; sending happens in a later Update.
		/// </summary>
		public virtual void SendCmd_load(Cmd_load.Request.Parameters args, Action<Cmd_load.Response> onResponse)
		{
			Cmd_load cmd = new Cmd_load(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseVehicle(Cmd_purchaseVehicle.Request.Parameters args, Action<Cmd_purchaseVehicle.Response> onResponse)
		{
			Cmd_purchaseVehicle cmd = new Cmd_purchaseVehicle(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseVehiclePart(Cmd_purchaseVehiclePart.Request.Parameters args, Action<Cmd_purchaseVehiclePart.Response> onResponse)
		{
			Cmd_purchaseVehiclePart cmd = new Cmd_purchaseVehiclePart(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseTrickGrade(Cmd_purchaseTrickGrade.Request.Parameters args, Action<Cmd_purchaseTrickGrade.Response> onResponse)
		{
			Cmd_purchaseTrickGrade cmd = new Cmd_purchaseTrickGrade(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_selectVehicle(Cmd_selectVehicle.Request.Parameters args, Action<Cmd_selectVehicle.Response> onResponse)
		{
			Cmd_selectVehicle cmd = new Cmd_selectVehicle(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_deEquipTrick(Cmd_deEquipTrick.Request.Parameters args, Action<Cmd_deEquipTrick.Response> onResponse)
		{
			Cmd_deEquipTrick cmd = new Cmd_deEquipTrick(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_deEquipTrickAt(Cmd_deEquipTrickAt.Request.Parameters args, Action<Cmd_deEquipTrickAt.Response> onResponse)
		{
			Cmd_deEquipTrickAt cmd = new Cmd_deEquipTrickAt(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_equipTrick(Cmd_equipTrick.Request.Parameters args, Action<Cmd_equipTrick.Response> onResponse)
		{
			Cmd_equipTrick cmd = new Cmd_equipTrick(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_equipVehiclePart(Cmd_equipVehiclePart.Request.Parameters args, Action<Cmd_equipVehiclePart.Response> onResponse)
		{
			Cmd_equipVehiclePart cmd = new Cmd_equipVehiclePart(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_forceTrickGradeDelivering(Cmd_forceTrickGradeDelivering.Request.Parameters args, Action<Cmd_forceTrickGradeDelivering.Response> onResponse)
		{
			Cmd_forceTrickGradeDelivering cmd = new Cmd_forceTrickGradeDelivering(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_forceVehicleDelivering(Cmd_forceVehicleDelivering.Request.Parameters args, Action<Cmd_forceVehicleDelivering.Response> onResponse)
		{
			Cmd_forceVehicleDelivering cmd = new Cmd_forceVehicleDelivering(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_forceVehiclePartDelivering(Cmd_forceVehiclePartDelivering.Request.Parameters args, Action<Cmd_forceVehiclePartDelivering.Response> onResponse)
		{
			Cmd_forceVehiclePartDelivering cmd = new Cmd_forceVehiclePartDelivering(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_markNotificationAsRead(Cmd_markNotificationAsRead.Request.Parameters args, Action<Cmd_markNotificationAsRead.Response> onResponse)
		{
			Cmd_markNotificationAsRead cmd = new Cmd_markNotificationAsRead(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_finishEvent(Cmd_finishEvent.Request.Parameters args, Action<Cmd_finishEvent.Response> onResponse)
		{
			Cmd_finishEvent cmd = new Cmd_finishEvent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_startEvent(Cmd_startEvent.Request.Parameters args, Action<Cmd_startEvent.Response> onResponse)
		{
			Cmd_startEvent cmd = new Cmd_startEvent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_findRankedPvpEvent(Cmd_findRankedPvpEvent.Request.Parameters args, Action<Cmd_findRankedPvpEvent.Response> onResponse)
		{
			Cmd_findRankedPvpEvent cmd = new Cmd_findRankedPvpEvent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_startRankedPvpEvent(Cmd_startRankedPvpEvent.Request.Parameters args, Action<Cmd_startRankedPvpEvent.Response> onResponse)
		{
			Cmd_startRankedPvpEvent cmd = new Cmd_startRankedPvpEvent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_finishRankedPvpEvent(Cmd_finishRankedPvpEvent.Request.Parameters args, Action<Cmd_finishRankedPvpEvent.Response> onResponse)
		{
			Cmd_finishRankedPvpEvent cmd = new Cmd_finishRankedPvpEvent(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseResourceRefill(Cmd_purchaseResourceRefill.Request.Parameters args, Action<Cmd_purchaseResourceRefill.Response> onResponse)
		{
			Cmd_purchaseResourceRefill cmd = new Cmd_purchaseResourceRefill(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseMechanicAssistance(Cmd_purchaseMechanicAssistance.Request.Parameters args, Action<Cmd_purchaseMechanicAssistance.Response> onResponse)
		{
			Cmd_purchaseMechanicAssistance cmd = new Cmd_purchaseMechanicAssistance(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseIAP(Cmd_purchaseIAP.Request.Parameters args, Action<Cmd_purchaseIAP.Response> onResponse)
		{
			Cmd_purchaseIAP cmd = new Cmd_purchaseIAP(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_cheat(Cmd_cheat.Request.Parameters args, Action<Cmd_cheat.Response> onResponse)
		{
			Cmd_cheat cmd = new Cmd_cheat(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_changeTutorialState(Cmd_changeTutorialState.Request.Parameters args, Action<Cmd_changeTutorialState.Response> onResponse)
		{
			Cmd_changeTutorialState cmd = new Cmd_changeTutorialState(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_changePvpTutorialState(Cmd_changePvpTutorialState.Request.Parameters args, Action<Cmd_changePvpTutorialState.Response> onResponse)
		{
			Cmd_changePvpTutorialState cmd = new Cmd_changePvpTutorialState(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseMysteryBox(Cmd_purchaseMysteryBox.Request.Parameters args, Action<Cmd_purchaseMysteryBox.Response> onResponse)
		{
			Cmd_purchaseMysteryBox cmd = new Cmd_purchaseMysteryBox(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_openMysteryBox(Cmd_openMysteryBox.Request.Parameters args, Action<Cmd_openMysteryBox.Response> onResponse)
		{
			Cmd_openMysteryBox cmd = new Cmd_openMysteryBox(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_equipInventoryTrickSocketItem(Cmd_equipInventoryTrickSocketItem.Request.Parameters args, Action<Cmd_equipInventoryTrickSocketItem.Response> onResponse)
		{
			Cmd_equipInventoryTrickSocketItem cmd = new Cmd_equipInventoryTrickSocketItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_equipInventoryVehicleSocketItem(Cmd_equipInventoryVehicleSocketItem.Request.Parameters args, Action<Cmd_equipInventoryVehicleSocketItem.Response> onResponse)
		{
			Cmd_equipInventoryVehicleSocketItem cmd = new Cmd_equipInventoryVehicleSocketItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_consumeInventoryItem(Cmd_consumeInventoryItem.Request.Parameters args, Action<Cmd_consumeInventoryItem.Response> onResponse)
		{
			Cmd_consumeInventoryItem cmd = new Cmd_consumeInventoryItem(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			Cmd_leaderboardsSync cmd = new Cmd_leaderboardsSync(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, Action<Cmd_changeNickname.Response> onResponse)
		{
			Cmd_changeNickname cmd = new Cmd_changeNickname(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_restartRace(Cmd_restartRace.Request.Parameters args, Action<Cmd_restartRace.Response> onResponse)
		{
			Cmd_restartRace cmd = new Cmd_restartRace(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_serverUtcTime(Cmd_serverUtcTime.Request.Parameters args, Action<Cmd_serverUtcTime.Response> onResponse)
		{
			Cmd_serverUtcTime cmd = new Cmd_serverUtcTime(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_startSession(Cmd_startSession.Request.Parameters args, Action<Cmd_startSession.Response> onResponse)
		{
			Cmd_startSession cmd = new Cmd_startSession(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseCustomization(Cmd_purchaseCustomization.Request.Parameters args, Action<Cmd_purchaseCustomization.Response> onResponse)
		{
			Cmd_purchaseCustomization cmd = new Cmd_purchaseCustomization(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_forceCustomizationDelivering(Cmd_forceCustomizationDelivering.Request.Parameters args, Action<Cmd_forceCustomizationDelivering.Response> onResponse)
		{
			Cmd_forceCustomizationDelivering cmd = new Cmd_forceCustomizationDelivering(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_equipCustomization(Cmd_equipCustomization.Request.Parameters args, Action<Cmd_equipCustomization.Response> onResponse)
		{
			Cmd_equipCustomization cmd = new Cmd_equipCustomization(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_purchaseItemToInventory(Cmd_purchaseItemToInventory.Request.Parameters args, Action<Cmd_purchaseItemToInventory.Response> onResponse)
		{
			Cmd_purchaseItemToInventory cmd = new Cmd_purchaseItemToInventory(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_forceInventoryItemDelivering(Cmd_forceInventoryItemDelivering.Request.Parameters args, Action<Cmd_forceInventoryItemDelivering.Response> onResponse)
		{
			Cmd_forceInventoryItemDelivering cmd = new Cmd_forceInventoryItemDelivering(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		/// <summary>
		/// Unlike the other senders, this one also passes productId to the command's constructor
		/// alongside the request parameters.
		/// </summary>
		public virtual void SendCmd_validateIAP(string productId, Cmd_validateIAP.Request.Parameters args, Action<Cmd_validateIAP.Response> onResponse)
		{
			Cmd_validateIAP cmd = new Cmd_validateIAP(args, productId);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_consumeTJCurrency(Cmd_consumeTJCurrency.Request.Parameters args, Action<Cmd_consumeTJCurrency.Response> onResponse)
		{
			Cmd_consumeTJCurrency cmd = new Cmd_consumeTJCurrency(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		public virtual void SendCmd_denyOneTimeOffer(Cmd_denyOneTimeOffer.Request.Parameters args, Action<Cmd_denyOneTimeOffer.Response> onResponse)
		{
			Cmd_denyOneTimeOffer cmd = new Cmd_denyOneTimeOffer(args);
			cmd.OnResponse += onResponse;
			AddCmdToQueue(cmd);
		}

		/// <summary>
		/// Single entry point for the SendCmd_ methods, so every queued command gets a timestamp
		/// and lands at the end of the list.
		/// </summary>
		private void AddCmdToQueue(Cmd cmd)
		{
			// Records when the command entered the queue, not when it was sent. A command that
			// waits behind others keeps this earlier time.
			cmd.queuedTime = Env.playTime.UtcNow;
			// Appending at the end is what makes sending first-in, first-out, because Update picks
			// the first PendingForStart entry in list order.
			cmdQueue.Add(cmd);
		}

		public override void Update()
		{
			// Base service update runs before any queue work on every frame.
			base.Update();
			
			// Send a message if there is 'space' in the queue
			Cmd cmdToSend = cmdQueue.FirstOrDefault(cmd => cmd.state == CmdState.PendingForStart);
			// Enforces one command in flight at a time. With a queue of [A waiting, B pending], B
			// is not started until A's state leaves SentAndWaitingForResponse or A is removed from
			// the list.
			bool awaitingResponse = cmdQueue.Exists(cmd => cmd.state == CmdState.SentAndWaitingForResponse);
			if (cmdToSend != null && !awaitingResponse)
			{
				bool executeCommand = true;
				
				if (executeCommand)
				{
					// If netflow is busy, nothing is sent and no id is used. The command stays
					// PendingForStart and is tried again on the next Update.
					if (!Env.netflow.HasOngoingOperation()) // netflow should NEVER have an ongoing operation if awaiting response is false, but just in case...
					{
						// With a fresh service, the first command sent gets id 0 and the next gets
						// 1. The id is written into the request object that the command returns.
						cmdToSend.GetRequest().id = globalMsgIndex;
						globalMsgIndex++;
						
						// This class does not change cmdToSend.state itself. The one-in-flight
						// check above relies on the command's state moving to
						// SentAndWaitingForResponse once it has been sent.
						Env.netflow.ExecuteOperation(new ServerRequest(cmdToSend));
					}
				}
			}
			
			// Receiving
			foreach (var cgsCmd in cmdQueue.ToArray())
			{
				// Only commands awaiting a response are ticked. Pending commands and ones that
				// already have a response are skipped.
				if (cgsCmd.state == CmdState.SentAndWaitingForResponse)
				{
					cgsCmd.Update();
				}
			}

			// Trim off the oldest messages beyond the limit
			const int queueCountLimit = 1000;
			// Applies only when there are more than 1000 entries, so a queue of exactly 1000 is
			// left alone.
			if (cmdQueue.Count > queueCountLimit)
			{
				// Removes from the front, which holds the earliest queued entries. For example,
				// 1005 entries becomes RemoveRange(0, 5), dropping the first five whatever their
				// state. Those entries are not passed to Terminate.
				cmdQueue.RemoveRange(0, cmdQueue.Count - queueCountLimit);
			}
		}

		/// <summary>
		/// Terminate every command in the queue that doesn't already have a response, then clear the queue.
		/// </summary>
		public void Restart()
		{
			// Terminate everything in the queue that is still pending or awaiting a response
			foreach (Cmd cmd in cmdQueue)
			{
				// Commands that already got a response are left as they are. Both PendingForStart
				// and SentAndWaitingForResponse commands are terminated.
				if (cmd.state != CmdState.ReceivedResponse)
				{
					cmd.Terminate();
				}
			}
			// The list is cleared after the loop rather than inside it, because changing the list
			// during the foreach would throw. Callers that hold the list from GetQueue will see it
			// empty afterwards.
			cmdQueue.Clear();
		}
		
		/// <summary>
		/// Counts only commands not yet started; a command sent and awaiting a response does not
		/// make this true. Returns false for an empty queue.
		/// </summary>
		public bool HasPendingMessages()
		{
			return cmdQueue.Exists(cmd => cmd.state == CmdState.PendingForStart);
		}

		/// <summary>
		/// List.Remove drops the first matching entry, and the bool it returns is discarded here,
		/// so removing a command that is not queued does nothing. Removing a command that is
		/// awaiting a response stops Update from ticking it and lets the next pending command be
		/// sent.
		/// </summary>
		public void RemoveFromQueue(Cmd cgsCmd)
		{
			cmdQueue.Remove(cgsCmd);
		}

		/// <summary>
		/// Returns the live list, not a copy. Adding, removing or reordering through it directly
		/// changes what Update sends, ticks and trims.
		/// </summary>
		public List<Cmd> GetQueue()
		{
			return cmdQueue;
		}
	}
}
