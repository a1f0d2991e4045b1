/*
 * Decides whether a client and a server PlayState match by normalizing both and then comparing
 * their JSON encodings. It changes both states in place, so callers get them back altered. It
 * zeroes the TimeDurable timestamps and clears lastEventState. It sorts the listed collections and
 * the achievement lists. It copies the PvP ratings and lastLeaderboardSync from server to client.
 * Each state is then wrapped in PlayStateTransferable and encoded. If the two strings differ, both
 * are written to files under the persistent data path.
 */
using System;
using System.IO;
using UnityEngine;
using System.Linq;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Game
{
public static class StateComparator
{

	public class Resolution
	{
		public bool synced;
	}

	public static Resolution CompareStates(PlayState clientState, PlayState serverState)
	{
		// new DateTime() equals default(DateTime), so writing it to both timestamps on both sides
		// keeps time out of the comparison.
		DateTime time = new System.DateTime();
		foreach (TimeDurable i in serverState.durables.OfType<TimeDurable>())
		{
			i.durableStarted = time;
			i.durableToBeFinished = time;
		}
		foreach (TimeDurable i in clientState.durables.OfType<TimeDurable>())
		{
			i.durableStarted = time;
			i.durableToBeFinished = time;
		}
		// lastEventState is nulled on both sides, so it can never differ.
		serverState.lastEventState = null;
		clientState.lastEventState = null;
		// Achievement lists are sorted with the default comparer, so their order does not affect
		// the JSON.
		foreach(var durable in serverState.durables.OfType<AchievementCompleteNotification>())
		{
			durable.achievements.Sort();
		}
		foreach(var durable in clientState.durables.OfType<AchievementCompleteNotification>())
		{
			durable.achievements.Sort();
		}

		// sorting uncontrolled lists of models
		serverState.vehiclesOwned.Sort((i, j) => i.vehicle.id.CompareTo(j.vehicle.id));
		// Sorting by id gives equal contents the same order and therefore the same JSON, whatever
		// the insertion order was. A null vehicle or id throws here.
		clientState.vehiclesOwned.Sort((i, j) => i.vehicle.id.CompareTo(j.vehicle.id));
		// Nested lists are sorted per vehicle too, because their order also reaches the encoding.
		foreach (VehicleState vehicle in serverState.vehiclesOwned)
		{
			vehicle.gearOwned.Sort((i, j) => i.id.CompareTo(j.id));
			vehicle.partsEquipped.Sort((i, j) => i.id.CompareTo(j.id));
			vehicle.partsOwned.Sort((i, j) => i.id.CompareTo(j.id));
		}
		foreach (VehicleState vehicle in clientState.vehiclesOwned)
		{
			vehicle.gearOwned.Sort((i, j) => i.id.CompareTo(j.id));
			vehicle.partsEquipped.Sort((i, j) => i.id.CompareTo(j.id));
			vehicle.partsOwned.Sort((i, j) => i.id.CompareTo(j.id));
		}

		serverState.staticEventGroupsUnLocked.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.staticEventGroupsUnLocked.Sort((i, j) => i.id.CompareTo(j.id));

		serverState.staticEventChainsRunned.Sort((i, j) => i.eventChain.id.CompareTo(j.eventChain.id));
		clientState.staticEventChainsRunned.Sort((i, j) => i.eventChain.id.CompareTo(j.eventChain.id));
		foreach (StaticEventChainState evChain in serverState.staticEventChainsRunned)
		{
			evChain.eventsCompleted.Sort((i, j) => i.id.CompareTo(j.id));
		}
		foreach (StaticEventChainState evChain in clientState.staticEventChainsRunned)
		{
			evChain.eventsCompleted.Sort((i, j) => i.id.CompareTo(j.id));
		}

		serverState.tricksOwned.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.tricksOwned.Sort((i, j) => i.id.CompareTo(j.id));

		serverState.completedSeasons.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.completedSeasons.Sort((i, j) => i.id.CompareTo(j.id));

		serverState.activeOffers.Sort((i, j) => i.id.CompareTo(j.id));
		serverState.closedOffers.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.activeOffers.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.closedOffers.Sort((i, j) => i.id.CompareTo(j.id));

		serverState.gearOwned.Sort((i, j) => i.id.CompareTo(j.id));
		clientState.gearOwned.Sort((i, j) => i.id.CompareTo(j.id));

		foreach(var durable in serverState.pendingNotifications.OfType<AchievementCompleteNotification>())
		{
			durable.achievements.Sort();
		}
		foreach(var durable in clientState.pendingNotifications.OfType<AchievementCompleteNotification>())
		{
			durable.achievements.Sort();
		}

        // Overwriting the client's values with the server's makes these fields always equal, so
        // they never decide the result.
        clientState.pvpRaiting_FreeStyle = serverState.pvpRaiting_FreeStyle;
        clientState.pvpRaiting_Motocross = serverState.pvpRaiting_Motocross;
        clientState.pvpRaiting_SpeedAndStyle = serverState.pvpRaiting_SpeedAndStyle;
        clientState.pvpRaiting_StepUp = serverState.pvpRaiting_StepUp;
        clientState.lastLeaderboardSync = serverState.lastLeaderboardSync;

		//ignores only these fields
		var strClient = Zenmetor.JSON.JSONCodec.Encode(new PlayStateTransferable(clientState));
		var strServer = Zenmetor.JSON.JSONCodec.Encode(new PlayStateTransferable(serverState));

		// For example, one extra owned trick on the client gives different JSON, so synced is
		// false.
		var res = new Resolution();
		res.synced = strClient == strServer;
		if (!res.synced)
		{
			// File.CreateText overwrites any existing file, so only the latest mismatched pair is
			// kept.
			using (StreamWriter sw = File.CreateText(UnityEngine.Application.persistentDataPath + "/" + "unsynced_CLIENT_State.txt"))
				sw.WriteLine(strClient);
			using (StreamWriter sw = File.CreateText(UnityEngine.Application.persistentDataPath + "/" + "unsynced_SERVER_State.txt"))
				sw.WriteLine(strServer);
		}
		return res;
	}
}

}
