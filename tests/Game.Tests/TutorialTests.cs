using System.Collections.Generic;
using System.Linq;
using Game;
using Racing;
using Racing.Events;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// A new player's tutorial, from the start to its end, pressing only what it points at: its
	/// first two races (the jumps, then the start and the turns explained), the bike shop, the
	/// garage's Next to the story race on the city view, the upgrade, the late "keep practicing"
	/// tooltip, the first stunt race, the tricks shop and the closing tooltip.
	/// </summary>
	[Fact]
	public void A_new_player_walks_the_tutorial_from_its_first_race_to_its_end_pressing_only_what_it_points_at()
	{
		DialogBuilder.Listen();
		AStats.ClearEvents();
		GameRun.Start(GameRun.NewDataFolder());
		TutorialWalk.Race(TutorialWalk.Jump(100f), TutorialWalk.Jump(200f));
		TutorialWalk.Race(TutorialWalk.Turn(100f), TutorialWalk.Turn(200f));

		// The bike shop opens; the bike bought, the garage's tooltip and Next lead to the story race on the city view.
		GameObject menu = TutorialWalk.PostRaceNext();
		BikeShopScreen shop = ScreenBuilder.Screen<BikeShopScreen>(menu);
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		ScreenBuilder.Click(shop.buyDeliveryPlate.BuyBySoftCurrencyButton);
		ScreenBuilder.Click(DialogBuilder.Content<ConfirmationContent>().YesButton);
		TutorialWalk.Ok("Good choice!");
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		ScreenBuilder.Click(garage.buttonNext);
		RaceMapScreen map = ScreenBuilder.Screen<RaceMapScreen>(menu);
		Assert.True(map.IsOnLocalMap(), "the race map did not open on the city view");
		Assert.Equal("t1_story_m1", map.GetSelectedEvent().id);
		Assert.True(Env.play.exclusions.IsEmphasized(UIElement.LOCALMAP_NEXT_BTN));
		Assert.True(FrameLoop.RunUntil(() => DialogBuilder.ShownBox() == null, 200), "the achievement stayed");
		ScreenBuilder.Click(map.mapEventInfoPanel.ButtonGO);
		StorylineScreen story = ScreenBuilder.Screen<StorylineScreen>(menu);
		while (Application.loadedLevelName == "GUI")
		{
			GameRun.Frames(15);
			ButtonHelper skip = story.GetComponentsInChildren<ButtonHelper>().FirstOrDefault(b => b.name.StartsWith("ButtonSkipAll"));
			if (null != skip) ScreenBuilder.Click(skip);
		}
		TutorialWalk.Race(TutorialWalk.Jump(100f), TutorialWalk.Turn(200f), TutorialWalk.Jump(300f));

		// The upgrade bought and Back: the garage's late tooltip, whose Next leads to the first stunt race.
		menu = TutorialWalk.PostRaceNext();
		garage = ScreenBuilder.Screen<GarageScreen>(menu);
		TutorialWalk.Ok("You see, that guy's bike");
		ScreenBuilder.Click(garage.buttonUpgrades);
		ScreenBuilder.Click(ScreenBuilder.Screen<UpgradesScreen>(menu).buyDeliveryPlate.BuyBySoftCurrencyButton);
		ScreenBuilder.Click(DialogBuilder.Content<ConfirmationContent>().YesButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<GUIMainTopPlate>(menu).BackButton);
		TutorialWalk.Ok("Keep practicing");
		Assert.True(Env.play.exclusions.IsEmphasized(UIElement.GARAGE_NEXT_BTN));
		ScreenBuilder.Click(garage.buttonNext);
		ScreenBuilder.Click(DialogBuilder.Shown("CenterPoint/Day1PrizeContent").GetComponent<Day1PrizeContent>().ButtonOK);
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).mapEventInfoPanel.ButtonGO);
		TutorialWalk.Race(TutorialWalk.Stunt(100f), TutorialWalk.Stunt(200f));

		// The tricks shop: the better trick bought and equipped, Back, and the closing tooltip.
		menu = TutorialWalk.PostRaceNext();
		TutorialWalk.Ok("Look, you probably");
		ScreenBuilder.Click(ScreenBuilder.Screen<GarageScreen>(menu).buttonTricks);
		SkillShopScreen skills = ScreenBuilder.Screen<SkillShopScreen>(menu);
		ScreenBuilder.Click(skills.TrickInfoPlate.BuyBySCButton);
		ScreenBuilder.Click(DialogBuilder.Content<ConfirmationContent>().YesButton);
		ScreenBuilder.Click(skills.EquipButton);
		ScreenBuilder.Click(skills.TopButtonSlot1.OwnButton);
		// (The trick bought may raise the player's level: its box is collected.)
		if (FrameLoop.RunUntil(() => DialogBuilder.Content<LevelUpContent>() != null, 10))
			ScreenBuilder.Click(DialogBuilder.Content<LevelUpContent>().CollectButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<GUIMainTopPlate>(menu).BackButton);
		TutorialWalk.Ok("I think you know all the basics now");

		// A day later the race map gives the day's gift that the stunts race started.
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();
		Env.play.state.durables.OfType<TimedBonus>().Single().durableToBeFinished = System.DateTime.UtcNow;
		ScreenBuilder.Click(ScreenBuilder.Screen<GarageScreen>(menu).buttonNext);
		// (The tutorial's achievement goes by itself first.)
		Day1PrizeCompleteContent gift = DialogBuilder.Shown("CenterPoint/Day1PrizeCompleteContent").GetComponent<Day1PrizeCompleteContent>();
		Assert.Equal("Here is your gift", gift.Text.text);
		Assert.Equal(hardCurrency + 10, Env.play.info.GetHardCurrencyOwned());
		ScreenBuilder.Click(gift.ButtonOpen);

		Assert.Equal(TutorialState.SHOP_COMPLETE, Env.play.state.tutorialState);
		Assert.Equal("t1t2", Env.play.info.GetTrickAtSlot(TrickSlot.Slot1).id);
		foreach (TutorialStep step in new[] { TutorialStep._08_M1_FINISH, TutorialStep._15_M2_ACCEL_1, TutorialStep._32_BIKE_PURCHASED, TutorialStep._34_CITYMAP_NEXT, TutorialStep._46_M3_FINISH,
			TutorialStep._50_UPGRADE_PURCHASED, TutorialStep._51_POPUP_CLICK, TutorialStep._57_M4_RELEASE, TutorialStep._63_TRICK_EQUIPPED, TutorialStep._65_POPUP_CLICK })
			Assert.Contains(AStats.Events, e => e.Name == step.ToString());
		DialogBuilder.NoErrors();
	}
}

/// <summary>
/// A player doing what the tutorial points at: its races' tracks as their unwritten levels would
/// hold them, ridden by its hints, and the tutorial girl's tooltips closed.
/// </summary>
static class TutorialWalk
{
	public static RaceLevel.Node Jump(float x) { return RaceLevel.At(x, PathFlag.JUMP_UP); }

	public static RaceLevel.Node Stunt(float x) { return RaceLevel.At(x, PathFlag.STUNT_UP); }

	/// <summary>A turn: its slowdown node, with the share of speed kept, then 20 m on its acceleration node.</summary>
	public static RaceLevel.Node[] Turn(float x)
	{
		return new[] { RaceLevel.At(x, PathFlag.SLOWDOWN).With("DrosselValueEditor", "DrosselValue", 0.6f), RaceLevel.At(x + 20f, PathFlag.ACCELERATE) };
	}

	public static void Race(params object[] actions)
	{
		List<RaceLevel.Node> nodes = actions.SelectMany(a => a as RaceLevel.Node[] ?? new[] { (RaceLevel.Node)a }).ToList();
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName.StartsWith("track_") && Loading.IsGameplayLoadingProgress(), 600), "no race loaded");
		Race race = RaceLevel.Build(RaceLevel.Straight(nodes.Max(n => n.position.x) + 100f, nodes.ToArray()));
		foreach (RaceLevel.Node kicker in nodes.Where(n => n.flags.Contains(PathFlag.JUMP_UP) || n.flags.Contains(PathFlag.STUNT_UP)))
			RaceLevel.Ramp(kicker.position.x + 1f, 3f, 10f);
		Ride(race);
	}

	/// <summary>
	/// Rides until the race's level goes: a hint is tapped away where it asks for a tap, else
	/// answered with the button it is about (gas at the start, the trick button elsewhere, held
	/// through a stunt until its release hint); a zone unexplained is tapped at its perfect point.
	/// </summary>
	static void Ride(Race race)
	{
		Vehicle player = race.PlayerVehicle;
		RaceLog log = RaceLog.Create();
		TutorialPanel panel = RaceLevel.Hud.tutorialPanel;
		bool held = false;
		for (int frame = 0, seen = 0; race != null; frame++, seen = log.messages.Count)
		{
			Assert.True(frame < 6000, "the race did not end");
			GameRun.Frames(1);
			if (race == null)
				break;
			Phase phase = player.GetPhase();
			if (TutorialPanel.IsShown() && panel.FullscreenBlocker.gameObject.activeSelf)
			{
				GameRun.Frames(20);
				ScreenBuilder.Click(panel.FullscreenBlocker);
			}
			else if (TutorialPanel.IsShown() && phase == Phase.START)
				RaceLevel.TapGas();
			else if (TutorialPanel.IsShown() && phase == Phase.STUNT)
				RaceLevel.PressTrick(held = !held);
			else if (TutorialPanel.IsShown())
				RaceLevel.TapTrick();
			else if (log.messages.Skip(seen).Any(m => m is OnPilotPassingTapZone z && z.vehicle == player && z.zone == TapZone.PERFECT))
			{
				if (phase == Phase.START) RaceLevel.TapGas();
				else if (phase == Phase.STUNT && !held) RaceLevel.PressTrick(held = true);
				else if (phase != Phase.STUNT && phase != Phase.STRAIGHT) RaceLevel.TapTrick();
			}
		}
	}

	/// <summary>The post-race level, its screen tapped and Next pressed: the menus' level, built as its scene holds it.</summary>
	public static GameObject PostRaceNext()
	{
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "PostGameplay", 300), "no post-race level");
		DialogBuilder.NoErrors();
		PostGameplayScreen screen = RaceLevel.BuildPostGameplay().PGScreen;
		GameRun.Frames(10);
		screen.FullScreenCollider.gameObject.SendMessage("OnPress", true);
		GameRun.Frames(5);
		ScreenBuilder.Click(screen.NextButton);
		Assert.Equal("GUI", Application.loadedLevelName);
		DialogBuilder.NoErrors();
		GameObject menu = ScreenBuilder.Menu();
		GameRun.Frames(30);
		return menu;
	}

	/// <summary>OK on the tutorial girl's tooltip, which starts with the given text.</summary>
	public static void Ok(string text)
	{
		Transform tooltip = DialogBuilder.Shown("CenterPoint/TutorialGirlContent");
		Assert.StartsWith(text, tooltip.FindChild("Text").GetComponent<UILabel>().text);
		ScreenBuilder.Click(tooltip.FindChild("ButtonOk").GetComponent<ButtonHelper>());
	}
}
