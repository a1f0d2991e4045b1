/*
 * Lists the player's inventory as item cards in a horizontal scroll list and links that list with
 * a custom scroll bar. Showing fills the list, hiding clears it and unloads unused assets, and
 * each card is handed FillList so it can rebuild the list. Each frame the knob follows the list's
 * scroll value, and dragging the bar sets the scroll value back.
 */
using System;
using Zenmetor.Localization;
using Game;
using UnityEngine;
using System.Collections.Generic;

[AnalysisExclude]
public class PVPMyPrizesScreen : GUIScreen {
	
	public HorizontalScrollList ElementsList;
	
	public UISprite ScrollLineSprite;
	public UISprite ScrollPointSprite;
	
	public UIEventListener ScrollerEventListener;

    public GameObject ElementPrefab;
	
	protected override void OnAwake ()
	{
		DefBackwardScreen = GUIManager.Instance.PVPMainScreen;
	}
	
	protected override void OnShow ()
	{	
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
			
		FillList();
	}
	
	protected override void OnHide ()
	{
		ElementsList.Clear();
		Resources.UnloadUnusedAssets();
		
	}

	protected override void BeforeFirstShow ()
	{
		ScrollerEventListener.onDrag += OnDragSlider;
	}
	
	
	private void FillList()
	{
	    ElementsList.Clear();
		
		List<ItemRef> sockted = Env.play.info.GetInventory();
		List<ItemRef> added = new List<ItemRef>();
		for(int i = 0; i < sockted.Count; i++)
		{
			ItemRef item = sockted[i];
			bool add = true;

			// Trick and vehicle socket items are left out, as are items that List.Contains finds
			// already added.
			if(item is TrickSocketItemRef)
				add = false;
			
			if(item is VehicleSocketItemRef)
				add = false;

			if(added.Contains(item))
				add = false;
	
			if(add)
			{
				AddSocketItem(item);
				added.Add(item);
			}
		}

		added.Clear(); 
		added = null;
		
	}

	private void AddSocketItem(ItemRef item)
	{
        GameObject go = UnityEngine.Object.Instantiate(ElementPrefab) as GameObject;
        PVPItemCard rvd = go.GetComponent<PVPItemCard>();
		// FillList is handed to the card, which lets the card trigger a rebuild of the whole list.
		rvd.InitForInventoryItem(item, PVPItemCard_InventoryItem.UseFlow.Use, null, FillList);
		ElementsList.AddTouchEventListener(rvd.GetEventListener());
		ElementsList.AddElement(go, rvd.GetCardWidth());
	}
	
	protected override void OnAfterUpdate()
	{
		float scrollValue = Mathf.Clamp01(ElementsList.GetScrollValue());
		Vector3 pos = ScrollPointSprite.transform.localPosition;
		// The bar runs backwards: scroll 0 puts the knob at the line's x scale and scroll 1 at x
		// 0.
		pos.x = ScrollLineSprite.transform.localScale.x - scrollValue * ScrollLineSprite.transform.localScale.x;
		ScrollPointSprite.transform.localPosition = pos;
	}
	
	private void OnDragSlider(GameObject go, Vector2 vec)
	{
		// Converts the pixel drag to UI units by ActiveScreenWidth/Screen.width and inverts the
		// mapping above: with a line scale of 200, a knob at 150 gives scroll 0.25.
		float val = ScrollPointSprite.transform.localPosition.x + vec.x*(UIManager.ActiveScreenWidth/Screen.width);
		ElementsList.SetScrollValue(Mathf.Clamp01(1 - val / ScrollLineSprite.transform.localScale.x));
	}
}
