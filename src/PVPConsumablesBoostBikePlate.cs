/*
 * Shows the selected bike's two boost sockets as a pair of cards. The player can either drop a
 * boost already chosen in the inventory into a socket, or pick a socket and go to the inventory to
 * choose its boost. The shared PVPConsumablesScreen.Bag carries that choice between the screens:
 * its type says whether a boost is waiting for a socket, or which socket is waiting for a boost.
 * Exclusions from Env.play can limit which socket is usable, preload a boost, or block the sockets
 * altogether. InitAndShow must run before any tap, since the handlers index the card array it
 * creates, and Hide destroys both cards.
 */
using Game;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Localization;

using LocalizationStrings = Zenmetor.Localization.Strings;

public class PVPConsumablesBoostBikePlate : MonoBehaviour 
{
    public Transform Plate1Offset;
    public Transform Plate2Offset;
    public UILabel ActionDescriptionLabel;
    
    /// <summary>
    /// Holds two entries, index 0 for Slot1 and index 1 for Slot2; the array is null until
    /// InitAndShow, and Hide nulls each entry.
    /// </summary>
    private PVPItemCard[] Card;
    private GameObject _itemCardPrefab;
    private bool _leftCardEnable = true;
    private bool _rightCardEnable = true;

    public void Hide()
    {
        gameObject.SetActive(false);

        // Hide can run before any InitAndShow, while the array is still null.
        if (Card == null)
            return;

        if (null != Card[0])
        {
            Destroy(Card[0].gameObject);
            Card[0] = null;
        }
        if (null != Card[1])
        {
            Destroy(Card[1].gameObject);
            Card[1] = null;
        }
    }

    public void InitAndShow(GameObject ItemCardPrefab)
    {
        // Runs first so the enable flags and any preloaded boost are set before the cards are
        // built and emphasized.
        CheckPVPExclusion();

        _itemCardPrefab = ItemCardPrefab;
        Card = new PVPItemCard[2];

        GameObject go1 = UIUtils.InstantiatePrefab(ItemCardPrefab, Plate1Offset);
        Card[0] = go1.GetComponent<PVPItemCard>();
        GameObject go2 = UIUtils.InstantiatePrefab(ItemCardPrefab, Plate2Offset);
        Card[1] = go2.GetComponent<PVPItemCard>();

        ReinitForBike();

        Card[0].CardBike.SetSelected(false);
        // A press highlights a slot and a click acts on it; both go through the same enable and
        // exclusion checks.
        Card[0].GetEventListener().onPress = (go, b) => { OnTapToPlate(Socket.Slot1); };
        Card[0].GetEventListener().onClick = (go) => { OnClickToPlate(Socket.Slot1); };        

        Card[1].GetEventListener().onPress = (go, b) => { OnTapToPlate(Socket.Slot2); };
        Card[1].GetEventListener().onClick = (go) => { OnClickToPlate(Socket.Slot2); };
        Card[1].CardBike.SetSelected(false);

        // Each card's emphasizer shows when the other slot is disabled. With the override on slot
        // 0, only the left card is emphasized; with no override, neither is; with any other slot
        // id, both are.
        Card[0].CardBike.CardEmphasizer.gameObject.SetActive(!_rightCardEnable);
        Card[1].CardBike.CardEmphasizer.gameObject.SetActive(!_leftCardEnable);

        gameObject.SetActive(true);
    }

    private void CheckPVPExclusion()
    {
        _leftCardEnable = true;
        _rightCardEnable = true;

        UI_OverrideSelectedBikeBoost overrideSelectedUI = Env.play.GetExclusion<UI_OverrideSelectedBikeBoost>();
        if (overrideSelectedUI != null)
        {
            // Slot id 0 enables only the left card, 1 enables only the right card, and any other
            // value disables both.
            _leftCardEnable = (overrideSelectedUI.slotId == 0);
            _rightCardEnable = (overrideSelectedUI.slotId == 1);

            // A boost in the override is put in the bag as if the player had already picked it, so
            // the next click on the allowed slot equips it.
            if (overrideSelectedUI.itemRef != null)
            {
                PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.vehicleSocketItemRef;
                PVPConsumablesScreen.Bag._vehicleSocketItemRef = overrideSelectedUI.itemRef;
            }
        }
    }

    private void ReinitForBike()
    {
        if (Card == null)
            return;

        // Both cards reflect the currently selected vehicle; this runs again after each equip so
        // the new boost appears.
        if (null != Card[0]) { Card[0].InitForBike(Socket.Slot1, Env.play.info.GetSelectedVehicle().vehicle); }
        if (null != Card[1]) { Card[1].InitForBike(Socket.Slot2, Env.play.info.GetSelectedVehicle().vehicle); }
    }

    private void OnTapToPlate(Socket socket)
    {
        if (socket == Socket.Slot1 && !_leftCardEnable)
            return;
        if (socket == Socket.Slot2 && !_rightCardEnable)
            return;

        if (Env.play.GetExclusion<UI_DeactivateBikeBoostSlots>() != null)
            return;

        // Only the pressed slot stays selected.
        Card[0].CardBike.SetSelected(Socket.Slot1 == socket);
        Card[1].CardBike.SetSelected(Socket.Slot2 == socket);
    }

    private void OnClickToPlate(Socket socket)
    {
        if (socket == Socket.Slot1 && !_leftCardEnable)
            return;
        if (socket == Socket.Slot2 && !_rightCardEnable)
            return;

        if (Env.play.GetExclusion<UI_DeactivateBikeBoostSlots>() != null)
            return;

        VehicleSocketItemRef slotBoost = null;
        // slotBoost stays null when the socket has nothing equipped, and that decides whether a
        // replace confirmation is needed.
        Env.play.info.GetVehicleSocketedItemsBySockets(Env.play.info.GetSelectedVehicle().vehicle).TryGetValue(socket, out slotBoost);

        // A boost is waiting in the bag, so it is equipped into this socket, with a question first
        // when the socket is occupied.
        if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.vehicleSocketItemRef)
        {
            // Fetched before the dialog, so the confirm callback uses the handler that was active
            // at click time.
            UI_HandleBoostEquip handler = Env.play.GetExclusion<UI_HandleBoostEquip>();
            if (slotBoost != null)
            {
                string text = LocalizationStrings.GetParticularString("Reequip?(text)", "There is an enchancement already equipped into the slot...");
                string caption = LocalizationStrings.GetParticularString("Reequip?(caption)", "ITEM ALREADY EQUIPPED");
                UIMessages.CreateYesNoQuestionMessage
                (
                    text, caption, 
                    () =>
                       {
                            Env.play.EquipInventoryVehicleSocketItem(Env.play.info.GetSelectedVehicle(), socket, PVPConsumablesScreen.Bag._vehicleSocketItemRef);
                            // Clearing the bag after equipping ends the waiting state, which also
                            // makes Update hide the hint label.
                            PVPConsumablesScreen.Bag.Clear();
                            if (handler != null)
                            {
                                handler.onEquip();   
                            }
                            ReinitForBike();
                       },
                    null
                );
            }
            else
            {
                Env.play.EquipInventoryVehicleSocketItem(Env.play.info.GetSelectedVehicle(), socket, PVPConsumablesScreen.Bag._vehicleSocketItemRef);
                PVPConsumablesScreen.Bag.Clear();
                if (handler != null)
                {
                    handler.onEquip();   
                }
                ReinitForBike();
            }
        }
        else
        {
            // With no boost waiting, the socket becomes the target and the player is sent to the
            // inventory, with a question first when the socket already holds a boost.
            if (slotBoost != null)
            {
                string text = LocalizationStrings.GetParticularString("Reequip?(text)", "There is an enchancement already equipped into the slot...");
                string caption = LocalizationStrings.GetParticularString("Reequip?(caption)", "ITEM ALREADY EQUIPPED");
                UIMessages.CreateYesNoQuestionMessage
                (
                    text, caption,
                    () =>
                       {
                            ReequipSocket(socket);
                       },    
                    null
                );
            }
            else
            {
                ReequipSocket(socket);
            }
        }
    }

    private void ReequipSocket(Socket socket)
    {
        // The bag type records which socket the inventory choice will fill; any other socket value
        // leaves the type unchanged.
        switch(socket)
        {
            case Socket.Slot1:
                PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.BikeSocket1;
                break;
            case Socket.Slot2:
                PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.BikeSocket2;
                break;
        }

        ((PVPConsumablesScreen)GUIManager.Instance.PVPConsumablesScreen).SwitchPanels(PVPConsumablesScreen.States.Inventory, true);
        ((PVPConsumablesScreen)GUIManager.Instance.PVPConsumablesScreen).InventoryPlate.OnTabClick(PVPConsumablesInventoryPlate.InventoryTab.Bikes);
    }

    private void Update()
    {
        if (null == ActionDescriptionLabel)
            return;

        // The hint shows while a boost waits in the bag and is hidden otherwise; the activeSelf
        // checks avoid calling SetActive every frame.
        if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.vehicleSocketItemRef)
        {
            ActionDescriptionLabel.text = LocalizationStrings.GetParticularString("PVP consumables screen", "Choose bike slot to equip selected boost");
            if (!ActionDescriptionLabel.gameObject.activeSelf)
            {
                ActionDescriptionLabel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (ActionDescriptionLabel.gameObject.activeSelf)
            {
                ActionDescriptionLabel.gameObject.SetActive(false);
            }
        }
    }
}
