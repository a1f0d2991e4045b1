/*
 * Card for a mystery box, shown as a single box wrapped in a sale record. Init draws its rarity
 * colour, owned count, optional price and contents button. The button opens the box when it is
 * free and shows it for purchase otherwise. SetOnUseActions supplies the callbacks that run after
 * either flow finishes.
 */
using UnityEngine;
using Game;

public class PVPItemCard_MysteryBox : PVPItemCardBase
{
// start std inspector fields
	public UISprite ImageSlot;
	public UISprite BackGlow;
	public UISprite ItemImage; 
	public GameObject CountPlate;
	public UILabel LabelCount; 
	
	public PricePlate Price;

	public SaleBadge BadgeOfSale;
	
	public UILabel Caption;

	// motorcycle modules
	public GameObject MultiplerObject;
	public UILabel MultiplerText;
	public UILabel MultiplerCountLabel;
	// / motorcycle modules

	public ButtonHelper ButtonContents;
	
// / end std inspector fields	
	
	
	
	private MysteryBoxSaleRef _mysteryBoxSaleRef;
	private System.Action _OnUse;
	private System.Action _OnAllUseds;
	
	/// <summary>
	/// Should be called before the button can be clicked. Until then AfterUse finds both callbacks
	/// null and skips them.
	/// </summary>
	public void SetOnUseActions(System.Action OnUse, System.Action OnAllUseds)
	{
		_OnUse = OnUse;
		_OnAllUseds = OnAllUseds;
	}
	
	public void Init( Game.MysteryBoxRef mysteryBox, bool NeedButtons, bool NeedPrice)
	{
		// The plain-box overload wraps the box in a sale record with no sale box and shares the
		// rest of Init.
		Game.MysteryBoxSaleRef sale_ = new Game.MysteryBoxSaleRef();
		sale_.singleBox = mysteryBox;
		sale_.saleBox = null;
		
		Init( sale_, NeedButtons, NeedPrice );

	}
	
	public void Init( Game.MysteryBoxSaleRef mysteryBox, bool NeedButtons, bool NeedPrice)
	{
		_mysteryBoxSaleRef = mysteryBox; 
		ItemImage.spriteName = mysteryBox.singleBox.icon;
		Caption.text = _mysteryBoxSaleRef.singleBox.name;
		ImageSlot.color = UIUtils.GetColorByRarity(_mysteryBoxSaleRef.singleBox.rarity);
		
		BackGlow.gameObject.SetActive(false);
		
		BadgeOfSale.Init(mysteryBox.singleBox);
		
		int count = 0;
		Env.play.info.GetInventoryByQuantity().TryGetValue(mysteryBox.singleBox, out count);
		
		if (count < 2)
		{
			CountPlate.SetActive(false);
		}
		else
		{
			LabelCount.text = count.ToString();
			CountPlate.SetActive(true);
		}
		
		// The larger of the two prices decides whether any price exists. For example HC 0 and SC
		// 500 give 500, so the plate shows SC.
		int price = Mathf.Max( _mysteryBoxSaleRef.singleBox.price_HC, _mysteryBoxSaleRef.singleBox.price_SC);
		if (NeedPrice && 0 != price)
		{
			Price.ValType = ( mysteryBox.singleBox.price_HC != 0 ) ? PricePlate.ValueType.HC : PricePlate.ValueType.SC;
			Price.Init(_mysteryBoxSaleRef.singleBox);
			Price.gameObject.SetActive(true);
		}
		else
		{
			Price.gameObject.SetActive(false);
		}
		
		UI_EmphasizePvpConsumable selectedItem = Env.play.GetExclusion<UI_EmphasizePvpConsumable>();
		// With no emphasis exclusion active the flow type stays cleared. When one is active, every
		// box is marked selected or unselected by id.
		ButtonContents.SetFlowType(null);
		if ( null != selectedItem)
		{ 
			if(selectedItem.consumableId == mysteryBox.singleBox.id)
			{ 
				ButtonContents.SetFlowType(UIElement.PVP_Consumables_SelectedMysteryBox);
			}
			else
			{
				ButtonContents.SetFlowType(UIElement.PVP_Consumables_UnselectedMysteryBox);
			}
		} 
		
		
		if(NeedButtons)
		{
			ButtonContents.gameObject.SetActive(true);
			ButtonContents.SetOnClickDelegate(OnButtonContentsClick);
		}
		else
		{
			ButtonContents.gameObject.SetActive(false);
		} 

	}
	
	/// <summary>
	/// The free-or-paid choice uses the same max-of-both-prices rule as Init, so a box with zero in
	/// both currencies is opened, not bought.
	/// </summary>
	private void OnButtonContentsClick()
	{
		int price = Mathf.Max( _mysteryBoxSaleRef.singleBox.price_HC, _mysteryBoxSaleRef.singleBox.price_SC);
		if ( 0 == price )
		{
			MysteryBoxContent.ShowForOpenMysteryBox(_mysteryBoxSaleRef.singleBox, AfterUse);
		}
		else
		{
			MysteryBoxContent.ShowForPurchaseMysteryBox(_mysteryBoxSaleRef, AfterUse);
		}
	} 
	
	/// <summary>
	/// Both callbacks run after every use, in this order, without checking how many boxes remain.
	/// </summary>
	private void AfterUse()
	{
		if (null != _OnUse)
		{ 
			_OnUse();
		}
		
		if (null != _OnAllUseds)
		{
			_OnAllUseds();
		}
	}
}
