/*
 * Runs the player's shop and garage jobs (buying bikes, parts, paint and gear, tricks, boosts,
 * mystery boxes and refills) against the started game through Env.play. It checks balances, owned
 * and equipped items, and pending notifications through Env.play.info. StartWith gives each test a
 * fresh folder and writes both currencies straight into state, so expected balances read as the
 * starting amounts minus each price. Purchases that arrive over time are either forced to deliver
 * or aged with MinutesPass and a frame. Some tests restart on the same folder to check that the
 * results were saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Xunit;

/// <summary>
/// The player's jobs in the garage and the shops, each run from the started game through Env.play,
/// as the screens call it.
/// </summary>
public class PlayJobsTests
{
	static IPlayInfo Info { get { return Env.play.info; } }

	static T Ref<T>(string id) where T : EntityRef
	{
		return Env.play.reference.Get<T>(id);
	}

	/// <summary>
	/// Returns the folder so a test can restart on it later. The currencies are overwritten after
	/// the start, replacing whatever a new player begins with.
	/// </summary>
	static string StartWith(int softCurrency, int hardCurrency)
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		Env.play.state.softCurrencyOwned = softCurrency;
		Env.play.state.hardCurrencyOwned = hardCurrency;
		return folder;
	}

	/// <summary>
	/// Moves every ongoing timer of the player's state back, as if that many minutes had passed.
	/// </summary>
	static void MinutesPass(int minutes)
	{
		// Shifts both the start and the end back by the same span, so each timer keeps its length
		// but appears older. Only TimeDurable entries move, and a frame must run afterwards before
		// the game reflects it.
		foreach (TimeDurable durable in Env.play.state.durables.OfType<TimeDurable>())
		{
			durable.durableStarted -= TimeSpan.FromMinutes(minutes);
			durable.durableToBeFinished -= TimeSpan.FromMinutes(minutes);
		}
	}

	[Fact]
	public void Bikes_bought_by_soft_currency_by_a_hard_currency_offer_and_by_a_forced_delivery_can_be_ridden()
	{
		StartWith(5000, 100);
		VehicleRef alpha = Ref<VehicleRef>("t1b1"), beta = Ref<VehicleRef>("t1b2"), gamma = Ref<VehicleRef>("t2b1");
		// The tier-1 bike offer is put into the active offers directly. No one-time offer is
		// active by the end.
		Env.play.state.activeOffers.Add(Ref<OfferRef>("offer_tier1_bike"));

		// The first bike bought becomes the selected one, and t1b0 is not owned.
		Env.play.PurchaseVehicle(alpha, Purchase.DurableBySC);
		Assert.Equal(alpha, Info.GetSelectedVehicle().vehicle);
		Assert.Null(Info.GetOwnedVehicleState(Ref<VehicleRef>("t1b0")));
		Env.play.PurchaseVehicle(beta, Purchase.InstantByHC);
		// Tier 2's event group is unlocked through the rules before the tier-2 bike is bought.
		// Bought with soft currency, that bike sits in delivery until forced.
		Env.play.cgsRules.UnlockEventGroup(Info.GetEventGroupForTier(2));
		Env.play.PurchaseVehicle(gamma, Purchase.DurableBySC);
		Assert.Equal(PurchaseState.Delivering, Info.GetVehiclePurchaseState(gamma));
		Env.play.ForceVehicleDelivering(Info.GetVehicleDeliveryState(gamma));
		Env.play.SelectVehicle(Info.GetOwnedVehicleState(beta));

		Assert.Equal(new[] { "t1b1", "t1b2", "t2b1" }, Info.GetVehiclesOwned().Select(v => v.vehicle.id).ToArray());
		Assert.Equal(beta, Info.GetSelectedVehicle().vehicle);
		// Soft currency falls by 500 and 3000 for the two soft-currency buys. Hard currency falls
		// by 20 and 10 and gains the 5 level-2 reward.
		Assert.Equal(5000 - 500 - 3000, Info.GetSoftCurrencyOwned());
		// The bikes' XP reaches level 2, which pays its reward.
		Assert.Equal(2, Info.GetCurrentLevel());
		Assert.Equal(100 - 20 - 10 + 5, Info.GetHardCurrencyOwned());
		Assert.Null(Info.GetActiveOneTimeOffer());
	}

	[Fact]
	public void Bike_parts_bought_delivered_and_equipped_and_mechanics_hired_upgrade_the_bike_and_stay_after_a_restart()
	{
		string folder = StartWith(5000, 100);
		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);
		VehicleState bike = Info.GetSelectedVehicle();
		VehiclePartRef body = Ref<VehiclePartRef>("part_body_2"), brakes = Ref<VehiclePartRef>("part_brakes_2"), engine = Ref<VehiclePartRef>("part_engine_2");

		Env.play.PurchaseVehiclePart(bike, body, Purchase.DurableBySC);
		Env.play.PurchaseVehiclePart(bike, brakes, Purchase.InstantByHC);
		// Body and engine are bought with soft currency and brakes instantly with hard currency.
		// Only the engine is left in delivery, so it is the one forced.
		Env.play.PurchaseVehiclePart(bike, engine, Purchase.DurableBySC);
		Assert.Equal(PurchaseState.Delivering, Info.GetVehiclePartPurchaseState(bike, engine));
		Env.play.ForceVehiclePartDelivering(Info.GetVehiclePartDeliveryState(bike.vehicle, engine));
		Env.play.EquipVehiclePart(bike, body);
		Env.play.EquipVehiclePart(bike, engine);
		Env.play.PurchaseMechanicAssistance(Ref<MechanicAssistanceRef>("mech_pve_30m"));
		Env.play.PurchaseMechanicAssistance(Ref<MechanicAssistanceRef>("mech_pvp_race"));

		// Soft currency falls by 500 for the bike and 150 and 200 for the two soft-currency parts.
		// Hard currency falls by 19 across four spends: the instant part, the forced delivery and
		// the two mechanics.
		Assert.Equal(5000 - 500 - 150 - 200, Info.GetSoftCurrencyOwned());
		Assert.Equal(100 - 2 - 2 - 10 - 5, Info.GetHardCurrencyOwned());
		Assert.Equal("mech_pve_30m", Info.GetOngoingMechanicAssistance(PvMode.PvE).id);
		Assert.Equal("mech_pvp_race", Info.GetOngoingMechanicAssistance(PvMode.PvP).id);

		GameRun.Start(folder);

		bike = Info.GetSelectedVehicle();
		Assert.Equal("t1b1", bike.vehicle.id);
		Assert.Equal(PurchaseState.Purchased, Info.GetVehiclePartPurchaseState(bike, Ref<VehiclePartRef>("part_brakes_2")));
		// brakes_2 is owned but never equipped, so the brakes slot still shows part_brakes_1 while
		// body and engine show their level-2 parts. Other slots are filtered out and the ids
		// sorted, so the comparison does not depend on order.
		Assert.Equal(new[] { "part_body_2", "part_brakes_1", "part_engine_2" },
			bike.partsEquipped.Select(p => p.id).Where(id => id.Contains("body") || id.Contains("brakes") || id.Contains("engine")).OrderBy(id => id).ToArray());
		Assert.Equal("mech_pve_30m", Info.GetOngoingMechanicAssistance(PvMode.PvE).id);
	}

	[Fact]
	public void Paint_and_rider_gear_bought_delivered_and_equipped_dress_the_bike()
	{
		StartWith(5000, 100);
		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);
		VehicleState bike = Info.GetSelectedVehicle();
		CustomizationRef helmet = Ref<CustomizationRef>("cust_helmet_red");

		Env.play.PurchaseCustomization(bike, Ref<CustomizationRef>("cust_bike_red"), Purchase.DurableBySC);
		// The jersey is bought instantly with hard currency, and the helmet with soft currency, so
		// the helmet waits in delivery until forced.
		Env.play.PurchaseCustomization(bike, Ref<CustomizationRef>("cust_jersey_red"), Purchase.InstantByHC);
		Env.play.PurchaseCustomization(bike, helmet, Purchase.DurableBySC);
		Assert.Equal(PurchaseState.Delivering, Info.GetCustomizationPurchaseState(bike.vehicle, helmet));
		Env.play.ForceCustomizationDelivering(Info.GetCustomizationDeliveryState(bike.vehicle, helmet));

		// Soft currency falls by 500 for the bike plus 200 and 100, and hard currency falls by 2
		// in all.
		Assert.Equal(5000 - 500 - 200 - 100, Info.GetSoftCurrencyOwned());
		Assert.Equal(100 - 2, Info.GetHardCurrencyOwned());
		// Each bought item ends up equipped in its slot without a separate equip call.
		Assert.Equal("cust_bike_red", Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Bike).id);
		Assert.Equal("cust_jersey_red", Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Jersey).id);
		Assert.Equal("cust_helmet_red", Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Helmet).id);
		// The bonus is the sum of 10, 5 and 5 for the three equipped items.
		Assert.Equal(10 + 5 + 5, Info.GetCustomizationBonus(bike));

		// Equipping the default kit puts default items back into the slots, while the bought
		// helmet stays purchased.
		Env.play.EquipCustomization(bike, Ref<CustomizationRef>("kit_default"));

		Assert.Equal("cust_helmet_default", Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Helmet).id);
		Assert.Equal("cust_bike_default", Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Bike).id);
		Assert.Equal(PurchaseState.Purchased, Info.GetCustomizationPurchaseState(bike.vehicle, helmet));
	}

	[Fact]
	public void Trick_grades_bought_in_every_way_are_learned_and_equipped_into_slots_and_taken_out()
	{
		StartWith(5000, 100);
		TrickRef nacNac = Ref<TrickRef>("t1t1"), superman = Ref<TrickRef>("t1t2"), backflip = Ref<TrickRef>("t2t1");
		TrickGradeRef superman2 = Ref<TrickGradeRef>("t1t2_s2");

		// t1t2_s1 is later superseded by t1t2_s2, so only the higher grade is listed in
		// tricksOwned.
		Env.play.PurchaseTrickGrade(Ref<TrickGradeRef>("t1t2_s1"), Purchase.DurableBySC);
		Env.play.PurchaseTrickGrade(Ref<TrickGradeRef>("t1t1_s2"), Purchase.InstantByHC);
		Env.play.PurchaseTrickGrade(superman2, Purchase.DurableBySC);
		Assert.Equal(PurchaseState.Delivering, Info.GetTrickGradePurchaseState(superman2));
		Env.play.ForceTrickGradeDelivering(Info.GetTrickGradeDeliveryState(superman2));
		Env.play.cgsRules.UnlockEventGroup(Info.GetEventGroupForTier(2));
		// The lifetime PvP rank is set to 100 and tier 2 is unlocked before the tier-2 grade is
		// taken by the free rank-limit purchase.
		Env.play.state.lifetimePvPRank = 100;
		Env.play.PurchaseTrickGrade(Ref<TrickGradeRef>("t2t1_s1"), Purchase.FreeByRPLimit);

		// Soft currency falls by 400 and 700 for the two soft-currency grades, and hard currency
		// by 6 and 3.
		Assert.Equal(5000 - 400 - 700, Info.GetSoftCurrencyOwned());
		Assert.Equal(100 - 6 - 3, Info.GetHardCurrencyOwned());
		Assert.Equal(new[] { "t1t1_s2", "t1t2_s2", "t2t1_s1" }, Env.play.state.tricksOwned.Select(g => g.id).OrderBy(id => id).ToArray());

		// Superman goes to slot 2, nacNac is removed, backflip takes slot 1, and slot 2 is then
		// emptied, so only backflip stays equipped.
		Env.play.EquipTrick(superman, TrickSlot.Slot2);
		Env.play.DeEquipTrick(nacNac);
		Env.play.EquipTrick(backflip, TrickSlot.Slot1);
		Env.play.DeEquipTrickAt(TrickSlot.Slot2);

		Assert.Equal(backflip, Info.GetTrickAtSlot(TrickSlot.Slot1));
		Assert.Null(Info.GetTrickAtSlot(TrickSlot.Slot2));
		Assert.Equal(new[] { backflip }, Info.GetEquippedTricks());
	}

	[Fact]
	public void Gear_and_boosts_bought_for_soft_currency_arrive_when_their_delivery_time_has_passed()
	{
		StartWith(5000, 100);
		// No bike is bought here, so the helmet goes onto the bike the new player starts with.
		VehicleState bike = Info.GetSelectedVehicle();
		CustomizationRef helmet = Ref<CustomizationRef>("cust_helmet_red");
		ItemRef nitro = Ref<ItemRef>("vs_nitro_m");
		Env.play.PurchaseCustomization(bike, helmet, Purchase.DurableBySC);
		Env.play.PurchaseItemToInventory(nitro, 2, Purchase.DurableBySC);

		// Fifteen minutes of aging is expected to cover both the helmet and the nitro deliveries.
		// The frame then completes them, equips the helmet and raises one notification of each
		// kind.
		MinutesPass(15);
		GameRun.Frames(1);

		Assert.Equal(PurchaseState.Purchased, Info.GetCustomizationPurchaseState(bike.vehicle, helmet));
		Assert.Equal(helmet, Info.GetEquippedCustomizationItem(bike, CustomizationSlot.Helmet));
		Assert.Equal(2, Info.GetInventoryByQuantity()[nitro]);
		Assert.Single(Info.GetPendingNotifications<CustomizationDeliveryNotification>());
		Assert.Single(Info.GetPendingNotifications<InventoryItemDeliveryNotification>());
	}

	[Fact]
	public void Boosts_bought_to_the_inventory_are_delivered_socketed_until_they_wear_off_and_consumed()
	{
		StartWith(5000, 100);
		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);
		VehicleState bike = Info.GetSelectedVehicle();
		TrickRef nacNac = Ref<TrickRef>("t1t1");
		ItemRef score = Ref<ItemRef>("ts_score_s"), torque = Ref<ItemRef>("vs_torque_s"), nitro = Ref<ItemRef>("vs_nitro_m"), energy = Ref<ItemRef>("res_pve_energy");
		// Resources are set to known values so the energy item's effect can be measured: 2 plus
		// its 5 gives 7.
		Env.play.state.resources = new Resource { pveEnergy = 2, pvpEnergy = 5 };

		Env.play.PurchaseItemToInventory(score, 2, Purchase.InstantByHC);
		Env.play.PurchaseItemToInventory(torque, 1, Purchase.DurableBySC);
		Env.play.PurchaseItemToInventory(energy, 1, Purchase.InstantByHC);
		Env.play.PurchaseItemToInventory(nitro, 3, Purchase.DurableBySC);
		// Nitro bought with soft currency is still in delivery, so it is not in the inventory
		// until forced.
		Assert.False(Info.IsItemInInventory(nitro));
		Env.play.ForceInventoryItemDelivering(Info.GetInventoryItemDeliveryState(nitro));
		Env.play.EquipInventoryTrickSocketItem(nacNac, (TrickSocketItemRef)score);
		Env.play.EquipInventoryVehicleSocketItem(bike, Socket.Slot1, (VehicleSocketItemRef)torque);
		Env.play.EquipInventoryVehicleSocketItem(bike, Socket.Slot2, (VehicleSocketItemRef)nitro);
		Env.play.ConsumeInventoryItem(energy);

		// Soft currency falls by 500 for the bike, 200 for the torque and 900 for the three nitro.
		// Hard currency falls by 15 across three spends.
		Assert.Equal(5000 - 500 - 200 - 900, Info.GetSoftCurrencyOwned());
		Assert.Equal(100 - 8 - 5 - 2, Info.GetHardCurrencyOwned());
		// Each socketed item takes one from the inventory: score goes from 2 to 1, nitro from 3 to
		// 2, the single torque is gone, and the consumed energy item is gone too.
		Assert.Equal(new Dictionary<string, int> { { "ts_score_s", 1 }, { "vs_nitro_m", 2 } }, Info.GetInventoryByQuantity().ToDictionary(kv => kv.Key.id, kv => kv.Value));
		Assert.Equal(new[] { score }, Info.GetTrickSocketedItems(nacNac));
		Assert.Equal(torque, Info.GetVehicleSocketedItemsBySockets(bike.vehicle)[Socket.Slot1]);
		Assert.Equal(nitro, Info.GetVehicleSocketedItemsBySockets(bike.vehicle)[Socket.Slot2]);
		Assert.Equal(7, Info.GetResources().pveEnergy);

		// Aging by socketBuffTimeMins makes the socket buffs run out. After the frame, the trick
		// has no socketed list at all (null) and the bike's sockets are empty.
		MinutesPass(Env.play.config.socketBuffTimeMins);
		GameRun.Frames(1);

		Assert.Null(Info.GetTrickSocketedItems(nacNac));
		Assert.Empty(Info.GetVehicleSocketedItemsBySockets(bike.vehicle));
	}

	[Fact]
	public void Mystery_boxes_bought_and_opened_drop_what_the_rules_roll_granted_when_read()
	{
		StartWith(5000, 100);
		MysteryBoxRef bikeBox = Ref<MysteryBoxRef>("mb_b_sc"), trickTriple = Ref<MysteryBoxRef>("mb_t_sale");

		Env.play.PurchaseMysteryBox(bikeBox, Purchase.DurableBySC);
		Env.play.PurchaseMysteryBox(trickTriple, Purchase.InstantByHC);
		// 500 soft currency and 25 hard currency were spent on the two boxes.
		Assert.Equal(4500, Info.GetSoftCurrencyOwned());
		Assert.Equal(75, Info.GetHardCurrencyOwned());
		// The overload without a callback is expected to throw, so the boxes are opened below
		// through the callback form.
		Assert.Throws<Exception>(() => Env.play.OpenMysteryBox(bikeBox));

		int opened = 0;
		Env.play.OpenMysteryBox(bikeBox, () => opened++);
		Env.play.OpenMysteryBox(trickTriple, () => opened++);
		// Opening completes over frames, so the test runs frames until both callbacks have fired.
		UnityEngine.FrameLoop.RunUntil(() => opened == 2, 1000);

		Assert.Empty(Info.GetInventory());
		List<MysteryBoxDropNotification> drops = Info.GetPendingNotifications<MysteryBoxDropNotification>();
		// One drop comes from the bike box and three from the triple, and each dropped item
		// carries its box's package tag.
		Assert.Equal(1 + 3, drops.Count);
		Assert.Equal(3, drops.Count(d => d.mysteryBox == "mb_t_sale"));
		Assert.All(drops, d => Assert.Equal(d.MysteryBox(Env.play.reference).packageTag, d.DroppedItem(Env.play.reference).packageTag));
		List<PackageItemRef> dropped = drops.Select(d => d.DroppedItem(Env.play.reference)).ToList();

		// Drops are granted only when read: each currency drop adds 500 soft currency or 10 hard
		// currency, and the other items land in the inventory, which was empty before.
		foreach (MysteryBoxDropNotification drop in drops)
		{
			Env.play.MarkNotificationAsRead(drop);
		}

		Assert.Empty(Info.GetPendingNotifications<MysteryBoxDropNotification>());
		Assert.Equal(4500 + 500 * dropped.Count(d => d.itemId == "cur_sc_500"), Info.GetSoftCurrencyOwned());
		Assert.Equal(75 + 10 * dropped.Count(d => d.itemId == "cur_hc_10"), Info.GetHardCurrencyOwned());
		Assert.Equal(dropped.Where(d => !d.itemId.StartsWith("cur_")).Select(d => d.itemId).OrderBy(id => id).ToArray(),
			Info.GetInventory().Select(i => i.id).OrderBy(id => id).ToArray());
	}

	[Fact]
	public void Energy_spent_on_races_comes_back_with_time_and_energy_and_tickets_are_refilled_for_hard_currency()
	{
		StartWith(1000, 100);
		Env.play.StartEvent(Ref<StaticEventRef>("t1_tutorial_m1"));
		// Starting the two events costs 1 and 2 energy from a full 10, leaving 7, and energy
		// starts refilling.
		Env.play.StartEvent(Ref<StaticEventRef>("t1_story_m4"));
		Assert.Equal(10 - 1 - 2, Info.GetResources().pveEnergy);
		Assert.True(Info.IsPVEEnergyDelivering());

		// Twenty-five minutes of aging brings back 2 energy, giving 9, and refilling continues.
		MinutesPass(25);
		GameRun.Frames(1);

		Assert.Equal(7 + 2, Info.GetResources().pveEnergy);
		Assert.True(Info.IsPVEEnergyDelivering());

		// The refills bring PvE energy to 10 and PvP tickets from 1 to 5 for 5 hard currency each,
		// and the PvE refill stops the running delivery.
		Env.play.PurchaseResourceRefill(ResourceType.PVEEnergy);
		Env.play.state.resources.pvpEnergy = 1;
		Env.play.PurchaseResourceRefill(ResourceType.PVPEnergy);

		Assert.Equal(new Resource { pveEnergy = 10, pvpEnergy = 5 }, Info.GetResources());
		Assert.False(Info.IsPVEEnergyDelivering());
		Assert.Equal(100 - 5 - 5, Info.GetHardCurrencyOwned());
	}
}
