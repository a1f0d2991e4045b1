/*
 * Runs the inventory panel of the PVP consumables screen, a tabbed, horizontally scrolling list of
 * cards built from the player's inventory. Each real tab change runs FillList, which rebuilds the
 * list: a get-more card, then mystery boxes, then the trick and vehicle boosts the tab allows. A
 * Use click goes to OnUseClick, which reads the shared PVPConsumablesScreen.Bag. A trick slot or
 * bike socket picked earlier gets the item equipped at once; otherwise the item waits in the bag
 * while a boost panel opens to pick a target. Update shows and fades a hint while a slot waits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game;
using Zenmetor.Localization;


public class PVPConsumablesInventoryPlate : MonoBehaviour
{
    #region Inner enums
    public enum InventoryTab
    {
        None,
        All,
        Bikes,
        Tricks,
        Boxes,
    }
    #endregion

    /// <summary>
    /// Seconds on the hint timer; with the fade in Update the label holds alpha 0.9 for the first 3
    /// seconds and fades out over the last one.
    /// </summary>
    private const float ACTIONDESCR_TIMEDELAY = 4.0F;

    #region Описание структуры
    //////////////////////////////////////////////////////////////////// 
    public TabButton TabAll;
    public TabButton TabBikes;
    public TabButton TabTricks;
    public TabButton TabBoxes;
    public HorizontalScrollList ElementsList;
    public UISprite ScrollLineSprite;
    public UISprite ScrollPointSprite;
    public UIEventListener ScrollerEventListener;
    public UILabel LabelEmpty;
    public UILabel ActionDescriptionLabel;
    //////////////////////////////////////////////////////////////////// 
    #endregion

    private InventoryTab _currentTab = InventoryTab.None;
    private GameObject _itemCardPrefab = null;

    // Таймер для гашения сообщения об активном действии (описанного в ActionDescriptionLabel)
    // Нужен, чтобы гаснуть плавно...
    private float? ActionDescriptionLabelTimer = null;


    #region Hiding object

    /// <summary>
    /// Gives each tab button its UI element type once, while the click actions are attached again
    /// on every InitAndShow.
    /// </summary>
    void Awake()
    {
        TabAll.SetFlowType(UIElement.PVP_Consumables_Inventory_ButtonTabAll);
        TabBikes.SetFlowType(UIElement.PVP_Consumables_Inventory_ButtonTabBikes);
        TabTricks.SetFlowType(UIElement.PVP_Consumables_Inventory_ButtonTabTricks);
        TabBoxes.SetFlowType(UIElement.PVP_Consumables_Inventory_ButtonTabBoxes);
    }
    /// <summary>
    /// Empties the list and rewinds the scroll, then asks Unity to unload assets no longer
    /// referenced.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        ElementsList.Clear();
        ElementsList.SetScrollValue(0);
        Resources.UnloadUnusedAssets();
    }

    #endregion
    #region OnAfterUpdate


    public void OnAfterUpdate()
    {}
    #endregion

    #region InitAndShow
    public void InitAndShow(GameObject ItemCardPrefab)
    {
        // Resetting to None makes the later OnTabClick(All) count as a change, so the list is
        // always rebuilt on show.
        _currentTab = InventoryTab.None;

        _itemCardPrefab = ItemCardPrefab;
        TabAll.Init(()=>OnTabClick(InventoryTab.All));
        TabBikes.Init(()=>OnTabClick(InventoryTab.Bikes));
        TabTricks.Init(()=>OnTabClick(InventoryTab.Tricks));
        TabBoxes.Init(()=>OnTabClick(InventoryTab.Boxes));
        

        gameObject.SetActive(true);

        gameObject.SetActive(false);

        OnTabClick(InventoryTab.All);

        //  Dересчет локального таймера
        ActionDescriptionLabelTimer = null;


        gameObject.SetActive(true);


        // Reports to the badge counter that the player has entered the PVP inventory category.
        BadgeNewCountController.IComeIn(BadgeNewCountController.Category.PVPInventory);
    }
    #endregion

    #region Logic
    /// <summary>
    /// Marks exactly the current tab as selected; with None no tab is selected.
    /// </summary>
    private void ResetTabs()
    {
        TabAll.SetSelect(InventoryTab.All == _currentTab);
        TabBikes.SetSelect(InventoryTab.Bikes == _currentTab);
        TabTricks.SetSelect(InventoryTab.Tricks == _currentTab);
        TabBoxes.SetSelect(InventoryTab.Boxes == _currentTab);
    }

    /// <summary>
    /// Clicking the tab that is already open does nothing; a real change updates the tab highlights
    /// and rebuilds the list from scratch.
    /// </summary>
    public void OnTabClick(InventoryTab tabName)
    {
        if (_currentTab == tabName)
        {
            return;
        }

        _currentTab = tabName;

        ResetTabs();
        FillList();
    }

    private void OnClickToPlate(GameObject go)
    {}

    /// <summary>
    /// Returns the id of the first item whose type belongs to the current tab, e.g. the first
    /// TrickSocketItemRef on Tricks; the All and None tabs, or no match, give null.
    /// </summary>
    private string FindFirstItemIsInListForCurrentTab(List<Game.ItemRef> items)
    {
        // Если текущая вкладка "акк" - то ничего и пробовать не нужно, т.к. все эл-ты по идее выгодные
        if (_currentTab == InventoryTab.All)
        {
            return null;
        }

        // Пробегаемся по всем элементам и выгружаем смотрим, чтобы у этих эл-ов было те свойства, 
        // которые подходят для текущей вкладки...
        for (int k = 0; k < items.Count; ++k)
        {
            if (_currentTab == InventoryTab.Bikes && items[k] as Game.VehicleSocketItemRef != null)
            {
                return items[k].id;
            }
            if (_currentTab == InventoryTab.Tricks && items[k] as Game.TrickSocketItemRef != null)
            {
                return items[k].id;
            }
            if (_currentTab == InventoryTab.Boxes && items[k] as Game.MysteryBoxRef != null)
            {
                return items[k].id;
            }
        }
        return null;
    }

    /// <summary>
    /// Old cards are cleared first and the get-more card is always added before any inventory item,
    /// followed by matching boxes and then matching boosts in inventory order.
    /// </summary>
    private void FillList()
    {
        ElementsList.Clear();

        AddGetMoreItem();
        List<ItemRef> items = Env.play.info.GetInventory();

        
        //  Список уже выведенных элементов.
        //  На него будем ориентироваться чтобы не выводить два раза элемент, 
        //  если он ложится подерерво сразу в две категории ("Ящики" и "Реликвия")
        List<ItemRef> spawnedItems = new List<ItemRef>();

        // Эл-ент, куда нужно будет перемотать при открытии текущей вкладки на экран
        // (Если там есть релевантное поручение)
        var emphasizeExclusion = Env.play.GetExclusion<UI_EmphasizePvpConsumable>();
        // An emphasize exclusion without a target gets the first item of the current tab; on All,
        // or with no match, it stays null and the next fill tries again.
        if (null != emphasizeExclusion && string.IsNullOrEmpty(emphasizeExclusion.consumableId))
        {
            emphasizeExclusion.consumableId = FindFirstItemIsInListForCurrentTab(items);
        }
        // Only box cards can set this scroll target below; a boost item whose id matches is shown
        // but not scrolled to.
        GameObject _scrollToElement = null;

        #region Mystery bozes
        //  В начале выводим ящики
        for (int k = 0; k < items.Count; ++k)
        {
            ItemRef itemRef = items[k];

            //  Проверяем условие вывода итема в отображение инвентаря
            bool mustShow = false;

            // Mystery box
            if (itemRef as MysteryBoxRef != null)
            {
                if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Boxes)
                {
                    mustShow = true;
                }
            }

            // Отмена результата хека, если текущий итем уже отображен на экране
            if (spawnedItems.Contains(itemRef) == true)
            {
                mustShow = false;
            }


            // An item already shown, such as the same reference listed twice in the inventory, is
            // skipped, so each appears once.
            if (mustShow == true)
            {
                var linkedObj = AddBoxItem(itemRef as MysteryBoxRef);
                spawnedItems.Add(itemRef);

                if (null != emphasizeExclusion)
                {
                    // If several boxes match the target id, the last one wins, because each match
                    // overwrites the scroll target.
                    if (emphasizeExclusion.consumableId == (itemRef as MysteryBoxRef).id)
                    {
                        _scrollToElement = linkedObj;
                    }
                }
            }
        }
        #endregion
        #region SocketItems
        // Потом выводим остальные нужные айтемы (с учетом назначенной вкладки)
        for (int k = 0; k < items.Count; ++k)
        {
            ItemRef itemRef = items[k];

            //  Проверяем условие вывода итема в отображение инвентаря
            bool mustShow = false;

            // Tricks
            if (itemRef as TrickSocketItemRef != null)
            {
                if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Tricks)
                {
                    mustShow = true;
                }
            }

            // Vehicles
            if (itemRef as VehicleSocketItemRef != null)
            {
                if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Bikes)
                {
                    mustShow = true;
                }
            }

            // Отмена результата хека, если текущий итем уже отображен на экране
            if (spawnedItems.Contains(itemRef) == true)
            {
                mustShow = false;
            }

            // Items placed in the box pass are already in spawnedItems, so none of them gets a
            // second card here.
            if (mustShow == true)
            {
                AddSocketItem(itemRef);
                spawnedItems.Add(itemRef);
            }
        }
        #endregion
        // The list only serves this one fill.
        spawnedItems.Clear();
        spawnedItems = null;




        // UI Empty list placeholder show/hide
        if (ElementsList.GetElements().Count == 0)
        {
            LabelEmpty.gameObject.SetActive(true);
        }
        else
        {
            LabelEmpty.gameObject.SetActive(false);
            // The scroll is requested only after all cards are added; without a matching box no
            // scroll is requested.
            if (null != _scrollToElement)
            {
                ElementsList.ScrollToElement(_scrollToElement, false);
            }
        }
    }

    /// <summary>
    /// The get-more card's Use button switches the consumables screen to its shop panel; it is
    /// registered for touch events and width like every other card.
    /// </summary>
    private GameObject AddGetMoreItem()
    {
        GameObject newItem = GameObject.Instantiate(_itemCardPrefab) as GameObject;
        PVPItemCard card = newItem.GetComponent<PVPItemCard>();
        card.InitForGetMoreItem();

        card.CardGetMoreItem.ButtonUse.SetOnClickDelegate(
            () => (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).
                      SwitchPanels(PVPConsumablesScreen.States.Shop, true)
        );


        ElementsList.AddTouchEventListener(card.GetEventListener());
        ElementsList.AddElement(newItem, card.GetCardWidth());

        return newItem;
    }

    /// <summary>
    /// FillList is handed to the card as a callback, and the Use button sends the captured item to
    /// OnUseClick.
    /// </summary>
    private GameObject AddSocketItem(ItemRef item)
    {
        GameObject newItem = GameObject.Instantiate(_itemCardPrefab) as GameObject;
        PVPItemCard card = newItem.GetComponent<PVPItemCard>();
        card.InitForInventoryItem(item, PVPItemCard_InventoryItem.UseFlow.Use, null, FillList);
        card.CardInventoryItem.ButtonUse.SetOnClickDelegate(
            () =>
            {
                ItemRef _item = item;
                OnUseClick(_item);
            }
        );
        

        ElementsList.AddTouchEventListener(card.GetEventListener());
        ElementsList.AddElement(newItem, card.GetCardWidth());

        return newItem;
    }

    /// <summary>
    /// Box cards get the flags true and false and FillList as callback, but no Use delegate here.
    /// </summary>
    private GameObject AddBoxItem(MysteryBoxRef mysbox)
    {
        GameObject newItem = GameObject.Instantiate(_itemCardPrefab) as GameObject;
        PVPItemCard card = newItem.GetComponent<PVPItemCard>();
        card.InitForMysteryBox(mysbox, true, false, null, FillList);

        ElementsList.AddTouchEventListener(card.GetEventListener());
        ElementsList.AddElement(newItem, card.GetCardWidth());

        return newItem;
    }

    private void OnDragSlider(GameObject go, Vector2 vec)
    {
    }

    /// <summary>
    /// Acts only on vehicle and trick boosts; other item types fall through with no effect. A bike
    /// socket or trick slot already in the bag gets the item equipped at once and the bag cleared.
    /// Otherwise the item itself is stored in the bag and the matching boost panel opens so the
    /// player can pick a target.
    /// </summary>
    private void OnUseClick(ItemRef item)
    {
        // Для мотокола
        if ( item as VehicleSocketItemRef != null)
        {
            // Fetched once; its onEquip runs only after a direct equip on socket 1 or 2, not when
            // the item is merely stored in the bag.
            UI_HandleBoostEquip expl = Env.play.GetExclusion<UI_HandleBoostEquip>();

            if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.BikeSocket1)
            {
                // Equips onto socket 1 of the vehicle selected at this moment, then shows the bike
                // boost panel.
                Env.play.EquipInventoryVehicleSocketItem(Env.play.info.GetSelectedVehicle(), Game.Socket.Slot1, item as Game.VehicleSocketItemRef);

                (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
                     PVPConsumablesScreen.States.BoostBike, true
                );

                PVPConsumablesScreen.Bag.Clear();
                if (null != expl)
                {
                    expl.onEquip.Invoke();
                }
                
                return;
            }
            else 
            {
                if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.BikeSocket2)
                {
                    Env.play.EquipInventoryVehicleSocketItem(Env.play.info.GetSelectedVehicle(), Game.Socket.Slot2, item as Game.VehicleSocketItemRef);

                    (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
                        PVPConsumablesScreen.States.BoostBike, true
                    );

                    PVPConsumablesScreen.Bag.Clear();
                    if (null != expl)
                    {
                        expl.onEquip.Invoke();
                    }

                    return;
                }
            }

            // No socket waiting: the boost is kept in the bag and the bike boost panel opens so a
            // socket can be chosen.
            PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.vehicleSocketItemRef;
            PVPConsumablesScreen.Bag._vehicleSocketItemRef = item as Game.VehicleSocketItemRef;

            (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
                 PVPConsumablesScreen.States.BoostBike, true
            );
            return;
        }

        // Для трюков
        if (item as TrickSocketItemRef != null)
        {
            if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick1Slot)
            {
                // The trick in slot 1 is looked up at equip time; slots 2 and 3 below follow the
                // same steps.
                Env.play.EquipInventoryTrickSocketItem(Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot1), item as Game.TrickSocketItemRef);

                (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
                     PVPConsumablesScreen.States.BoostTricks, true
                );

                PVPConsumablesScreen.Bag.Clear();
                return;
            }
            else
            {
                if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick2Slot)
                {
                    Env.play.EquipInventoryTrickSocketItem(Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot2), item as Game.TrickSocketItemRef);

                    (GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
                         PVPConsumablesScreen.States.BoostTricks, true
                    );

                    PVPConsumablesScreen.Bag.Clear();
                    return;
                }
                else
                {
					if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick3Slot)
					{
						Env.play.EquipInventoryTrickSocketItem(Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot3), item as Game.TrickSocketItemRef);

						(GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
							PVPConsumablesScreen.States.BoostTricks, true
						);

						PVPConsumablesScreen.Bag.Clear();
						return;
					}
				}
			}

			// No slot waiting: the stored boost makes the trick plate show its hint, and a later
			// slot click there equips it.
			PVPConsumablesScreen.Bag.type = PVPConsumablesScreen.EquipBag.Type.trickSocketItemRef;
			PVPConsumablesScreen.Bag._trickSocketItemRef = item as Game.TrickSocketItemRef;

			(GUIManager.Instance.PVPConsumablesScreen as PVPConsumablesScreen).SwitchPanels(
				PVPConsumablesScreen.States.BoostTricks, true
			);

			return;
		}
    }
    #endregion

    /// <summary>
    /// Shows the hint while the bag holds a trick slot or bike socket and hides it otherwise;
    /// leaving those states resets the timer to null, so the next wait fades again from the start.
    /// </summary>
    private void Update()
    {
        if (null == ActionDescriptionLabel)
        {
            return;
        }

        if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick1Slot ||
            PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick2Slot ||
            PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.Trick3Slot)
        {
            ActionDescriptionLabel.text = Zenmetor.Localization.Strings.GetParticularString(
                "PVP consumables screen", 
                "Choose boost to equip on selected trick"
            );
            if (ActionDescriptionLabel.gameObject.activeSelf == false)
            {
                ActionDescriptionLabel.gameObject.SetActive(true);
            }
            // Если таймер не был активный, то его нужно активировать:
            if (null == ActionDescriptionLabelTimer)
            {
                // Started only when null, so staying in one state does not restart the fade each
                // frame, and a switch between a trick and a bike state keeps the running timer.
                ActionDescriptionLabelTimer = ACTIONDESCR_TIMEDELAY;
            }
        }
        else if (PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.BikeSocket1 ||
                 PVPConsumablesScreen.Bag.type == PVPConsumablesScreen.EquipBag.Type.BikeSocket2)
        {
            ActionDescriptionLabel.text = Zenmetor.Localization.Strings.GetParticularString(
                "PVP consumables screen",
                "Choose boost to equip on selected bike slot"
            );
            if (ActionDescriptionLabel.gameObject.activeSelf == false)
            {
                ActionDescriptionLabel.gameObject.SetActive(true);
            }
            // Если таймер не был активный, то его нужно активировать:
            if (null == ActionDescriptionLabelTimer)
            {
                ActionDescriptionLabelTimer = ACTIONDESCR_TIMEDELAY;
            }
        }
        else
        {
            if (ActionDescriptionLabel.gameObject.activeSelf == true)
            {
                ActionDescriptionLabel.gameObject.SetActive(false);
            }
            // Сбрасываем таймер
            ActionDescriptionLabelTimer = null;
        }

        // Если необходимо, то обновляем таймер 
        // (если он вообще был запущен) и задаем цвет надписи сообщения:
        if (null != ActionDescriptionLabelTimer)
        {
            // Обновляем таймер в секундах
            ActionDescriptionLabelTimer -= Time.deltaTime;
            // Находим текущий цвет сообещния
            float gay = Mathf.Clamp01(ActionDescriptionLabelTimer.Value);
            // Alpha is 0.9 times the clamped remaining time: at 2.5 s left it is 0.9, at 0.5 s it
            // is 0.45, and from 0 s on it stays 0 while the label remains active.
            ActionDescriptionLabel.color = new Color(0.0F, 0.75F, 1.0F, gay * 0.9f);
        }
    }

}
