using System.Linq;
using Game;
using Server;
using Services;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 4, jobs 12 to 14: the profile, paid purchases and the tutorials, from the started game
/// through Env.play.
/// </summary>
public class ProfileJobsTests
{
	static T Ref<T>(string id) where T : EntityRef
	{
		return Env.play.reference.Get<T>(id);
	}

	[Fact]
	public void A_good_nickname_is_kept_the_second_change_costs_and_a_bad_one_is_refused()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		int hc = Env.play.info.GetHardCurrencyOwned();
		Cmd_changeNickname.Response answer = null;

		Env.play.ChangeNickname("Max Rider", response => answer = response);
		Assert.Equal(Cmd_changeNickname.Response.Code.OK, answer.result);
		Assert.Equal("Max_Rider", Env.play.info.GetNickname());
		Assert.Equal(hc, Env.play.info.GetHardCurrencyOwned());

		Env.play.ChangeNickname("Max_Rider_2", response => answer = response);
		Assert.Equal("Max_Rider_2", Env.play.info.GetNickname());
		Assert.Equal(hc - Env.play.config.changePlayerNickNamePrice, Env.play.info.GetHardCurrencyOwned());

		answer = null;
		Env.play.ChangeNickname("M!", response => answer = response);
		Assert.Null(answer);
		Assert.Equal("Max_Rider_2", Env.play.info.GetNickname());

		GameRun.Start(folder);
		Assert.Equal("Max_Rider_2", Env.play.info.GetNickname());
	}

	[Fact]
	public void Tutorial_states_a_denied_offer_and_a_cheat_change_the_profile_and_are_kept()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		int sc = Env.play.info.GetSoftCurrencyOwned();
		OfferRef offer = Ref<OfferRef>("offer_lost_t1_boss");
		Env.play.state.activeOffers.Add(offer);

		Env.play.SaveTutorialState(TutorialState.SHOP_COMPLETE);
		Env.play.SavePvpTutorialState(PvpTutorialState.WIN_STREAK_EXPLAIN);
		Env.play.DenyOneTimeOffer(offer);
		Env.play.Cheat(new Cheat() { addSC = 500, addXP = 100 });

		Assert.True(Env.play.info.IsTutorialComplete());
		Assert.Null(Env.play.info.GetActiveOneTimeOffer());
		Assert.Equal(2, Env.play.info.GetCurrentLevel());

		GameRun.Start(folder);
		Assert.True(Env.play.info.IsTutorialComplete());
		Assert.Equal(PvpTutorialState.WIN_STREAK_EXPLAIN, Env.play.state.pvpTutorialState);
		Assert.Contains(Env.play.state.closedOffers, o => o.id == offer.id);
		// The tutorial's end wins the story's first race (150) and the cheat adds 500.
		Assert.Equal(sc + 150 + 500, Env.play.info.GetSoftCurrencyOwned());
	}

	[Fact]
	public void A_paid_purchase_the_billing_does_not_pay_grants_nothing_nor_does_an_ad_currency_check()
	{
		GameRun.Start(GameRun.NewDataFolder());
		int hc = Env.play.info.GetHardCurrencyOwned(), sc = Env.play.info.GetSoftCurrencyOwned();
		bool failed = false, succeeded = false;

		Env.netflow.ExecuteOperation(new IAPPurchase(Ref<IAPRef>("iap_gold_small"))
		{
			OnSucceed = () => succeeded = true,
			OnTransactionFailed = code => failed = true
		});
		Assert.True(FrameLoop.RunUntil(() => failed, 1000));
		Env.play.CheckIfTapjoyCurrencyConsumed();
		GameRun.Frames(10);

		Assert.False(succeeded);
		Assert.Equal(hc, Env.play.info.GetHardCurrencyOwned());
		Assert.Equal(sc, Env.play.info.GetSoftCurrencyOwned());
		Assert.Equal(0, Env.play.state.iapsPurchased);
		Assert.Empty(Env.play.state.pendingNotifications.OfType<TapjoyConsumeNotification>());
	}

	[Fact]
	public void The_tutorial_moves_through_its_races_and_the_bike_purchase_registering_its_exclusions()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		Assert.Equal(TutorialState.RACING_RACE_1_EXPLAINING_BASICS, Env.play.state.tutorialState);
		Assert.NotNull(Env.play.GetExclusion<Race_DisableOpponent>());

		Env.play.GetExclusion<Race_HandleFinish>().onRaceFinished();
		Assert.Equal(TutorialState.RACING_RACE_2_WITH_TRIVIAL_OPPONENT, Env.play.state.tutorialState);
		Assert.Null(Env.play.GetExclusion<Race_DisableOpponent>());
		Assert.NotNull(Env.play.GetExclusion<Race_ExplainStart>());

		Env.play.GetExclusion<Race_HandleFinish>().onRaceFinished();
		Assert.Equal(TutorialState.SHOP_PURCHASING_BIKE, Env.play.state.tutorialState);
		Assert.Equal(new[] { "t1b1", "t1b2" }, Env.play.GetExclusion<UI_OverrideBikesStore>().bikesStore.Select(b => b.id).ToArray());

		Env.play.PurchaseVehicle(Ref<VehicleRef>("t1b1"), Purchase.DurableBySC);
		Env.play.GetExclusion<Game_BikePurchasedHandler>().onBikePurchased();
		Assert.Equal(TutorialState.RACING_RACE_3_WITH_HARD_POSSIBLE_OPPONENT, Env.play.state.tutorialState);
		Assert.NotNull(Env.play.GetExclusion<Race_OverrideVehicleSpeed>());

		GameRun.Start(folder);
		Assert.Equal(TutorialState.RACING_RACE_3_WITH_HARD_POSSIBLE_OPPONENT, Env.play.state.tutorialState);
		Assert.NotNull(Env.play.GetExclusion<Race_OverrideVehicleSpeed>());
	}

	[Fact]
	public void The_pvp_tutorial_grants_its_box_and_moves_on_to_the_boost_equip()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		Assert.NotNull(Env.play.GetExclusion<UI_PvpMainScreenHandler>());

		Env.play.SavePvpTutorialState(PvpTutorialState.GRANT_SPECIAL_BOOST);
		GameRun.Start(folder);
		Assert.Equal(PvpTutorialState.BOOST_MESSAGE, Env.play.state.pvpTutorialState);
		Assert.Contains(Ref<MysteryBoxRef>("mb_pvp_tut"), Env.play.info.GetInventory());
		Assert.NotNull(Env.play.GetExclusion<UI_PvpConsumablesScreenHandler>());

		// A boost already in the inventory skips the box step (the consumables screen buys it).
		Env.play.PurchaseItemToInventory(Ref<VehicleSocketItemRef>("vs_torque_s"), 1, Purchase.DurableBySC);
		GameRun.Start(folder);
		Assert.Equal(PvpTutorialState.EQUIP_BOOST, Env.play.state.pvpTutorialState);
		Assert.NotNull(Env.play.GetExclusion<UI_HandleBoostEquip>());
	}
}
