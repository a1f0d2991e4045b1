/*
 * Holds five card variants on one object and shows one of them. Each InitFor method records the
 * chosen variant as CurrentCard, initializes it, then deactivates the rest. Width and event
 * listener queries go to the current variant, so they need an InitFor call first. Inventory item
 * callbacks are stored here and forwarded through private handlers that accept null.
 */
using Game;
using UnityEngine;

public class PVPItemCard : MonoBehaviour
{
    public PVPItemCard_Bike CardBike;
    public PVPItemCard_Trick CardTrick;
    public PVPItemCard_MysteryBox CardMysteryBox;
    public PVPItemCard_InventoryItem CardInventoryItem;
    public PVPItemCard_GetMoreItem CardGetMoreItem;

    private PVPItemCardBase CurrentCard = null;

    /// <summary>
    /// Activates a variant only when it is CurrentCard; while CurrentCard is null, all five are
    /// hidden.
    /// </summary>
    private void HideAllUnusedCardVariants()
    {
        CardBike.gameObject.SetActive( CardBike.Equals( CurrentCard ) );
        CardTrick.gameObject.SetActive( CardTrick.Equals( CurrentCard ) );
        CardMysteryBox.gameObject.SetActive( CardMysteryBox.Equals( CurrentCard ) );
        CardInventoryItem.gameObject.SetActive( CardInventoryItem.Equals( CurrentCard ) );
        CardGetMoreItem.gameObject.SetActive( CardGetMoreItem.Equals( CurrentCard ) );
    }

    public float GetCardWidth()
    {
        return CurrentCard.GetCardWidth();
    }
    
    public UIEventListener GetEventListener()
    {
        return CurrentCard.gameObject.GetComponent<UIEventListener>();
    }

    public void InitForBike( Socket socket, VehicleRef vehicle )
    {
        CurrentCard = CardBike;
        CardBike.Init( socket, vehicle );
        HideAllUnusedCardVariants();
    }
    
    public void InitForTrick( TrickSlot slot )
    {
        CurrentCard = CardTrick;
        CardTrick.Init( slot );
        HideAllUnusedCardVariants();
    }
    
    /// <summary>
    /// With no callbacks given, empty delegates are passed, so the mystery box card is not handed
    /// null actions.
    /// </summary>
    public void InitForMysteryBox( MysteryBoxRef item, bool NeedButtons, bool NeedPrice )
    {
        InitForMysteryBox( item, NeedButtons, NeedPrice, delegate(){}, delegate(){} );
    }

    public void InitForMysteryBox( MysteryBoxRef item, bool NeedButtons, bool NeedPrice, System.Action OnUse, System.Action OnAllUseds )
    {
        CurrentCard = CardMysteryBox;
        CardMysteryBox.Init( item, NeedButtons, NeedPrice );
        CardMysteryBox.SetOnUseActions( OnUse, OnAllUseds );
        HideAllUnusedCardVariants();
    }

    /// <summary>
    /// The sale overload sets no use actions on the card.
    /// </summary>
    public void InitForMysteryBox( MysteryBoxSaleRef item, bool NeedButtons, bool NeedPrice )
    {
        CurrentCard = CardMysteryBox;
        CardMysteryBox.Init( item, NeedButtons, NeedPrice );
        HideAllUnusedCardVariants();
    }

    private Game.ItemRef _item = null;
    
    System.Action _onUse;
    System.Action _onAllUseds;

    /// <summary>
    /// The card always receives this class's handlers rather than the caller's delegates, so OnUse
    /// and OnAllUseds may be null; each call replaces the stored delegates.
    /// </summary>
    public void InitForInventoryItem( ItemRef item, PVPItemCard_InventoryItem.UseFlow useFlow, System.Action OnUse = null, System.Action OnAllUseds = null, int? overrideCount = null )
    {
        _item = item;
        _onUse = OnUse;
        _onAllUseds = OnAllUseds;
        CurrentCard = CardInventoryItem;
        CardInventoryItem.Init( OnItemUsed, OnAllItemsUseds, item, useFlow, overrideCount );
        HideAllUnusedCardVariants();
    }

    /// <summary>
    /// The get-more variant is only shown; it gets no initialization call.
    /// </summary>
    public void InitForGetMoreItem()
    {
        CurrentCard = CardGetMoreItem;
        HideAllUnusedCardVariants();
    }

    private void OnItemUsed()
    {
        if( _onUse != null )
        {
            _onUse();
        }
    }

    private void OnAllItemsUseds()
    {
        if( _onAllUseds != null )
        {
            _onAllUseds();
        }
    }
}
