using Game;
using UnityEngine;
using Xunit;

public class ScreensTests
{
	[Fact]
	public void The_bike_shop_opened_from_the_garage_buys_and_selects_a_bike()
	{
		GameRun.Start(GameRun.NewDataFolder());
		GameObject menu = ScreenBuilder.Menu();
		BikeShopScreen shop = ScreenBuilder.Screen<BikeShopScreen>(menu);
		GarageScreen garage = ScreenBuilder.Screen<GarageScreen>(menu);
		garage.Show();

		ScreenBuilder.Click(garage.buttonShop);
		Assert.Same(shop, GUIManager.Instance.CurrentVisibleScreen);
		VehicleRef bike = Env.play.reference.Get<VehicleRef>("t1b1");
		foreach (BikeShopScreenElement element in shop.ScrollList.GetComponentsInChildren<BikeShopScreenElement>())
			if (element.GetVehicle() == bike) ScreenBuilder.Tap(element.gameObject);
		Assert.Same(bike, shop.GetSelectedVehicle());
		int softCurrency = Env.play.info.GetSoftCurrencyOwned();
		ScreenBuilder.Click(shop.buyDeliveryPlate.BuyBySoftCurrencyButton);
		ScreenBuilder.Click(ScreenBuilder.Screen<ConfirmationContent>(UIManager.Instance.gameObject).YesButton);

		Assert.Equal(softCurrency - bike.get_price_SC(), Env.play.info.GetSoftCurrencyOwned());
		Assert.Same(bike, Env.play.info.GetSelectedVehicle().vehicle);
		Assert.Same(garage, GUIManager.Instance.CurrentVisibleScreen);
	}
}
