/*
 * Lists every mystery box sale from the store as cards in a horizontal scroll list, with a
 * draggable scroll indicator that stays in step with it. InitAndShow builds the list once through
 * FillList. OnAfterUpdate moves the point sprite along the line to match the list's scroll value,
 * and OnDragSlider turns drags on the scroller back into a scroll value. Hide clears the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPConsumablesMysteryBoxesPlate : MonoBehaviour
{
	public HorizontalScrollList ElementsList;
	public UISprite ScrollLineSprite;
	public UISprite ScrollPointSprite;
	public UIEventListener ScrollerEventListener;

	
	private GameObject _itemCardPrefab;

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
 
		Resources.UnloadUnusedAssets();
	}
	
	//=========================================================================
	public void InitAndShow(GameObject ItemCardPrefab)
	{
		_itemCardPrefab = ItemCardPrefab;

		FillList();

		gameObject.SetActive(true);
	}

	//=========================================================================
	public void OnAfterUpdate()
	{
		// Skips moving the indicator while the plate is hidden.
		if(!gameObject.activeSelf)
			return;
		
		float y = Mathf.Clamp01(ElementsList.GetScrollValue());
		
		Vector3 posPoint = ScrollPointSprite.transform.localPosition;
		// The clamped value maps onto the line's length; for example, a scroll value of 0.5 on a
		// line with scale 400 puts the point at x = 200.
		posPoint.x = y * ScrollLineSprite.transform.localScale.x;
		
		ScrollPointSprite.transform.localPosition = posPoint;
	}

	
	//=========================================================================
	void OnClickToPlate(GameObject go) {}
	//=========================================================================
	// fill scroll list by part instances
	private void FillList()
	{
		ElementsList.Clear();
		
		List<Game.MysteryBoxSaleRef> allMysteryBoxSalesInStore = Env.play.info.GetAllMysteryBoxSalesInStore ();

		//filland bottom by mystery boxes
		for (int b = 0; b < allMysteryBoxSalesInStore.Count; ++b)
		{
			AddSocketItem(allMysteryBoxSalesInStore[b]);
		}
	}
	
	//=========================================================================
	// add inventory item
	private void AddSocketItem(Game.MysteryBoxSaleRef item)
	{
		// Builds a mystery box card, not an inventory card, and appends it with the card's own
		// width.
		GameObject newItem = Instantiate(_itemCardPrefab) as GameObject;
		PVPItemCard card = newItem.GetComponent<PVPItemCard>();
		card.InitForMysteryBox(item, true, true);

		ElementsList.AddTouchEventListener(card.GetEventListener());
		ElementsList.AddElement(newItem, card.GetCardWidth());
	}

	//=========================================================================
	private void OnDragSlider( GameObject go, Vector2 vec)
	{
		// The drag delta in screen pixels is scaled to UI units by ActiveScreenWidth /
		// Screen.width and added to the point's x. The sum is then divided by the line length and
		// clamped. For example, a point at 100 with a drag of 10 and a ratio of 1 gives 110 / 400
		// = 0.275.
		float scrollValue = ScrollPointSprite.transform.localPosition.x + vec.x * (UIManager.ActiveScreenWidth / Screen.width);	
		ElementsList.SetScrollValue(Mathf.Clamp01(scrollValue / ScrollLineSprite.transform.localScale.x));
	}
} // end of class
