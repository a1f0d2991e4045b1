/*
 * Shows the items the store offers as a tabbed, horizontally scrolling list of cards: mystery box
 * sales, trick socket items and vehicle socket items, filtered by the selected tab. InitAndShow
 * wires the four tab buttons and selects Boxes, and OnTabClick rebuilds the list through FillList.
 * FillList also records every shown id in _itemsHashSet. CheckRuntimeChanges, run from
 * OnAfterUpdate, rebuilds the same filtered id list every 31st call and calls FillList again when
 * it differs from that set. Hide deactivates the plate, clears the list and resets scrolling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Game;

public class PVPConsumablesInventoryShopPlate : MonoBehaviour
{
	private const float ACTIONDESCR_TIMEDELAY = 4;

	public TabButton TabAll;
	public TabButton TabBikes;
	public TabButton TabTricks;
	public TabButton TabBoxes;
	public HorizontalScrollList ElementsList;
	public UISprite ScrollLineSprite;
	public UISprite ScrollPointSprite;
	public UIEventListener ScrollerEventListener;
	public UILabel LabelEmpty;

	
	/// <summary>
	/// Starts at None, so the first OnTabClick for any real tab never matches it and always
	/// rebuilds the list.
	/// </summary>
	private InventoryTab _currentTab = InventoryTab.None;

	public enum InventoryTab {
		None,
		All,
		Bikes,
		Tricks,
		Boxes,

	};

	private GameObject _itemCardPrefab;

	/// <summary>
	/// Holds the ids of the boxes (singleBox.id) and socket items on the list right now;
	/// CheckRuntimeChanges compares fresh store data against it.
	/// </summary>
	private HashSet<string> _itemsHashSet = new HashSet<string>();
	
	//=========================================================================
	private void Awake()
	{
		ScrollerEventListener.onDrag += OnDragSlider;
	}
 
	//=========================================================================
	public void Hide()
	{
		gameObject.SetActive(false);
		
		ElementsList.Clear();
		ElementsList.SetScrollValue(0.0f);

		Resources.UnloadUnusedAssets();
	}
	
	public void OnAfterUpdate()
	{
		CheckRuntimeChanges();
	}


	/// <summary>
	/// Counts the calls since the last check.
	/// </summary>
	int checkStep = 0;

	void CheckRuntimeChanges()
	{
		// if (user get something new) 
		const int maxStepsBeforeUpdate = 30;

		// checkStep counts up from 0 to 30, and the call that finds it at 30 does the real check,
		// so a check runs once every 31 calls.
		if (checkStep < maxStepsBeforeUpdate)
		{
			++checkStep;
			return;
		}

		checkStep = 0;

		List<string> items = new List<string>();

		// This filter must match the one in FillList; if the two differ, every check sees a
		// mismatch and rebuilds the list.
		if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Boxes)
		{
			List<MysteryBoxSaleRef> allMysteryBoxSalesInStore = Env.play.info.GetAllMysteryBoxSalesInStore();

			for (int i = 0; i < allMysteryBoxSalesInStore.Count; ++i)
			{
				items.Add(allMysteryBoxSalesInStore[i].singleBox.id);
			}
		}

		List<ItemRef> inventoryItemsInStore = Env.play.info.GetInventotyItemsInStore();

		for (int i = 0; i < inventoryItemsInStore.Count; ++i)
		{
			ItemRef item = inventoryItemsInStore[i];

			bool isNeeded = false;

			if (item is TrickSocketItemRef)
			{
				if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Tricks)
				{
					isNeeded = true;
				}
			}

			if (item is VehicleSocketItemRef)
			{
				if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Bikes)
				{
					isNeeded = true;
				}
			}

			if (isNeeded)
			{
				items.Add(item.id);
			}
		}

		// A different count is enough to rebuild. If the store gives the same id twice, the list
		// is longer than the set and every check rebuilds.
		if (items.Count != _itemsHashSet.Count)
		{
			FillList();
			return;
		}

		// With equal counts, any id missing from the set means a change, for example box A removed
		// and box B added. Order alone never triggers a rebuild.
		for (int i = 0; i < items.Count; ++i)
		{
			if (!_itemsHashSet.Contains(items[i]))
			{
				FillList();
				return;
			}
		}
	}
	
	//=========================================================================
	public void InitAndShow(GameObject ItemCardPrefab)
	{
		// Resetting to None means OnTabClick(Boxes) below always rebuilds, even if Boxes was the
		// tab when the plate was last hidden.
		_currentTab = InventoryTab.None;
		_itemCardPrefab = ItemCardPrefab;
	
		TabAll.Init(delegate { OnTabClick(InventoryTab.All); } );
		TabBikes.Init(delegate { OnTabClick(InventoryTab.Bikes); });
		TabTricks.Init(delegate { OnTabClick(InventoryTab.Tricks); });
		TabBoxes.Init(delegate { OnTabClick(InventoryTab.Boxes); });

		// Boxes is the tab that opens by default.
		OnTabClick(InventoryTab.Boxes);

		gameObject.SetActive(true);

		BadgeNewCountController.IComeIn(BadgeNewCountController.Category.PVPInventory);
	}

	private void ResetTabs()
	{
		TabAll.SetSelect(_currentTab == InventoryTab.All);
		TabBikes.SetSelect(_currentTab == InventoryTab.Bikes);
		TabTricks.SetSelect(_currentTab == InventoryTab.Tricks);
		TabBoxes.SetSelect(_currentTab == InventoryTab.Boxes);

	}	
	//=========================================================================
	public void OnTabClick(InventoryTab tabName)
	{
		// Clicking the tab that is already active does nothing and keeps the current cards.
		if (_currentTab == tabName)	
			return; 
		
		_currentTab = tabName;
		ResetTabs();
		FillList();
	}
	
	//=========================================================================
	void OnClickToPlate(GameObject go) {}
	//=========================================================================
	// fill scroll list by part instances
	private void FillList()
	{
		// Both are cleared together, so the set always describes exactly the cards built below.
		ElementsList.Clear();
		_itemsHashSet.Clear();
		//fill mystery boxes
		if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Boxes)
		{
			List<MysteryBoxSaleRef> allMysteryBoxSalesInStore = Env.play.info.GetAllMysteryBoxSalesInStore();
			for (int i = 0; i < allMysteryBoxSalesInStore.Count; ++i)
			{
				AddBoxItem(allMysteryBoxSalesInStore[i]);
				_itemsHashSet.Add(allMysteryBoxSalesInStore[i].singleBox.id);
			}
		}
		
		// Only trick and vehicle socket items pass the filter; items of any other type are never
		// shown.
		List<ItemRef> inventoryItemsInStore = Env.play.info.GetInventotyItemsInStore();

		for (int i = 0; i < inventoryItemsInStore.Count;++i)
		{
			ItemRef item = inventoryItemsInStore[i];

			bool isNeeded = false;
			
			if (item is TrickSocketItemRef)
			{
				if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Tricks)
				{
					isNeeded = true;
				}
			}

			if (item is VehicleSocketItemRef)
			{
				if (_currentTab == InventoryTab.All || _currentTab == InventoryTab.Bikes)
				{
					isNeeded = true;
				}
			}

			if (isNeeded)
			{
				AddSocketItem(item);
				_itemsHashSet.Add(item.id);
			}
		}



		// The empty label shows when no card was added, for example on the Tricks tab when the
		// store has no trick items.
		if (ElementsList.GetElements().Count == 0)
		{
			LabelEmpty.gameObject.SetActive(true);
		}
		else
		{
			LabelEmpty.gameObject.SetActive(false);
		}
	}
	
	//=========================================================================
	// add last items - get more elements (one card)
	private void AddGetMoreItem()
	{
		// Builds a card whose button switches the owning screen to the Shop state with a forced
		// rebuild.
		GameObject newItem = Instantiate(_itemCardPrefab) as GameObject;
		PVPItemCard card = newItem.GetComponent<PVPItemCard>();

		card.InitForGetMoreItem();
	
		//bind delegate
		card.CardGetMoreItem.ButtonUse.SetOnClickDelegate ( delegate {
			 ((PVPConsumablesScreen) GUIManager.Instance.PVPConsumablesScreen).SwitchPanels(PVPConsumablesScreen.States.Shop, true);
		});

		ElementsList.AddTouchEventListener(card.GetEventListener());
		ElementsList.AddElement(newItem, card.GetCardWidth());
	}
	
	//=========================================================================
	// add mystery box item
	private void AddBoxItem(MysteryBoxSaleRef mysbox)
	{
		GameObject newItem = Instantiate(_itemCardPrefab) as GameObject;
		PVPItemCard card = newItem.GetComponent<PVPItemCard>();
		card.InitForMysteryBox(mysbox, true, true);

		ElementsList.AddTouchEventListener(card.GetEventListener());
		ElementsList.AddElement(newItem, card.GetCardWidth());
	}
	

	//=========================================================================
	// add inventory item
	private void AddSocketItem(ItemRef item)
	{
		GameObject newItem = Instantiate(_itemCardPrefab) as GameObject;
		PVPItemCard card = newItem.GetComponent<PVPItemCard>();
		// FillList is given to the card as a callback, together with the Purchase use flow.
		card.InitForInventoryItem(item, PVPItemCard_InventoryItem.UseFlow.Purchase, null, FillList);

		//bind delegate
		card.CardInventoryItem.ButtonUse.SetOnClickDelegate ( delegate {
			ItemRef create_item_instance = item;
		});

		ElementsList.AddTouchEventListener(card.GetEventListener());
		ElementsList.AddElement(newItem, card.GetCardWidth());
	}

	//=========================================================================
	private void OnDragSlider( GameObject go, Vector2 vec)
	{
	}
}
