using Game;
using Xunit;
using Zenmetor.JSON;

/// <summary>
/// What the rules refuse in the garage and the shops: a refused action, called through Env.play as
/// the screens call it, leaves the player's state as it was.
/// </summary>
public class PlayRefusalsTests
{
	static T Ref<T>(string id) where T : EntityRef
	{
		return Env.play.reference.Get<T>(id);
	}

	static string Snapshot()
	{
		return JSONCodec.Encode(new PlayStateTransferable(Env.play.state));
	}

	static void Wallet(int softCurrency, int hardCurrency)
	{
		Env.play.state.softCurrencyOwned = softCurrency;
		Env.play.state.hardCurrencyOwned = hardCurrency;
	}

	[Fact]
	public void Purchases_and_equips_the_rules_refuse_change_nothing()
	{
		GameRun.Start(GameRun.NewDataFolder());
		Wallet(5000, 100);
		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);
		Env.play.PurchaseItemToInventory(Ref<ItemRef>("ts_score_s"), 1, Purchase.DurableBySC);
		VehicleState bike = Env.play.info.GetSelectedVehicle();
		string before = Snapshot();

		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);                       // already owned
		Env.play.PurchaseVehicle(Ref<VehicleRef>("t2b1"), Purchase.DurableBySC);                       // tier 2 is locked
		Env.play.ForceVehicleDelivering(new VehicleDelivery { vehicle = "t1b2" });                    // not delivering
		Env.play.PurchaseVehiclePart(bike, Ref<VehiclePartRef>("part_engine_4"), Purchase.DurableBySC); // not in this bike's upgrades
		Env.play.EquipVehiclePart(bike, Ref<VehiclePartRef>("part_body_2"));                          // not owned
		Env.play.PurchaseTrickGrade(Ref<TrickGradeRef>("t1t1_s1"), Purchase.DurableBySC);              // already learned
		Env.play.PurchaseTrickGrade(Ref<TrickGradeRef>("t2t1_s1"), Purchase.DurableBySC);              // tier and rank points too low
		Env.play.EquipTrick(Ref<TrickRef>("t1t2"), TrickSlot.Slot1);                                  // not learned
		Env.play.EquipInventoryVehicleSocketItem(bike, Socket.Slot1, Ref<VehicleSocketItemRef>("vs_torque_s")); // not in the inventory
		Env.play.ConsumeInventoryItem(Ref<ItemRef>("ts_score_s"));                                    // a boost is not consumed
		Env.play.OpenMysteryBox(Ref<MysteryBoxRef>("mb_b_sc"), null);                                 // no box to open

		Assert.Equal(before, Snapshot());

		Wallet(1000, 4);
		before = Snapshot();

		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b2"), Purchase.DurableBySC);                       // 1500 > 1000 soft currency
		Env.play.PurchaseMysteryBox(Ref<MysteryBoxRef>("mb_b_sc"), Purchase.InstantByHC);              // 10 > 4 hard currency
		Env.play.PurchaseMechanicAssistance(Ref<MechanicAssistanceRef>("mech_pvp_race"));             // 5 > 4
		Env.play.PurchaseResourceRefill(ResourceType.PVEEnergy);                                      // 5 > 4

		Assert.Equal(before, Snapshot());
	}
}
