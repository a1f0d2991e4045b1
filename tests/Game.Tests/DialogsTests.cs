/*
 * End-to-end tests of the menu's dialogs and screens. Each test starts a fresh game in a new data
 * folder and builds the UI root with DialogBuilder or ScreenBuilder.Menu. It then drives that root
 * by calling button handlers and listener delegates directly and by stepping the frame loop with
 * GameRun.Frames. Assertions read the topmost shown message box through DialogBuilder.Content and
 * ShownBox, the current screen from GUIManager.Instance, and the game's state through Env.play.
 * Env, the UI managers and fields such as StorylineScreen.TypeOfStory and
 * PostGameplayManager.ResultData are statics shared across tests, so the assembly turns off
 * parallel test runs. Exceptions logged by handlers collect in DialogBuilder.Errors, which each
 * Root or Scene call clears, and every test checks them before it ends.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

/// <summary>
/// Message boxes raised straight through UIMessages and VGPResultContent on a bare UI root: Root()
/// with no parts holds only the cameras, panels, touch rect, GUIManager and UIManager that
/// DialogBuilder.Scene and Wake always add.
/// </summary>
public class DialogsTests
{
	[Fact]
	public void A_yes_no_message_box_calls_the_handler_of_the_button_pressed_and_closes()
	{
		// Starts the game without the SkipTutorial flag that StartPastTutorial adds; nothing below
		// reads the player's progress.
		GameRun.Start(GameRun.NewDataFolder());
		DialogBuilder.Root();
		List<string> calls = new List<string>();

		// Two boxes are stacked before either one is answered. Content reads the box on top, so
		// first and second are each box's own YesNoContent.
		UIMessages.CreateYesNoQuestionMessage("Sure?", "QUESTION", () => calls.Add("yes"), () => calls.Add("no"));
		YesNoContent first = DialogBuilder.Content<YesNoContent>();
		UIMessages.CreateYesNoQuestionMessage("Really?", "QUESTION", () => calls.Add("yes"), () => calls.Add("no"));
		YesNoContent second = DialogBuilder.Content<YesNoContent>();
		Assert.Equal("Really?", second.LabelText.text);

		// Answering the top box is expected to pop it and bring the earlier box back, which the
		// Same check proves by object identity rather than by label text.
		second.ButtonNo.OnClick();
		Assert.Same(first, DialogBuilder.Content<YesNoContent>());
		first.ButtonYes.OnClick();

		// The order shows which handler ran for which box: the second box's No, then the first
		// box's Yes. A box that called the other box's handlers would change this list.
		Assert.Equal(new[] { "no", "yes" }, calls);
		// Checked two ways: UIMessages' count of stacked boxes, and DialogBuilder's search for an
		// active MessageBox under the UI root.
		Assert.Equal(0, UIMessages.GetMessageBoxesStackLength());
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Empty(DialogBuilder.Errors);
	}

	[Fact]
	public void A_purchase_sold_by_an_ad_networks_offer_shows_its_result_until_ok()
	{
		DialogBuilder.StartPastTutorial();
		DialogBuilder.Root();
		// The name and icon of iap_gold_big are what the result box is expected to show.
		IAPRef gold = Env.play.reference.Get<IAPRef>("iap_gold_big");

		// What the PlayHaven service's purchase outcome calls (its offers, which start such purchases, never show here).
		VGPResultContent.CreateVGPResultMessage(VGPResultContent.VGPResult.Success, gold);
		// One frame of the loop runs before the content is read. The labels are compared with the
		// IAPRef's own name and icon rather than with fixed strings.
		GameRun.Frames(1);
		VGPResultContent result = DialogBuilder.Content<VGPResultContent>();
		Assert.Equal("You have successfully purchased " + gold.name + ".", result.ItemNameLabel.text);
		Assert.Equal(gold.icon, result.ItemMoneysImage.spriteName);
		// On success the money image is active and the error-case object stays inactive; one
		// assertion checks both.
		Assert.True(result.ItemMoneysImage.gameObject.activeSelf && !result.CaseErrorObject.activeSelf);
		// The OK button is looked up under CaseSuccessObject, so the success case's own button is
		// the one pressed.
		result.CaseSuccessObject.transform.FindChild("ButtonOk").GetComponent<ButtonHelper>().OnClick();

		Assert.Null(DialogBuilder.ShownBox());
		DialogBuilder.NoErrors();
	}
}

/// <summary>
/// Race-map tests. Tier markers (RaceMapGameEvent) open a tier's local map, chain markers
/// (RaceTypeGameEvent) open an event in mapEventInfoPanel, and its GO button is expected to lead to
/// the storyline, a refill or a warning box.
/// </summary>
public class RaceMapTests
{
	/// <summary>
	/// Searches inactive objects too, which is needed before Wake because Scene leaves the root
	/// inactive. With no match, indexing [0] throws instead of returning null.
	/// </summary>
	static T Part<T>(GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true)[0];
	}

	/// <summary>
	/// The menu scene with the race map, its tiers' markers and their chains' markers, and the given screens besides.
	/// </summary>
	internal static RaceMapScreen Map(params System.Type[] screens)
	{
		// The given screens come first and the map's own parts after them. Scene adds each under a
		// child named after its type and fills the widget fields it can.
		GameObject root = DialogBuilder.Scene(new List<System.Type>(screens) { typeof(RaceMapScreen), typeof(StorylineScreen), typeof(RaceMapController),
			typeof(RaceTypePanelController), typeof(Background2D), typeof(Background3D) }.ToArray());
		// The markers are added while the root is still inactive, so they are in place before Wake
		// adds UIManager.
		ScreenBuilder.MapMarkers(root);
		// The prefab fields are set only when those screens were asked for, because Part would
		// throw if the screen were absent. They are set before Wake activates the root.
		if (System.Array.IndexOf(screens, typeof(EnergyScreen)) >= 0)
		{
			Part<EnergyScreen>(root).PrefabPVE = (GameObject)Resources.Load("Prefabs/Screens/EnergyScreen/EnergyScreenPVE");
			Part<EnergyScreen>(root).PrefabPVP = (GameObject)Resources.Load("Prefabs/Screens/EnergyScreen/EnergyScreenPVP");
		}
		if (System.Array.IndexOf(screens, typeof(BikeShopScreen)) >= 0)
		{
			// The element prefab also carries a UIEventListener, the second type passed to
			// ScreenBuilder.Prefab.
			Part<BikeShopScreen>(root).BikeShopElementPrefab = ScreenBuilder.Prefab(typeof(BikeShopScreenElement), typeof(UIEventListener));
			Part<BikeShopScreen>(root).BikeShopElementsDividorPrefab = ScreenBuilder.Prefab(typeof(BikeShopScreenElementDividor));
		}
		// Only now is UIManager added and the root activated.
		DialogBuilder.Wake(root);
		return DialogBuilder.Screen<RaceMapScreen>();
	}

	/// <summary>
	/// Looks up a marker by object name among all components of type T under the UI root, active or
	/// not. The first match wins, and null means none; callers dereference the result at once, so a
	/// wrong name throws there.
	/// </summary>
	internal static T Marker<T>(string name) where T : Component
	{
		foreach (T marker in UIManager.Instance.gameObject.GetComponentsInChildren<T>(true))
			if (marker.name == name) return marker;
		return null;
	}

	[Fact]
	public void On_the_race_map_a_tier_then_a_chain_opens_its_event_and_go_starts_it_through_the_storyline_after_a_refill_when_energy_is_short()
	{
		DialogBuilder.StartPastTutorial();
		RaceMapScreen screen = Map(typeof(EnergyScreen));
		// The tier marker is fetched once, before the map is shown, and the same object is used
		// for the rest of the test.
		RaceMapGameEvent tierMarker = Marker<RaceMapGameEvent>("event_map_t1");

		screen.Show();
		Assert.True(screen.IsOnLocalMap());
		// The exclusion is cleared before ButtonBackToMap is pressed, and 60 frames pass before
		// IsOnGlobalMap is checked; the second map test clears it the same way.
		Env.play.exclusions.RemoveExclusions<UI_ShortcutToLocalMap>();
		screen.ButtonBackToMap.OnClick();
		GameRun.Frames(60);
		Assert.True(screen.IsOnGlobalMap());
		Assert.Equal("Tier One", tierMarker.LabelSityName.text);
		// A tap is a press and then a release on LabelsEventListener's object, calling its onPress
		// delegate directly rather than going through UICamera.
		tierMarker.LabelsEventListener.onPress(tierMarker.LabelsEventListener.gameObject, true);
		tierMarker.LabelsEventListener.onPress(tierMarker.LabelsEventListener.gameObject, false);
		Assert.True(screen.IsOnLocalMap());
		// 60 frames run after the tier opens and before its chain markers are pressed.
		GameRun.Frames(60);

		RaceTypeGameEvent story = Marker<RaceTypeGameEvent>("event_map_t1_story");
		// A press that drags the map opens nothing; a press released where it began opens the chain.
		story.LabelsEventListener.onPress(story.LabelsEventListener.gameObject, true);
		// A 40-pixel drag between the press and the release.
		story.LabelsEventListener.onDrag(story.LabelsEventListener.gameObject, new Vector2(40f, 0f));
		story.LabelsEventListener.onPress(story.LabelsEventListener.gameObject, false);
		// The result's id is read directly, so a null selection here would throw rather than pass.
		Assert.NotEqual("t1_story_m1", screen.GetSelectedEvent().id);
		story.LabelsEventListener.onPress(story.LabelsEventListener.gameObject, true);
		story.LabelsEventListener.onPress(story.LabelsEventListener.gameObject, false);
		StaticEventRef opened = screen.GetSelectedEvent();
		Assert.Equal("t1_story_m1", opened.id);
		Assert.True(screen.mapEventInfoPanel.gameObject.activeSelf);
		// The panel's labels are compared with what UIUtils and Env.play compute for the opened
		// event, so the test follows the reference data rather than fixed text.
		Assert.Equal(UIUtils.GetRaceModeStr(opened.rules.raceMode), screen.mapEventInfoPanel.RaceModeLabel.text);
		Assert.Equal(Env.play.info.GetResourcesRequiredToStartEvent(opened).pveEnergy.ToString(), screen.mapEventInfoPanel.FuelPriceLabel.text);

		// With enough energy, GO is expected to make the opened event current and show the
		// storyline screen.
		screen.mapEventInfoPanel.ButtonGO.OnClick();
		Assert.Same(opened, Env.play.currentEvent.evt);
		Assert.Same(GUIManager.Instance.StorylineScreen, GUIManager.Instance.CurrentVisibleScreen);

		// Back on the map with the energy spent, GO opens the refill; a refill bought starts the event.
		while (Env.play.info.IsEnoughResourcesToStartEvent(opened)) Env.play.StartEvent(opened);
		// The loop above stops once IsEnoughResourcesToStartEvent is false. The refill's count
		// below expects exactly 0 left, so the energy held before the loop has to be a whole
		// multiple of this event's cost.
		screen.Show();
		screen.mapEventInfoPanel.ButtonGO.OnClick();
		// One frame lets the refill box appear; the map, not the storyline, stays the current
		// screen while it shows.
		GameRun.Frames(1);
		EnergyScreenPVE refill = DialogBuilder.Content<EnergyScreenPVE>();
		Assert.Same(screen, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Equal("0", refill.EnergyCount.text);
		Assert.True(refill.NotEnoughLabel.gameObject.activeSelf && !refill.GoRaceButton.gameObject.activeSelf);
		// Buying asks for confirmation. After Yes and one frame the box is gone, energy is at its
		// cap and the storyline screen is current, so the bought refill carries on into the event.
		refill.BuyButton.OnClick();
		DialogBuilder.Content<ConfirmationContent>().YesButton.OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Equal(Env.play.info.GetResourcesCaps().pveEnergy, Env.play.info.GetResources().pveEnergy);
		Assert.Same(GUIManager.Instance.StorylineScreen, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Empty(DialogBuilder.Errors);
	}

	[Fact]
	public void On_the_race_map_go_asks_one_short_of_tricks_to_equip_them_warns_of_an_extreme_race_and_leads_a_rider_of_a_lower_tier_bike_to_the_bike_shop()
	{
		DialogBuilder.StartPastTutorial();
		// Tier two unlocked, a bike of each tier bought (the first earns its achievement), the tier two bike ridden.
		Env.play.state.hardCurrencyOwned = 100;
		// The tier two event group is unlocked, so tier two's map marker and chains can be tapped.
		Env.play.cgsRules.UnlockEventGroup(Env.play.info.GetEventGroupForTier(2));
		VehicleRef alpha = Env.play.reference.Get<VehicleRef>("t1b1"), gamma = Env.play.reference.Get<VehicleRef>("t2b1");
		Env.play.PurchaseVehicle(alpha, Purchase.DurableBySC);
		Env.play.PurchaseVehicle(gamma, Purchase.InstantByHC);
		Env.play.SelectVehicle(Env.play.info.GetOwnedVehicleState(gamma));
		RaceMapScreen screen = Map(typeof(BikeShopScreen), typeof(CarParametersPlate));
		// Taps a marker by name. Names starting with event_map_t2_ are chain markers
		// (RaceTypeGameEvent) and all others are tier markers (RaceMapGameEvent). For example,
		// event_map_t2_expo takes the first branch, and event_map_t2, lacking the trailing
		// underscore, takes the second.
		System.Action<string> tap = name =>
		{
			UIEventListener labels = name.StartsWith("event_map_t2_") ? Marker<RaceTypeGameEvent>(name).LabelsEventListener : Marker<RaceMapGameEvent>(name).LabelsEventListener;
			labels.onPress(labels.gameObject, true);
			labels.onPress(labels.gameObject, false);
		};
		// Ten frames later the achievement box for the first bike bought is expected to show, and
		// 90 frames after that it has gone without any click.
		GameRun.Frames(10);
		AchieveContent achievement = DialogBuilder.Content<AchieveContent>();
		Assert.Equal(new[] { "ach_buy_bike", "Collector", "Buy a bike" }, new[] { achievement.Icon.spriteName, achievement.Caption.text, achievement.Text.text });
		GameRun.Frames(90);
		Assert.Null(DialogBuilder.ShownBox());

		screen.Show();
		Env.play.exclusions.RemoveExclusions<UI_ShortcutToLocalMap>();
		screen.ButtonBackToMap.OnClick();
		GameRun.Frames(60);
		// Tier two's marker opens its local map, whose chain markers are tapped after 60 frames.
		tap("event_map_t2");
		GameRun.Frames(60);
		tap("event_map_t2_expo");
		// With too few tricks equipped, GO shows EquipTrickContent, whose Text2 line is active
		// while Text3 stays inactive.
		screen.mapEventInfoPanel.ButtonGO.OnClick();
		Transform equip = DialogBuilder.ShownBox().transform.FindChild("CenterPoint/EquipTrickContent");
		Assert.True(equip.FindChild("Text2").gameObject.activeSelf);
		Assert.False(equip.FindChild("Text3").gameObject.activeSelf);
		// In this test, two frames run before a box's button is pressed and one frame after it,
		// before the box is checked as gone.
		GameRun.Frames(2);
		equip.FindChild("ButtonCancel").GetComponent<ButtonHelper>().OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());

		// After t1t2 is bought and equipped in Slot2, GO no longer asks for tricks and shows the
		// difficulty warning instead.
		Env.play.PurchaseTrickGrade(Env.play.reference.Get<TrickGradeRef>("t1t2_s1"), Purchase.InstantByHC);
		Env.play.EquipTrick(Env.play.reference.Get<TrickRef>("t1t2"), TrickSlot.Slot2);
		screen.mapEventInfoPanel.ButtonGO.OnClick();
		Transform warning = DialogBuilder.ShownBox().transform.FindChild("CenterPoint/DifficultyRaceContent");
		Assert.Equal("THIS MISSION WILL BE CHALLENGING", warning.FindChild("Caption").GetComponent<UILabel>().text);
		Assert.Equal("You should upgrade your trick first.", warning.FindChild("Text").GetComponent<UILabel>().text);
		GameRun.Frames(2);
		// Continue goes past the warning to the storyline and leaves no box.
		warning.FindChild("ButtonContinue").GetComponent<ButtonHelper>().OnClick();
		Assert.Same(GUIManager.Instance.StorylineScreen, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Null(DialogBuilder.ShownBox());

		// Back on the tier one bike, the tier two story chain is refused. Its OK is expected to
		// open the bike shop with gamma, the owned tier two bike, selected.
		Env.play.SelectVehicle(Env.play.info.GetOwnedVehicleState(alpha));
		screen.Show();
		GameRun.Frames(60);
		tap("event_map_t2_story");
		screen.mapEventInfoPanel.ButtonGO.OnClick();
		InvalideVehicleContent refusal = DialogBuilder.Content<InvalideVehicleContent>();
		Assert.Equal("You need to be riding an T2 bike to race this event. Please buy or equip an T2 bike to continue", refusal.TextLabel.text);
		GameRun.Frames(2);
		refusal.ButtonOk.OnClick();
		BikeShopScreen shop = DialogBuilder.Screen<BikeShopScreen>();
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Same(gamma, shop.GetSelectedVehicle());
		Assert.Null(DialogBuilder.ShownBox());
		DialogBuilder.NoErrors();
	}
}

/// <summary>
/// Pending notifications added to Env.play.state are expected to turn into message boxes as frames
/// run. Only one box is on the stack at a time, and the next one appears within ten frames of the
/// last being closed.
/// </summary>
public class NotificationDialogsTests
{
	[Fact]
	public void Pending_tapjoy_bonus_level_up_tier_unlocked_trick_advice_free_trick_and_trick_delivered_notifications_show_one_dialog_at_a_time_each_closed_by_its_button()
	{
		DialogBuilder.StartPastTutorial();
		// The RaceMapScreen, found among inactive objects too, gets a SelfCountdownLabel on its
		// ButtonPvPTimer object after Root has already woken the scene.
		DialogBuilder.Root(typeof(RaceMapScreen), typeof(SkillShopScreen), typeof(RaceMapController), typeof(RaceTypePanelController), typeof(Background2D), typeof(Background3D))
			.GetComponentsInChildren<RaceMapScreen>(true)[0].ButtonPvPTimer.gameObject.AddComponent<SelfCountdownLabel>();
		// Read before any notification is handled. The check after the first box is this value
		// plus the 15 of gain_HC.
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();
		// Six notifications, queued in the order in which their boxes are expected to show.
		Env.play.state.pendingNotifications.Add(new TapjoyConsumeNotification { gain_HC = 15 });
		Env.play.state.pendingNotifications.Add(new LevelUpNotification { newLevel = 12, reward_HC = 5 });
		// A new tier comes with the advice to equip as many tricks.
		Env.play.state.pendingNotifications.Add(new UnlockEventGroupNotification { unlockedEventGroup = "t2_group" });
		Env.play.state.pendingNotifications.Add(new AdviceNotification { advice = Advice.EquipTrick_After_New_Tier_Unlocked });
		Env.play.state.pendingNotifications.Add(new TrickUnlockedByRPNotification { unlockedTrickId = "t2t1" });
		Env.play.state.pendingNotifications.Add(new TrickGradeDeliveryNotification { deliveredTrickGrade = "t1t2_s2" });

		GameRun.Frames(10);
		// Only one box is stacked, although six notifications are waiting.
		Assert.Equal(1, UIMessages.GetMessageBoxesStackLength());
		TJConsumeContent tapjoy = DialogBuilder.Content<TJConsumeContent>();
		Assert.Equal("You have received TJ bonus 15.", tapjoy.ItemNameLabel.text);
		Assert.True(tapjoy.ItemMoneysImage.gameObject.activeSelf);
		// The 15 of gain_HC is already added while the box shows, before its OK is pressed.
		Assert.Equal(hardCurrency + 15, Env.play.info.GetHardCurrencyOwned());
		tapjoy.transform.FindChild("ButtonOk").GetComponent<ButtonHelper>().OnClick();

		GameRun.Frames(10);
		LevelUpContent levelUp = DialogBuilder.Content<LevelUpContent>();
		Assert.Equal("5", levelUp.RewardedHCLabel.text);
		// The new level's digits show as two sprites: level 12 gives "1" and "2".
		Assert.Equal(new[] { "1", "2" }, new[] { levelUp.LULevel.Sprite1.spriteName, levelUp.LULevel.Sprite2.spriteName });
		levelUp.CollectButton.OnClick();

		GameRun.Frames(10);
		NewTierUnlockedContent tier = DialogBuilder.Content<NewTierUnlockedContent>();
		// The box for t2_group names tier two as the new tier and tier one as the previous tier,
		// in the form UIUtils.GetTierName gives.
		Assert.Equal(UIUtils.GetTierName(2, true), tier.NewTierName.text);
		Assert.Equal(UIUtils.GetTierName(1, true), tier.PrevTierName.text);
		tier.CloseButton.OnClick();
		// Closing the tier box leaves the race map as the current screen.
		Assert.Same(GUIManager.Instance.RaceMapScreen, GUIManager.Instance.CurrentVisibleScreen);

		GameRun.Frames(10);
		NeedToUpgradeTricksContent advice = DialogBuilder.Content<NeedToUpgradeTricksContent>();
		// The label is expected to hold the advice's name with _TEXT appended, as it stands.
		Assert.Equal("EquipTrick_After_New_Tier_Unlocked_TEXT", advice.TextLabel.text);
		advice.ButtonCancel.OnClick();

		GameRun.Frames(10);
		UnlockedByRPContent trick = DialogBuilder.Content<UnlockedByRPContent>();
		TrickRef backflip = Env.play.reference.Get<TrickRef>("t2t1");
		// Compared with t2t1's own name and icon from the reference data.
		Assert.Equal(new[] { backflip.name, backflip.icon }, new[] { trick.ItemName.text, trick.ItemIcon.spriteName });
		trick.CollectButton.OnClick();

		GameRun.Frames(10);
		NotificationContent delivered = DialogBuilder.Content<NotificationContent>();
		// Four labels of the delivery box are checked in one array: the caption, the text and the
		// two buttons' captions. Button2, CLOSE, is the one pressed.
		Assert.Equal(new[] { "TRICK DELIVERED!", "YOUR TRICK Trick Superman DELIVERED!", "SHOW!", "CLOSE" },
			new[] { delivered.Caption.text, delivered.Text.text, delivered.Button1Text.text, delivered.Button2Text.text });
		delivered.Button2.OnClick();
		GameRun.Frames(1);
		// One frame after the last close no box is shown, so all six notifications have been used
		// up.
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Empty(DialogBuilder.Errors);
	}

	[Fact]
	public void A_mystery_box_drop_shows_its_card_until_use_collects_it_then_a_leaderboard_prize_shows_each_item_until_collected_and_leads_to_the_inventory()
	{
		DialogBuilder.StartPastTutorial();
		// The scene comes from ScreenBuilder.Menu, and its screens are read back later through
		// ScreenBuilder.Screen.
		GameObject menu = ScreenBuilder.Menu();
		VehicleSocketItemRef torque = Env.play.reference.Get<VehicleSocketItemRef>("vs_torque_s");
		// Read before the notifications, so the leaderboard prize can be checked as a difference
		// of 50.
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();
		Env.play.state.pendingNotifications.Add(new MysteryBoxDropNotification { mysteryBox = "mb_b_sc", droppedItem = "pi_mb_bike_socket" });
		Env.play.state.pendingNotifications.Add(new LeaderboardCompleteNotification { leaderboard = "lb_weekly", leaderboardRank = 1 });

		GameRun.Frames(10);
		Assert.Equal(1, UIMessages.GetMessageBoxesStackLength());
		PrizeContent drop = DialogBuilder.Content<PrizeContent>();
		// The notification names pi_mb_bike_socket as the dropped item, and the test expects its
		// card to show vs_torque_s's name.
		Assert.Equal(torque.name, drop.ItemCardOffset.GetComponentInChildren<PVPItemCard>().CardInventoryItem.LabelCaption.text);
		Assert.DoesNotContain(torque, Env.play.info.GetInventory());
		// The torque part is absent from the inventory until Use is clicked. The click also
		// removes the drop notification from the pending list.
		ScreenBuilder.Click(drop.ButtonUse);
		Assert.Contains(torque, Env.play.info.GetInventory());
		Assert.Empty(Env.play.info.GetPendingNotifications<MysteryBoxDropNotification>());

		GameRun.Frames(10);
		PrizesContent prizes = DialogBuilder.Content<PrizesContent>();
		// The 50 for rank one of lb_weekly is already added when the prizes box shows, before any
		// Collect click.
		Assert.Equal(hardCurrency + 50, Env.play.info.GetHardCurrencyOwned());
		Assert.Equal("LEADERBOARDS IS OVER", prizes.Caption.text);
		List<string> shown = new List<string>();
		// Two rounds of: wait ten frames, record the item shown, click Collect. The recorded names
		// must be the two prizes in order.
		for (int i = 0; i < 2; i++)
		{
			GameRun.Frames(10);
			shown.Add(prizes.ItemName.text);
			ScreenBuilder.Click(prizes.CollectButton);
		}
		GameRun.Frames(10);
		Assert.Equal(new[] { "50 Gold", "10 Token" }, shown);
		Assert.Null(DialogBuilder.ShownBox());
		// After the last Collect, the box closes and PVPConsumablesScreen becomes the current
		// screen.
		Assert.Same(ScreenBuilder.Screen<PVPConsumablesScreen>(menu), GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void Six_races_lost_in_a_row_bring_the_mechanics_advice_whose_yes_opens_the_mechanic()
	{
		DialogBuilder.StartPastTutorial();
		StaticEventRef evt = Env.play.reference.Get<StaticEventRef>("t1_story_m1");
		// Six runs of the same event, each started and then finished with the opponent as the
		// winner, build the losing streak before any scene exists.
		for (int i = 0; i < 6; i++)
		{
			Env.play.StartEvent(evt);
			Env.play.FinishEvent(evt, new EventSummary { winLose = WinLose.Lose, eventResults = new Analytics.EventResults
			{
				playerResult = new Analytics.EventResults.PilotResult { attemptValues = new List<float>() },
				opponentResult = new Analytics.EventResults.PilotResult { won = true, attemptValues = new List<float>() }
			} });
		}
		// The safe house scene is built only after the six losses, and ten frames later the
		// question is expected to show.
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(Background2D), typeof(Background3D));

		GameRun.Frames(10);
		MechanicQuestionDialog question = DialogBuilder.Content<MechanicQuestionDialog>();
		// The UI_HandleRecommendationAccept exclusion is present while the question shows, and
		// gone once Yes has opened the MechanicScreen.
		Assert.True(Env.play.exclusions.Has<UI_HandleRecommendationAccept>());
		question.YesButton.OnClick();
		GameRun.Frames(1);
		MechanicScreen mechanic = DialogBuilder.Content<MechanicScreen>();
		Assert.NotNull(mechanic);
		Assert.False(Env.play.exclusions.Has<UI_HandleRecommendationAccept>());
		DialogBuilder.ShownBox().GetCloseButton().OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());
		// Written with == rather than Assert.Null, so that UnityEngine.Object's equality operator
		// decides. In Unity that operator counts a destroyed object as null, while Assert.Null
		// checks only the reference.
		Assert.True(mechanic == null);
		DialogBuilder.NoErrors();
	}
}

public class RateMeTests
{
	/// <summary>
	/// Finds a button of the shown box by object name. If no box shows, the null from ShownBox
	/// makes this throw; an unknown name gives null.
	/// </summary>
	static ButtonHelper RateMeButton(string name)
	{
		foreach (ButtonHelper button in DialogBuilder.ShownBox().GetComponentsInChildren<ButtonHelper>())
			if (button.name == name) return button;
		return null;
	}

	[Fact]
	public void Rate_me_asks_once_at_a_time_on_each_win_streak_until_the_player_rates_and_then_never_again()
	{
		DialogBuilder.StartPastTutorial();
		DialogBuilder.Root();

		// What a win streak's notification calls.
		RateMeContent.TryToShowOnWinStreak();
		// The second call in a row still leaves a single box on the stack.
		RateMeContent.TryToShowOnWinStreak();
		Assert.Equal(1, UIMessages.GetMessageBoxesStackLength());
		RateMeButton("ButtonLater").OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());

		// After Later, the next call shows the box again.
		RateMeContent.TryToShowOnWinStreak();
		RateMeButton("ButtonRateNow").OnClick();
		GameRun.Frames(1);
		// Rate now records the game's URL as the last one Application opened.
		Assert.Equal(AJavaTools.Internet.GetGameURL(), Application.OpenedUrls[Application.OpenedUrls.Count - 1]);

		// Once the player has rated, a further call shows nothing.
		RateMeContent.TryToShowOnWinStreak();
		Assert.Null(DialogBuilder.ShownBox());
		DialogBuilder.NoErrors();
	}
}

public class SafeHouseTests
{
	[Fact]
	public void The_safe_house_opens_first_and_its_buttons_lead_to_the_garage_settings_and_its_credits_and_pvp_leaderboards_unless_pvp_is_throttled_and_signed_out_achievements_ask_to_sign_in()
	{
		DialogBuilder.StartPastTutorial();
		// Scene gives SafeHouseScreen its ButtonLeaderboards as a UIBottomButton, so the cast
		// below holds.
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(GarageScreen), typeof(SettingsScreen), typeof(PVPLeaderboardsScreen),
			typeof(PVPMyPrizesScreen), typeof(Background2D), typeof(Background3D));
		SafeHouseScreen screen = DialogBuilder.Screen<SafeHouseScreen>();
		GameRun.Frames(2);
		Assert.Same(screen, GUIManager.Instance.CurrentVisibleScreen);
		// The leaderboards button is expected to start unlocked.
		Assert.False(((UIBottomButton)screen.ButtonLeaderboards).Locked);

		// Signed out, achievements ask to sign in, in a box whose button closes it.
		screen.ButtonAchievements.OnClick();
		MessageBox box = DialogBuilder.ShownBox();
		Assert.Equal("Please login to Game Center to access Achievements", box._text.text);
		GameRun.Frames(2);
		// The sign-in box's only button is found by its path under the box.
		box.transform.FindChild("ButtonsOffset/OneButton/Button1").GetComponent<Button>().OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());

		// With Env.pvpLockedByThrottle set, the leaderboards button keeps the safe house current
		// and stacks one box. The flag is reset before the next press.
		Env.pvpLockedByThrottle = true;
		screen.ButtonLeaderboards.OnClick();
		Assert.Same(screen, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Equal(1, UIMessages.GetMessageBoxesStackLength());
		DialogBuilder.ShownBox().Close();
		Env.pvpLockedByThrottle = false;
		screen.ButtonLeaderboards.OnClick();
		Assert.Same(GUIManager.Instance.PVPLeaderboardsScreen, GUIManager.Instance.CurrentVisibleScreen);
		// GoToBackwardScreen returns from the leaderboards to the safe house they were opened
		// from.
		GUIManager.Instance.GoToBackwardScreen();
		Assert.Same(screen, GUIManager.Instance.CurrentVisibleScreen);

		screen.ButtonOptions.OnClick();
		Assert.Same(GUIManager.Instance.SettingsScreen, GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.Screen<SettingsScreen>().settingsPlate.ButtonCredits.OnClick();
		GameRun.Frames(2);
		MemoContent credits = DialogBuilder.Content<MemoContent>();
		// The credits box is expected to show the strings CreditsCaption, CreditsText and Ok as
		// they stand.
		Assert.Equal(new[] { "CreditsCaption", "CreditsText", "Ok" }, new[] { credits.CaptionLabel.text, credits.TextLabel.text, credits.ButtonCaptionLabel.text });
		credits.ButtonOk.OnClick();
		GameRun.Frames(1);
		// Uses == for the same reason as the mechanic test. credits was non-null before OK, so
		// only UnityEngine.Object's operator can make it compare as null now.
		Assert.True(credits == null);
		// Back from the settings to the safe house, whose ButtonNext then opens the garage.
		GUIManager.Instance.GoToBackwardScreen();
		screen.ButtonNext.OnClick();
		Assert.Same(GUIManager.Instance.GarageScreen, GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}
}

public class LeaderboardsScreenTests
{
	[Fact]
	public void The_leaderboards_screen_syncs_the_weekly_board_and_says_when_its_entries_cannot_be_loaded()
	{
		DialogBuilder.StartPastTutorial();
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(LeaderboardsScreen), typeof(PVPMyPrizesScreen), typeof(Background2D), typeof(Background3D));
		GameRun.Frames(2);
		LeaderboardsScreen screen = DialogBuilder.Screen<LeaderboardsScreen>();

		// Showing the screen stacks a TimeBlockContent box at once. Within 100 frames the weekly
		// board is synced, that box is gone, and the load-failure box shows instead.
		screen.Show();
		Assert.NotNull(DialogBuilder.Content<TimeBlockContent>());
		GameRun.Frames(100);
		Assert.NotNull(Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week));
		Assert.Null(DialogBuilder.Content<TimeBlockContent>());
		Assert.Contains("Unable to Load Leaderboards", DialogBuilder.ShownBox()._text.text);
		// With no entries loaded, the scroll point sprite stays hidden.
		Assert.False(screen.ScrollPointSprite.gameObject.activeSelf);
		// The failure box is closed with the first ButtonHelper under its CenterPoint.
		DialogBuilder.ShownBox().transform.FindChild("CenterPoint").GetComponentsInChildren<ButtonHelper>()[0].OnClick();
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());

		// ButtonPrizes opens PVPPrizesScreen. After the leaderboards are shown again, one step
		// back leads to the safe house, not to the prizes screen.
		screen.ButtonPrizes.OnClick();
		Assert.Same(GUIManager.Instance.PVPPrizesScreen, GUIManager.Instance.CurrentVisibleScreen);
		screen.Show();
		GUIManager.Instance.GoToBackwardScreen();
		Assert.Same(GUIManager.Instance.SafeHouseScreen, GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}
}

public class MatchMakingScreenTests
{
	[Fact]
	public void The_matchmaking_screen_clears_the_3d_background_and_its_back_leads_to_the_garage_wherever_it_was_opened_from()
	{
		DialogBuilder.StartPastTutorial();
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(GarageScreen), typeof(MatchMakingScreen), typeof(Background2D), typeof(Background3D));
		GameRun.Frames(2);
		// The background is set to its Garage type before the matchmaking screen shows.
		Background3D background = GUIManager.Instance.Background3D;
		background.SetBackgroundType(Background3D.BackType.Garage);

		// Showing matchmaking turns the background camera off. Going back turns it on again and
		// leads to the garage, although the safe house was the screen before.
		GUIManager.Instance.MatchMakingScreen.Show();
		Assert.False(background.BackgroundCamera.enabled);
		GUIManager.Instance.GoToBackwardScreen();
		Assert.Same(GUIManager.Instance.GarageScreen, GUIManager.Instance.CurrentVisibleScreen);
		Assert.True(background.BackgroundCamera.enabled);
		DialogBuilder.NoErrors();
	}
}

public class StorylineTests
{
	[Fact]
	public void Before_a_story_race_the_storyline_plays_its_dialogue_line_by_line_on_skip_then_starts_the_event_and_loads_its_track()
	{
		DialogBuilder.StartPastTutorial();
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(StorylineScreen), typeof(Background2D), typeof(Background3D));
		GameRun.Frames(2);
		// The current event and the story type are both set before the storyline shows.
		// TypeOfStory is static, so it stays set after this test.
		StaticEventRef evt = Env.play.reference.Get<StaticEventRef>("t1_story_m2");
		Env.play.currentEvent = new EventProfile { evt = evt };
		StorylineScreen.TypeOfStory = StorylineDialogueWrapper.StoryType.PreRace;
		StorylineSpeechPresentationScr speech = DialogBuilder.Screen<StorylineScreen>().SpeechPresentationScr;
		// The energy held before the story, which the cost is checked against after the dialogue.
		int energy = Env.play.info.GetResources().pveEnergy;

		GUIManager.Instance.StorylineScreen.Show();
		List<string> lines = new List<string>();
		// Three lines, each given 30 frames to appear, read as its left and right text joined by a
		// bar, then skipped. A line spoken by one side leaves the other side empty, as in "|Not
		// bad for a rookie".
		for (int i = 0; i < 3; i++)
		{
			GameRun.Frames(30);
			lines.Add(speech.SpeechTextLeft.text + "|" + speech.SpeechTextRight.text);
			speech.ButtonSkip.OnClick();
		}
		DialogBuilder.NoErrors();
		Assert.Equal(new[] { "Welcome to the dirt track|", "|Not bad for a rookie", "Told you I could ride|" }, lines);
		Assert.Equal(new[] { "Ace", "Boss One" }, new[] { speech.LeftPersNameLabel.text, speech.RightPersNameLabel.text });
		// No energy is spent while the dialogue runs.
		Assert.Equal(energy, Env.play.info.GetResources().pveEnergy);

		GameRun.Frames(30);
		// 30 frames after the last skip, the event has started and spent its energy: the count is
		// the one before, minus the event's pveEnergy cost.
		Assert.Equal(energy - Env.play.info.GetResourcesRequiredToStartEvent(evt).pveEnergy, Env.play.info.GetResources().pveEnergy);
		GameRun.Frames(300);
		// After 300 more frames the loaded level is named after the event track's trackPrefab.
		Assert.Equal(evt.track.trackPrefab, Application.loadedLevelName);
		DialogBuilder.NoErrors();
	}
}

public class PostRaceTests
{
	/// <summary>
	/// The current event as the race sets it up (RaceSupervisor): both bikes and their build profiles, the AI's rules.
	/// </summary>
	static StaticEventRef RaceRun(string eventId)
	{
		// Starts the event, which spends its cost, and fills Env.play.currentEvent with both
		// vehicles and build profiles. The opponent's state is a fresh PlayRules from the default
		// unsynced server profile.
		StaticEventRef evt = Env.play.reference.Get<StaticEventRef>(eventId);
		Env.play.currentEvent = new EventProfile { evt = evt };
		Env.play.StartEvent(evt);
		PlayRules opponent = new PlayRules(Env.play.reference, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced());
		Env.play.currentEvent.usedPlayerVehicle = Env.play.info.GetSelectedVehicle();
		Env.play.currentEvent.usedOpponentVehicle = opponent.GetDefaultVehicleState(evt.aiVehicle);
		Env.play.currentEvent.pve_opponentState = opponent;
		Env.play.currentEvent.playerVBP = new VehicleBuildProfile { context = VehicleBuildProfile.Context.Race,
			vehicleType = Env.play.currentEvent.usedPlayerVehicle.vehicle.vehType, vehicleModelId = Env.play.currentEvent.usedPlayerVehicle.vehicle.model };
		Env.play.currentEvent.opponentVBP = new VehicleBuildProfile { context = VehicleBuildProfile.Context.Race, vehicleType = evt.aiVehicle.vehType, vehicleModelId = evt.aiVehicle.model };
		// These results always mark the player as the winner, so every race prepared here is a
		// win.
		Env.play.currentEventResults = new Analytics.EventResults()
		{
			playerResult = new Analytics.EventResults.PilotResult() { won = true, attemptValues = new List<float>() },
			opponentResult = new Analytics.EventResults.PilotResult() { won = false, attemptValues = new List<float>() }
		};
		return evt;
	}

	[Fact]
	public void The_post_race_scene_reports_a_won_race_shows_both_riders_and_the_rewards_and_next_goes_to_the_menus_storyline_where_its_ad_placements_and_the_rate_me_come_up()
	{
		DialogBuilder.StartPastTutorial();
		// The requests are cleared first, so the list checked later starts from this point.
		AAds.PlayHaven.ClearRequests();
		// The menus, which the boot loads after the start, ask the launch placement; the race's level replaces them.
		Assert.Equal("GUI", Application.loadedLevelName);
		GameObject menus = DialogBuilder.Root(typeof(SafeHouseScreen), typeof(Background2D), typeof(Background3D));
		GameRun.Frames(90);
		Object.DestroyImmediate(menus);
		// 90 frames of the menus asked only for the launch placement.
		Assert.Equal(new[] { "game_launch" }, AAds.PlayHaven.Requests);
		// Errors so far are checked now, because each later Root call clears them.
		DialogBuilder.NoErrors();
		// The story's fourth race, the first three won before.
		foreach (string id in new[] { "t1_story_m1", "t1_story_m2", "t1_story_m3" })
			Env.play.FinishEvent(RaceRun(id), new EventSummary { winLose = WinLose.Win, eventResults = Env.play.currentEventResults });
		// The first three story races were finished above as wins, each with the won results
		// RaceRun set. The fourth is set up here but not finished.
		StaticEventRef evt = RaceRun("t1_story_m4");
		// Read after the fourth race started, but before anything finishes it.
		int sc = Env.play.info.GetSoftCurrencyOwned();
		// ResultData is the static the post-gameplay scene reads. It is cleared and filled before
		// RaceLevel.BuildPostGameplay builds that scene.
		PostGameplayManager.ResultData = GameplayResultData.CreateClear();
		PostGameplayManager.ResultData.playerWin = true;
		PostGameplayManager.ResultData.CurrencyData = new GameplayPVEResult
		{
			WinLose = new GameplayResultCurrencyLine { CurrencyType = GameplayResultData.CurrencyType.SoftCurrency, Value = 250 },
			TotalSCCurrencyValue = 250, TotalHCCurrencyValue = 2
		};
		PostGameplayManager manager = RaceLevel.BuildPostGameplay();
		PostGameplayScreen screen = manager.PGScreen;
		ResultLine line = screen.InfoPanel.Lines[0];
		GameRun.Frames(2);

		DialogBuilder.NoErrors();
		// No FinishEvent call is made for the fourth race in this test, so the chain's completion
		// and the rewards checked next have to come from the post-gameplay scene and its two
		// frames.
		Assert.True(Env.play.info.IsEventChainComplete(evt.parentEvtChain));
		// Owned soft currency grows by the event's reward_winSC plus its chain's reward_baseSC,
		// the chain being complete. The 250 in ResultData is expected only on the result labels.
		Assert.Equal(sc + evt.reward_winSC + evt.parentEvtChain.reward_baseSC, Env.play.info.GetSoftCurrencyOwned());
		Assert.Equal(Env.play.info.GetNickname(), screen.VSInfoPanel.PlayerNameLabel.text);
		Assert.Equal(Env.play.reference.Get<OpponentRef>(evt.aiOpponentId).opponent_name_Localized, screen.VSInfoPanel.OpponentNameLabel.text);
		Assert.Equal(evt.aiVehicle.name, screen.VSInfoPanel.OpponentCarLabel.text);
		// Both bikes stand at their places, the player's playing its win (WinLeftA, 3), the opponent's its loss (Lose, 5).
		int winLose = Animator.StringToHash("win_lose");
		Assert.Equal(3, manager.BikesAnimation.playerBikeSpawnPos.GetComponentInChildren<Animator>().GetInteger(winLose));
		Assert.Equal(5, manager.BikesAnimation.opponentBikeSpawnPos.GetComponentInChildren<Animator>().GetInteger(winLose));
		Assert.True(manager.BikesAnimation.playerWinParticles.activeSelf);
		// The top plate over the results shows the player's money and energy; its energy button opens both refills.
		GUIMainTopPlate top = UIManager.Camera.GetComponentInChildren<GUIMainTopPlate>();
		Assert.Equal(UIUtils.AddCommasToCountStr(Env.play.info.GetSoftCurrencyOwned().ToString()), top.SoftCurrencyMoneyCounter.CountLabel.text);
		Assert.Equal(Env.play.info.GetResources().pveEnergy.ToString(), top.EnergyBarLabelPVE.text);
		// The energy button stacks one box holding both EnergyScreenPVE and EnergyScreenPVP, and
		// that box's close button closes it.
		top.EnergyButton.OnClick();
		GameRun.Frames(1);
		Assert.Equal(Env.play.info.GetResources().pveEnergy.ToString(), DialogBuilder.Content<EnergyScreenPVE>().EnergyCount.text);
		Assert.NotNull(DialogBuilder.Content<EnergyScreenPVP>());
		DialogBuilder.ShownBox().GetCloseButton().OnClick();
		Assert.Null(DialogBuilder.ShownBox());
		// OnPress sent to the full-screen collider is expected to finish the results' count. Five
		// frames later the lines and totals show their final values and the collider is disabled.
		screen.FullScreenCollider.gameObject.SendMessage("OnPress", true);
		GameRun.Frames(5);
		Assert.Equal(new[] { "RACE:", "250" }, new[] { line.NameLabels[0].text, line.ValueLabels[0].text });
		TotalLine total = screen.InfoPanel.Totals[0];
		Assert.Equal(new[] { "250", "2" }, new[] { total.Line1.ValueLabel.text, total.Line2.ValueLabel.text });
		Assert.False(screen.FullScreenCollider.enabled);

		// Next is expected to load the GUI level and set the story type to PostRaceWin for the
		// menus.
		screen.NextButton.OnClick();
		Assert.Equal("GUI", Application.loadedLevelName);
		Assert.Equal(StorylineDialogueWrapper.StoryType.PostRaceWin, StorylineScreen.TypeOfStory);
		// The menus' level opens on the storyline.
		DialogBuilder.Root(typeof(SafeHouseScreen), typeof(StorylineScreen), typeof(Background2D), typeof(Background3D));
		GameRun.Frames(2);
		Assert.Same(GUIManager.Instance.StorylineScreen, GUIManager.Instance.CurrentVisibleScreen);
		// Back in the menus, the rate-me asks and the placements that the races' ends wanted are asked, the launch placement not again.
		DialogBuilder.ShownBox().transform.FindChild("CenterPoint/RateMeContent/ButtonLater").GetComponent<ButtonHelper>().OnClick();
		GameRun.Frames(3);
		Assert.Null(DialogBuilder.ShownBox());
		// game_launch appears only once, followed in order by story_win_1 to story_win_4 and
		// tier_2.
		Assert.Equal(new[] { "game_launch", "story_win_1", "story_win_2", "story_win_3", "story_win_4", "tier_2" }, AAds.PlayHaven.Requests);
		DialogBuilder.NoErrors();
	}
}

public class OffersTests
{
	/// <summary>
	/// The CenterPoint of the shown box; this throws if no box shows.
	/// </summary>
	static Transform Box()
	{
		return DialogBuilder.ShownBox().transform.FindChild("CenterPoint");
	}

	[Fact]
	public void A_lost_boss_race_offers_its_bike_in_the_garage_until_left_the_shop_shows_its_patch_sale_and_the_first_time_buyer_offer_counts_down_until_withdrawn()
	{
		DialogBuilder.StartPastTutorial();
		// The boss race lost, as the race ends it; its one-time offer comes up in the garage the story leads to.
		StaticEventRef boss = Env.play.reference.Get<StaticEventRef>("t1_story_m2");
		Env.play.currentEvent = new EventProfile { evt = boss };
		Env.play.StartEvent(boss);
		Env.play.FinishEvent(boss, new EventSummary { winLose = WinLose.Lose, eventResults = new Analytics.EventResults
		{
			playerResult = new Analytics.EventResults.PilotResult { attemptValues = new List<float>() },
			opponentResult = new Analytics.EventResults.PilotResult { won = true, attemptValues = new List<float>() }
		} });
		VehicleRef bike = Env.play.reference.Get<VehicleRef>("t1b2");
		// Set before ScreenBuilder.Menu builds the scene; the offer box is then expected over the
		// garage.
		GUIManager.SetDefaultScreen(GUIManager.GUIScreenType.Garage);
		GameObject menu = ScreenBuilder.Menu();
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		BikeShopScreen shop = ScreenBuilder.Screen<BikeShopScreen>(menu);

		OneTimeOfferContent offer = Box().GetComponentInChildren<OneTimeOfferContent>();
		// The offer box carries a 33% OFF badge and names the bike t1b2.
		Assert.Equal("33% OFF", offer.RedBadgeText.text);
		Assert.Contains(bike.name, offer.OfferText.text);
		ScreenBuilder.Click(offer.ButtonShowMe);
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		GameRun.Frames(10);
		// The shop list is expected to hold one element, the offered bike, with its sale shown
		// both on the element's badge and on the buy plate's timer badge.
		BikeShopScreenElement element = Assert.Single(shop.ScrollList.GetComponentsInChildren<BikeShopScreenElement>());
		Assert.Same(bike, element.GetVehicle());
		Assert.Equal("Bike Beta Sale", element.saleBadge.Label.text);
		Assert.True(element.saleBadge.Label.gameObject.activeSelf);
		Assert.True(shop.buyDeliveryPlate.saleTimerBadge.RootObj.activeSelf);
		Assert.Equal("Bike Beta Sale", shop.buyDeliveryPlate.saleTimerBadge.SaleTextLabel.text);

		// Back asks once more; leaving gives the offer up for good.
		ScreenBuilder.Click(GUIManager.Instance.MainTopPlate.BackButton);
		// Back from the shop brings the offer up again, now without its ShowMe button. Leave
		// returns to the garage and moves the offer into closedOffers as offer_lost_t1_boss.
		offer = Box().GetComponentInChildren<OneTimeOfferContent>();
		Assert.False(offer.ButtonShowMe.gameObject.activeSelf);
		ScreenBuilder.Click(offer.ButtonLeave);
		Assert.Same(garage, GUIManager.Instance.CurrentVisibleScreen);
		Assert.Null(Env.play.info.GetActiveOneTimeOffer());
		Assert.Contains(Env.play.state.closedOffers, o => o.id == "offer_lost_t1_boss");

		// The first-time buyer's offer: the garage's plate counts down and opens its message.
		FTBOffer_Garage plate = ((GameObject)Object.Instantiate(ScreenBuilder.Prefab(typeof(FTBOffer_Garage)))).GetComponent<FTBOffer_Garage>();
		plate.transform.parent = garage.offersPlatesController.transform;
		garage.offersPlatesController.OffersPlates.Add(plate);
		GameRun.Frames(10);
		Assert.Equal(bike.icon, plate.BikeIcon.spriteName);
		Assert.StartsWith("Beginner's sale ends in: ", plate.OfferText1Label.text);
		// Clicking the plate opens FTBMessageContent, whose description names the bike and whose
		// timer label counts down.
		ScreenBuilder.Click(plate.ownButton);
		FTBMessageContent message = Box().GetComponentInChildren<FTBMessageContent>();
		GameRun.Frames(1);
		Assert.Contains(bike.name, message.DescriptionLabel.text);
		Assert.StartsWith("ENDS IN: ", message.TimerLabel.text);
		Assert.True(message.ButtonGoBank.gameObject.activeSelf);

		// Once the offer is off, its message closes itself and the plate goes.
		Env.play.exclusions.AddExclusion(new Game_FTBODisable());
		// After the Game_FTBODisable exclusion is added, ten frames are expected to close the
		// message and hide the plate.
		GameRun.Frames(10);
		Assert.Null(DialogBuilder.ShownBox());
		Assert.False(plate.gameObject.activeSelf);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_garages_season_plate_opens_the_seasons_prizes_by_their_keys_whose_play_leads_to_pvp()
	{
		DialogBuilder.StartPastTutorial();
		GUIManager.SetDefaultScreen(GUIManager.GUIScreenType.Garage);
		GameObject menu = ScreenBuilder.Menu();
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		// Made and registered in the same way as the plate in the offers test.
		TokensInGarage plate = ((GameObject)Object.Instantiate(ScreenBuilder.Prefab(typeof(TokensInGarage)))).GetComponent<TokensInGarage>();
		plate.transform.parent = garage.offersPlatesController.transform;
		garage.offersPlatesController.OffersPlates.Add(plate);
		GameRun.Frames(10);
		// The plate asks for 60 keys.
		Assert.Equal("Collect 60 Keys", plate.OfferText1Label.text);

		ScreenBuilder.Click(plate.ownButton);
		TokenMessageContent prizes = Box().GetComponentInChildren<TokenMessageContent>();
		VehicleRef bike = Env.play.reference.Get<VehicleRef>("t2b2");
		Assert.Equal(new[] { bike.name, bike.icon, "100+", "+5 RP" }, new[] { prizes.MainPrize.MainPrizeName.text, prizes.MainPrize.BikeIcon.spriteName, prizes.MainPrize.TokensPriceLabel.text, prizes.BonusRPLabel.text });
		// Each second prize shows a key range written high end first: 29-10, then 59-30, then
		// 99-60, with 100+ for the main prize.
		Assert.Equal(new[] { "29-10", "59-30", "99-60" }, new[] { prizes.SecondPrize1.TokensPriceLabel.text, prizes.SecondPrize2.TokensPriceLabel.text, prizes.SecondPrize3.TokensPriceLabel.text });
		Assert.Equal(new[] { "500", "20", "50" }, new[] { prizes.SecondPrize1.MoneysCount.text, prizes.SecondPrize2.MoneysCount.text, prizes.SecondPrize3.MoneysCount.text });
		// Play closes the box and shows PVPMainScreen.
		ScreenBuilder.Click(prizes.ButtonPlayPVP);

		Assert.Null(DialogBuilder.ShownBox());
		Assert.Same(ScreenBuilder.Screen<PVPMainScreen>(menu), GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}
}
