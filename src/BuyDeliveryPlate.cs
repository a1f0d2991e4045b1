/*
 * Drives a shop plate for either a vehicle or one of its parts, showing the widget group that
 * matches its purchase state: buy, delivery countdown, owned, drive, fit, fitted, locked or season
 * token prize. A caller first picks the item with InitForVehicle or InitForVehiclePart. Each
 * Update then polls Env.play.info and maps the result to an ItemState. Only when that differs from
 * the stored state does it rebuild the visuals through SetState. Button clicks are forwarded to
 * public Action fields that the owning screen assigns.
 */
using UnityEngine;
using Game;

public class BuyDeliveryPlate : MonoBehaviour
{
	public GameObject BuyObject;
	public GameObject BuyHCOnlyObject;
	public GameObject DeliveryObject;
	public GameObject OwnedObject;
	public GameObject FitObject;
	public GameObject FittedObject;
	public GameObject LockedObject;
	public UILabel LockedText;
	
	public ButtonHelper DriveButton;
	public GameObject DriveObject;
	
	public ButtonHelper BuyBySoftCurrencyButton;
	public ButtonHelper BuyByHardCurrencyButton;
	public ButtonHelper BuyByHardCurrencyOnlyButton;
	public ButtonHelper DeliveryButton;
	public ButtonHelper FitButton;
	
	public GameObject TokenPrizeObject;
	public ButtonHelper TokenPrizeDetailsButton;
	public UILabel TokenPrizePriceLabel;
	
    public PricePlate SoftCurrencyPriceItem;
    public PricePlate HardCurrencyPriceItem;
	public PricePlate HardCurrencyOnlyPriceItem;
	
	public UILabel DeliveryPriceLabel;
	public UILabel DeliveryTimeLabel;
	
	public SaleTimerBadge saleTimerBadge;
	
	/// <summary>
	/// Defaults are empty lambdas, so the click forwarders can Invoke before the owning screen
	/// assigns handlers; both hard-currency buy buttons share OnBuyByHardCurrencyClick.
	/// </summary>
	public System.Action OnBuyBySoftCurrencyClick = () => {};
	public System.Action OnBuyByHardCurrencyClick = () => {};
	public System.Action OnDeliveryClick = () => {};
	public System.Action OnDriveClick = () => {};
	public System.Action OnFitClick = () => {};
	
	Game.VehicleRef			_vehicle;
	Game.VehiclePartRef		_part;
	
	/// <summary>
	/// NoSet is never returned by PurchaseStateToItemState, so storing it makes the next Update see
	/// a change and redraw.
	/// </summary>
	enum ItemState
	{
		NoSet,
		Fitted,
		Purchased,
		Available,
		Delivering,
		Locked,
		Invisible,
		OngoingSeasonPrize,
	}
	
	private ItemState _state;
	
	public Game.VehicleRef GetVehicle()
	{
		return _vehicle;
	}
	
	/// <summary>
	/// A purchase counts as Fitted only when the part is equipped on the owned vehicle, or, with no
	/// part, when the vehicle is the selected one; purchase states without a case become Invisible.
	/// </summary>
	private ItemState PurchaseStateToItemState(Game.PurchaseState pState, Game.VehicleRef vehicle, Game.VehiclePartRef part)
	{
		switch (pState)
		{
		case Game.PurchaseState.Available:
			return ItemState.Available;
		case Game.PurchaseState.Delivering:
			return ItemState.Delivering;
		case Game.PurchaseState.Locked:
			return ItemState.Locked;
		case Game.PurchaseState.Purchased:
			if (part != null)
			{
				if (Env.play.info.IsVehiclePartEquipped(Env.play.info.GetOwnedVehicleState(vehicle), part))
					return ItemState.Fitted;
			}
			else
			{
				if (Env.play.info.GetSelectedVehicle().vehicle.Equals(vehicle))
					return ItemState.Fitted;
			}
			
			return ItemState.Purchased;
		case Game.PurchaseState.OngoingSeasonPrize:
			return ItemState.OngoingSeasonPrize;
		}
		
		return ItemState.Invisible;
	}

	public void InitForVehiclePart(Game.VehicleRef vehicle, Game.VehiclePartRef part)
	{
		_vehicle = vehicle;
		_part = part;
		
		// Resetting to NoSet forces a redraw even if the new item shares the previous item's
		// state.
		_state = ItemState.NoSet;
		
		if (null != saleTimerBadge)
		{
			saleTimerBadge.Init(part);
		}
	}
	
	public void InitForVehicle(Game.VehicleRef vehicle)
	{
		_vehicle = vehicle;
		_part = null;
		
		_state = ItemState.NoSet;
		
		if (null != saleTimerBadge)
		{
			saleTimerBadge.Init(vehicle);
		}
	}

	void Start()
	{
		if (null != BuyBySoftCurrencyButton)
		{
			BuyBySoftCurrencyButton.SetOnClickDelegate(OnBuyBySoftCurrencyButtonClick);
		}
		
		if (null != BuyByHardCurrencyButton)
		{
			BuyByHardCurrencyButton.SetOnClickDelegate(OnBuyByHardCurrencyButtonClick);
		}
	
		if (null != BuyByHardCurrencyOnlyButton)
		{
			BuyByHardCurrencyOnlyButton.SetOnClickDelegate(OnBuyByHardCurrencyButtonClick);
		}
		
		if (null != DeliveryButton)
		{
			DeliveryButton.SetOnClickDelegate(OnDeliveryButtonClick);
		}
		
		if (null != FitButton)
		{
			FitButton.SetOnClickDelegate(OnFitButtonClick);
		}
		
		if (null != DriveButton)
		{
			DriveButton.SetOnClickDelegate(OnDriveButtonButtonClick);
		}
		
		if (null != TokenPrizeDetailsButton)
		{
			TokenPrizeDetailsButton.SetOnClickDelegate(OnTokenPrizeDetailsButtonClick);
		}
	}
	
	void OnBuyBySoftCurrencyButtonClick()
	{
		OnBuyBySoftCurrencyClick.Invoke();
	}
	
	void OnBuyByHardCurrencyButtonClick()
	{
		OnBuyByHardCurrencyClick.Invoke();
	}
	
	void OnDeliveryButtonClick()
	{
		OnDeliveryClick.Invoke();
	}
	
	void OnFitButtonClick()
	{
		OnFitClick.Invoke();
	}
	
	void OnDriveButtonButtonClick()
	{
		OnDriveClick.Invoke();
	}
	
	void Update()
	{
		// Check purchase state - vehicle or part
		ItemState state = ItemState.NoSet;
		
        // A part's purchase state is read from the owned state of _vehicle; a null _part means the
        // plate shows the vehicle itself.
        if (_part != null)
		{
			state = PurchaseStateToItemState(Env.play.info.GetVehiclePartPurchaseState(Env.play.info.GetOwnedVehicleState(_vehicle), _part), _vehicle, _part);
		}
		else
		{
			state = PurchaseStateToItemState(Env.play.info.GetVehiclePurchaseState(_vehicle), _vehicle, _part);
		}
		
		// Check state changed
		if (_state != state)
		{
			_state = state;
			
			Game.ItemRef itemRef;
			
			if (_part != null)
				itemRef = (Game.ItemRef)_part;
			else
				itemRef = (Game.ItemRef)_vehicle;
			
			// Vehicles use OwnedObject for the selected state and DriveObject for purchased ones,
			// while parts use FittedObject and FitObject. States with no case here, such as
			// Invisible or, for parts, OngoingSeasonPrize, make no SetState call and leave the
			// previous widgets shown.
			if (_part == null)
			{
				switch (_state)
				{
				case ItemState.Available:
					SetState (false, false, true, false, false, false, false, false, 
					          itemRef.get_price_SC(), itemRef.get_price_HC(), 0, itemRef);
					break;
				case ItemState.Delivering:
					SetState (false, false, false, true, false, false, false, false, 
					          0, 0, itemRef.deliveryPrice_HC, itemRef);
					break;
				case ItemState.Fitted:
					SetState (false, false, false, false, true, false, false, false, 
					          0, 0, 0, itemRef);
					break;
				case ItemState.Purchased:
					SetState (false, false, false, false, false, true, false, false, 
					          0, 0, 0, itemRef);
					break;
				case ItemState.Locked:
					
					string lockedFormat = Zenmetor.Localization.Strings
										.GetParticularString("Bikes shop screen", "TO UNLOCK COMPLETE TIER {0}");
				
					// The required tier is one below the vehicle's own, e.g. a tier 3 vehicle
					// reads TIER 2.
					LockedText.text = string.Format(lockedFormat, _vehicle.tier - 1);
					
					SetState (false, true, 
					          false, false, false, false, false, false, 
					          0, 0, 0, itemRef);
					break;
				case ItemState.OngoingSeasonPrize:
					SetState (true, false, 
					          false, false, false, false, false, false, 
					          0, 0, 0, itemRef);
					
					// Set after SetState, which only toggles TokenPrizeObject; shows the tokens
					// needed for the ongoing season's main prize.
					TokenPrizePriceLabel.text = Env.play.info.GetOngoingSeasonMainPrize().tokensRequired.ToString();
					break;
				}		
			}
			else
			{
				switch (_state)
				{
				case ItemState.Fitted:
					SetState (false, false, false, false, false, false, false, true, 0, 0, 0, itemRef);
					break;
				case ItemState.Purchased:
					SetState (false, false, false, false, false, false, true, false, 0, 0, 0, itemRef);
					break;
				case ItemState.Available:
					SetState (false, false, true, false, false, false, false, false, 
					          itemRef.get_price_SC(), itemRef.get_price_HC(), 0, itemRef);
					break;
				case ItemState.Delivering:
					SetState (false, false, false, true, false, false, false, false, 
					          0, 0, itemRef.deliveryPrice_HC, itemRef);
					break;
				case ItemState.Locked:
					SetState (false, true, false, false, false, false, false, false, 0, 0, 0, itemRef);
					break;
				}
			}
		}
		
		// The countdown sits outside the change check because it must refresh every frame while
		// delivering.
		if (_state == ItemState.Delivering)
			UpdateDeliveryTime();
	}
	
	void UpdateDeliveryTime ()
	{
		Game.TimeDurable durable = null;
		
		if (_part == null)
		{
			durable = Env.play.info.GetVehicleDeliveryState(_vehicle);
		}
		else
		{
			durable = Env.play.info.GetVehiclePartDeliveryState(_vehicle, _part);
		}
		
		// Remaining time is the delivery end minus the current play time, both in UTC.
		System.TimeSpan timeToFinish = durable.durableToBeFinished - Env.playTime.UtcNow;
		
		string timeText = string.Empty;
		
		// Hours appear only when non-zero, so 1h 5m 9s reads 1:05:09 and 4m 7s reads 04:07;
		// TimeSpan.Hours holds only the hours component, so whole days are not shown.
		if (timeToFinish.Hours != 0)
		{
			timeText += timeToFinish.Hours.ToString() + ":";
		}
		
		timeText += string.Format ("{0:00}:{1:00}", timeToFinish.Minutes, timeToFinish.Seconds);
		
		DeliveryTimeLabel.text = timeText;
	}
	
	/// <summary>
	/// Each bool switches on one widget group; prices matter only for buy and delivery, and callers
	/// pass 0 otherwise, which also hides the hard-currency buy button.
	/// </summary>
	void SetState (bool isSeasonPrize, bool locked, bool forBuy, bool inDelivery, bool isOwned, bool canFitCar, bool fit, bool fitted,
		 int scPrice, int hcPrice, int deliveryPrice, Game.ItemRef iRef)
	{
		bool buy = false;
		bool delivery = false;
		bool owned = false;
		bool fitCcChose = false;
		bool fittedCarChoose = false;
		bool drive = false;
		bool lockedLocal = false;
		
		// Price plates are initialised from the item itself; scPrice and hcPrice are used below
		// only to choose which buy widgets show.
		if(forBuy)
		{
			buy = true;
			SoftCurrencyPriceItem.Init(iRef);
			HardCurrencyPriceItem.Init(iRef);
			
			if (null != HardCurrencyOnlyPriceItem)
				HardCurrencyOnlyPriceItem.Init(iRef);
		}
		
		if(inDelivery)
		{
			delivery = true;
			// The delivery price gets thousands separators through UIUtils.
			DeliveryPriceLabel.text = UIUtils.AddCommasToCountStr(deliveryPrice.ToString());
		}
		
		if(locked)
		{
			lockedLocal = true;
		}
		
		if(isOwned)
		{
			owned = true;
		}
		
		if(canFitCar)
		{
			drive = true;
		}
		
		if(fit)
		{
			fitCcChose = true;
		}
		
		if(fitted)
		{
			fittedCarChoose = true;
		}
		
		// Buy widgets change only when BuyObject is assigned. With a separate hard-currency-only
		// group, an item whose soft price is 0 shows that group instead of the regular one, and
		// the hard-currency button is shown whenever hcPrice is non-zero.
		if (null != BuyObject)
		{
			if (null == BuyHCOnlyObject)
			{
				BuyObject.SetActive (buy);
				BuyByHardCurrencyButton.gameObject.SetActive (0 != hcPrice);
			}
			else
			{
				BuyHCOnlyObject.SetActive (buy && (0 == scPrice));
				BuyObject.SetActive (buy && (0 != scPrice));
				BuyByHardCurrencyButton.gameObject.SetActive (0 != hcPrice);
			}
			
			// The sale badge follows buy visibility and is toggled only when its active flag
			// differs.
			if (null != saleTimerBadge && saleTimerBadge.gameObject.activeSelf != buy)
			{
				saleTimerBadge.gameObject.SetActive(buy);
			}
		}
		
		if (null != DeliveryObject)
			DeliveryObject.SetActive (delivery);
		
		if (null != OwnedObject)
			OwnedObject.SetActive (owned);
		
		if (null != FitObject)
			FitObject.SetActive (fitCcChose);
		
		if (null != FittedObject)
			FittedObject.SetActive (fittedCarChoose);
		
		if (null != DriveObject)
			DriveObject.SetActive(drive);
		
		if (null != LockedObject)
			LockedObject.SetActive(lockedLocal);

		if (null != TokenPrizeObject && TokenPrizeObject.activeSelf != isSeasonPrize)
		{
			TokenPrizeObject.SetActive(isSeasonPrize);
		}
	}

	private void OnTokenPrizeDetailsButtonClick()
	{
		TokenMessageContent.TryToCreateTokenMessage();
	}
}
