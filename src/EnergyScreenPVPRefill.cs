/*
 * Shows and handles the PVP energy refill control. Start wires both buttons, reads the energy
 * caps, and finds the store item whose pvpEnergy equals RefillValue so its hard-currency price can
 * be shown. Update counts the matching refills in the inventory each frame. It redraws only when
 * the energy or that count changes: it swaps between the use and buy buttons, and it hides the
 * panel behind a blocking collider when energy is at the cap. Using a refill consumes one matching
 * inventory entry, while buying one purchases the store item and then consumes one at once.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;
using Zenmetor.Localization;


public class EnergyScreenPVPRefill : MonoBehaviour
{
	public int RefillValue = 1;    
	public UIPanel OwnPanel;
    public ButtonHelper RefillButton;
	public ButtonHelper BuyRefillButton;
	public UILabel PriceLabel;

    public BoxCollider BlockCollider;

    public UILabel RefillsCount;

    private Resource _resCaps;
	private ResourceItemRef _shopResourceItemRef;

	private int? _oldEnergyCount;
	private int? _oldRefillsCount;

	private void Start()
	{
		RefillButton.SetOnClickDelegate(OnRefillButtonClick); 
        BuyRefillButton.SetOnClickDelegate(OnBuyRefillButtonClick);

        _resCaps = Env.play.info.GetResourcesCaps();
		_shopResourceItemRef = FindOwnResourceItemRef();
		PriceLabel.text = _shopResourceItemRef.get_price_HC().ToString();
	}

	private ResourceItemRef FindOwnResourceItemRef()
	{
		List<ItemRef> items = Env.play.info.GetInventotyItemsInStore();
		foreach (ItemRef item_iter in items)
		{
			// Only resource items whose pvpEnergy equals RefillValue match, and the first match in
			// store order wins; null is returned when none matches.
			if (item_iter is ResourceItemRef && RefillValue == (item_iter as ResourceItemRef).pvpEnergy)
			{
				return item_iter as ResourceItemRef;
			}
		}

		return null;
	}

	private int GetPVPRefillsCount()
	{
		// Each matching inventory entry adds one, so this counts entries, not a summed quantity.
		var count = 0;

		List<ItemRef> items = Env.play.info.GetInventory();
		foreach (ItemRef item_iter in items)
		{
			var res_item = item_iter as ResourceItemRef;
			if (res_item != null && RefillValue == res_item.pvpEnergy)
			{
				count++;
			}
		}

		return count;
	}

	private void Update()
	{
	    var resources = Env.play.info.GetResources();

        var energyCount = resources.pvpEnergy;

	    var refillsCount = GetPVPRefillsCount();
            
        // Both fields start null, so the first frame always redraws; after that, frames where
        // neither value changed skip all UI work.
        if (_oldEnergyCount.HasValue && _oldEnergyCount.Value == energyCount
            && _oldRefillsCount.HasValue && _oldRefillsCount.Value == refillsCount)
        {
            return;
        }
		_oldEnergyCount = energyCount;
        _oldRefillsCount = refillsCount;

        RefillsCount.text = "x" + refillsCount;

	    // With 0 refills only the buy button shows; with 1 or more only the use button shows.
	    var showRefillButton = 0 < refillsCount;
        BuyRefillButton.gameObject.SetActive(!showRefillButton);
	    RefillButton.gameObject.SetActive(showRefillButton);

        // For example, with a cap of 5, energy 3 keeps the panel visible and clickable, while
        // energy 5 makes it transparent and turns the blocking collider on.
        bool notFull = (energyCount < _resCaps.pvpEnergy);		
        if (notFull)
    	{
            OwnPanel.alpha = 1.0f;
            BlockCollider.gameObject.SetActive(false);
            return;
    	}

        OwnPanel.alpha = 0.0f;
        BlockCollider.gameObject.SetActive(true);
	}

	private void OnRefillButtonClick()
	{
        // This is the room left below the cap, using the energy value last seen by Update. With
        // cap 5, energy 4 and RefillValue 3, the room is 1 and 3 > 1, so the player is asked to
        // confirm first.
        int pointsForFill = (_resCaps.pvpEnergy - _oldEnergyCount.Value);
	    int refillValue = RefillValue;

		if (refillValue > pointsForFill)
		{
			string str_text = Strings.GetParticularString("Refill PVP energy confirmation text", "You still have fuel! Are you sure? text");
			string str_cap = Strings.GetParticularString("Refill PVP energy confirmation caption", "you sure caption");
			// DoRefill runs only on a yes answer; nothing is passed for no.
			UIMessages.CreateYesNoQuestionMessage(str_text, str_cap, DoRefill, null);
		}
		else {
			DoRefill();
		}
	}

	private void DoRefill( )
	{
		List<ItemRef> items = Env.play.info.GetInventory();
		foreach (ItemRef item_iter in items)
		{
		    var res_item_iter = item_iter as ResourceItemRef;
            if (res_item_iter != null && RefillValue == res_item_iter.pvpEnergy)
			{
				Env.play.ConsumeInventoryItem(item_iter);
                // The loop stops after the first match, so each call consumes at most one refill.
                break;
			}
		}
	}

    private void OnBuyRefillButtonClick()
    {
        // When this call returns true, the purchase is left to the bank dialog and nothing is
        // bought here.
        if (BankDialog.CreateDialogIfNeedForPurchasing(_shopResourceItemRef, Purchase.InstantByHC, null))
            return;

        DoBuyRefillButtonClick();
    }

    private void DoBuyRefillButtonClick()
    {
        Env.play.PurchaseItemToInventory(_shopResourceItemRef, 1, Purchase.InstantByHC);

        // DoRefill then consumes one matching inventory entry, so buying ends in an immediate
        // refill.
        DoRefill();
    }
}
