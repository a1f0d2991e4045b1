/*
 * Checks that the game starts offline in a new data folder with the reference config's new-game
 * currencies and vehicle, that a malformed, empty or null save gives a fresh profile, and that
 * starting again on the same folder keeps a purchase's currency and vehicle.
 */
using System.IO;
using Game;
using Xunit;

public class StartTests
{
	[Fact]
	public void The_game_boots_offline_with_the_references_starting_values()
	{
		GameRun.Start(GameRun.NewDataFolder());

		GameRef config = Env.play.config;
		Assert.True(Env.flags.Has(EnvFlags.PlayStateLoaded));
		Assert.Equal(config.newGame_SC, Env.play.info.GetSoftCurrencyOwned());
		Assert.Equal(config.newGame_HC, Env.play.info.GetHardCurrencyOwned());
		Assert.Equal(config.newGame_Vehicle, Env.play.info.GetSelectedVehicle().vehicle);
		Assert.Contains("t1b0", Program.Summary());
	}

	[Theory]
	[InlineData("{ not json")]
	[InlineData("")]
	[InlineData("null")]
	[InlineData("{\"attributes\":{\"SoftCurrencyOwned\":\"lots\"}}")]
	public void A_missing_or_malformed_save_starts_a_fresh_profile(string save)
	{
		string folder = GameRun.NewDataFolder();
		// The save file is written before Start so that Start reads it.
		File.WriteAllText(Path.Combine(folder, "offline_progress.json"), save);
		GameRun.Start(folder);

		Assert.Equal(Env.play.config.newGame_SC, Env.play.info.GetSoftCurrencyOwned());
	}

	[Fact]
	public void A_saved_game_started_again_keeps_its_progress()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		VehicleRef bike = Env.play.reference.Get<VehicleRef>("t1b1");
		// The purchase changes the soft currency, so the value checked after the restart differs
		// from the new-game value.
		Env.play.PurchaseVehicle(bike, Purchase.DurableBySC);
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();

		// Starting again on the same folder loads the saved progress.
		GameRun.Start(folder);

		Assert.Equal(softCurrency, Env.play.info.GetSoftCurrencyOwned());
		Assert.NotNull(Env.play.info.GetVehiclesOwned().Find(v => v.vehicle.id == "t1b1"));
	}
}
