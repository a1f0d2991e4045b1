/*
 * Card whose button starts the get-more-consumables flow.
 */
using UnityEngine; 

public class PVPItemCard_GetMoreItem : PVPItemCardBase
{ 
	public ButtonHelper ButtonUse;
	
	void Awake()
	{ 
		ButtonUse.SetFlowType(Game.UIElement.PVP_Consumables_Inventory_GetMoreCard);
	}
	
}
