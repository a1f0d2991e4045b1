/*
 * Builds and runs the bike store screen. On show, it fills a horizontal scroll list with one
 * element per visible vehicle, placing dividers between them, and selects a bike. Selecting a bike
 * drives the 3D preview, the parameters plate and the buy/delivery or offer panel. Each frame it
 * eases the list toward the selected item and polls for offer and vehicle-list changes, rebuilding
 * through OnShow when the list differs. A background click toggles, through timed fades, between
 * the list view and a details view that hides all panels. Purchase, delivery and drive buttons ask
 * for confirmation where needed and then update the player's selected vehicle.
 */
using System.Collections.Generic;
using Game;
using Zenmetor.Localization;
using UnityEngine;

public class BikeShopScreen : GUIScreen
{
	/// <summary>
	/// Screen modes. The two Move values cover the fade in progress, and click handlers ignore
	/// clicks unless the mode is CarList or Details.
	/// </summary>
	private enum ShowMode
	{
		CarList,
		MoveToDetails,
		Details,
		MoveToCarList
	}

	public GameObject BikeShopElementPrefab;

	public GameObject BikeShopElementsDividorPrefab;

	public HorizontalScrollListForBikeShop ScrollList;

	public UISprite ScrollLineSprite;

	public UISprite ScrollPointSprite;

	public UIEventListener ScrollerEventListener;

	public BuyDeliveryPlate buyDeliveryPlate;

	public UISprite OfferSprite;

	public GameObject FTBObject;

	public PricePlate FTBPrice;

	public ButtonHelper FTBButton;

	public TokensInBikeShop TokensPlate;

	public GameObject TutorialArrows;

	private bool IsTutorial;

	/// <summary>
	/// Ids of the vehicles placed in the list, compared by CheckRuntimeChanges against the current
	/// vehicle list.
	/// </summary>
	private HashSet<string> _bikesHashSet = new HashSet<string>();

	private ShowMode _showMode;

	/// <summary>
	/// One-shot vehicle to select on the next OnShow, which clears it after use.
	/// </summary>
	public VehicleRef VehicleForSelect;

	/// <summary>
	/// Set by any drag, so that a press released after dragging is not treated as a tap.
	/// </summary>
	private bool _wasMove;

	/// <summary>
	/// Order number of the selected element, used to compute the target scroll offset.
	/// </summary>
	private int _selectedVehicleNum = -1;

	private VehicleRef _selectedVehicle;

	/// <summary>
	/// While true, OnAfterUpdate keeps easing the list toward the selected item; any press clears
	/// it.
	/// </summary>
	private bool _needTryToScrollToSelectedItem;

	public VehicleRef GetSelectedVehicle()
	{
		return _selectedVehicle;
	}

	/// <summary>
	/// Picks the first vehicle of the given tier as the pending selection and shows the screen; if
	/// no tier matches, the previous VehicleForSelect stays as it was.
	/// </summary>
	public static void ShowWithBikeForTier(int tierNum)
	{
		List<VehicleRef> allVehicles = GetAllVehicles();
		for (int i = 0; i < allVehicles.Count; i++)
		{
			if (allVehicles[i].tier == tierNum)
			{
				((BikeShopScreen)GUIManager.Instance.BikeShopScreen).VehicleForSelect = allVehicles[i];
				break;
			}
		}
		GUIManager.Instance.BikeShopScreen.Show();
	}

	protected override void OnAwake()
	{
		DefBackwardScreen = UIManager.GUIManager.GarageScreen;
		buyDeliveryPlate.BuyByHardCurrencyButton.SetFlowType(UIElement.STORE_PURCHASE_BIKE);
		buyDeliveryPlate.BuyByHardCurrencyOnlyButton.SetFlowType(UIElement.STORE_PURCHASE_BIKE);
		buyDeliveryPlate.BuyBySoftCurrencyButton.SetFlowType(UIElement.STORE_PURCHASE_BIKE);
		FTBButton.SetFlowType(UIElement.STORE_PURCHASE_BIKE);
	}

	protected override void BeforeFirstShow()
	{
		buyDeliveryPlate.OnBuyBySoftCurrencyClick = OnBuyBySoftCurrency;
		buyDeliveryPlate.OnBuyByHardCurrencyClick = OnBuyByHardCurrency;
		buyDeliveryPlate.OnDeliveryClick = OnDelivery;
		buyDeliveryPlate.OnDriveClick = OnDrive;
		FTBButton.SetOnClickDelegate(OnFTBButtonClick);
	}

	protected override void OnShow()
	{
		// Tutorial mode is on when a store override exists and its bike list does not hold exactly
		// one vehicle.
		IsTutorial = Env.play.exclusions.Has<UI_OverrideBikesStore>() && 1 != Env.play.exclusions.Get<UI_OverrideBikesStore>().bikesStore.Count;
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Shop);
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.None);
		UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeShop);
		UIManager.GUIManager.ParametersPlate.Show();
		UIManager.GUIManager.ParametersPlate.ShowByRotating();
		UIManager.GUIManager.Background3D.OnBackgroundClick = SwitchToShowDetails;
		FillList();
		if (VehicleForSelect == null)
		{
			// Without a pending vehicle, the player's currently selected vehicle is highlighted.
			SelectElement(Env.play.info.GetSelectedVehicle().vehicle);
		}
		else
		{
			SelectElement(VehicleForSelect);
			VehicleForSelect = null;
		}
		Env.playhaven.Handle_BikesStore_Launch();
		if (Env.play.exclusions.Has<UI_BikesStoreOpenHandler>())
		{
			Env.play.exclusions.Get<UI_BikesStoreOpenHandler>().onStoreOpened();
		}
		BadgeNewCountController.IComeIn(BadgeNewCountController.Category.Bikes);
	}

	protected override void OnHide()
	{
		ScrollList.Clear();
		Resources.UnloadUnusedAssets();
		GUIManager.Instance.MainTopPlate.gameObject.SetActive(true);
		UIManager.GUIManager.ParametersPlate.Hide();
		// An empty handler replaces the details toggle, so background clicks do nothing once the
		// screen is hidden.
		UIManager.GUIManager.Background3D.OnBackgroundClick = delegate
		{
		};
	}

	/// <summary>
	/// Counts the vehicles that are neither Locked nor Invisible.
	/// </summary>
	private int _getAvailVehicles()
	{
		List<VehicleRef> allVehicles = GetAllVehicles();
		int num = 0;
		for (int i = 0; i < allVehicles.Count; i++)
		{
			PurchaseState vehiclePurchaseState = Env.play.info.GetVehiclePurchaseState(allVehicles[i]);
			if (vehiclePurchaseState != PurchaseState.Locked && vehiclePurchaseState != PurchaseState.Invisible)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns 0 when there is no UI manager or the GUI is not active; otherwise it delegates to
	/// the screen instance.
	/// </summary>
	public static int GetAvailVehicles()
	{
		if (null == UIManager.Instance || !global::UIManager.IsOnGUI())
		{
			return 0;
		}
		return ((BikeShopScreen)GUIManager.Instance.BikeShopScreen)._getAvailVehicles();
	}

	/// <summary>
	/// True when at least one vehicle is both Available and on sale.
	/// </summary>
	public static bool CheckSalesInBikesShop()
	{
		List<VehicleRef> allVehicles = GetAllVehicles();
		for (int i = 0; i < allVehicles.Count; i++)
		{
			if (Env.play.info.GetVehiclePurchaseState(allVehicles[i]) == PurchaseState.Available && allVehicles[i].get_isOnSale())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An override list, when present, replaces the full store list.
	/// </summary>
	private static List<VehicleRef> GetAllVehicles()
	{
		UI_OverrideBikesStore uI_OverrideBikesStore = Env.play.exclusions.Get<UI_OverrideBikesStore>();
		return (uI_OverrideBikesStore == null) ? Env.play.info.GetAllVehiclesInStore() : uI_OverrideBikesStore.bikesStore;
	}

	/// <summary>
	/// Invisible vehicles are skipped, and the order number passed to each element is its index in
	/// the full list. After each placed bike except the last in the list, its tier is compared with
	/// the next entry: tiers 1, 1, 2 give bike, small white divider, bike, big tier-1 divider, big
	/// tier-2 divider, bike.
	/// </summary>
	private void FillList()
	{
		ScrollList.Clear();
		_bikesHashSet.Clear();
		List<VehicleRef> allVehicles = GetAllVehicles();
		for (int i = 0; i < allVehicles.Count; i++)
		{
			if (Env.play.info.GetVehiclePurchaseState(allVehicles[i]) != PurchaseState.Invisible)
			{
				AddBikeToList(allVehicles[i], i);
				_bikesHashSet.Add(allVehicles[i].id);
				if (allVehicles.Count - 1 != i)
				{
					int tier = allVehicles[i].tier;
					int tier2 = allVehicles[i + 1].tier;
					if (tier == tier2)
					{
						AddDividor(false, Color.white);
					}
					else
					{
						AddDividor(true, UIUtils.GetTierColor(tier));
						AddDividor(true, UIUtils.GetTierColor(tier2));
					}
				}
			}
		}
		ScrollList.FinishAddingElements();
	}

	private void AddBikeToList(VehicleRef vehicle, int orderNum)
	{
		GameObject obj = Object.Instantiate(BikeShopElementPrefab) as GameObject;
		BikeShopScreenElement component = obj.GetComponent<BikeShopScreenElement>();
		component.Init(vehicle, orderNum);
		// Each bike element takes 420 units in the scroll list.
		ScrollList.AddElement(component.gameObject, 420f);
		UIEventListener component2 = obj.GetComponent<UIEventListener>();
		// Press and drag are both hooked so that OnPress can tell a tap from a drag.
		component2.onPress += OnPress;
		component2.onDrag += OnDrag;
		ScrollList.AddTouchEventListener(component2);
	}

	private void AddDividor(bool isBig, Color color)
	{
		GameObject obj = Object.Instantiate(BikeShopElementsDividorPrefab) as GameObject;
		BikeShopScreenElementDividor component = obj.GetComponent<BikeShopScreenElementDividor>();
		component.Init(color, isBig);
		ScrollList.AddElement(component.gameObject, 10f);
	}

	/// <summary>
	/// Any press stops the automatic scroll. A release without a drag since the press selects the
	/// element and notifies the item-selected hook if one is registered.
	/// </summary>
	private void OnPress(GameObject go, bool IsPressed)
	{
		_needTryToScrollToSelectedItem = false;
		if (IsPressed)
		{
			_wasMove = false;
		}
		else if (!_wasMove)
		{
			BikeShopScreenElement component = go.GetComponent<BikeShopScreenElement>();
			if (null != component)
			{
				SelectElement(component);
			}
			UI_BikesStoreItemSelected uI_BikesStoreItemSelected = Env.play.exclusions.Get<UI_BikesStoreItemSelected>();
			if (uI_BikesStoreItemSelected != null)
			{
				uI_BikesStoreItemSelected.onItemSelected();
			}
		}
	}

	private void OnDrag(GameObject go, Vector2 dragVector)
	{
		_wasMove = true;
	}

	private void SelectElement(BikeShopScreenElement bsse)
	{
		SelectElement(bsse.GetOrderNum());
	}

	/// <summary>
	/// Finds the element showing this vehicle. If none matches, it falls back to order number 0; if
	/// that number also has no element, nothing ends up selected.
	/// </summary>
	private void SelectElement(VehicleRef vehicle)
	{
		for (int i = 0; i < ScrollList.GetElements().Count; i++)
		{
			BikeShopScreenElement component = ScrollList.GetElements()[i].GetComponent<BikeShopScreenElement>();
			if (null != component && component.GetVehicle() == vehicle)
			{
				SelectElement(component.GetOrderNum());
				return;
			}
		}
		SelectElement(0);
	}

	/// <summary>
	/// Offset that centres an item, using 430 units per item. With item 3 and a screen width of
	/// 1280, num = 1290 - 640 = 650, giving -650 - 215 = -865.
	/// </summary>
	private float GetItemScrollOffset(int itemNum)
	{
		float content_width = 430f;
		float num = content_width * (float)itemNum - global::UIManager.ActiveScreenWidth * 0.5f;
		return 0f - num - content_width * 0.5f;
	}

	/// <summary>
	/// Marks only the element with this order number as selected and clears the glow on all others.
	/// For the match, it stores the vehicle, restarts the auto-scroll and refreshes the parameters
	/// plate and the 3D model. The model is shown with the configured customization when the bike
	/// is the current offer vehicle.
	/// </summary>
	private void SelectElement(int num)
	{
		MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.ButtonSelection);
		for (int i = 0; i < ScrollList.GetElements().Count; i++)
		{
			BikeShopScreenElement component = ScrollList.GetElements()[i].GetComponent<BikeShopScreenElement>();
			if (null == component)
			{
				continue;
			}
			if (component.GetOrderNum() == num)
			{
				component.SetSelected(true);
				_selectedVehicle = component.GetVehicle();
				_selectedVehicleNum = num;
				_needTryToScrollToSelectedItem = true;
				UIManager.GUIManager.ParametersPlate.Show();
				UIManager.GUIManager.ParametersPlate.Init(_selectedVehicle, null);
				if (IsNeedFTB(_selectedVehicle))
				{
					UIManager.GUIManager.Background3D.ShowVehicleWithCustomization(_selectedVehicle, Env.play.config.ftboCustomization);
				}
				else
				{
					UIManager.GUIManager.Background3D.ShowVehicle(_selectedVehicle);
				}
				// RecheckFTB reads the vehicle from the buy plate, so the plate must be
				// initialised first.
				buyDeliveryPlate.InitForVehicle(component.GetVehicle());
				RecheckFTB();
			}
			else
			{
				component.SetSelected(false);
			}
		}
	}

	protected override void OnAfterUpdate()
	{
		if (_needTryToScrollToSelectedItem)
		{
			float currentOffset = ScrollList.GetCurrentOffset();
			float itemScrollOffset = GetItemScrollOffset(_selectedVehicleNum);
			// Moves a fifth of the remaining distance each frame: from 0 toward -865 gives -173,
			// then -311.4, closing in geometrically.
			float value = (currentOffset * 4f + itemScrollOffset) * 0.2f;
			ScrollList.SetCurrentOffset(value);
		}
		TutorialArrows.SetActive(IsTutorial && _showMode == ShowMode.CarList);
		CheckRuntimeChanges();
	}

	private int checkStep = 0;

	/// <summary>
	/// Checks the offer panel every frame. The list comparison runs only on every sixth call:
	/// checkStep climbs 0 to 5 on five calls and resets on the sixth. A count mismatch or an
	/// unknown id triggers a full OnShow, which rebuilds the list and resets the selection.
	/// </summary>
	private void CheckRuntimeChanges()
	{
		UpdateFTBObject();
		if (checkStep < 5)
		{
			checkStep++;
			return;
		}
		checkStep = 0;
		List<VehicleRef> allVehicles = GetAllVehicles();
		if (allVehicles.Count != _bikesHashSet.Count)
		{
			OnShow();
			return;
		}
		for (int i = 0; i < allVehicles.Count; i++)
		{
			if (!_bikesHashSet.Contains(allVehicles[i].id))
			{
				OnShow();
				break;
			}
		}
	}

	/// <summary>
	/// Starts a 0.2 s fade to black while the camera moves to the preview snap. The background
	/// handler is swapped so that the next click returns to the list.
	/// </summary>
	private void SwitchToShowDetails()
	{
		if (_showMode == ShowMode.CarList)
		{
			_showMode = ShowMode.MoveToDetails;
			UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(0f, 1f, 0.2f, false, OnToDetailsFadeOut);
			UIManager.GUIManager.Background3D.OnBackgroundClick = OnDetailsBackClick;
			UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeShopPreview);
		}
	}

	/// <summary>
	/// At full black, it hides the panels and the list, then fades back in.
	/// </summary>
	private void OnToDetailsFadeOut()
	{
		GUIManager.Instance.MainTopPlate.gameObject.SetActive(false);
		UIManager.GUIManager.ParametersPlate.Hide();
		buyDeliveryPlate.gameObject.SetActive(false);
		FTBObject.SetActive(false);
		OfferSprite.gameObject.SetActive(false);
		TokensPlate.gameObject.SetActive(false);
		ScrollList.gameObject.SetActive(false);
		UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(1f, 0f, 0.2f, false, OnToDetailsFadeIn);
	}

	private void OnToDetailsFadeIn()
	{
		_showMode = ShowMode.Details;
	}

	/// <summary>
	/// Mirror of SwitchToShowDetails, run only from the settled Details mode.
	/// </summary>
	private void OnDetailsBackClick()
	{
		if (_showMode == ShowMode.Details)
		{
			_showMode = ShowMode.MoveToCarList;
			UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(0f, 1f, 0.2f, false, OnToListFadeOut);
			UIManager.GUIManager.Background3D.OnBackgroundClick = SwitchToShowDetails;
			UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeShop);
		}
	}

	private void OnToListFadeOut()
	{
		GUIManager.Instance.MainTopPlate.gameObject.SetActive(true);
		UIManager.GUIManager.ParametersPlate.Show();
		// Restores the offer panel or the buy plate, plus the offer sprite and tokens plate hidden
		// when entering details.
		RecheckFTB();
		ScrollList.gameObject.SetActive(true);
		UIManager.CameraEffects.SetBaseColor(new Color(0f, 0f, 0f)).Fade(1f, 0f, 0.2f, false, OnToListFadeIn);
	}

	private void OnToListFadeIn()
	{
		_showMode = ShowMode.CarList;
	}

	/// <summary>
	/// Selects the vehicle only when the player owns it, and reports whether it did.
	/// </summary>
	private bool TryToSelectPurchasedVehicle(VehicleRef vehicle)
	{
		VehicleState ownedVehicleState = Env.play.info.GetOwnedVehicleState(vehicle);
		if (ownedVehicleState != null)
		{
			Env.play.SelectVehicle(ownedVehicleState);
			return true;
		}
		return false;
	}

	/// <summary>
	/// When the bank helper returns false, a confirmation is shown. Its text differs when the
	/// player's current tier is below the bike's tier, and confirming runs DoBuyBySoftCurrency.
	/// </summary>
	private void OnBuyBySoftCurrency()
	{
		if (!BankDialog.CreateDialogIfNeedForPurchasing(_selectedVehicle, Purchase.DurableBySC))
		{
			if (Env.play.info.GetCurrentTier() < _selectedVehicle.tier)
			{
				UIMessages.CreateConfirmationQuestionMessage(string.Format(Strings.GetParticularString("Bike purchase confirmation question text", "Destroy the competition in PVP with this bike!\nReach TIER {0} to use this bike in all other events."), _selectedVehicle.tier.ToString()), Strings.GetParticularString("Bike purchase confirmation question caption", "PLEASE NOTE"), UIUtils.GetFinalItemPrice(_selectedVehicle), false, DoBuyBySoftCurrency);
			}
			else
			{
				UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Bike purchase confirmation question text", "DO YOU REALLY WANT PURCHASE BIKE FOR"), Strings.GetParticularString("Bike purchase confirmation question caption", "CONFIRM PURCHASE BIKE CAPTION"), UIUtils.GetFinalItemPrice(_selectedVehicle), false, DoBuyBySoftCurrency);
			}
		}
	}

	/// <summary>
	/// After the purchase, an owned vehicle is selected and the garage is shown. The purchase hook
	/// is called either way.
	/// </summary>
	private void DoBuyBySoftCurrency()
	{
		Env.play.PurchaseVehicle(_selectedVehicle, Purchase.DurableBySC);
		if (TryToSelectPurchasedVehicle(_selectedVehicle))
		{
			GUIManager.Instance.GarageScreen.Show();
		}
		Game_BikePurchasedHandler game_BikePurchasedHandler = Env.play.exclusions.Get<Game_BikePurchasedHandler>();
		if (game_BikePurchasedHandler != null)
		{
			game_BikePurchasedHandler.onBikePurchased();
		}
	}

	/// <summary>
	/// Same flow as the soft-currency path, but with the hard-currency price and a true
	/// hard-currency flag on the message.
	/// </summary>
	private void OnBuyByHardCurrency()
	{
		if (!BankDialog.CreateDialogIfNeedForPurchasing(_selectedVehicle, Purchase.InstantByHC))
		{
			if (Env.play.info.GetCurrentTier() < _selectedVehicle.tier)
			{
				UIMessages.CreateConfirmationQuestionMessage(string.Format(Strings.GetParticularString("Bike purchase confirmation question text", "Destroy the competition in PVP with this bike!\nReach TIER {0} to use this bike in all other events."), _selectedVehicle.tier.ToString()), Strings.GetParticularString("Bike purchase confirmation question caption", "PLEASE NOTE"), UIUtils.GetFinalItemPrice(_selectedVehicle, true), true, DoBuyByHardCurrency);
			}
			else
			{
				UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Bike purchase confirmation question text", "DO YOU REALLY WANT PURCHASE BIKE FOR"), Strings.GetParticularString("Bike purchase confirmation question caption", "CONFIRM PURCHASE BIKE CAPTION"), UIUtils.GetFinalItemPrice(_selectedVehicle, true), true, DoBuyByHardCurrency);
			}
		}
	}

	private void DoBuyByHardCurrency()
	{
		Env.play.PurchaseVehicle(_selectedVehicle, Purchase.InstantByHC);
		if (TryToSelectPurchasedVehicle(_selectedVehicle))
		{
			GUIManager.Instance.GarageScreen.Show();
		}
		Game_BikePurchasedHandler game_BikePurchasedHandler = Env.play.exclusions.Get<Game_BikePurchasedHandler>();
		if (game_BikePurchasedHandler != null)
		{
			game_BikePurchasedHandler.onBikePurchased();
		}
	}

	private void OnDrive()
	{
		VehicleState ownedVehicleState = Env.play.info.GetOwnedVehicleState(_selectedVehicle);
		Env.play.SelectVehicle(ownedVehicleState);
		Game_BikePurchasedHandler game_BikePurchasedHandler = Env.play.exclusions.Get<Game_BikePurchasedHandler>();
		if (game_BikePurchasedHandler != null)
		{
			game_BikePurchasedHandler.onBikeDrive();
		}
	}

	/// <summary>
	/// Asks for confirmation at the vehicle's hard-currency delivery price unless the bank helper
	/// handles it; confirming runs DoDelivery.
	/// </summary>
	private void OnDelivery()
	{
		if (!BankDialog.CreateDialogIfNeedForDelivery(_selectedVehicle))
		{
			UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Bike delivery confirmation question text", "DO YOU REALLY WANT DELIVERY BIKE FOR"), Strings.GetParticularString("Bike delivery confirmation question caption", "CONFIRM DELIVERY BIKE CAPTION"), _selectedVehicle.deliveryPrice_HC, true, DoDelivery);
		}
	}

	private void DoDelivery()
	{
		VehicleDelivery vehicleDeliveryState = Env.play.info.GetVehicleDeliveryState(_selectedVehicle);
		Env.play.ForceVehicleDelivering(vehicleDeliveryState);
		if (TryToSelectPurchasedVehicle(_selectedVehicle))
		{
			GUIManager.Instance.GarageScreen.Show();
		}
	}

	/// <summary>
	/// True only when an offer exists, carries a vehicle and that vehicle is this one.
	/// </summary>
	private bool IsNeedFTB(VehicleRef vehicle)
	{
		FTBOfferData fTBOfferData = FTBOfferData.CheckFTBOffer();
		VehicleRef vehicleRef = (fTBOfferData == null) ? null : fTBOfferData.vehicle;
		return vehicleRef != null && vehicle == vehicleRef;
	}

	private bool IsMonsterBike(VehicleRef vehicle)
	{
		return vehicle.id == Env.play.config.monsterVehicle;
	}

	/// <summary>
	/// Shows the offer panel instead of the buy plate for the offer vehicle and initialises its
	/// price.
	/// </summary>
	private void RecheckFTB()
	{
		bool flag = IsNeedFTB(buyDeliveryPlate.GetVehicle());
		FTBObject.SetActive(flag);
		buyDeliveryPlate.gameObject.SetActive(!flag);
		FTBOfferData fTBOfferData = FTBOfferData.CheckFTBOffer();
		VehicleRef vehicleRef = (fTBOfferData == null) ? null : fTBOfferData.vehicle;
		if (flag)
		{
			FTBPrice.Init(vehicleRef);
		}
		OfferSprite.gameObject.SetActive(true);
		TokensPlate.gameObject.SetActive(true);
	}

	/// <summary>
	/// Once the offer stops being enabled while its panel is visible, it switches back to the buy
	/// plate.
	/// </summary>
	private void UpdateFTBObject()
	{
		if (FTBObject.activeSelf)
		{
			if (!FTBOfferData.CheckFTBOfferEnable())
			{
				FTBObject.SetActive(false);
				buyDeliveryPlate.gameObject.SetActive(true);
			}
			OfferSprite.gameObject.SetActive(true);
			TokensPlate.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Opens the offer message only when an offer currently exists.
	/// </summary>
	private void OnFTBButtonClick()
	{
		FTBOfferData fTBOfferData = FTBOfferData.CheckFTBOffer();
		if (fTBOfferData != null)
		{
			FTBMessageContent.CreateFTBMessage(fTBOfferData, FTBMessageContent.MsgFlow.WithTimerGoBank);
		}
	}
}
