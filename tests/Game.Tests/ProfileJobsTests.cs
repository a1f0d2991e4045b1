/*
 * Drives profile actions through Env.play on a freshly started game and checks the live state.
 * Most tests also start the game again on the same data folder, which reloads the saved profile,
 * to show that the change was kept. Each test gets its own new data folder, so no state carries
 * over between tests; they share only the Ref lookup.
 */
using System.Linq;
using Game;
using Server;
using Services;
using UnityEngine;
using Xunit;

/// <summary>
/// The profile, paid purchases and the tutorials, from the started game
/// through Env.play.
/// </summary>
public class ProfileJobsTests
{
	/// <summary>
	/// Resolves a reference entity by id from the running game's reference data, so call it only
	/// after GameRun.Start.
	/// </summary>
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
		// answer stays null unless ChangeNickname calls back; the refused name below is detected
		// by exactly that.
		Cmd_changeNickname.Response answer = null;

		Env.play.ChangeNickname("Max Rider", response => answer = response);
		Assert.Equal(Cmd_changeNickname.Response.Code.OK, answer.result);
		// The space in "Max Rider" comes back as an underscore, and the first change costs no hard
		// currency.
		Assert.Equal("Max_Rider", Env.play.info.GetNickname());
		Assert.Equal(hc, Env.play.info.GetHardCurrencyOwned());

		Env.play.ChangeNickname("Max_Rider_2", response => answer = response);
		Assert.Equal("Max_Rider_2", Env.play.info.GetNickname());
		// The second change is charged config.changePlayerNickNamePrice; for example, with 200
		// owned and a price of 50, 150 remains.
		Assert.Equal(hc - Env.play.config.changePlayerNickNamePrice, Env.play.info.GetHardCurrencyOwned());

		// Reset so that the earlier OK answer cannot be mistaken for a callback from the refused
		// name.
		answer = null;
		Env.play.ChangeNickname("M!", response => answer = response);
		Assert.Null(answer);
		Assert.Equal("Max_Rider_2", Env.play.info.GetNickname());

		// Starting again on the same folder reloads the saved profile, so the name must have been
		// persisted.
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
		// The offer is made active directly in state so that DenyOneTimeOffer has something to
		// deny; after the reload it must sit in closedOffers.
		Env.play.state.activeOffers.Add(offer);

		Env.play.SaveTutorialState(TutorialState.SHOP_COMPLETE);
		Env.play.SavePvpTutorialState(PvpTutorialState.WIN_STREAK_EXPLAIN);
		Env.play.DenyOneTimeOffer(offer);
		Env.play.Cheat(new Cheat() { addSC = 500, addXP = 100 });

		Assert.True(Env.play.info.IsTutorialComplete());
		Assert.Null(Env.play.info.GetActiveOneTimeOffer());
		// The cheat's 100 XP lifts a new player to level 2.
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
		// The purchase is not paid, so the test waits up to 1000 frames for OnTransactionFailed;
		// RunUntil returns false on timeout.
		Assert.True(FrameLoop.RunUntil(() => failed, 1000));
		Env.play.CheckIfTapjoyCurrencyConsumed();
		// Extra frames give any late grant or Tapjoy notification time to arrive before the
		// checks.
		GameRun.Frames(10);

		Assert.False(succeeded);
		Assert.Equal(hc, Env.play.info.GetHardCurrencyOwned());
		Assert.Equal(sc, Env.play.info.GetSoftCurrencyOwned());
		Assert.Equal(0, Env.play.state.iapsPurchased);
		Assert.Empty(Env.play.state.pendingNotifications.OfType<TapjoyConsumeNotification>());
	}

	/// <summary>
	/// The PvP tutorial's box step is skipped for a player who already owns a boost: the start at
	/// that step moves on to fitting it.
	/// </summary>
	[Fact]
	public void The_pvp_tutorials_box_step_with_a_boost_already_owned_moves_on_to_fitting_it()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		Env.play.SavePvpTutorialState(PvpTutorialState.BOOST_MESSAGE);
		Env.play.PurchaseItemToInventory(Ref<VehicleSocketItemRef>("vs_torque_s"), 1, Purchase.DurableBySC);
		// Starting again at BOOST_MESSAGE with a boost already owned moves the state on to
		// EQUIP_BOOST and sets the UI_HandleBoostEquip exclusion.
		GameRun.Start(folder);
		Assert.Equal(PvpTutorialState.EQUIP_BOOST, Env.play.state.pvpTutorialState);
		Assert.NotNull(Env.play.GetExclusion<UI_HandleBoostEquip>());
	}
}
