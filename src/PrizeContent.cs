/*
 * Builds a prize view by instantiating an item card under ItemCardOffset, showing it as a mystery
 * box or as a viewable inventory item. The use button then runs the caller's action.
 */
using System;
using UnityEngine;
using Game;

public class PrizeContent : MonoBehaviour
{
    Game.ItemRef _item;
    Action _onUseAction;

    public ButtonHelper ButtonUse;
    public Transform ItemCardOffset;
    public GameObject ItemCardPrefab;

    public void Init(Action OnUseAction, Game.ItemRef item)
    {
        _onUseAction = OnUseAction;
        _item = item;

        // The card's local transform is reset and its layer hierarchy matched to the offset, so it
        // renders in place with this UI.
        GameObject go = GameObject.Instantiate(ItemCardPrefab) as GameObject;
        go.transform.parent = ItemCardOffset;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
		UIUtils.ChangeObjectsIerarchyLayer(go,ItemCardOffset.gameObject.layer);
        PVPItemCard card = go.GetComponent<PVPItemCard>();

        if (item is MysteryBoxRef)
        {
            //if Mistery Box
            card.InitForMysteryBox(item as MysteryBoxRef, false, false);
        }
        else
        {
            //if Item
            card.InitForInventoryItem(item, PVPItemCard_InventoryItem.UseFlow.View);
        }

        ButtonUse.SetFlowType(UIElement.PVP_ButtonMysteryboxClaim);
        ButtonUse.SetOnClickDelegate(OnButtonUseClick);
    }

    void OnButtonUseClick()
    {
        // The box is not closed here; any closing is left to the stored action.
        _onUseAction();
    }
}
