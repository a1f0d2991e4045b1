/*
 * Drives the menu that ScreenBuilder.Menu builds, using only ScreenBuilder.Click and
 * ScreenBuilder.Tap, and checks both the game state behind Env.play and the widgets the screens
 * fill in. Each fact first sets its player state, either with DialogBuilder.StartPastTutorial or
 * with GameRun.Start on a new data folder, and only then builds the menu, because Menu wakes every
 * screen and runs two frames. Screens are fetched from the menu root before any navigation.
 * Dialogs are fetched from UIManager's object or through DialogBuilder. Card is shared by both
 * classes, and PvpTutorialTests walks the PvP tutorial's states through its Ok and Race helpers.
 * Race rebuilds the menu, so callers carry the root it returns.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;
using Xunit;

/// <summary>
/// Click and Tap each run one frame before sending OnClick, or the OnPress true/false pair, so
/// whatever the previous press set up has had a frame to apply before the next press lands.
/// </summary>
public class ScreensTests
{
	[Fact]
	public void The_bike_shop_opened_from_the_garage_shows_the_seasons_prize_quad_and_buys_and_selects_a_bike()
	{
		// The state comes before the menu because Menu runs the frames in which the screens start.
		DialogBuilder.StartPastTutorial();
		GameObject menu = ScreenBuilder.Menu();
		// Screen searches inactive children too, so hidden screens can be held now and compared
		// later. It returns the first match and throws IndexOutOfRangeException when the type is
		// absent.
		BikeShopScreen shop = ScreenBuilder.Screen<BikeShopScreen>(menu);
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonNext);

		ScreenBuilder.Click(garage.buttonShop);
		// Assert.Same compares identity, so this passes only if GUIManager shows the very shop
		// instance built in this menu.
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		VehicleRef quad = Env.play.reference.Get<VehicleRef>("t2b2"), bike = Env.play.reference.Get<VehicleRef>("t1b1");
		// GetComponentsInChildren without true returns only active elements, so only listed bikes
		// can be tapped. If none matches, nothing is tapped and the asserts below fail.
		foreach (BikeShopScreenElement element in shop.ScrollList.GetComponentsInChildren<BikeShopScreenElement>())
			if (element.GetVehicle() == quad) ScreenBuilder.Tap(element.gameObject);
		// One frame lets the tap's preview model appear under Background3D.
		GameRun.Frames(1);
		// Unity names an instantiated copy with a "(Clone)" suffix, so this checks that a prefab
		// copy is now the first model child. GetChild(0) throws when there are no models.
		Assert.Equal("QuadBikePhysAndAnimBase(Clone)", GUIManager.Instance.Background3D.ModelsParent.GetChild(0).name);
		Assert.Equal(Env.play.info.GetOngoingSeasonMainPrize().tokensRequired.ToString(), shop.buyDeliveryPlate.TokenPrizePriceLabel.text);
		// Errors are checked mid-run so that an exception logged by the quad preview fails here,
		// nearer its cause.
		DialogBuilder.NoErrors();
		foreach (BikeShopScreenElement element in shop.ScrollList.GetComponentsInChildren<BikeShopScreenElement>())
			if (element.GetVehicle() == bike) ScreenBuilder.Tap(element.gameObject);
		Assert.Same(bike, shop.GetSelectedVehicle());
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();
		// Clearing first means the Contains below sees only sounds requested by this purchase.
		SRSoundManager.smInstance.ClearPlayRequests();
		ScreenBuilder.Click(shop.buyDeliveryPlate.BuyBySoftCurrencyButton);
		// The confirmation box is searched from UIManager's object rather than from the menu
		// variable.
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		GameRun.Frames(1);

		// The purchase must take exactly the bike's price. For example, 5000 owned and a price of
		// 1500 must leave 3500.
		Assert.Equal(softCurrency - bike.get_price_SC(), Env.play.info.GetSoftCurrencyOwned());
		Assert.Contains(SRSoundManager.smInstance.PlayRequests, r => r.EffectName == "menu_spend_sc");
		Assert.Same(bike, Env.play.info.GetSelectedVehicle().vehicle);
		// A completed purchase leaves the shop and returns to the garage.
		Assert.Same(garage, GUIManager.Instance.CurrentVisibleScreen);
	}

	[Fact]
	public void The_settings_switches_turn_music_off_and_keep_it_off_in_the_next_start()
	{
		// The same folder is started again below, so the second start reads whatever the first one
		// saved.
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		GameObject menu = ScreenBuilder.Menu();
		SettingsScreen settings = ScreenBuilder.Screen<SettingsScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonOptions);

		// The music switch is pressed through its touch listener; one frame then passes before the
		// restart.
		ScreenBuilder.Click(settings.settingsPlate.MusicSwitcher.TouchListener);
		GameRun.Frames(1);
		GameRun.Start(folder);
		// A fresh menu replaces the old one, and the settings screen is fetched again from the new
		// root.
		menu = ScreenBuilder.Menu();
		settings = ScreenBuilder.Screen<SettingsScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonOptions);

		// Music must come back muted and its switch on Left, while the untouched sound switch
		// stays on Right.
		Assert.Equal(0f, SRSoundManager.smInstance.VolumeMusic);
		Assert.Equal(UIBoolSwitcher.SwitcherState.Left, settings.settingsPlate.MusicSwitcher.CurrentState);
		Assert.Equal(UIBoolSwitcher.SwitcherState.Right, settings.settingsPlate.SoundSwitcher.CurrentState);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_change_name_dialog_refuses_an_empty_name_and_takes_a_valid_one()
	{
		GameRun.Start(GameRun.NewDataFolder());
		GameObject menu = ScreenBuilder.Menu();
		string nickname = Env.play.info.GetNickname();
		// The change-name dialog is opened directly rather than through a screen, then its content
		// is found from the menu root.
		UIMessages.CreateChangeNameMessageBox();
		ChangeNameContent content = ScreenBuilder.Screen<ChangeNameContent>(menu);

		// An empty name is typed before OK, so the dialog must show its error and keep the old
		// nickname.
		TouchScreenKeyboard.Shown.text = "";
		ScreenBuilder.Click(content.ButtonOk);
		Assert.True(content.ErrorObj.activeSelf);
		Assert.Equal(nickname, Env.play.info.GetNickname());

		// The error is dismissed before a valid name is typed and OK is pressed again.
		ScreenBuilder.Click(content.ErrorButtonOk);
		TouchScreenKeyboard.Shown.text = "Rider42";
		ScreenBuilder.Click(content.ButtonOk);
		// Ten frames let the dialog close after accepting the name.
		GameRun.Frames(10);
		Assert.Equal("Rider42", Env.play.info.GetNickname());
		// Unity's == makes a destroyed component equal null, so this checks that the dialog was
		// destroyed.
		Assert.True(content == null);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_upgrades_screen_buys_and_fits_a_part_and_the_mechanic_sells_a_boost()
	{
		// The bike is bought and selected through Env.play before the menu exists, not through any
		// screen.
		DialogBuilder.StartPastTutorial();
		VehicleRef alpha = Env.play.reference.Get<VehicleRef>("t1b1");
		Env.play.PurchaseVehicle(alpha, Purchase.DurableBySC);
		Env.play.SelectVehicle(Env.play.info.GetOwnedVehicleState(alpha));
		GameObject menu = ScreenBuilder.Menu();
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		UpgradesScreen upgrades = ScreenBuilder.Screen<UpgradesScreen>(menu);
		// The first bike bought earns its achievement, which pops up and goes by itself.
		GameRun.Frames(100);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonNext);

		ScreenBuilder.Click(garage.buttonUpgrades);
		Assert.Same(upgrades, GUIManager.Instance.CurrentVisibleScreen);
		// The second upgrade button is pressed and then clicked; the asserts below show that it
		// offers the part_body_2 body part.
		ScreenBuilder.Tap(upgrades.upgradeButtons[1].gameObject);
		ScreenBuilder.Click(upgrades.upgradeButtons[1]);
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();
		ScreenBuilder.Click(upgrades.buyDeliveryPlate.BuyBySoftCurrencyButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);

		VehiclePartRef body = Env.play.reference.Get<VehiclePartRef>("part_body_2");
		Assert.Equal(softCurrency - body.price_SC, Env.play.info.GetSoftCurrencyOwned());
		Assert.True(Env.play.info.IsVehiclePartEquipped(Env.play.info.GetSelectedVehicle(), body));
		// The stage label must end in "Fitted" once the part is equipped.
		Assert.EndsWith("Fitted", upgrades.UpgradeStageLabel.text);
		// GetComponentsInChildren includes the offset's own Transform, so it is excluded. Exactly
		// one icon child, named UpgradeIcon_Body, must remain.
		Assert.Equal("UpgradeIcon_Body", Assert.Single(upgrades.upgradeIconsOffset.GetComponentsInChildren<Transform>(), t => t != upgrades.upgradeIconsOffset).name);

		// The mechanic is reached from the race map, and its screen is searched from UIManager's
		// object.
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).ButtonMechanic);
		MechanicScreen mechanic = ScreenBuilder.Screen<MechanicScreen>(UIManager.Instance.gameObject);
		ScreenBuilder.Click(mechanic.Variant2Button);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		GameRun.Frames(1);

		// Confirming variant 2 must start the PvE assistance with id mech_pve_3races, hide the
		// variant's offer and show the time left.
		Assert.Equal("mech_pve_3races", Env.play.info.GetOngoingMechanicAssistance(PvMode.PvE).id);
		Assert.False(mechanic.Variant2.activeSelf);
		Assert.True(mechanic.BoostTimeLeftLabel.gameObject.activeSelf);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_customization_screens_buy_and_fit_a_jersey()
	{
		// A new data folder gives a fresh player, with no tutorial state set beforehand.
		GameRun.Start(GameRun.NewDataFolder());
		GameObject menu = ScreenBuilder.Menu();
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		CustomizationScreen customization = ScreenBuilder.Screen<CustomizationScreen>(menu);
		CustomizationCategoryScreen category = ScreenBuilder.Screen<CustomizationCategoryScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonNext);

		ScreenBuilder.Click(garage.buttonCustomize);
		ScreenBuilder.Click(customization.ButtonJersey);
		Assert.Same(category, GUIManager.Instance.CurrentVisibleScreen);
		CustomizationRef jersey = Env.play.reference.Get<CustomizationRef>("cust_jersey_red");
		// Only active customization elements are searched, and the matching red jersey is tapped
		// to select it.
		foreach (CustomizationScreenElement element in category.ElementsList.GetComponentsInChildren<CustomizationScreenElement>())
			if (element.GetCustomizationRef() == jersey) ScreenBuilder.Tap(element.gameObject);
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();
		ScreenBuilder.Click(category.CustomizationPurchasePlate.BuyBySoftCurrencyButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		// Fit is pressed after the purchase confirms; one frame then lets the equip show as
		// fitted.
		ScreenBuilder.Click(category.CustomizationPurchasePlate.FitButton);
		GameRun.Frames(1);

		Assert.Equal(softCurrency - jersey.get_price_SC(), Env.play.info.GetSoftCurrencyOwned());
		Assert.True(Env.play.info.IsCustomizationEquipped(Env.play.info.GetSelectedVehicle(), jersey));
		Assert.True(category.CustomizationPurchasePlate.FittedObject.activeSelf);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_skill_shop_learns_and_equips_a_trick_and_skill_select_equips_a_judges_trick()
	{
		GameRun.Start(GameRun.NewDataFolder());
		GameObject menu = ScreenBuilder.Menu();
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		SkillShopScreen shop = ScreenBuilder.Screen<SkillShopScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<SafeHouseScreen>(menu).ButtonNext);

		ScreenBuilder.Click(garage.buttonTricks);
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		TrickRef nacNac = Env.play.reference.Get<TrickRef>("t1t1"), superman = Env.play.reference.Get<TrickRef>("t1t2");
		foreach (SkillShopElement element in shop.ScrollList.GetComponentsInChildren<SkillShopElement>())
			if (element.GetTrickRef() == superman) ScreenBuilder.Tap(element.gameObject);
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();
		// The trick's cost is its first grade's soft-currency price, as the assert below expects.
		ScreenBuilder.Click(shop.TrickInfoPlate.BuyBySCButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		ScreenBuilder.Click(shop.EquipButton);
		// Equip is followed by the first top slot, which chooses where the bought trick goes.
		ScreenBuilder.Click(shop.TopButtonSlot1.OwnButton);

		Assert.Equal(softCurrency - superman.grades[0].get_price_SC(), Env.play.info.GetSoftCurrencyOwned());
		Assert.Same(superman, Env.play.info.GetTrickAtSlot(TrickSlot.Slot1));

		// An event profile is set directly so the skill select screen, shown below without
		// navigation, has an event to work from.
		Env.play.currentEvent = new EventProfile { evt = Env.play.reference.Get<StaticEventRef>("t1_ladder_m1") };
		SkillSelectScreen select = ScreenBuilder.Screen<SkillSelectScreen>(menu);
		select.Show();
		ScreenBuilder.Click(select.judgesSlot1.ButtonEquip);
		// Menu gave each equipped slot a ButtonHelper, so the first equipped slot can receive a
		// click.
		ScreenBuilder.Click(select.equippedSlot1.GetComponent<ButtonHelper>());
		ScreenBuilder.Click(select.ButtonApply);

		// Applying must replace the trick in slot 1, leaving nacNac there and on its label.
		Assert.Same(nacNac, Env.play.info.GetTrickAtSlot(TrickSlot.Slot1));
		Assert.Equal(nacNac.name, select.equippedSlot1.TrickName.text);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_energy_screen_from_the_top_plate_refills_spent_energy_for_hard_currency_and_a_pvp_race_without_tickets_waits_in_the_ticket_refill()
	{
		DialogBuilder.StartPastTutorial();
		// Starting the event spends PvE energy; the assert below checks it is under the cap, so
		// the refill has an effect.
		Env.play.StartEvent(Env.play.reference.Get<StaticEventRef>("t1_story_m2"));
		int spent = Env.play.info.GetResources().pveEnergy, hardCurrency = Env.play.info.GetHardCurrencyOwned();
		GameObject menu = ScreenBuilder.Menu();
		EnergyScreen energy = ScreenBuilder.Screen<EnergyScreen>(menu);

		// The energy screen is opened from the top plate's energy button.
		ScreenBuilder.Click(UIManager.GUIManager.MainTopPlate.EnergyButton);
		Assert.Same(energy, GUIManager.Instance.CurrentVisibleScreen);
		// The PvE plate is the active instance found under the energy screen.
		EnergyScreenPVE plate = energy.GetComponentInChildren<EnergyScreenPVE>();
		// Sounds are cleared so the hard-currency spend sound can be checked on its own.
		SRSoundManager.smInstance.ClearPlayRequests();
		ScreenBuilder.Click(plate.BuyButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		GameRun.Frames(1);

		Assert.True(spent < Env.play.info.GetResourcesCaps().pveEnergy);
		Assert.Equal(Env.play.info.GetResourcesCaps().pveEnergy, Env.play.info.GetResources().pveEnergy);
		// Hard currency must drop by exactly the refill's HC cost.
		Assert.Equal(hardCurrency - Env.play.info.GetResourceRefillCost(ResourceType.PVEEnergy).HC, Env.play.info.GetHardCurrencyOwned());
		Assert.Equal(Env.play.info.GetResourcesCaps().pveEnergy.ToString(), plate.EnergyCount.text);
		Assert.Contains(SRSoundManager.smInstance.PlayRequests, r => r.EffectName == "menu_spend_hc");

		// With every ticket spent, a PvP race opens the ticket refill, which closes into the
		// opponent search once the next ticket comes.
		while (Env.play.info.GetResources().pvpEnergy > 0) Env.play.StartRankedPVPEvent(false);
		// With no tickets left, the motocross button opens the ticket refill instead of the
		// opponent search.
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).ButtonPvP);
		ScreenBuilder.Click(ScreenBuilder.Screen<PVPMainScreen>(menu).ButtonMMMotocross);
		GameRun.Frames(1);
		EnergyScreenPVP tickets = DialogBuilder.Content<EnergyScreenPVP>();
		// Without tickets, the refill shows its not-enough label in place of a buy button, its
		// first bar is transparent and its description counts down.
		Assert.True(tickets.NotEnoughLabel.gameObject.activeSelf && !tickets.BuyButton.gameObject.activeSelf);
		Assert.Equal(0f, tickets.Bar1Sprite.color.a);
		Assert.StartsWith("NEXT IN: ", tickets.Description.text);
		// The time until the next ticket passes.
		System.TimeSpan wait = Env.play.info.GetPVPEnergyDelivery().durableToBeFinished - System.DateTime.UtcNow;
		// Both the start and the finish of each delivery move back by the same wait, which keeps
		// the delivery's length and makes it finish now. For example, a finish 90 s away and its
		// start both move 90 s earlier.
		foreach (ResourceDelivery delivery in System.Linq.Enumerable.OfType<ResourceDelivery>(Env.play.state.durables))
		{
			delivery.durableStarted -= wait;
			delivery.durableToBeFinished -= wait;
		}
		// Two frames let the ticket arrive and the refill give way to the opponent search.
		GameRun.Frames(2);
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Same(ScreenBuilder.Screen<PVPOpponentScreen>(menu), GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_bank_from_the_top_plate_shows_a_new_players_first_time_buyer_offer_first_until_withdrawn_and_sells_no_gold_when_the_store_answers_unpaid()
	{
		DialogBuilder.StartPastTutorial();
		GameObject menu = ScreenBuilder.Menu();
		// Hard currency is read after the menu is built, so the unpaid purchase must leave this
		// exact amount.
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();

		ScreenBuilder.Click(UIManager.GUIManager.MainTopPlate.BuyHardCurrencyButton);
		GameRun.Frames(1);
		BankDialog bank = ScreenBuilder.Screen<BankDialog>(UIManager.Instance.gameObject);
		FTBBankPlate ftb = bank.ScrollList.GetComponentInChildren<FTBBankPlate>();
		// The first-time buyer plate must be the list's first child.
		Assert.Equal(0, ftb.transform.GetSiblingIndex());
		Assert.Equal(Env.play.info.GetFTBOffer().Vehicle(Env.play.reference).icon, ftb.BikeIcon.spriteName);
		Assert.StartsWith("Offer end's in:\n", ftb.TimerLabel.text);
		BankPlate[] plates = bank.ScrollList.GetComponentsInChildren<BankPlate>();
		// The list must hold one bank plate per hard-currency IAP.
		Assert.Equal(Env.play.info.GetHardIAPs().Count, plates.Length);
		// Tapping the first plate starts a purchase, and the time block must cover the bank while
		// it runs.
		ScreenBuilder.Tap(plates[0].gameObject);
		Assert.True(bank.TimeBlock.activeSelf);
		// Up to 1000 frames run until the network flow has no operation left; the result is not
		// asserted here.
		FrameLoop.RunUntil(() => !Env.netflow.HasOngoingOperation(), 1000);

		// An unpaid answer must leave currency unchanged, lift the IAP exclusion, hide the time
		// block and show the result without its OK case.
		Assert.Equal(hardCurrency, Env.play.info.GetHardCurrencyOwned());
		Assert.False(Env.play.exclusions.Has<UI_SuspendPlacementBecauseIAP>());
		Assert.False(bank.TimeBlock.activeSelf);
		IAPResultContent result = ScreenBuilder.Screen<IAPResultContent>(UIManager.Instance.gameObject);
		Assert.False(result.CaseOkObject.activeSelf);

		ScreenBuilder.Click(result.ButtonOk);

		// Once the offer is off, the bank's list is made again without its plate.
		Env.play.exclusions.AddExclusion(new Game_FTBODisable());
		// Two frames let the list rebuild after the offer is withdrawn.
		GameRun.Frames(2);
		// Unity's == makes the destroyed plate equal null, and the count must match the plates
		// from before.
		Assert.True(ftb == null);
		Assert.Equal(plates.Length, bank.ScrollList.GetComponentsInChildren<BankPlate>().Length);
		DialogBuilder.NoErrors();
	}

	/// <summary>The list's card showing the item of that name, once the cards the list dropped are gone.</summary>
	internal static PVPItemCard Card(Component list, string name)
	{
		// Unity destroys objects at the end of the frame, so one frame is run first to keep
		// dropped cards out of the search.
		GameRun.Frames(1);
		foreach (PVPItemCard card in list.GetComponentsInChildren<PVPItemCard>())
			if (card.CardInventoryItem.LabelCaption.text == name || card.CardMysteryBox.Caption.text == name) return card;
		return null;
	}

	[Fact]
	public void The_pvp_consumables_buy_a_boost_into_a_bike_slot_and_a_mystery_box_bought_there_is_opened()
	{
		DialogBuilder.StartPastTutorial();
		GameObject menu = ScreenBuilder.Menu();
		PVPMainScreen main = ScreenBuilder.Screen<PVPMainScreen>(menu);
		PVPConsumablesScreen consumables = ScreenBuilder.Screen<PVPConsumablesScreen>(menu);
		RaceMapScreen map = ScreenBuilder.Screen<RaceMapScreen>(menu);

		ScreenBuilder.Click(map.ButtonPvP);
		Assert.Same(main, GUIManager.Instance.CurrentVisibleScreen);
		// The main prize label must show the first prize item of the next win-streak tier.
		Assert.Equal(Env.play.info.GetPrizeContent(Env.play.info.GetRankedPVPNextWinStreakTier().prize)[0].item.name, main.NextWinStreakTierMainPrizeLabel.text);
		ScreenBuilder.Click(main.ButtonMechanic);
		Assert.Same(consumables, GUIManager.Instance.CurrentVisibleScreen);
		ScreenBuilder.Click(consumables.ButtonGetMore);
		// The bikes tab is opened before the torque boost's card is looked up and bought.
		ScreenBuilder.Click(consumables.InventoryShopPlate.TabBikes);
		VehicleSocketItemRef torque = Env.play.reference.Get<VehicleSocketItemRef>("vs_torque_s");
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();
		ScreenBuilder.Click(Card(consumables.InventoryShopPlate.ElementsList, torque.name).CardInventoryItem.ButtonBuy);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		// The boost must cost exactly its hard-currency price.
		Assert.Equal(hardCurrency - torque.price_HC, Env.play.info.GetHardCurrencyOwned());

		ScreenBuilder.Click(consumables.ButtonBoostBike);
		PVPItemCard[] slots = consumables.BoostBikePlate.GetComponentsInChildren<PVPItemCard>();
		// The first slot's bike card is pressed and clicked to choose that slot, then the boost's
		// Use fills it.
		ScreenBuilder.Tap(slots[0].CardBike.gameObject);
		ScreenBuilder.Click(slots[0].CardBike);
		ScreenBuilder.Click(Card(consumables.InventoryPlate.ElementsList, torque.name).CardInventoryItem.ButtonUse);
		GameRun.Frames(1);

		// The boost must sit in Slot1 of the selected vehicle.
		Assert.Same(torque, Env.play.info.GetVehicleSocketedItemsBySockets(Env.play.info.GetSelectedVehicle().vehicle)[Socket.Slot1]);
		// The cards are read again after the socketing and a frame, and the first slot's caption
		// must name the boost.
		slots = consumables.BoostBikePlate.GetComponentsInChildren<PVPItemCard>();
		Assert.Equal(torque.name, slots[0].CardBike.Caption.text);

		MysteryBoxRef box = Env.play.reference.Get<MysteryBoxRef>("mb_b_sc");
		ScreenBuilder.Click(consumables.ButtonGetMore);
		ScreenBuilder.Click(Card(consumables.InventoryShopPlate.ElementsList, box.name).CardMysteryBox.ButtonContents);
		MysteryBoxContent content = ScreenBuilder.Screen<MysteryBoxContent>(UIManager.Instance.gameObject);
		// The contents dialog must list one card per prize in the box.
		Assert.Equal(Env.play.info.GetPrizeContent(box).Count, content.ElementsList.GetComponentsInChildren<PVPItemCard>().Length);
		hardCurrency = Env.play.info.GetHardCurrencyOwned();
		ScreenBuilder.Click(content.ButtonBuy);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);
		Assert.Equal(hardCurrency - box.price_HC, Env.play.info.GetHardCurrencyOwned());
		Assert.Contains(box, Env.play.info.GetInventory());
		// After buying, the dialog must switch from its buy part to its open part.
		Assert.True(content.OpenObject.activeSelf && !content.BuyObject.activeSelf);
		ScreenBuilder.Click(content.ButtonOpen);
		// The dialog must be destroyed within 1000 frames of Open.
		Assert.True(FrameLoop.RunUntil(() => content == null, 1000));

		Assert.DoesNotContain(box, Env.play.info.GetInventory());
		// Opening must remove the box and leave exactly one mystery box drop notification pending.
		Assert.Single(Env.play.info.GetPendingNotifications<MysteryBoxDropNotification>());
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_pvp_screens_motocross_button_finds_the_offline_opponent_for_a_player_with_nothing_socketed_and_its_go_button_starts_the_ranked_race()
	{
		DialogBuilder.StartPastTutorial();
		GameObject menu = ScreenBuilder.Menu();
		PVPOpponentScreen opponent = ScreenBuilder.Screen<PVPOpponentScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).ButtonPvP);

		ScreenBuilder.Click(ScreenBuilder.Screen<PVPMainScreen>(menu).ButtonMMMotocross);
		Assert.Same(opponent, GUIManager.Instance.CurrentVisibleScreen);
		// Up to 1000 frames are allowed for the offline opponent's name to appear.
		Assert.True(FrameLoop.RunUntil(() => opponent.OpponentPlate.NameLabel.text == "Happy Jim", 1000), "no opponent found");
		Assert.True(opponent.ButtonGoNormalRace.gameObject.activeSelf);
		ScreenBuilder.Click(opponent.ButtonGoNormalRace);

		// The loaded level must be the current event's track, and that event must be the ranked
		// PvP motocross event.
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == Env.play.currentEvent.evt.track.trackPrefab, 1000), "the race's track did not load");
		Assert.Same(Env.play.state.rankedPVPEvent.staticEvent, Env.play.currentEvent.evt);
		Assert.Equal(RaceMode.Motocross, Env.play.currentEvent.evt.rules.raceMode);
		DialogBuilder.NoErrors();
	}

	[Fact]
	public void The_pvp_standings_say_the_offline_board_failed_and_my_prizes_use_an_energy_refill()
	{
		DialogBuilder.StartPastTutorial();
		ResourceItemRef refill = Env.play.reference.Get<ResourceItemRef>("res_pve_energy");
		// A PvE energy refill is bought into the inventory, and starting the event spends energy
		// so the refill has an effect.
		Env.play.PurchaseItemToInventory(refill, 1, Purchase.InstantByHC);
		Env.play.StartEvent(Env.play.reference.Get<StaticEventRef>("t1_story_m2"));
		GameObject menu = ScreenBuilder.Menu();
		PVPMainScreen main = ScreenBuilder.Screen<PVPMainScreen>(menu);
		PVPLeaderboardsScreen standings = ScreenBuilder.Screen<PVPLeaderboardsScreen>(menu);
		PVPMyPrizesScreen prizes = ScreenBuilder.Screen<PVPMyPrizesScreen>(menu);
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).ButtonPvP);

		ScreenBuilder.Click(main.ButtonPVPStandings);
		Assert.Same(standings, GUIManager.Instance.CurrentVisibleScreen);
		// A time block must show while the standings load.
		Assert.NotNull(ScreenBuilder.Screen<TimeBlockContent>(UIManager.Instance.gameObject));
		// One hundred frames let the offline board's load fail; the time block must then be gone
		// and an error box shown.
		GameRun.Frames(100);
		Assert.Null(DialogBuilder.Content<TimeBlockContent>());
		MessageBox failed = DialogBuilder.ShownBox();
		Assert.Equal("Error to leaderboards loading", failed._text.text);
		// The failed load must leave the standings list empty before the box is closed.
		Assert.Empty(standings.ScrollList.GetComponentsInChildren<PVPLeaderboardsElement>());
		ScreenBuilder.Click(failed.GetCloseButton());

		ScreenBuilder.Click(standings.ButtonPrizes);
		Assert.Same(prizes, GUIManager.Instance.CurrentVisibleScreen);
		Assert.True(Env.play.info.GetResources().pveEnergy < Env.play.info.GetResourcesCaps().pveEnergy);
		// Using the refill must fill PvE energy to the cap, remove it from the inventory and empty
		// the prize list.
		ScreenBuilder.Click(Card(prizes.ElementsList, refill.name).CardInventoryItem.ButtonUse);
		GameRun.Frames(1);

		Assert.Equal(Env.play.info.GetResourcesCaps().pveEnergy, Env.play.info.GetResources().pveEnergy);
		Assert.DoesNotContain(refill, Env.play.info.GetInventory());
		Assert.Empty(prizes.ElementsList.GetComponentsInChildren<PVPItemCard>());
		// The top plate's back button must return from the prizes to the PvP main screen.
		ScreenBuilder.Click(UIManager.GUIManager.MainTopPlate.BackButton);
		Assert.Same(main, GUIManager.Instance.CurrentVisibleScreen);
		DialogBuilder.NoErrors();
	}
}

/// <summary>
/// Walks every PvP tutorial state in order with presses only, checking each state as it changes. Ok
/// answers each tutorial message, and Race rides and wins each race.
/// </summary>
public class PvpTutorialTests
{
	[Fact]
	public void A_player_new_to_pvp_walks_the_pvp_tutorial_from_its_welcome_to_its_end_by_presses_alone()
	{
		// A player past the main tutorial, new to PvP.
		GameRun.StartAt(TutorialState.SHOP_COMPLETE);
		// The tutorial must begin at its welcome message.
		Assert.Equal(PvpTutorialState.WELCOME_MESSAGE, Env.play.state.pvpTutorialState);
		GameObject menu = ScreenBuilder.Menu();

		// WELCOME_MESSAGE: the race map's PvP button, the welcome's OK, the random race, its race.
		ScreenBuilder.Click(ScreenBuilder.Screen<RaceMapScreen>(menu).ButtonPvP);
		Ok("Competing against other players costs energy");
		// Race rebuilds the menu, so the returned root replaces the old one before any screen is
		// fetched again.
		menu = Race(ScreenBuilder.Screen<PVPMainScreen>(menu).ButtonMMRandomRace);
		Assert.Equal(PvpTutorialState.BOOST_MESSAGE, Env.play.state.pvpTutorialState);

		// BOOST_MESSAGE: the boost message's OK, the mechanic, the box message's OK, the inventory, the box's contents, its Open.
		PVPMainScreen main = ScreenBuilder.Screen<PVPMainScreen>(menu);
		// These screens are fetched from the rebuilt menu and used until the next race.
		PVPConsumablesScreen consumables = ScreenBuilder.Screen<PVPConsumablesScreen>(menu);
		Ok("activate a Boost to give you the edge");
		ScreenBuilder.Click(main.ButtonMechanic);
		Ok("Here's a complimentary Box for you to open.");
		ScreenBuilder.Click(consumables.ButtonInventory);
		ScreenBuilder.Click(ScreensTests.Card(consumables.InventoryPlate.ElementsList, Env.play.reference.Get<MysteryBoxRef>("mb_pvp_tut").name).CardMysteryBox.ButtonContents);
		ScreenBuilder.Click(DialogBuilder.Content<MysteryBoxContent>().ButtonOpen);
		// Opening the tutorial box must move the state to EQUIP_BOOST within 1000 frames.
		Assert.True(FrameLoop.RunUntil(() => Env.play.state.pvpTutorialState == PvpTutorialState.EQUIP_BOOST, 1000), "the box's opening did not move the tutorial on");

		// EQUIP_BOOST: the drop's Use claims the boost, the equip message's OK, the boost's card's Use, the bike's first slot.
		VehicleSocketItemRef torque = Env.play.reference.Get<VehicleSocketItemRef>("vs_torque_s");
		// The box's drop must show its prize dialog within 100 frames, and its Use puts the torque
		// boost into the inventory.
		Assert.True(FrameLoop.RunUntil(() => DialogBuilder.Content<PrizeContent>() != null, 100), "no drop");
		ScreenBuilder.Click(DialogBuilder.Content<PrizeContent>().ButtonUse);
		Assert.Contains(torque, Env.play.info.GetInventory());
		Ok("Let's equip the boost you just received");
		// The boost's Use comes first and the bike's first slot is picked after it.
		ScreenBuilder.Click(ScreensTests.Card(consumables.InventoryPlate.ElementsList, torque.name).CardInventoryItem.ButtonUse);
		ScreenBuilder.Click(consumables.BoostBikePlate.GetComponentsInChildren<PVPItemCard>()[0].CardBike);
		Assert.Same(torque, Env.play.info.GetVehicleSocketedItemsBySockets(Env.play.info.GetSelectedVehicle().vehicle)[Socket.Slot1]);
		// Socketing must complete the equip step and return to the PvP main screen.
		Assert.Equal(PvpTutorialState.EQUIP_BOOST_COMPLETE, Env.play.state.pvpTutorialState);
		Assert.Same(main, GUIManager.Instance.CurrentVisibleScreen);

		// EQUIP_BOOST_COMPLETE: a motocross race, then the big prizes message's OK.
		menu = Race(main.ButtonMMMotocross);
		Ok("earn big prizes");
		// The big-prizes message must move the state to WIN_STREAK_EXPLAIN.
		Assert.Equal(PvpTutorialState.WIN_STREAK_EXPLAIN, Env.play.state.pvpTutorialState);

		// WIN_STREAK_EXPLAIN: motocross races until one unlocks the next win-streak tier, then the win streak message's OK.
		do menu = Race(ScreenBuilder.Screen<PVPMainScreen>(menu).ButtonMMMotocross);
		while (DialogBuilder.ShownBox() == null);
		// The loop ends on the first race after which a box is shown, and that box must be the
		// win-streak message.
		Ok("you got your first win streak bonus");
		Assert.Equal(PvpTutorialState.COMPLETE, Env.play.state.pvpTutorialState);
		// The new tier's prize collected and the rate-me that the win streak brings put off.
		ScreenBuilder.Click(DialogBuilder.Shown("CenterPoint/PrizesContent/CollectButton").GetComponent<ButtonHelper>());
		// The new tier's prize is collected and the rate-me is put off with Later; one frame later
		// no box may be shown.
		ScreenBuilder.Click(DialogBuilder.Shown("CenterPoint/RateMeContent/ButtonLater").GetComponent<ButtonHelper>());
		GameRun.Frames(1);
		Assert.Null(DialogBuilder.ShownBox());
		DialogBuilder.NoErrors();
	}

	/// <summary>The shown tutorial mechanic message, whose text holds the given one: its OK pressed.</summary>
	static void Ok(string text)
	{
		// The tutorial mechanic message is found by its path under the shown box.
		Transform message = DialogBuilder.Shown("CenterPoint/TutorialMechanicContent");
		Assert.Contains(text, message.FindChild("Text").GetComponent<UILabel>().text);
		// OK is pressed only after the message text has been checked to contain the given text.
		ScreenBuilder.Click(message.FindChild("ButtonOk").GetComponent<ButtonHelper>());
	}

	/// <summary>
	/// The PvP screen's race button and the opponent's GO; the race ridden from a perfect start
	/// and won; the post-race Next to the menus, built again, whose storyline is skipped to the
	/// PvP screen.
	/// </summary>
	static GameObject Race(ButtonHelper raceButton)
	{
		// The race button is clicked and the opponent screen is then searched from the root that
		// holds the button, not from an earlier menu variable.
		ScreenBuilder.Click(raceButton);
		PVPOpponentScreen opponent = ScreenBuilder.Screen<PVPOpponentScreen>(raceButton.transform.root.gameObject);
		Assert.True(FrameLoop.RunUntil(() => opponent.ButtonGoNormalRace.gameObject.activeSelf, 1000), "no opponent found");
		ScreenBuilder.Click(opponent.ButtonGoNormalRace);
		// Up to 1000 frames are allowed for the event's track to become the loaded level.
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == Env.play.currentEvent.evt.track.trackPrefab, 1000), "the race's track did not load");
		Racing.Race race = RaceLevel.Build(RaceLevel.Straight(120f));
		RaceLog log = RaceLog.Create();
		// Gas is tapped only once the player's vehicle has passed the perfect tap zone, within 500
		// frames.
		Assert.True(FrameLoop.RunUntil(() => log.Has<Racing.Events.OnPilotPassingTapZone>(m => m.vehicle == race.PlayerVehicle && m.zone == TapZone.PERFECT), 500), "no perfect start zone");
		RaceLevel.TapGas();
		// The race must reach its result within 3000 frames, and the player must have won.
		Assert.True(RaceLevel.RunToResult(race, 3000), "the race did not reach its result");
		Assert.True(Env.play.currentEventResults.playerResult.won, "the player lost");
		// The post-race screen's Next is pressed on the PostGameplayManager found in the loaded
		// level.
		ScreenBuilder.Click(Object.FindObjectOfType<PostGameplayManager>().PGScreen.NextButton);
		Assert.True(FrameLoop.RunUntil(() => Application.loadedLevelName == "GUI", 1000), "the menus did not load");
		// Errors are checked before the menu is built again.
		DialogBuilder.NoErrors();
		// The menu is rebuilt for the loaded GUI level, so callers must use the returned root.
		GameObject menu = ScreenBuilder.Menu();
		StorylineSpeechPresentationScr speech = ScreenBuilder.Screen<StorylineScreen>(menu).SpeechPresentationScr;
		Assert.True(FrameLoop.RunUntil(() => speech.gameObject.activeSelf, 60), "no storyline");
		// Once the storyline speech shows, within 60 frames, Skip all is pressed, and the PvP main
		// screen must be shown again within 60 frames.
		ScreenBuilder.Click(speech.ButtonSkipAllReplics);
		Assert.True(FrameLoop.RunUntil(() => GUIManager.Instance.CurrentVisibleScreen is PVPMainScreen, 60), "not back on the PvP screen");
		return menu;
	}
}
