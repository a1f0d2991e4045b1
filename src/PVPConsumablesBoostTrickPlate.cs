/*
 * Shows the player's three trick slots as item cards and lets the player aim a trick boost at one
 * of them. InitAndShow builds one card per slot under the offset transforms, fills them through
 * ReinitForTricks and binds each card's press and click to its slot; Hide destroys them again. The
 * shared PVPConsumablesScreen.Bag links this plate with the inventory plate. If the bag already
 * holds a trick socket item, a click equips it on the slot's trick. Otherwise the slot is written
 * into the bag and the inventory opens on its Tricks tab.
 */
using UnityEngine;
using Zenmetor;
using Zenmetor.Localization;
using System.Collections.Generic;

public class PVPConsumablesBoostTrickPlate : MonoBehaviour
{
	public Transform Plate1Offset;
    public Transform Plate2Offset;
    public Transform Plate3Offset;
	private PVPItemCard Card1 = null;
	private PVPItemCard Card2 = null;
	private PVPItemCard Card3 = null;
    public UILabel ActionDescriptionLabel;

	private GameObject _itemCardPrefab = null;
	
	/// <summary>
	/// Besides hiding, destroys the three slot cards and nulls the fields, so the next InitAndShow
	/// builds fresh cards instead of adding more under the same offsets.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive (false);

		if (null != Card1)
		{
			GameObject.Destroy(Card1.gameObject);
			Card1 = null;
		}

		if (null != Card2)
		{
			GameObject.Destroy(Card2.gameObject);
			Card2 = null;
		}

		if (null != Card3)
		{
			GameObject.Destroy(Card3.gameObject);
			Card3 = null;
		}
	}
	
	/// <summary>
	/// The prefab must carry a PVPItemCard, since each copy is read through GetComponent; all three
	/// cards start unselected and the plate is activated only after they are wired.
	/// </summary>
	public void InitAndShow(GameObject ItemCardPrefab)
	{
		_itemCardPrefab = ItemCardPrefab;
		
		GameObject Card1Object = UIUtils.InstantiatePrefab(ItemCardPrefab, Plate1Offset);
        Card1 = Card1Object.GetComponent<PVPItemCard>();
        
		GameObject Card2Object = UIUtils.InstantiatePrefab(ItemCardPrefab, Plate2Offset);
        Card2 = Card2Object.GetComponent<PVPItemCard>();
        
		GameObject Card3Object = UIUtils.InstantiatePrefab(ItemCardPrefab, Plate3Offset);
        Card3 = Card3Object.GetComponent<PVPItemCard>();
        
        ReinitForTricks();

        Card1.CardTrick.SetSelected(false);
        // Each lambda binds its own slot, so a press highlights, and a click acts on, the slot of
        // the touched card whatever the event arguments hold.
        Card1.GetEventListener().onPress = (go, vec2) => OnTapToPlate(Game.TrickSlot.Slot1);
        Card1.GetEventListener().onClick = (go) => OnClickToPlate(Game.TrickSlot.Slot1);

        Card2.CardTrick.SetSelected(false);
        Card2.GetEventListener().onPress = (go, vec2) => OnTapToPlate(Game.TrickSlot.Slot2);
        Card2.GetEventListener().onClick = (go) => OnClickToPlate(Game.TrickSlot.Slot2);

        Card3.CardTrick.SetSelected(false);
        Card3.GetEventListener().onPress = (go, vec2) => OnTapToPlate(Game.TrickSlot.Slot3);
        Card3.GetEventListener().onClick = (go) => OnClickToPlate(Game.TrickSlot.Slot3);

		this.gameObject.SetActive(true);
	}

    /// <summary>
    /// Refills all three cards from the current play state; called again after an equip so the
    /// cards show the new boost.
    /// </summary>
    private void ReinitForTricks()
    {
        Card1.InitForTrick(Game.TrickSlot.Slot1);
        Card2.InitForTrick(Game.TrickSlot.Slot2);
        Card3.InitForTrick(Game.TrickSlot.Slot3);
    }

	/// <summary>
	/// A slot counts only when it is unlocked and has a trick assigned; both tap and click ignore
	/// any slot failing this.
	/// </summary>
	private bool IsSlotAwail(Game.TrickSlot slot)
	{
		if (Env.play.info.IsTrickSlotLocked (slot))
			return false;
		if (Env.play.info.GetTrickAtSlot (slot) == null)
			return false;
		return true;
	}

    /// <summary>
    /// Selects the tapped card and clears the other two, so at most one card is highlighted; a tap
    /// on an unavailable slot leaves the highlight as it was.
    /// </summary>
    private void OnTapToPlate(Game.TrickSlot slot)
    {
		if (!IsSlotAwail (slot))
			return;
		
        Card1.CardTrick.SetSelected(Game.TrickSlot.Slot1 == slot);
        Card2.CardTrick.SetSelected(Game.TrickSlot.Slot2 == slot);
        Card3.CardTrick.SetSelected(Game.TrickSlot.Slot3 == slot);
    }

    private void OnClickToPlate(Game.TrickSlot slot)
    {
		if (!IsSlotAwail (slot))
			return;
		// A null or empty list means the trick carries no boost yet, so no confirmation is needed.
		List<Game.TrickSocketItemRef> SocketedItems = Env.play.info.GetTrickSocketedItems (Env.play.info.GetTrickAtSlot (slot));

		#region Если перетаскиваем ticketSocketItemRef
		//Если перетаскиваем ticketSocketItemRef
		if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.trickSocketItemRef) 
		{
            if (SocketedItems != null && 0 < SocketedItems.Count)
            {
                string Text = Strings.GetParticularString ("Reequip item?(text)", "There is an enchancement already equipped into the slot...");
                string Caption = Strings.GetParticularString ("Reequip item?(caption)", "ITEM ALREADY EQUIPPED");

                // Equip, bag clear and card refresh run only in the Yes callback; No leaves the
                // bag holding the boost, so another slot can still be clicked.
                UIMessages.CreateYesNoQuestionMessage (Text, Caption, () => {
					Env.play.EquipInventoryTrickSocketItem (Env.play.info.GetTrickAtSlot (slot), PVPConsumablesScreen.Bag._trickSocketItemRef);
                    PVPConsumablesScreen.Bag.Clear ();
                    ReinitForTricks ();
                }, null);
            }
            else 
            {
				Env.play.EquipInventoryTrickSocketItem (Env.play.info.GetTrickAtSlot (slot), PVPConsumablesScreen.Bag._trickSocketItemRef);
                PVPConsumablesScreen.Bag.Clear ();
                ReinitForTricks ();
            }

			return;
		}
		#endregion

		#region Если перетаскиваем ItemRef
		//Если перетаскиваем ItemRef

        if (SocketedItems == null || 0 == SocketedItems.Count) {
			// With no boost on the trick, the slot is remembered and the inventory opens at once;
			// otherwise this happens only after the player confirms.
			ReequipSlot (slot);
		} else {
            string Text = Strings.GetParticularString("Reequip item?(text)", "There is an enchancement already equipped into the slot...");
            string Caption = Strings.GetParticularString("Reequip item?(caption)", "ITEM ALREADY EQUIPPED");
            
            UIMessages.CreateYesNoQuestionMessage(Text, Caption, () => 
            {   
                ReequipSlot(slot);
                
			}, null);
		}

		#endregion
    }

	/// <summary>
	/// Stores which slot the next inventory Use should fill, then opens the inventory panel on its
	/// Tricks tab; a slot outside the three cases leaves the bag type unchanged but still opens the
	/// inventory.
	/// </summary>
	void ReequipSlot (Game.TrickSlot slot)
	{
		switch (slot) {
		case Game.TrickSlot.Slot1:
			PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.Trick1Slot;
			break;
		case Game.TrickSlot.Slot2:
			PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.Trick2Slot;
			break;
		case Game.TrickSlot.Slot3:
			PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.Trick3Slot;
			break;
		}

		(GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels (
					PVPConsumablesScreen.States.Inventory, true);
		(GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).InventoryPlate.OnTabClick (
					PVPConsumablesInventoryPlate.InventoryTab.Tricks);
	}

    /// <summary>
    /// The hint text is reassigned every frame while the bag holds a boost waiting for a trick; any
    /// other bag state hides the label.
    /// </summary>
    private void Update()
    {
        if (null == ActionDescriptionLabel)
        {
            return;
        }

        if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.trickSocketItemRef)
        {
            ActionDescriptionLabel.text = Zenmetor.Localization.Strings.GetParticularString("PVP consumables screen", "Choose trick to equip selected boost");

            if (ActionDescriptionLabel.gameObject.activeSelf == false)
            {
                ActionDescriptionLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (ActionDescriptionLabel.gameObject.activeSelf == true)
            {
                ActionDescriptionLabel.gameObject.SetActive(false);
            }
            
        }
    }
}
