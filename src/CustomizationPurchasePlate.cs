/*
 * Shows buy, fit, fitted or locked widgets for one customization item on one vehicle. Init stores
 * the item and vehicle state, clears the cached purchase state and activates the plate. Each
 * Update reads the purchase state and equipped flag from Env.play.info and redraws through
 * SetButtons only when either differs from the cached pair. Buy and fit clicks are passed on to
 * public Action fields.
 */
using UnityEngine;
using Game;

public class CustomizationPurchasePlate : MonoBehaviour
{
	public GameObject BuyObject;
	public GameObject BuyHCOnlyObject;
	public GameObject LockedObject;
	public GameObject FitObject;
	public GameObject FittedObject;
	
	public UILabel LockedText;
	
	public ButtonHelper BuyBySoftCurrencyButton;
	public ButtonHelper BuyByHardCurrencyButton;
	public ButtonHelper BuyByHardCurrencyOnlyButton;
	public ButtonHelper FitButton;
	
	public PricePlate SoftCurrencyPrice;
	public PricePlate HardCurrencyPrice;
	public PricePlate HardCurrencyOnlyPrice;
	
	public SaleTimerBadge saleTimerBadge;
	
	CustomizationRef _custRef;
	VehicleState _vehicleState;
	
	/// <summary>
	/// Cached result of the last redraw; null means nothing has been drawn yet.
	/// </summary>
	PurchaseState? _oldPState;
	bool? _oldEquipped;
	
	public System.Action OnBuyBySoftCurrencyClick = () => {};
	public System.Action OnBuyByHardCurrencyClick = () => {};
	public System.Action OnFitClick = () => {};
	
	public void Init (VehicleState vehicleState, CustomizationRef custRef)
	{
		_custRef = custRef;
		_vehicleState = vehicleState;
		
		// Clearing only the purchase state is enough, since a null value fails the early-return
		// check in Update.
		_oldPState = null;
		
		gameObject.SetActive(true);
		
		saleTimerBadge.Init(custRef);
	}
	
	void Start ()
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
		
		if (null != FitButton)
		{
			FitButton.SetOnClickDelegate(OnFitButtonClick);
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
	
	void OnFitButtonClick()
	{
		OnFitClick.Invoke();
	}

	
	void Update()
	{
		PurchaseState pState = Env.play.info.GetCustomizationPurchaseState(_vehicleState.vehicle, _custRef);
		
		bool eq = false;
		
		// Equipped is queried only for purchased items and stays false otherwise, so other states
		// compare on purchase state alone.
		if (pState == PurchaseState.Purchased)
			eq = Env.play.info.IsCustomizationEquipped(_vehicleState, _custRef);
		
		if (_oldPState != null && _oldPState.Value == pState
		    && _oldEquipped != null && _oldEquipped.Value == eq)
			return;
		
		_oldPState = pState;
		_oldEquipped = eq;
		
		switch (pState)
		{
		case (PurchaseState.Available) :
			{
				SoftCurrencyPrice.Init (_custRef);
				HardCurrencyPrice.Init (_custRef);
                HardCurrencyOnlyPrice.Init (_custRef);
                BuyByHardCurrencyButton.gameObject.SetActive(0 != _custRef.get_price_HC());
				
				// A soft price of 0 switches to the hard-currency-only group, e.g. soft 0 and hard
				// 30 shows BuyHCOnlyObject.
				if(_custRef.get_price_SC() == 0)
				{
					SetButtons(false, true, false, false, false);
				}
				else
				{
					SetButtons(true, false, false, false, false);
				}

				break;
			}
		case (PurchaseState.Locked) :
			{
				string lockedFormat = Zenmetor.Localization.Strings
										.GetParticularString("Customization screen", "TO UNLOCK COMPLETE TIER {0}");
				
				// Shows tierRequired minus one, e.g. tierRequired 4 reads TIER 3.
				LockedText.text = string.Format(lockedFormat, _custRef.tierRequired - 1);
				
				SetButtons(false, false, false, false, true);
				break;
			}
		case (PurchaseState.Purchased) :
			SetButtons (false, false, !eq, eq, false);
			break;
		// Any other state hides every group and the sale badge.
		default:
			SetButtons (false, false, false, false, false);
			break;
		}	
	}
	
	/// <summary>
	/// Every object is used without a null check, so all must be assigned; the sale badge shows
	/// whenever either buy group does.
	/// </summary>
	void SetButtons(bool buy, bool buyByHcOnly, bool fit, bool fitted, bool locked)
	{
		BuyObject.gameObject.SetActive(buy);
		BuyHCOnlyObject.gameObject.SetActive(buyByHcOnly);
		LockedObject.gameObject.SetActive(locked);
		FitObject.gameObject.SetActive(fit);
		FittedObject.gameObject.SetActive(fitted);
		
		saleTimerBadge.gameObject.SetActive(buy || buyByHcOnly);
	}
}
