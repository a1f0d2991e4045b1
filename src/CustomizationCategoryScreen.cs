/*
 * Lists the store entries for one customization category of the selected vehicle. A category is
 * either the items for a single slot or whole kits. It drives the purchase plate, bonus labels and
 * 3D preview for whichever entry is selected. SetCategory must run before Show, because OnShow
 * reads the stored type and slot to choose the camera framing and then rebuilds the list through
 * FillList. FillList returns the index of the equipped entry so that OnShow can select it. Element
 * taps reach OnPress and OnDrag, which share _wasMove to tell a tap from a scroll. The chosen
 * reference is kept in _currentCustomRef, which the buy and fit handlers act on.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Zenmetor.Localization;
using System.Linq;

public class CustomizationCategoryScreen : GUIScreen
{
    public HorizontalScrollList ElementsList;
    public CustomizationPurchasePlate CustomizationPurchasePlate;
    public GameObject ElementPrefab;
    public GameObject BonusPlate;
    public UILabel BonusItemLabel;
    public UILabel BonusTotalLabel;
    
    private Game.CustomizationType _custType;
    private Game.CustomizationSlot _custSlot;
    private CustomizationRef _currentCustomRef;

    private bool _wasMove;
    
    
    /// <summary>
    /// Returns true as soon as one entry is both Available for the vehicle and on sale. Entries on
    /// sale that are locked or already purchased do not count, and an empty array gives false.
    /// </summary>
    private static bool CheckSales(CustomizationRef[] items, VehicleState vehState)
    {
        for (int i = 0; i < items.Length; i++)
        {
            PurchaseState ps = Env.play.info.GetCustomizationPurchaseState(vehState.vehicle, items[i]);
            if (ps == PurchaseState.Available)
            {
                if (items[i].get_isOnSale())
                {
                    return true;
                }
            }
        }
        return false;        
    }
        
    public static bool CheckSalesInShopForKits()
    {
        VehicleState vehState = Env.play.info.GetSelectedVehicle();
        CustomizationRef[] items = Env.play.info.GetAllCustomizationKitsInStore(vehState.vehicle).ToArray();
        return CheckSales(items, vehState);
    }

    /// <summary>
    /// With no slot, every customization item in the store for the selected vehicle is checked;
    /// with a slot, only the items of that slot are. Kits are checked separately by
    /// CheckSalesInShopForKits.
    /// </summary>
    public static bool CheckSalesInShopForCustItems(CustomizationSlot? slot = null)
    {
        VehicleState vehState = Env.play.info.GetSelectedVehicle();
        CustomizationRef[] items = slot.HasValue ? Env.play.info.GetAllCustomizationItemsInStoreByType(vehState.vehicle, slot.Value).ToArray() : Env.play.info.GetAllCustomizationItemsInStore(vehState.vehicle).ToArray();
        return CheckSales(items, vehState);        
    }


    protected override void OnAwake()
    {
        // Going back from a category returns to the category picker screen.
        DefBackwardScreen = GUIManager.Instance.CustomizationScreen;
    }

    protected override void BeforeFirstShow()
    {
        // These are plain assignments, so each one replaces any earlier handler. All three act on
        // whatever _currentCustomRef holds when they fire.
        CustomizationPurchasePlate.OnBuyBySoftCurrencyClick = OnBuyBySoftCurrency;
        CustomizationPurchasePlate.OnBuyByHardCurrencyClick = OnBuyByHardCurrency;
        CustomizationPurchasePlate.OnFitClick = OnFit;
    }

    protected override void OnShow()
    {
        // The plate and bonus panel stay hidden until SelectElement fills them. If nothing is
        // equipped, no element is selected and they stay hidden.
        CustomizationPurchasePlate.gameObject.SetActive(false);
        BonusPlate.SetActive(false);

        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Shadow);
        UIManager.GUIManager.Background3D.LoadPlayerBikeModel();
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);

        // Each item slot gets its own camera snap and biker pose, while kits use the bike-kits
        // preview with the garage pose. A slot outside the four listed cases leaves the camera as
        // it was.
        if (_custType == CustomizationType.Item)
        {
            switch (_custSlot)
            {
                case CustomizationSlot.Bike:
                    {
                        UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeDecalsPreview);
                        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.Garage);
                        break;
                    }
                case CustomizationSlot.Helmet:
                    {
                        UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.Helmet);
                        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.CustomizationHelmet);
                        break;
                    }
                case CustomizationSlot.Jersey:
                    {
                        UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.Jersey);
                        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.CustomizationJersey);
                        break;
                    }
                case CustomizationSlot.Pants:
                    {
                        UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.Pants);
                        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.CustomizationPants);
                        break;
                    }
            }
        }
        else
        {
            UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeKitsPreview);
            UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.Garage);
        }

        // Selecting the equipped entry also plays the selection sound and fills the plate. If
        // several entries report equipped, the last one in shop order wins.
        int? selectedElement = FillList();
        if (selectedElement != null)
            SelectElement(selectedElement.Value);
    }


    protected override void OnHide()
    {
        // Restores the free camera and garage pose so that the next screen does not inherit this
        // category's framing.
        UIManager.GUIManager.Background3D.SetFreeMode();
        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.Garage);
    }

    /// <summary>
    /// Only stores the category; it takes effect on the next OnShow. When the type is Kit, the slot
    /// is not read by OnShow or FillList.
    /// </summary>
    public void SetCategory(Game.CustomizationType customizationType, Game.CustomizationSlot customizationSlot)
    {
        _custType = customizationType;
        _custSlot = customizationSlot;
    }

    /// <summary>
    /// A selection sort, ascending by shopOrder, that consumes the input array. Each pass finds the
    /// smallest shopOrder among the first i entries and appends it, then overwrites that slot with
    /// the last live entry so the live range shrinks by one. Example with shopOrders [3,1,2]: pass
    /// i=3 picks 1 at index 1 and the array becomes [3,2,2]; pass i=2 picks 2; pass i=1 picks 3;
    /// the result is [1,2,3]. The caller's array is left reordered. An empty array returns an empty
    /// list without reading index 0.
    /// </summary>
    private List<CustomizationRef> SortByShopOrder(CustomizationRef[] itemsList)
    {
        List<CustomizationRef> list = new List<CustomizationRef>();
        for(int i=itemsList.Length;i>0;i--)
        {
            int index=0;
            // Seeds the minimum with the first live entry. The strict comparison below keeps the
            // earliest of equal shopOrders.
            int shopOrder=itemsList[0].shopOrder;
            for (int j=1; j < i; j++)
            {
                if (shopOrder > itemsList[j].shopOrder)
                {
                    index=j;
                    shopOrder=itemsList[j].shopOrder;
                }
            }
            list.Add(itemsList[index]);
            // When the pick is already the last live entry (index == i-1), this is a
            // self-assignment.
            itemsList[index]=itemsList[i-1];
        }
        return list;
    }

    /// <summary>
    /// Clears and rebuilds the list. Returns the sorted-order index of the equipped entry, or null
    /// when none is equipped.
    /// </summary>
    private int? FillList()
    {
        int? selectedElement = null;
        ElementsList.Clear();
        VehicleState vehState = Env.play.info.GetSelectedVehicle();
        if (_custType == CustomizationType.Item)
        {
            List<CustomizationRef> elementsInStoreDict = SortByShopOrder(Env.play.info.GetAllCustomizationItemsInStoreByType(vehState.vehicle, _custSlot).ToArray());
            for (int i = 0; i < elementsInStoreDict.Count; ++i)
            {
                // The index i becomes the element's order number, which SelectElement later
                // matches against. Every element except the last gets a right divider.
                AddPartToList(elementsInStoreDict[i], i, i < elementsInStoreDict.Count - 1, vehState);
                bool isEquipped = Env.play.info.IsCustomizationEquipped(vehState, elementsInStoreDict[i]);
                if (isEquipped)
                    selectedElement = i;
            }
        }
        else
        {
            // Same as the item branch, but over the kits in the store for the selected vehicle.
            List<CustomizationRef> kitsInStoreDict = SortByShopOrder(Env.play.info.GetAllCustomizationKitsInStore(Env.play.info.GetSelectedVehicle().vehicle).ToArray());
            for (int i = 0; i < kitsInStoreDict.Count; ++i)
            {
                AddPartToList(kitsInStoreDict[i], i, i < kitsInStoreDict.Count - 1, vehState);
                bool isEquipped = Env.play.info.IsCustomizationEquipped(vehState, kitsInStoreDict[i]);
                if (isEquipped)
                    selectedElement = i;
            }
        }
        // When every element fits without scrolling, the row is centred instead.
        if (!ElementsList.IsScrollEnable())
            ElementsList.CentrateScroll();

        return selectedElement;

    }

    /// <summary>
    /// Instantiates one tile from ElementPrefab and appends it to the scroll list. The tile is
    /// initialised only if it carries a CustomizationScreenElement, and its press and drag events
    /// are hooked only if it has a UIEventListener.
    /// </summary>
    private void AddPartToList(CustomizationRef custRef, int orderNum, bool needDivider, VehicleState vehState)
    {
        GameObject go = Instantiate(ElementPrefab) as GameObject;
        ElementsList.AddElement(go, 420);
        CustomizationScreenElement element = go.GetComponent<CustomizationScreenElement>();
        if (element != null)
        {
            element.Init(custRef, orderNum, needDivider, vehState);
	        ElementsList.AddTouchEventListener(element.TouchRect);
    	}
        UIEventListener listener=go.GetComponent<UIEventListener>();
		
		if( listener != null )
		{
			// Every tile feeds the same two handlers, which share the _wasMove flag.
			listener.onPress += OnPress;
			listener.onDrag  += OnDrag;
		}
    }
    
    /// <summary>
    /// Pressing down clears _wasMove. On release, the element is selected only if no drag arrived
    /// in between, so a scroll that starts on a tile does not change the selection.
    /// </summary>
    void OnPress(GameObject go, bool pressed)
    {
        if (pressed)
        {
            _wasMove = false;
        }
        else
        {
            if (!_wasMove)
            {
                CustomizationScreenElement el = go.GetComponent<CustomizationScreenElement>();
                if (null != el)
                    SelectElement(el);
            }
        }
    }

    void OnDrag(GameObject go, Vector2 dragVector)
    {
        _wasMove = true;
    }
    
    /// <summary>
    /// The order number is the element's index in the sorted list, so it maps straight to the int
    /// overload.
    /// </summary>
    private void SelectElement(CustomizationScreenElement bsse)
    {
        SelectElement(bsse.GetOrderNum());
    }

    /// <summary>
    /// An item returns its own bonusSC. Anything else is handled as a kit and sums the bonusSC of
    /// the kit's item in each CustomizationSlot value, skipping slots where the kit has none.
    /// Example: a kit with a helmet worth 5 and a jersey worth 10 gives 15.
    /// </summary>
    private int GetBonusValue(CustomizationRef cusRef)
    {
        if (cusRef is CustomizationItemRef)   
        {
            return (cusRef as CustomizationItemRef).bonusSC; 
        }
        else
        {
            CustomizationKitRef kit = cusRef as CustomizationKitRef;
            int bonus = 0;
            foreach (CustomizationSlot slot in System.Enum.GetValues(typeof (CustomizationSlot)))
            {
                CustomizationItemRef item = kit.GetCustomizationItem(slot);
                if (item != null)
                    bonus += item.bonusSC;
            }
            return bonus;
        }        
    }

    /// <summary>
    /// The item label shows this entry's own bonus. The total label shows
    /// GetTotalCustomizationBonus for the selected vehicle with this entry passed in, whereas
    /// CustomizationScreen passes null there.
    /// </summary>
    private void DrawBonusValue(CustomizationRef cusRef)
    {
        BonusItemLabel.text = GetBonusValue(cusRef).ToString();
        BonusTotalLabel.text = Env.play.info.GetTotalCustomizationBonus(Env.play.info.GetSelectedVehicle(), cusRef).ToString();
    }
    
    /// <summary>
    /// Plays the selection sound, then walks every tile. The tile whose order number matches gets
    /// the glow, is scrolled into view and becomes _currentCustomRef, which fills the plate, the
    /// bonus labels and the preview. All other tiles lose their glow. If nothing matches, the sound
    /// still plays and every tile ends up deselected.
    /// </summary>
    private void SelectElement(int num)
    {
        GUISounds.Instance.Play(GUISounds.Sounds.ButtonSelection);
        for (int i = 0; i < ElementsList.GetElements().Count; i++)
        {
            CustomizationScreenElement bsse = ElementsList.GetElements()[i].GetComponent<CustomizationScreenElement>();
            if (null != bsse)
            {
                if (bsse.GetOrderNum() == num)
                {
                    bsse.SetSelected(true);
                    ElementsList.ScrollToElement(ElementsList.GetElements()[i], true);
                    _currentCustomRef = bsse.GetCustomizationRef();
                    CustomizationPurchasePlate.Init(Env.play.info.GetSelectedVehicle(), _currentCustomRef);
                    DrawBonusValue(_currentCustomRef);
                    BonusPlate.gameObject.SetActive(true);
                    //vehicle
                    VehicleRef vehRef = Env.play.info.GetSelectedVehicle().vehicle;
                    GUIManager.Instance.Background3D.ShowVehicleWithCustomization(vehRef, _currentCustomRef);
                }
                else
                    bsse.SetSelected(false);
            }
        }
    }

    /// <summary>
    /// When CreateDialogIfNeedForPurchasing returns true, the confirmation is not shown. Otherwise
    /// the player confirms at the soft-currency price, and DoBuyBySoftCurrency runs on confirm.
    /// </summary>
    private void OnBuyBySoftCurrency()
    {
        if (BankDialog.CreateDialogIfNeedForPurchasing(_currentCustomRef, Purchase.DurableBySC, null)) return;
        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Customization screen. Purchase confirmation question text", "DO YOU REALLY WANT PURCHASE CUSTOMIZATION ITEM FOR"),
                                              Strings.GetParticularString("Customization screen. Purchase confirmation question text", "CONFIRM PURCHASE CUSTOMIZATION ITEM CAPTION"),
                                              UIUtils.GetFinalItemPrice(_currentCustomRef, false),
                                              false,
                                              DoBuyBySoftCurrency,
                                              null);

    }

    /// <summary>
    /// Buys whatever _currentCustomRef holds at confirmation time, as a durable soft-currency
    /// purchase.
    /// </summary>
    private void DoBuyBySoftCurrency()
    {
        Env.play.PurchaseCustomization(Env.play.info.GetSelectedVehicle(), _currentCustomRef, Purchase.DurableBySC);
    }

    /// <summary>
    /// Same flow as the soft-currency path, but with the hard-currency price and the InstantByHC
    /// purchase type.
    /// </summary>
    private void OnBuyByHardCurrency()
    {
        if (BankDialog.CreateDialogIfNeedForPurchasing(_currentCustomRef, Purchase.InstantByHC, null)) return;
        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Customization screen. Purchase confirmation question text", "DO YOU REALLY WANT PURCHASE CUSTOMIZATION ITEM FOR"),
                                              Strings.GetParticularString("Customization screen. Purchase confirmation question text", "CONFIRM PURCHASE CUSTOMIZATION ITEM CAPTION"),
                                              UIUtils.GetFinalItemPrice(_currentCustomRef, true),
                                              true,
                                              DoBuyByHardCurrency,
                                              null);
       
    }

    private void DoBuyByHardCurrency()
    {
        Env.play.PurchaseCustomization(Env.play.info.GetSelectedVehicle(), _currentCustomRef, Purchase.InstantByHC);

    }

    /// <summary>
    /// Tiles are not refreshed here; their stamps change through their own periodic Update check.
    /// </summary>
    private void OnFit()
    {
        Env.play.EquipCustomization(Env.play.info.GetSelectedVehicle(), _currentCustomRef);
    }


   
}
