/*
 * Inventory or shop card for one item. Init fills it in and sets up its buttons, and can be called
 * again to redraw. A Use click may consume the item and then either redraws or reports that none
 * are left. A Buy click goes through the bank check and a confirmation before buying one unit. The
 * flow chosen decides which button shows and whether a price is drawn.
 */
using UnityEngine;
using Game;

public class PVPItemCard_InventoryItem : PVPItemCardBase
{
	public enum UseFlow
	{
		View,
		Use,
		Purchase
	};
	
	public ButtonHelper ButtonUse;
	public UILabel LabelCaption;
	public UILabel LabelDescription;
	public GameObject CountPlate;
	public UILabel LabelCount;
	public UISprite ImageSlot;
	public UISprite BigIcon;
	public UISprite SmallIcon;
	public SaleBadge saleBadge;
	
	public ButtonHelper ButtonBuy;
	public PricePlate Price;

	private System.Action _onUseAction;
	private System.Action _onAllUseAction;

	private ItemRef _item;
	
	private UseFlow _useFlow;

	/// <summary>
	/// When overrideCount has a value it is shown in place of the inventory count.
	/// </summary>
	public void Init(System.Action OnUseAction, System.Action OnAllUseAction, ItemRef item, UseFlow useFlow, int? overrideCount)
	{
		_onUseAction = OnUseAction;
		_onAllUseAction = OnAllUseAction;
		_item = item;
		_useFlow = useFlow;

		ImageSlot.color = UIUtils.GetColorByRarity(item.rarity);

		LabelCaption.text = item.name;

		string textBefore = "";
		string number = "";
		string textAfter = "";
		UIUtils.ExtractNumbers(item.description, out textBefore, out number, out textAfter);
		// Only the extracted number is tinted, and the colour returns to white for the text after
		// it.
		LabelDescription.text = textBefore + "[00DBFF]" + number + "[FFFFFF]" + textAfter;

		int count = 0;
		if (overrideCount != null)
		{
			count = overrideCount.Value;
		}
		else if(_useFlow != UseFlow.Purchase)
		{
			Env.play.info.GetInventoryByQuantity().TryGetValue(_item, out count);
		}

		// The plate shows only for 2 or more, so a single item or none shows no number.
		if (count < 2)
		{
			CountPlate.SetActive(false);
		}
		else
		{
			LabelCount.text = count.ToString();
			CountPlate.SetActive(true);
		}

		UI_EmphasizePvpConsumable selectedItem = Env.play.GetExclusion<UI_EmphasizePvpConsumable>();
		// Cleared first so a card reused for another item loses an earlier highlight.
		ButtonUse.SetFlowType(null);
		if (null != selectedItem && selectedItem.consumableId == item.id)
		{  
			ButtonUse.SetFlowType(UIElement.PVP_Consumables_SelectedMysteryBox);
		} 

		ButtonUse.SetOnClickDelegate(OnUseClick);
		ButtonBuy.SetOnClickDelegate(OnBuyClick);

		ButtonUse.gameObject.SetActive(UseFlow.Use == _useFlow);
		ButtonBuy.gameObject.SetActive(UseFlow.Purchase == _useFlow);

		// The currency is HC whenever price_HC is non-zero and SC otherwise, the same rule
		// OnBuyClick and DoBuy use.
		if(UseFlow.Purchase == _useFlow)
		{
			saleBadge.gameObject.SetActive(true);
			saleBadge.Init(_item);
			if(0 != _item.price_HC)
			{
				Price.ValType = PricePlate.ValueType.HC;
				Price.Init(_item);
			}
			else
			{
				Price.ValType = PricePlate.ValueType.SC;
				Price.Init(_item);
			}
		}
		else
		{ 
			saleBadge.gameObject.SetActive(false);
		} 

		SetIcons(_item);
	}

	/// <summary>
	/// When the bank dialog is opened for this purchase, the click stops there. Otherwise the
	/// player confirms the final price, and DoBuy runs on confirmation.
	/// </summary>
	private void OnBuyClick()
	{
		bool isHard = false;
		if(0 != _item.price_HC)
		{
			if(BankDialog.CreateDialogIfNeedForPurchasing(_item, Purchase.InstantByHC, null))
			{ 
				return;
			}
			isHard = true;
		}
		else
		{
			if(BankDialog.CreateDialogIfNeedForPurchasing(_item, Purchase.DurableBySC, null))
			{ 
				return;
			}
			isHard = false;
		}

		
		UIMessages.CreateConfirmationQuestionMessage( 
			Zenmetor.Localization.Strings.GetParticularString("Boost purchase confirmation question text","DO YOU REALLY WANT PURCHASE BOOST FOR"), 
			Zenmetor.Localization.Strings.GetParticularString("Boost purchase confirmation question caption","CONFIRM PURCHASE BOOST CAPTION"),
			UIUtils.GetFinalItemPrice(_item, isHard),
			isHard, 
			DoBuy
			); 
	}

	private void DoBuy()
	{ 
		// Buys one unit, picking the currency by the same HC-first rule as the price plate; a bike
		// boost bought is told to the PvP tutorial's hook.
		Env.play.PurchaseItemToInventory(_item, 1, _item.price_HC != 0 ? Purchase.InstantByHC : Purchase.DurableBySC); 
		UI_HandleBikeBoostPurchase handler = Env.play.GetExclusion<UI_HandleBikeBoostPurchase>();
		if (_item is VehicleSocketItemRef && null != handler)
		{
			handler.onPurchase(_item);
		}
	}

	/// <summary>
	/// Only resource items are consumed here. The use callback runs for every item type.
	/// </summary>
	private void OnUseClick()
	{ 
		if (_item is ResourceItemRef)
		{
			Env.play.ConsumeInventoryItem(_item);
		}

		if (null != _onUseAction)
		{
			_onUseAction();
		}

		// The count is read again after the use. At 0 the all-used callback runs. Otherwise Init
		// redraws with the live inventory count, with no override.
		int count = 0;
		Env.play.info.GetInventoryByQuantity().TryGetValue(_item, out count);
		if (count == 0)
		{
			if (null != _onAllUseAction)
			{
				_onAllUseAction();
			}
		}
		else
		{
			Init(_onUseAction, _onAllUseAction, _item, _useFlow, null);
		}
	}

	
	private void SetIcons(ItemRef item)
	{
		BigIcon.spriteName = item.icon;
		
		UIAtlas.Sprite sprt = BigIcon.GetAtlasSprite();
		// The width keeps the sprite's aspect ratio at the current height. A y scale of 100 and an
		// outer rect of 200 by 100 give a width of 200.
		float width = BigIcon.transform.localScale.y * sprt.outer.width / sprt.outer.height;
		BigIcon.transform.localScale = new Vector3( width, 
		                                               	BigIcon.transform.localScale.y, 
		                                               	BigIcon.transform.localScale.z);
		
		// A resource with pve or pvp energy gets the can icon. One with neither keeps whatever
		// sprite was set before.
		if (_item is ResourceItemRef)
		{
			if ((_item as ResourceItemRef).pveEnergy != 0)
			{
				SmallIcon.spriteName = "can_small";
			}
			if ((_item as ResourceItemRef).pvpEnergy != 0)
			{
				SmallIcon.spriteName = "can_small";
			}  
			return;
		}
		
		if (_item is CurrencyItemRef)
		{
			SmallIcon.gameObject.SetActive(false);
			return;
		}
		
		if (_item is TrickSocketItemRef)
		{
			SmallIcon.spriteName = "stars_small";
			return;
		}
		
		if (_item is VehicleSocketItemRef)
		{
			SmallIcon.spriteName = "moto_small";
			return;
		}
	}  
}
