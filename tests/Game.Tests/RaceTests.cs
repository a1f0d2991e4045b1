using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Analytics;
using Game;
using Racing;
using Racing.Events;
using UnityEngine;
using Xunit;

public class RaceTests
{
	[Fact]
	public void A_motocross_race_started_from_its_event_by_the_players_tap_and_paused_runs_to_a_finish_with_a_winner_and_times()
	{
		Race race = RaceLevel.Start("t1_tutorial_m2", RaceLevel.Straight(120f));
		RaceLog log = RaceLog.Create();
		int sc = Env.play.state.softCurrencyOwned;
		DialogBuilder.Listen();

		// The player taps the gas as the countdown passes the start's perfect zone.
		Assert.True(FrameLoop.RunUntil(() => log.Has<OnPilotPassingTapZone>(m => m.vehicle == race.PlayerVehicle && m.zone == TapZone.PERFECT), 500), "no perfect start zone");
		RaceLevel.TapGas();
		Assert.True(log.Has<OnPilotPerformStart>(m => m.vehicle == race.PlayerVehicle && !m.automaticStart), "the tap did not start the player");

		// The HUD's pause opens the pause menu, which offers a restart at the event's energy cost and
		// holds the race still; resume closes it and the race goes on.
		ScreenBuilder.Click(RaceLevel.Hud.PauseButton);
		GameplayPauseContent pause = DialogBuilder.Content<GameplayPauseContent>();
		Assert.Equal(Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt).pveEnergy.ToString(), pause.RestartCostLabel.text);
		Assert.True(pause.ButtonRestart.gameObject.activeSelf && pause.ButtonQuit.gameObject.activeSelf);
		GameRun.Frames(2);
		Vector3 at = race.PlayerVehicle.transform.position;
		GameRun.Frames(60);
		Assert.Equal(at, race.PlayerVehicle.transform.position);
		ScreenBuilder.Click(pause.ButtonResume);
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Equal(1f, Time.timeScale);

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");
		DialogBuilder.NoErrors();

		Assert.Equal(TapZone.PERFECT, Env.play.currentEventSummary.startTapZone);
		EventResults results = Env.play.currentEventResults;
		Assert.True(results.playerResult.finalValue > 0f);
		Assert.True(results.opponentResult.finalValue > 0f);
		Assert.Equal(results.playerResult.finalValue <= results.opponentResult.finalValue, results.playerResult.won);
		Assert.NotEqual(results.playerResult.won, results.opponentResult.won);
		Assert.Same(results, Env.play.currentEventSummary.eventResults);

		// FinishEvent pays the event's reward for the outcome (the reference's 100 SC for a win, 10
		// for a loss), the race's own rewards (clientRewardSC) on top.
		EventSummary summary = Env.play.currentEventSummary;
		Assert.Equal(results.playerResult.won ? WinLose.Win : WinLose.Lose, summary.winLose);
		Assert.Equal(results.playerResult.won ? 100 : 10, Env.play.info.GetEventReward(Env.play.currentEvent.evt, summary.winLose).SC);
		Assert.True(Env.play.state.softCurrencyOwned - sc >= (results.playerResult.won ? 100 : 10) + summary.clientRewardSC, "the reward was not paid");
	}

	/// <summary>
	/// The pause menu's restart charges the event's energy again and loads its track anew, where
	/// the race runs; its quit goes back to the menus, time running again.
	/// </summary>
	[Fact]
	public void The_pause_menus_restart_charges_the_event_and_runs_its_race_again_and_its_quit_goes_back_to_the_menus()
	{
		Race race = RaceLevel.Start("t1_tutorial_m2", RaceLevel.Straight(120f));
		DialogBuilder.Listen();
		int energy = Env.play.info.GetResources().pveEnergy;
		ScreenBuilder.Click(RaceLevel.Hud.PauseButton);
		ScreenBuilder.Click(DialogBuilder.Content<GameplayPauseContent>().ButtonRestart);
		Assert.Equal(energy - Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt).pveEnergy, Env.play.info.GetResources().pveEnergy);
		Assert.True(FrameLoop.RunUntil(() => race == null && Loading.IsGameplayLoadingProgress(), 300), "the track did not load again");

		race = RaceLevel.Build(RaceLevel.Straight(120f));
		RaceLog log = RaceLog.Create();
		Assert.True(FrameLoop.RunUntil(() => log.Has<OnPilotPerformStart>(m => m.vehicle == race.PlayerVehicle), 500), "the race did not run");
		ScreenBuilder.Click(RaceLevel.Hud.PauseButton);
		ScreenBuilder.Click(DialogBuilder.Content<GameplayPauseContent>().ButtonQuit);
		Assert.Equal("GUI", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
		DialogBuilder.NoErrors();
	}

	/// <summary>
	/// A new player's start loads the tutorial's first race behind the tutorial's loading screen,
	/// which shows its hint and reports its step; as the countdown starts, the first popup holds the
	/// race until tapped, and the race goes on to the player's start, reported as the race's
	/// beginning, and to the finish line, whose crossing is reported; the tutorial then loads its
	/// second race.
	/// </summary>
	[Fact]
	public void The_first_tutorial_race_loads_behind_the_tutorials_hint_its_countdown_waits_on_the_first_popup_until_tapped_and_its_start_and_finish_are_reported()
	{
		DialogBuilder.Listen();
		AStats.ClearEvents();
		GameRun.Start(GameRun.NewDataFolder());
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == Env.play.currentEvent.evt.track.trackPrefab, 100), "the tutorial race did not load");
		Assert.Equal("t1_tutorial_m1", Env.play.currentEvent.evt.id);
		Loading loading = Loading.CurrentInstance;
		Assert.True(loading.LoadingScr.enabled);
		Assert.StartsWith("Welcome to Motocross Meltdown!", loading.TutorialHintLabel.text);
		Assert.Contains(AStats.Events, e => e.Name == TutorialStep._01_TUTORIAL_STARTED.ToString());

		Race race = RaceLevel.Build(RaceLevel.Straight(120f));
		RaceLog log = RaceLog.Create();
		TutorialPanel panel = RaceLevel.Hud.tutorialPanel;
		Assert.False(loading.LoadingScr.enabled);
		Assert.True(FrameLoop.RunUntil(TutorialPanel.IsShown, 300), "no popup as the countdown started");
		Assert.True(panel.PopUp1_1.activeSelf);
		GameRun.Frames(200);
		Assert.False(log.Has<OnPilotPerformStart>(m => true), "the race went on under the popup");
		ScreenBuilder.Click(panel.FullscreenBlocker);
		Assert.False(TutorialPanel.IsShown());
		Assert.True(FrameLoop.RunUntil(() => log.Has<OnPilotPerformStart>(m => m.vehicle == race.PlayerVehicle), 300), "the race did not go on");
		Assert.Contains(AStats.Events, e => e.Name == TutorialStep._02_M1_BEGIN.ToString());
		Assert.DoesNotContain(AStats.Events, e => e.Name == TutorialStep._08_M1_FINISH.ToString());
		Assert.True(FrameLoop.RunUntil(() => Env.play.currentEvent.evt.id == "t1_tutorial_m2" && Loading.IsGameplayLoadingProgress(), 3000), "the tutorial's second race did not load");
		Assert.Contains(AStats.Events, e => e.Name == TutorialStep._08_M1_FINISH.ToString());
		DialogBuilder.NoErrors();
	}

	/// <summary>
	/// The opponent taps its start (its precision set to perfect, as the game's cheat setting
	/// does) while the player never taps and starts late; the opponent crosses the line first and
	/// its result is its time, the player's coming as much later as the player crossed after it.
	/// </summary>
	[Fact]
	public void The_AI_opponent_taps_its_start_and_crosses_the_line_first_with_its_time()
	{
		Race race = RaceLevel.Start("t1_tutorial_m2", RaceLevel.Straight(120f));
		RaceLog log = RaceLog.Create();
		Vehicle player = race.PlayerVehicle, opponent = race.OpponentVehicle;
		opponent.GetComponent<ChallengerAI>().OverridePrecission = TapZone.PERFECT;

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");

		Assert.True(log.Has<OnPilotPerformStart>(m => ReferenceEquals(m.vehicle, opponent) && !m.automaticStart && m.zone == TapZone.PERFECT), "the opponent did not tap its start");
		Assert.True(log.Has<OnPilotPerformStart>(m => ReferenceEquals(m.vehicle, player) && m.automaticStart));
		EventResults results = Env.play.currentEventResults;
		Assert.True(results.opponentResult.won);
		Assert.True(results.opponentResult.finalValue > 0f);
		float opponentAt = log.TimeOf<OnVehicleNavPerformFinish>(m => ReferenceEquals(m.vehicle, opponent));
		float playerAt = log.TimeOf<OnVehicleNavPerformFinish>(m => ReferenceEquals(m.vehicle, player));
		Assert.True(opponentAt < playerAt, "the opponent did not cross the line first");
		Assert.Equal(playerAt - opponentAt, results.playerResult.finalValue - results.opponentResult.finalValue, 3);
	}

	/// <summary>
	/// A Motocross run over a kicker's jump: a press of the HUD's trick button before the jump's zone
	/// is a misstap, a press at its perfect zone takes the bike off over the ramp, and it lands the
	/// jump beyond it and rides on to the finish.
	/// </summary>
	[Fact]
	public void A_motocross_jump_over_a_kicker_lands_and_rides_on_to_the_finish()
	{
		Race race = RaceLevel.Start("t1_tutorial_m2", RaceLevel.Straight(200f, RaceLevel.At(100f, PathFlag.JUMP_UP)));
		RaceLevel.Ramp(101f, 3f, 10f);
		RaceLog log = RaceLog.Create();
		Vehicle player = race.PlayerVehicle;

		Assert.True(FrameLoop.RunUntil(() => player.GetPhase() == Phase.JUMP, 1500), "no jump");
		RaceLevel.TapTrick();
		Assert.True(log.Has<OnPilotPerformInput>(m => m.vehicle == player && m.input == PhaseInput.MISSTAP), "an early press was not a misstap");
		Assert.True(RaceLevel.RunToPerfectZone(log, player, Phase.JUMP), "no jump zone");
		RaceLevel.TapTrick();
		float highest = 0f;
		Assert.True(FrameLoop.RunUntil(() => { highest = Mathf.Max(highest, player.transform.position.y); return log.Has<OnPilotPerformJumpLanding>(m => m.vehicle == player); }, 300), "the jump did not land");
		Assert.True(highest > 3f, "the bike did not fly off the kicker's lip");
		Assert.True(player.transform.position.x > 101f);
		Assert.Equal(TapZone.PERFECT, ((OnPilotPerformJumpLanding)log.messages.Find(m => m is OnPilotPerformJumpLanding l && l.vehicle == player)).zone);

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");
		Assert.True(log.Has<OnVehicleNavPerformFinish>(m => ReferenceEquals(m.vehicle, player)));
		Assert.True(Env.play.currentEventResults.playerResult.finalValue > 0f);
	}

	/// <summary>
	/// A Step Up run: each rider jumps the step-up on two attempts, the player tapping the first
	/// at its perfect zone and leaving the second untapped; the race ends when the player's finish
	/// animation of the last attempt has played, and each rider's result is its highest jump, the
	/// higher one winning.
	/// </summary>
	[Fact]
	public void A_step_up_race_is_decided_by_each_riders_highest_of_two_jumps()
	{
		Race race = RaceLevel.Start("t1_expo_m2", RaceLevel.Straight(120f, RaceLevel.At(60f, PathFlag.STEP_UP_JUMP)));
		RaceLog log = RaceLog.Create();
		Vehicle player = race.PlayerVehicle, opponent = race.OpponentVehicle;

		Assert.True(RaceLevel.RunToPerfectZone(log, player, Phase.STEP_UP), "no step-up zone");
		RaceLevel.TapTrick();

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");

		Assert.True(log.Has<OnVehicleAnimFinishAnimationEnded>(m => ReferenceEquals(m.vehicle, player)));
		List<float> jumps = log.messages.OfType<OnPilotPerformStepUpLanding>().Where(m => ReferenceEquals(m.vehicle, player)).Select(m => m.jumpHeight).ToList();
		List<float> opponentJumps = log.messages.OfType<OnPilotPerformStepUpLanding>().Where(m => ReferenceEquals(m.vehicle, opponent)).Select(m => m.jumpHeight).ToList();
		Assert.Equal(2, jumps.Count);
		Assert.Equal(2, opponentJumps.Count);
		Assert.True(jumps[0] > jumps[1], "the perfect tap did not jump higher");
		Assert.True(log.Has<OnPilotPerformInput>(m => ReferenceEquals(m.vehicle, player) && m.input == PhaseInput.MISS), "the untapped jump was no miss");

		EventResults results = Env.play.currentEventResults;
		Assert.Equal(jumps, results.playerResult.attemptValues);
		Assert.Equal(jumps[0], results.playerResult.finalValue);
		Assert.Equal(opponentJumps.Max(), results.opponentResult.finalValue);
		Assert.Equal(results.playerResult.finalValue >= results.opponentResult.finalValue, results.playerResult.won);
	}

	/// <summary>
	/// A run over a kicker in the stunt modes (Freestyle, Speed and Style): the player taps at the
	/// stunt's perfect zone and, when released, lands the trick and is scored by the stunt
	/// calculator, the score being the result (with the leader's time bonus in Speed and Style);
	/// held through the landing, the same stunt crashes the rider and the player's result is a crash,
	/// with no leader's time bonus: the leader is the furthest rider still in the race.
	/// </summary>
	[Theory]
	[InlineData("t1_ladder_m1", true)]
	[InlineData("t1ch1_e1", true)]
	[InlineData("t1_ladder_m1", false)]
	[InlineData("t1ch1_e1", false)]
	public void A_stunt_released_in_the_air_is_scored_and_one_held_through_the_landing_crashes(string eventId, bool release)
	{
		Race race = RaceLevel.Start(eventId, RaceLevel.Straight(200f, RaceLevel.At(100f, PathFlag.STUNT_UP)));
		RaceLevel.Ramp(101f, 3f, 10f);
		RaceLog log = RaceLog.Create();
		Vehicle player = race.PlayerVehicle;
		DialogBuilder.Listen();
		// The player taps a perfect start, the opponent a plain one: the player leads into the stunt.
		race.OpponentVehicle.GetComponent<ChallengerAI>().OverridePrecission = TapZone.NORMAL2;
		Assert.True(FrameLoop.RunUntil(() => log.Has<OnPilotPassingTapZone>(m => m.vehicle == player && m.zone == TapZone.PERFECT), 500), "no perfect start zone");
		RaceLevel.TapGas();

		// (The vehicles are compared by reference: once the post-race level is loaded they are destroyed.)
		// The tricks line hands on the player's taps as PhaseInput, with their precision (0: perfect).
		Assert.True(RaceLevel.RunToPerfectZone(log, player, Phase.STUNT), "no stunt zone");
		RaceLevel.PressTrick(true);
		Assert.True(FrameLoop.RunUntil(() => player.GetComponent<VehiclePh>().GetStuntProgress() > 0.75f, 300), "no stunt");
		if (release)
		{
			RaceLevel.PressTrick(false);
		}

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");

		OnStuntScoreAcheived score = (OnStuntScoreAcheived)log.messages.Find(m => m is OnStuntScoreAcheived s && ReferenceEquals(s.vehicle, player));
		EventResults.PilotResult result = Env.play.currentEventResults.playerResult;
		if (release)
		{
			Assert.Equal(TapZone.PERFECT, ((OnPilotPerformStuntUp)log.messages.Find(m => m is OnPilotPerformStuntUp s && ReferenceEquals(s.vehicle, player))).zone);
			Assert.True(score.score > 0f);
			Assert.Equal(score.score + result.speedAndStyle_TimeBonus, result.finalValue);
			Assert.False(result.crashed);
		}
		else
		{
			Assert.Null(score);
			Assert.True(log.Has<OnVehicleDummyCrashBegins>(m => ReferenceEquals(m.vehicle, player) && m.crashReason == StuntCrashReason.LATE_INPUT));
			// The crash ends once the rider's ragdoll has come to rest.
			Assert.True(log.Has<OnPilotPerformCrash>(m => ReferenceEquals(m.vehicle, player)), "the crash did not end");
			Assert.True(result.crashed);
			Assert.False(result.won);
			Assert.Equal(0f, result.speedAndStyle_TimeBonus);
		}
		DialogBuilder.NoErrors();
	}

	/// <summary>
	/// The tutorial's first stunt race, which a player at its stunts step starts from the garage's
	/// Next and the race map's GO, in a freestyle event whose judge prefers the player's trick (its
	/// 100 worth 120): pressed at the tutorial's hint and held, the stunt reaches 120, where the HUD
	/// shows MAX and the tutorial holds the race with its release hint; released, it scores 120.
	/// </summary>
	[Fact]
	public void In_the_tutorials_first_stunt_race_a_stunt_held_to_its_judges_score_shows_MAX_and_brings_the_release_hint()
	{
		GameRun.StartAt(TutorialState.RACING_RACE_8_EXPLAINING_STUNTS);
		AStats.ClearEvents();
		GameObject menu = ScreenBuilder.Menu();
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonNext);
		Assert.True(FrameLoop.RunUntil(() => DialogBuilder.ShownBox() != null, 60), "no tutorial tooltip");
		ScreenBuilder.Click(DialogBuilder.ShownBox().transform.FindChild("CenterPoint/TutorialGirlContent/ButtonOk").GetComponent<ButtonHelper>());
		ScreenBuilder.Click(ScreenBuilder.Screen<GarageScreen>(menu).buttonNext);
		Assert.True(FrameLoop.RunUntil(() => DialogBuilder.Content<Day1PrizeContent>() != null, 90), "no day's gift");
		ScreenBuilder.Click(DialogBuilder.Content<Day1PrizeContent>().ButtonOK);
		GameRun.Frames(60);
		UIEventListener ladder = RaceMapTests.Marker<RaceTypeGameEvent>("event_map_t1_ladder").LabelsEventListener;
		ladder.onPress(ladder.gameObject, true);
		ladder.onPress(ladder.gameObject, false);
		Assert.Equal("t1_ladder_m1", ScreenBuilder.Screen<RaceMapScreen>(menu).GetSelectedEvent().id);
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).mapEventInfoPanel.ButtonGO);
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "track_dirt", 600), "the race did not load");

		Race race = RaceLevel.Build(RaceLevel.Straight(200f, RaceLevel.At(100f, PathFlag.STUNT_UP)));
		RaceLevel.Ramp(101f, 3f, 10f);
		RaceLog log = RaceLog.Create();
		Vehicle player = race.PlayerVehicle;
		TutorialPanel panel = RaceLevel.Hud.tutorialPanel;
		// The countdown's popups, each tapped away.
		Assert.True(FrameLoop.RunUntil(TutorialPanel.IsShown, 300), "no countdown popup");
		while (TutorialPanel.IsShown())
		{
			GameRun.Frames(20);
			ScreenBuilder.Click(panel.FullscreenBlocker);
		}
		Assert.True(FrameLoop.RunUntil(() => TutorialPanel.IsShown() && player.GetPhase() == Phase.STUNT, 900), "no stunt hint");
		RaceLevel.PressTrick(true);
		Assert.False(TutorialPanel.IsShown());
		Assert.True(FrameLoop.RunUntil(TutorialPanel.IsShown, 300), "no release hint");
		Assert.Contains(AStats.Events, e => e.Name == TutorialStep._57_M4_RELEASE.ToString());
		Assert.Equal(new[] { "MAX SCORE", "RELEASE!" }, new[] { RaceLevel.Hud.StuntMeter.ValueLabel.text, RaceLevel.Hud.StuntMeter.NameLabel.text });
		RaceLevel.PressTrick(false);
		Assert.False(TutorialPanel.IsShown());

		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");
		Assert.Equal(120f, ((OnStuntScoreAcheived)log.messages.Find(m => m is OnStuntScoreAcheived s && ReferenceEquals(s.vehicle, player))).score);
		DialogBuilder.NoErrors();
	}
}

/// <summary>
/// What the scenes of a race hold, since they are not written: the track's level (its path of
/// PathNodeEditor nodes under a PathEditor, the Race object, the race camera and the finish
/// cutscenes) and the HUD2 level that the Race adds (the UI root with its HUD).
/// </summary>
static class RaceLevel
{
	public class Node
	{
		public Vector3 position;
		public PathFlag[] flags;
		public List<KeyValuePair<string, object[]>> attributes = new List<KeyValuePair<string, object[]>>();

		/// <summary>An attribute editor of the node (by class name) with its field values, name then value.</summary>
		public Node With(string editor, params object[] fieldsAndValues)
		{
			attributes.Add(new KeyValuePair<string, object[]>(editor, fieldsAndValues));
			return this;
		}
	}

	public static Node At(float x, params PathFlag[] flags)
	{
		return new Node { position = new Vector3(x, 0f, 0f), flags = flags };
	}

	/// <summary>A straight track along x: the start, a node every 20 m, the finish.</summary>
	public static Node[] Straight(float length, params Node[] actions)
	{
		List<Node> nodes = new List<Node> { At(0f, PathFlag.START) };
		for (float x = 20f; x < length; x += 20f)
		{
			Node action = Array.Find(actions, a => Mathf.Abs(a.position.x - x) < 0.01f);
			nodes.Add(action ?? At(x));
		}
		nodes.Add(At(length, PathFlag.FINISH));
		nodes.Add(At(length + 40f));
		return nodes.ToArray();
	}

	/// <summary>A kicker of the level: a slope rising along x to its lip, as high as given, then a drop.</summary>
	public static void Ramp(float lipX, float height, float length)
	{
		GameObject ramp = new GameObject("Ramp");
		ramp.transform.position = new Vector3(lipX - length / 2f, height / 2f, 0f);
		ramp.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(height, length) * Mathf.Rad2Deg);
		BoxCollider box = ramp.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, -0.5f, 0f);
		box.size = new Vector3(Mathf.Sqrt(length * length + height * height), 1f, 200f);
	}

	/// <summary>
	/// Starts the game, picks the event as the race map does, starts it and loads its track as the
	/// pre-race screen does, and builds the track's level; the race starts once the HUD is up.
	/// </summary>
	public static Race Start(string eventId, Node[] nodes)
	{
		// A player past the tutorial.
		DialogBuilder.Listen();
		GameRun.StartAt(TutorialState.SHOP_COMPLETE);

		StaticEventRef evt = Env.play.reference.Get<StaticEventRef>(eventId);
		Env.play.currentEvent = new EventProfile { evt = evt };
		Env.play.StartEvent(evt);
		TrackLoader.LoadTrack(evt.track.trackPrefab);
		return Build(nodes);
	}

	/// <summary>Builds the loaded track's level; the race starts once the HUD is up.</summary>
	public static Race Build(Node[] nodes)
	{
		Race race = BuildTrack(nodes);
		BuildHud();
		Assert.True(FrameLoop.RunUntil(() => race.PlayerVehicle != null, 10), "the race did not start");
		return race;
	}

	/// <summary>
	/// Runs frames until the race's result is applied and the post-race level is loaded; fails the
	/// test if a frame logged an exception meanwhile.
	/// </summary>
	public static bool RunToResult(Race race, int maxFrames)
	{
		if (!FrameLoop.RunUntil(() => Application.loadedLevelName == "PostGameplay", maxFrames))
		{
			return false;
		}
		DialogBuilder.NoErrors();
		BuildPostGameplay();
		return true;
	}

	static Race BuildTrack(Node[] nodes)
	{
		GameObject path = new GameObject("Path");
		PathEditor editor = path.AddComponent<PathEditor>();
		for (int i = 0; i < nodes.Length; i++)
		{
			GameObject go = new GameObject("Node" + i.ToString("00"));
			go.transform.parent = path.transform;
			go.transform.position = nodes[i].position;
			PathNodeEditor node = go.AddComponent<PathNodeEditor>();
			node.Flags.AddRange(nodes[i].flags);
			foreach (KeyValuePair<string, object[]> attribute in nodes[i].attributes)
			{
				Component c = go.AddComponent(typeof(Race).Assembly.GetType("Racing." + attribute.Key, true));
				for (int f = 0; f < attribute.Value.Length; f += 2)
				{
					c.GetType().GetField((string)attribute.Value[f]).SetValue(c, attribute.Value[f + 1]);
				}
			}
		}

		GameObject ground = new GameObject("Ground");
		BoxCollider box = ground.AddComponent<BoxCollider>();
		box.center = new Vector3(500f, -0.5f, 0f);
		box.size = new Vector3(2000f, 1f, 200f);

		GameObject camera = new GameObject("RaceCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<RaceCameraController>();

		// The intro camera: a one-second shot of the start, after which the countdown begins.
		GameObject intro = new GameObject("IntroCamera");
		intro.SetActive(false);
		CameraBehaviorSettings shot = intro.AddComponent<CameraBehaviorSettings>();
		shot.cameraPath = new List<CameraBehaviorSettings.PathPoint> { new CameraBehaviorSettings.PathPoint { time = 0f, localPoint = new Vector3(-5f, 2f, 5f) }, new CameraBehaviorSettings.PathPoint { time = 1f, localPoint = new Vector3(5f, 2f, 5f) } };
		shot.targetPath = new List<CameraBehaviorSettings.PathPoint> { new CameraBehaviorSettings.PathPoint { time = 1f } };
		camera.AddComponent<RaceDefaultCamerasSet>().IntroCameraPrefab = intro;

		GameObject raceGo = new GameObject("Race");
		RaceCutsceneManager cutscenes = raceGo.AddComponent<RaceCutsceneManager>();
		RaceCutsceneManager.CutsceneDesc[] finish = { new RaceCutsceneManager.CutsceneDesc { cutsceneAnimation = new AnimationClip { length = 1f } } };
		cutscenes.raceCutscenes.winFinishCutscenes = finish;
		cutscenes.raceCutscenes.loseFinishCutscenes = finish;
		Race race = raceGo.AddComponent<Race>();
		race.PathCfg = editor;
		return race;
	}

	static T Widget<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
	}

	/// <summary>
	/// The post-race level: its UI root holds the post-race manager, which reports the result, in
	/// place of the menus' GUIManager, and its screen with the lines and a total of the rewards and
	/// the PvP result's two lines.
	/// </summary>
	public static PostGameplayManager BuildPostGameplay()
	{
		GameObject root = DialogBuilder.Scene();
		UnityEngine.Object.DestroyImmediate(root.GetComponent<GUIManager>());
		PostGameplayManager manager = (PostGameplayManager)DialogBuilder.Add(root, typeof(PostGameplayManager));
		PostGameplayScreen screen = manager.PGScreen;
		screen.FullScreenCollider.gameObject.AddComponent<ButtonHelper>();
		for (int i = 1; i <= 5; i++)
		{
			ResultLine line = DialogBuilder.Add<ResultLine>(screen.InfoPanel.gameObject, "Line" + i);
			line.NameLabels.Add(DialogBuilder.Add<UILabel>(line.gameObject, "Name"));
			line.ValueLabels.Add(DialogBuilder.Add<UILabel>(line.gameObject, "Value"));
			screen.InfoPanel.Lines.Add(line);
		}
		screen.InfoPanel.Totals.Add(DialogBuilder.Add<TotalLine>(screen.InfoPanel.gameObject, "Total"));
		// The PvP result's win streak and next tier lines.
		for (int i = 0; i < 2; i++) screen.InfoPanel.SimpleLabels.Add(DialogBuilder.Add<SpawnedStr>(screen.InfoPanel.gameObject, "Simple" + i));
		DialogBuilder.Wake(root);
		return manager;
	}

	static GameObject UIRootWithCameras()
	{
		GameObject root = new GameObject("UIRoot");
		root.AddComponent<UIRoot>();
		Widget<Camera>(root.transform, "Camera").gameObject.AddComponent<UICamera>();
		Camera messages = Widget<Camera>(root.transform, "MessagesCamera");
		messages.gameObject.AddComponent<UICamera>();
		Transform anchor = Widget<Transform>(messages.transform, "AnchorMessageBox");
		Widget<UIPanel>(anchor, "Panel");
		Widget<UISprite>(Widget<Transform>(anchor, "PanelGB"), "GrayBackground");
		return root;
	}

	static void BuildHud()
	{
		GameObject root = UIRootWithCameras();

		HUDManager2 hud = root.AddComponent<HUDManager2>();
		hud.LabelSpeed = Widget<UILabel>(root.transform, "Speed");
		hud.PlayernameLabel = Widget<UILabel>(root.transform, "PlayerName");
		hud.OpponentnameLabel = Widget<UILabel>(root.transform, "OpponentName");
		hud.GasButton = Widget<ButtonHelper>(root.transform, "Gas");
		hud.TrickButton = Widget<ButtonHelper>(root.transform, "Trick");
		hud.PauseButton = Widget<ButtonHelper>(root.transform, "Pause");
		hud.StartButtonSprite = Widget<UISprite>(root.transform, "StartButton");
		hud.PanelsForAlphaZero = new List<UIPanel>();
		hud.StartButtonPanel = new List<PanelMover>();
		hud.TricksButtonPanel = new List<PanelMover>();
		hud.PausePanels = new List<PanelMover>();
		hud.OtherPanels = new List<PanelMover>();
		hud.StuntMeter = Widget<StuntMeter>(root.transform, "StuntMeter");
		hud.StuntMeter.OwnCamera = root.transform.FindChild("Camera").GetComponent<Camera>();
		hud.StuntMeter.ValueLabel = Widget<UILabel>(hud.StuntMeter.transform, "Value");
		hud.StuntMeter.NameLabel = Widget<UILabel>(hud.StuntMeter.transform, "Name");
		HUDTopPlate top = Widget<HUDTopPlate>(root.transform, "TopPlate");
		top.PlayerInfoParameterNameLabel = Widget<UILabel>(top.transform, "PlayerParameter");
		top.PlayerResulsInfoLabel = Widget<UILabel>(top.transform, "PlayerResult");
		top.PlayerInfoLabels = new[] { Widget<UILabel>(top.transform, "Player1"), Widget<UILabel>(top.transform, "Player2"), Widget<UILabel>(top.transform, "Player3") };
		top.OpponentInfoParameterNameLabel = Widget<UILabel>(top.transform, "OpponentParameter");
		top.OpponentResulsInfoLabel = Widget<UILabel>(top.transform, "OpponentResult");
		top.OpponentInfoLabels = new[] { Widget<UILabel>(top.transform, "Opponent1"), Widget<UILabel>(top.transform, "Opponent2"), Widget<UILabel>(top.transform, "Opponent3") };
		hud.hudTopPlate = top;
		hud.tutorialPanel = DialogBuilder.Add<TutorialPanel>(root, "TutorialPanel");
		hud.tricksLineController = TricksLine(root, hud.TrickButton);
		root.AddComponent<UIManager>();
		Hud = hud;
	}

	/// <summary>
	/// The HUD's tricks line: its controller, and one line object holding the three line kinds on
	/// the trick button, built asleep so that its parts wake with their fields set.
	/// </summary>
	static TricksLineController TricksLine(GameObject root, ButtonHelper trickButton)
	{
		TricksLineController controller = DialogBuilder.Add<TricksLineController>(root, "TricksLine");
		controller.TrickButtonGlow.gameObject.AddComponent<Animation>();
		GameObject line = DialogBuilder.Child(controller.gameObject, "Line");
		line.SetActive(false);
		foreach (Type kind in new[] { typeof(TricksLineSimpleTap), typeof(TricksLineTapAndHold), typeof(TricksLineTapEndless) })
		{
			((TricksLineBase)line.AddComponent(kind)).TrickButton = trickButton;
			DialogBuilder.Add(line, kind);
		}
		foreach (TrickLineFire fire in line.GetComponentsInChildren<TrickLineFire>(true))
			fire.gameObject.AddComponent<UITexture>();
		controller.TrickLines.Add(line.GetComponent<TricksLineSimpleTap>());
		line.SetActive(true);
		return controller;
	}

	public static HUDManager2 Hud;

	/// <summary>The player's tap on the HUD's gas button, pressed and released.</summary>
	public static void TapGas()
	{
		Hud.GasButton.gameObject.SendMessage("OnPress", true);
		Hud.GasButton.gameObject.SendMessage("OnPress", false);
	}

	/// <summary>The player's press (true) or release (false) of the HUD's trick button.</summary>
	public static void PressTrick(bool pressed)
	{
		Hud.TrickButton.gameObject.SendMessage("OnPress", pressed);
	}

	public static void TapTrick()
	{
		PressTrick(true);
		PressTrick(false);
	}

	/// <summary>Runs frames until the player is in the phase and passes its perfect zone.</summary>
	public static bool RunToPerfectZone(RaceLog log, Vehicle player, Phase phase)
	{
		if (!FrameLoop.RunUntil(() => player.GetPhase() == phase, 1500))
			return false;
		int seen = log.messages.Count;
		return FrameLoop.RunUntil(() => log.messages.Skip(seen).Any(m => m is OnPilotPassingTapZone z && z.vehicle == player && z.zone == TapZone.PERFECT), 300);
	}
}

/// <summary>The race's messages as they are broadcast, kept for the tests to look at.</summary>
class RaceLog : MonoBehaviour
{
	public readonly List<object> messages = new List<object>();
	readonly List<float> times = new List<float>();

	public static RaceLog Create()
	{
		return new GameObject("RaceLog").AddComponent<RaceLog>();
	}

	public bool Has<T>(Predicate<T> match)
	{
		return messages.Exists(m => m is T && match((T)m));
	}

	/// <summary>The time at which the first matching message was broadcast.</summary>
	public float TimeOf<T>(Predicate<T> match)
	{
		return times[messages.FindIndex(m => m is T && match((T)m))];
	}

	void Add(object msg)
	{
		messages.Add(msg);
		times.Add(Time.time);
	}

	void OnPilotPassingTapZone(OnPilotPassingTapZone msg) { Add(msg); }
	void OnPilotPerformInput(OnPilotPerformInput msg) { Add(msg); }
	void OnPilotPerformStart(OnPilotPerformStart msg) { Add(msg); }
	void OnPilotChangesPhase(OnPilotChangesPhase msg) { Add(msg); }
	void OnVehicleNavPerformFinish(OnVehicleNavPerformFinish msg) { Add(msg); }
	void OnStuntScoreAcheived(OnStuntScoreAcheived msg) { Add(msg); }
	void OnPilotPerformStuntUp(OnPilotPerformStuntUp msg) { Add(msg); }
	void OnPilotPerformCrash(OnPilotPerformCrash msg) { Add(msg); }
	void OnVehicleDummyCrashBegins(OnVehicleDummyCrashBegins msg) { Add(msg); }
	void OnVehicleDummyLanded(OnVehicleDummyLanded msg) { Add(msg); }
	void OnPilotPerformStepUpLanding(OnPilotPerformStepUpLanding msg) { Add(msg); }
	void OnVehicleAnimCrashEnds(OnVehicleAnimCrashEnds msg) { Add(msg); }
	void OnVehicleAnimFinishAnimationEnded(OnVehicleAnimFinishAnimationEnded msg) { Add(msg); }
	void OnPilotDisqualified(OnPilotDisqualified msg) { Add(msg); }
	void OnRaceFinished(OnRaceFinished msg) { Add(msg); }
	void OnVehicleDummyCrashEnds(OnVehicleDummyCrashEnds msg) { Add(msg); }
	void OnPilotPerformJumpTakeoff(OnPilotPerformJumpTakeoff msg) { Add(msg); }
	void OnPilotPerformJumpLanding(OnPilotPerformJumpLanding msg) { Add(msg); }
}
