/*
 * Builds one two-vehicle race from the current event. LoadAndStartupRace resolves the event and
 * game config and builds the path. It then spawns and equips the player and opponent, registers
 * both with a new Arbiter, and only then broadcasts the initialization messages. Vehicle choice
 * and looks depend on PVE or PVP and on whether the event chain is daily; in a daily chain both
 * racers share one random vehicle, trick set and build profile. Reinit relies on the GameObjects
 * stored by LoadAndStartupRace.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using Game;
using Analytics;

public class RaceSupervisor : MonoBehaviour
{	public Racing.Arbiter arbiter;
	public Racing.ArbiterScore arbiterScore;
	public Racing.ArbiterRules raceRules;

	public HUDManagerBase hudGui;

	public Racing.Vehicle player;
	public Racing.Vehicle opponent;
	public Racing.Messager messager;

	public PlayRules aiRules;
	public StaticEventRef raceCfg;
	public GameRef gameCfg;

	/// <summary>
	/// Starts as the event's aiOpponentId and may be replaced by a qualification opponent or the
	/// ranked win-streak tier's AI; ChallengerAI gets whichever value holds at the end.
	/// </summary>
	public OpponentRef opponentCfg;

	/// <summary>
	/// The code reads trajectories 0 and 1, so the built path needs at least two.
	/// </summary>
	private Racing.Path _path;
	private GameObject playerGo;
	private GameObject opponentGo;

	private bool _needToClaimRaceInitialized = false;

	/// <summary>
	/// Reassigns both original lanes with the configured lap count and resets physics; playerGo and
	/// opponentGo are null until LoadAndStartupRace has run.
	/// </summary>
	public void Reinit()
	{
		Racing.VehicleNavigator nav = playerGo.GetComponent<Racing.VehicleNavigator>();
		nav.AssignTrajectory(_path.trajectories[1], raceCfg.rules.lapsCount);
		playerGo.GetComponent<Racing.VehiclePh>().Reinit();

		Racing.VehicleNavigator oppnav = opponentGo.GetComponent<Racing.VehicleNavigator>();
		oppnav.AssignTrajectory(_path.trajectories[0], raceCfg.rules.lapsCount);
		opponentGo.GetComponent<Racing.VehiclePh>().Reinit();
	}

	public void LoadAndStartupRace(Racing.RaceCfg old_raceCfg, Racing.PathEditor pathCfg, Racing.ArbiterRules rules)
	{
		// In PVP the exclusions are backed up and cleared before the race is set up.
		if (Env.play.currentEvent.evtType == EventProfile.Type.PVP) {
			Env.play.exclusions.BackupAndClear();
		}

		Env.play.currentEventResults = new EventResults();

		if (Env.play.currentEvent.evtType == EventProfile.Type.PVE) {
			Env.kontagent.PROG__PVE_RACE_STARTED();
		} else {
			Env.kontagent.PROG__PVP_RACE_STARTED();
		}

		raceRules = rules;

		// The fallbacks are used only when the current event is null: first the scene config's
		// defaultEventToRun, then a fixed event id.
		raceCfg = Env.play.currentEvent.evt;
		
		if (raceCfg == null) {
			if (!string.IsNullOrEmpty(old_raceCfg.defaultEventToRun)) {
				raceCfg = Env.play.reference.Get<StaticEventRef>(old_raceCfg.defaultEventToRun);
				
			} else {
				raceCfg = Env.play.reference.Get<StaticEventRef>("t1ch1_e1");
			}
		}
		
		gameCfg = Env.play.reference.Get<GameRef>(Env.ids.gameRefCode);

		_path = Racing.PathBuilder.BuildPathByConfiguration(pathCfg, raceCfg.rules.distanceBetweenVehicles);
		gameObject.AddComponent<Racing.PathDebugger>().path = _path;

		// Once the path is built, every PathEditor component in the scene is destroyed; Destroy on
		// a component leaves its GameObject in place.
		foreach (Racing.PathEditor pedit in FindObjectsOfType(typeof(Racing.PathEditor))) {
			Destroy(pedit);
		}
		
		// Daily chains draw a random vehicle and trick grades for the chain's tier and give the
		// opponent the very same ones; otherwise the player's own selection is used and the
		// opponent's is chosen further down.
		if (raceCfg.parentEvtChain.isDaily) {
			Env.play.currentEvent.usedPlayerVehicle = Env.play.info.GetRandomVehicleState(raceCfg.parentEvtChain.tier);
			Env.play.currentEvent.usedOpponentVehicle = Env.play.currentEvent.usedPlayerVehicle;

			Env.play.currentEvent.usedPlayerTricks = Env.play.info.GetRandomTrickGrades(raceCfg.parentEvtChain.tier);
			Env.play.currentEvent.usedOpponentTricks = Env.play.currentEvent.usedPlayerTricks;
		} else {
			Env.play.currentEvent.usedPlayerVehicle = Env.play.info.GetSelectedVehicle();
			Env.play.currentEvent.usedPlayerTricks = Env.play.info.GetEquippedTricksGrades();
		}

		VehicleState playerVehicle = Env.play.currentEvent.usedPlayerVehicle;

		/* Player */
		Env.play.currentEvent.playerVBP = new VehicleBuildProfile {
			context = VehicleBuildProfile.Context.Race,
			vehicleType = playerVehicle.vehicle.vehType,
			vehicleModelId = playerVehicle.vehicle.model
		};

		// Replaces the bare profile with the filled one, using random customization for daily
		// chains and saved customization otherwise.
		Env.play.currentEvent.playerVBP = raceCfg.parentEvtChain.isDaily ?
			VehicleBuilder.FillProfileWithRandomCustomization(playerVehicle, Env.play.currentEvent.playerVBP) :
			VehicleBuilder.FillProfileWithCustomizationData(playerVehicle, Env.play.currentEvent.playerVBP);

		playerGo = VehicleBuilder.BuildVehicleWithDriver(Env.play.currentEvent.playerVBP);

		VehicleParams playerVehParams = Env.play.info.GetVehicleParams(playerVehicle, Env.play.currentEvent.evtType == EventProfile.Type.PVE ? StatsContext.PvE : StatsContext.PvP);
		player = playerGo.GetComponent<Racing.Vehicle>();
		player.GetComponent<Racing.VehiclePh>().Configure(playerVehParams);

		Racing.VehicleNavigator nav = playerGo.AddComponent<Racing.VehicleNavigator>();
		// The player drives trajectory 1 and the opponent trajectory 0, as in Reinit.
		nav.AssignTrajectory(_path.trajectories[1], raceCfg.rules.lapsCount);

		playerGo.AddComponent<Racing.VehiclePhaser>();

		playerGo.AddComponent<Racing.Player>();
		player.SetPlayer(true);

		playerGo.AddComponent<Racing.VehicleStats>();
		Racing.VehicleMemory playerMemory = playerGo.AddComponent<Racing.VehicleMemory>();
		playerMemory.tricksGrades = Env.play.currentEvent.usedPlayerTricks;
		playerMemory.tricksToBePerformed = new List<TrickRef>();
		// The queue mirrors the grades in order, so index i of both lists refers to the same
		// trick.
		foreach (TrickGradeRef trick in playerMemory.tricksGrades) {
			playerMemory.tricksToBePerformed.Add(trick.parentTrick);
		}
		playerMemory.pilotRules = Env.play.info;

		playerGo.AddComponent<Racing.RewardCalculator>();

		// With this cheat flag the player car is driven by AI and gets no VehicleHUD.
		if (gameCfg.Cheat_UseAIForPlayer) {
			Racing.AI ai = playerGo.AddComponent<Racing.AI>();
			ai.OverridePrecission = gameCfg.Cheat_OverridePlayerAIPrecission;
		} else {
			playerGo.AddComponent<Racing.VehicleHUD>();
		}

		opponentCfg = Env.play.reference.Get<OpponentRef>(raceCfg.aiOpponentId);

		PlayRules opponentRules; 

		/* Opponent */
		if (Env.play.currentEvent.evtType == EventProfile.Type.PVE) {
			opponentRules = new PlayRules(Env.play.reference, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced());

			int totalDailyRacesPlayed = Env.play.state.totalDailyRacesPlayed;
			// Non-daily PVE opponents use the event's AI vehicle with the first grade of each
			// listed trick. Daily chains keep the shared vehicle and tricks, and for the first
			// three daily races only the opponent config changes.
			if (!raceCfg.parentEvtChain.isDaily) {
				Env.play.currentEvent.usedOpponentVehicle = opponentRules.GetDefaultVehicleState(raceCfg.aiVehicle);
				Env.play.currentEvent.usedOpponentTricks = new List<TrickGradeRef>();
				foreach (TrickRef trick in raceCfg.aiTricks) {
					Env.play.currentEvent.usedOpponentTricks.Add(trick.grades[0]);
				}
			} else if (totalDailyRacesPlayed < 3) {
				// With 0 daily races played this looks up o_qualification_1, with 2 played
				// o_qualification_3; a missing entry falls back to aiOpponentId.
				opponentCfg = Env.play.reference.Get<OpponentRef>("o_qualification_" + (totalDailyRacesPlayed + 1)) ??
					Env.play.reference.Get<OpponentRef>(raceCfg.aiOpponentId);
			}

			Env.play.currentEvent.pve_opponentState = opponentRules;
		} else {
			// PVP uses the opponent state stored on the current event.
			opponentRules = Env.play.currentEvent.pvp_opponentState;
			Env.play.currentEvent.usedOpponentVehicle = opponentRules.GetSelectedVehicle();
			Env.play.currentEvent.usedOpponentTricks = opponentRules.GetEquippedTricksGrades();

			WinStreakTierRef currentWinStreakTier = Env.play.info.GetRankedPVPCurrentWinStreakTier();
			opponentCfg = currentWinStreakTier != null ? currentWinStreakTier.opponentAI : Env.play.reference.Get<OpponentRef>(raceCfg.aiOpponentId);
		}

		VehicleState opponentVehicle = Env.play.currentEvent.usedOpponentVehicle;
		VehicleParams opponentVehParams = opponentRules.GetVehicleParams(opponentVehicle, Env.play.currentEvent.evtType == EventProfile.Type.PVE ? StatsContext.PvE : StatsContext.PvP);

		// Daily opponents reuse the player's profile object itself, so both cars look alike; PVE
		// opponents of other chains first equip the kit named by opponentCfg.
		if (raceCfg.parentEvtChain.isDaily) {
			Env.play.currentEvent.opponentVBP = Env.play.currentEvent.playerVBP;
		} else {
			Env.play.currentEvent.opponentVBP = new VehicleBuildProfile {
				context = VehicleBuildProfile.Context.Race,
				vehicleType = opponentVehicle.vehicle.vehType,
				vehicleModelId = opponentVehicle.vehicle.model
			};

			if (Env.play.currentEvent.evtType == EventProfile.Type.PVE) {
				CustomizationKitRef kitCfg = Env.play.reference.Get<CustomizationKitRef>(opponentCfg.customizationKitId);
				opponentRules.EquipCustomization(opponentVehicle, kitCfg);
			}

			VehicleBuilder.FillProfileWithCustomizationData(opponentVehicle, Env.play.currentEvent.opponentVBP, opponentRules);
		}

		opponentGo = VehicleBuilder.BuildVehicleWithDriver(Env.play.currentEvent.opponentVBP);
		
		opponentGo.AddComponent<Racing.VehicleStats>();
		Racing.VehicleMemory opponentMemory = opponentGo.AddComponent<Racing.VehicleMemory>();
		opponentMemory.tricksGrades = Env.play.currentEvent.usedOpponentTricks;
		opponentMemory.tricksToBePerformed = new List<TrickRef>();
		foreach (TrickGradeRef trick in opponentMemory.tricksGrades) {
			opponentMemory.tricksToBePerformed.Add(trick.parentTrick);
		}
		opponentMemory.pilotRules = opponentRules;

		opponent = opponentGo.GetComponent<Racing.Vehicle>();
		opponent.GetComponent<Racing.VehiclePh>().Configure(opponentVehParams);
		Racing.ChallengerAI challengerAi = opponentGo.AddComponent<Racing.ChallengerAI>();
		challengerAi.Configure(player, opponentCfg);
		challengerAi.OverridePrecission = gameCfg.Cheat_OverrideOpponentAIPrecission;
		opponentGo.AddComponent<Racing.VehicleNavigator>();
		opponentGo.GetComponent<Racing.VehicleNavigator>().AssignTrajectory(_path.trajectories[0], raceCfg.rules.lapsCount);
		opponentGo.AddComponent<Racing.VehiclePhaser>();

		opponentGo.AddComponent<Racing.RewardCalculator>();
		
		// The arbiter is configured and both pilots are registered before any initialization
		// message goes out.
		arbiter = gameObject.AddComponent<Racing.Arbiter>();
		arbiter.Configure(raceRules);
		arbiter.RegisterPilot(player);
		arbiter.RegisterPilot(opponent);
		
		arbiterScore = gameObject.AddComponent<Racing.ArbiterScore>();
		gameObject.AddComponent<Racing.ArbiterHUD>();
		
		// Find point light and attach it
		ShadowLight shadowLight = FindObjectOfType(typeof(ShadowLight)) as ShadowLight;
		if (shadowLight) {
			shadowLight.pointOfInterest = UnityUtils.FindTransform(playerGo.transform, "Bip01");
		}

		// Sent back to back after every component above exists, so listeners can reach the
		// vehicles, arbiter and path.
		Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceInitializing());
		Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceInitialized());

		// An optional exclusion can adjust both vehicles' speed once everything is set up.
		Game.Race_OverrideVehicleSpeed overrideSpeed = Env.play.exclusions.Get<Game.Race_OverrideVehicleSpeed>();
		if (overrideSpeed != null) {
			overrideSpeed.onRaceInit(player, opponent);
		}
	}

	/// <summary>
	/// Only broadcasts OnRaceFinalizing; nothing here destroys vehicles or components.
	/// </summary>
	public void FinalizeAndUnloadRace()
	{
		Racing.Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceFinalizing());
	}
}
