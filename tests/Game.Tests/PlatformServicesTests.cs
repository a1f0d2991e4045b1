/*
 * Covers the game's ties to platform services: analytics, sound settings, ad placements, in-app
 * purchases, local reminders, the achievements login and the network error box. Each test starts
 * the game and then checks what the plugin-side recorders AStats, AAds, ANotificationManager and
 * AInAppPurchase saw. Tests that need a dialog first build a minimal UI hierarchy with UIRoot, so
 * UIManager and UIMessages can find their cameras and panels, and then read the single stacked
 * message box through ShownBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.JSON;
using Zenmetor.Plugins.AInAppPurchase;

public class PlatformServicesTests
{
	/// <summary>
	/// The scene's UI root as UIManager and UIMessages look it up: its camera and the message-box
	/// camera with its panels.
	/// </summary>
	static GameObject UIRoot()
	{
		GameObject root = new GameObject("UIRoot");
		// The root stays inactive while children and components are added. Under Unity's rules,
		// the components therefore do not wake until the hierarchy below them exists, and
		// activating the root at the end wakes them together.
		root.SetActive(false);
		root.AddComponent<UIRoot>();
		GameObject camera = Child(root, "Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();
		GameObject messages = Child(root, "MessagesCamera");
		messages.AddComponent<Camera>();
		messages.AddComponent<UICamera>();
		Child(messages, "AnchorMessageBox/Panel").AddComponent<UIPanel>();
		Child(messages, "AnchorMessageBox/PanelGB/GrayBackground").AddComponent<UISprite>();
		root.AddComponent<UIManager>();
		root.SetActive(true);
		return root;
	}

	static GameObject Child(GameObject parent, string path)
	{
		return DialogBuilder.Child(parent, path);
	}

	/// <summary>
	/// The message box UIMessages shows (the top of its stack).
	/// </summary>
	static MessageBox ShownBox()
	{
		// Fails unless exactly one box is stacked. Single then also requires exactly one active
		// MessageBox under the UI manager.
		Assert.Equal(1, UIMessages.GetMessageBoxesStackLength());
		return UIManager.Instance.gameObject.GetComponentsInChildren<MessageBox>(false).Single();
	}

	[Fact]
	public void A_purchase_raises_its_analytics_event_with_the_fields_the_game_computes()
	{
		GameRun.Start(GameRun.NewDataFolder());
		VehicleRef bike = Env.play.reference.Get<VehicleRef>("t1b1");
		int price = Env.play.info.GetPurchaseItemCost(bike, Purchase.DurableBySC).SC;
		// Clears recorded events so that only the purchase's own events are matched.
		AStats.ClearEvents();

		Env.play.PurchaseVehicle(bike, Purchase.DurableBySC);

		AStats.TrackedEvent sink = Assert.Single(AStats.Events, e => e.Tracker == "Kontagent" && e.Name == "SC_SINK");
		// The first three fields are fixed. Field 4 holds the price, and field 5 holds a JSON
		// object with the item, currency, amount and the soft currency balance after the purchase.
		Assert.Equal(new[] { "ECO", "SC_SINK", "" }, sink.Fields.Take(3));
		Assert.Equal(price.ToString(), sink.Fields[4]);
		Dictionary<string, string> data = JSONCodec.Decode<Dictionary<string, string>>(sink.Fields[5]);
		Assert.Equal("t1b1", data["item"]);
		Assert.Equal("SC", data["cur"]);
		Assert.Equal(price.ToString(), data["amt"]);
		Assert.Equal(Env.play.info.GetSoftCurrencyOwned().ToString(), data["sc"]);
	}

	[Fact]
	public void The_sound_switch_reaches_the_sound_engine_and_is_kept_across_a_restart()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		Assert.True(SRSoundManager.IsActivated);

		// What the settings plate does when the sound switch is turned off.
		SRSoundManager.smInstance.VolumeSounds = 0f;
		Env.settings.Save();
		// The volume is set back to 1 without saving, so the 0 read after the restart can only
		// come from the saved settings. Music volume stays at 1.
		SRSoundManager.smInstance.VolumeSounds = 1f;

		GameRun.Start(folder);

		Assert.Equal(0f, SRSoundManager.smInstance.VolumeSounds);
		Assert.Equal(1f, SRSoundManager.smInstance.VolumeMusic);
	}

	[Fact]
	public void Ad_placements_that_show_nothing_end_as_dismissed_and_free_the_queue()
	{
		Assert.True(Program.Start(GameRun.NewDataFolder(), Program.OfflineFlags | EnvFlags.SkipTutorial, 3000));
		AAds.PlayHaven.ClearRequests();

		Env.playhaven.Handle_TierUnlocked(2);
		Env.playhaven.Handle_WinstreakEnd(3);
		// Queued placements are requested only on a flush and the frames after it, and they come
		// out in the order they were handled.
		Env.playhaven.FlushQueue();
		GameRun.Frames(3);
		Assert.Equal(new[] { "tier_2", "winstreak_fail_3" }, AAds.PlayHaven.Requests);

		// Dismissed placements are not wanted any more.
		Env.playhaven.FlushQueue();
		GameRun.Frames(3);
		// A second flush requests nothing more, so both placements left the queue.
		Assert.Equal(2, AAds.PlayHaven.Requests.Count);
	}

	[Fact]
	public void An_IAP_answered_unpaid_grants_nothing_and_one_a_test_approves_is_validated_and_granted()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		IAPRef iap = Env.play.reference.Get<IAPRef>("iap_gold_small");
		int hardCurrency = Env.play.info.GetHardCurrencyOwned();
		bool failed = false;

		// Without an approval, the purchase answer is a failure: OnTransactionFailed fires and
		// hard currency is unchanged.
		Env.netflow.ExecuteOperation(new IAPPurchase(iap) { OnTransactionFailed = code => failed = true });
		FrameLoop.RunUntil(() => !Env.netflow.HasOngoingOperation(), 1000);

		Assert.True(failed);
		Assert.Equal(hardCurrency, Env.play.info.GetHardCurrencyOwned());

		// The approval is set before the purchase, and the completion handler is attached before
		// executing, so the approved transaction is caught.
		AInAppPurchase.ApproveNextPurchase();
		IAPs.Transaction completed = null;
		Env.iaps.OnPurchaseCompleted += t => completed = t;
		Env.netflow.ExecuteOperation(new IAPPurchase(iap));
		FrameLoop.RunUntil(() => !Env.netflow.HasOngoingOperation(), 1000);

		Assert.Equal("iap_gold_small", completed.productId);
		Assert.Equal(hardCurrency + iap.gain_HC, Env.play.info.GetHardCurrencyOwned());
		// The granted hard currency survives a restart on the same folder.
		GameRun.Start(folder);
		Assert.Equal(hardCurrency + iap.gain_HC, Env.play.info.GetHardCurrencyOwned());
	}

	[Fact]
	public void Pausing_schedules_the_reminders_resuming_clears_them_and_the_setting_switches_them_off()
	{
		GameRun.Start(GameRun.NewDataFolder());

		FrameLoop.Pause(true);
		// The reminder is scheduled three days ahead: 3 * 24 * 3600 = 259200 seconds.
		Assert.Contains(ANotificationManager.Scheduled, n => n.Message == "Several days has passed since you were in game. Go back!" && n.SecondsFromNow == 3 * 24 * 3600);
		FrameLoop.Pause(false);
		Assert.Empty(ANotificationManager.Scheduled);

		// With notifications disabled, pausing schedules nothing.
		Env.notifications.Enabled = false;
		FrameLoop.Pause(true);
		Assert.Empty(ANotificationManager.Scheduled);
	}

	[Fact]
	public void Signed_out_achievements_ask_the_player_to_log_in()
	{
		GameRun.Start(GameRun.NewDataFolder());
		UIRoot();
		SafeHouseScreen screen = new GameObject("SafeHouseScreen").AddComponent<SafeHouseScreen>();
		screen.ButtonAchievements = new GameObject("ButtonAchievements").AddComponent<ButtonHelper>();
		screen.Init();

		// The test never signs in, so clicking the achievements button shows the login request
		// box.
		screen.ButtonAchievements.EmulateClick();

		Assert.Equal("Please login to Game Center to access Achievements", ShownBox().GetTextLabel().text);
	}

	[Fact]
	public void The_online_start_with_no_server_ends_in_netflows_error_box()
	{
		// Flags of 0 make this an online start, which returns false when there is no server. The
		// 300 frames below give netflow time to fail and show its box.
		Assert.False(Program.Start(GameRun.NewDataFolder(), 0, 0));
		UIRoot();
		FrameLoop.Run(300);

		Assert.False(Env.flags.Has(EnvFlags.TelbeToConnectionEstablished));
		MessageBox box = ShownBox();
		Assert.Equal("Network Error", box.GetCaptionLabel().text);
		Assert.StartsWith("Network error has occurred.", box.GetTextLabel().text);
		Assert.Equal("OK", box.transform.FindChild("CenterPoint/ErrorWithDetailsContent/ButtonRetry/Label").GetComponent<UILabel>().text);
	}
}
