/*
 * Presents prizes one at a time: each item slides in from the right, waits for Collect, then
 * slides out to the left before the next one arrives. Both Init overloads turn their source into a
 * list of name, icon and count and hand off to StartShowing. Update drives the states. After the
 * last item, it closes the owning box and, when the GUI is active, opens the consumables screen on
 * its inventory panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrizesContent : MonoBehaviour
{
	private const float HIDE_OFFSET = 1500;
	private const float MOVE_SPEED  = 8f;

	public UILabel      Caption;

	public UISprite		ItemIcon;
	public UISprite     BikeItemIcon;
	public UILabel      ItemName;
	public GameObject   CountObj;
	public UILabel      CountLabel;

	public Transform 	IconsOffset;
	
	public ButtonHelper CollectButton;
	
	private MessageBox _ownMBox;
	
	private enum State
	{
		MoveToLeft,
		MoveFromRight,
		Waiting
	}
	private State _state = State.MoveFromRight;

	class _item
	{
		public string name;
		public string icon;
		public int    count;

		public _item(string _name, string _icon, int _count)
		{
			name  = _name;
			icon  = _icon;
			count = _count;
		    
		}
	}
	List<_item> _items;

	private void Awake()
	{
	}

	private int    _currentItemNum;
	public void Init(string CaptionStr, Game.SeasonPrizeRef seasonPrize, MessageBox ownMBox)
	{
		_items = new List<_item>();
		
		_item singleItem = new _item(seasonPrize.item.name, seasonPrize.item.icon, seasonPrize.itemsAmount);
		_items.Add(singleItem);
		
		StartShowing(CaptionStr, ownMBox);
	}
	
	public void Init(string CaptionStr, List<Game.PackageItemRef> items, MessageBox ownMBox)
	{
		_items = new List<_item>();
		
		for(int i =0; i < items.Count; ++i)
		{
			_item singleItem = new _item(items[i].item.name, items[i].item.icon, items[i].quantity);
			_items.Add(singleItem);	
		}
		
		StartShowing(CaptionStr, ownMBox);
	}
	
	private void StartShowing(string CaptionStr, MessageBox ownMBox)
	{
		_ownMBox = ownMBox;
		Caption.text = CaptionStr;
		
		SetX(-HIDE_OFFSET);
		
		_state = State.MoveToLeft;
		// movestep starts above 1, so the first Update ends the exit phase at once and brings in
		// item 0. With an empty list, that first Update closes the box.
		movestep = 1.1f;
		_currentItemNum = -1;
	}

	private float movestep;
	void Update() {
		float oX = 0;
		switch (_state)
		{
		case State.Waiting:
			return;
		case State.MoveFromRight:
			// movestep grows by 8 per second, so each slide lasts about 0.125 s.
			movestep += Time.deltaTime * MOVE_SPEED;
			oX = Mathf.Sin(Mathf.Clamp01(movestep) * Mathf.PI * 0.5f);
			// Sine ease-out from 1500 to 0: at movestep 0.5, sin(π/4) ≈ 0.707, which puts x near
			// 439.
			SetX(HIDE_OFFSET * (1 - oX));
			if (movestep > 1)
			{
				// The button is armed only once the item is in place.
				CollectButton.SetOnClickDelegate(OnCollectButtonClick);
				_state = State.Waiting;
			}
			break;
		case State.MoveToLeft:
			movestep += Time.deltaTime * MOVE_SPEED;
			oX = Mathf.Sin(Mathf.Clamp01(movestep) * Mathf.PI * 0.5f);
			SetX(-HIDE_OFFSET * oX);
			if (movestep > 1)
			{
				_state = State.MoveFromRight;
				movestep = 0;
				
				_currentItemNum++;
				// An index equal to the count means every item has been shown.
				if (_currentItemNum == _items.Count)
				{
					Close();
					return;
				}
				InitForItem();
			}
			break;
		}

	}
	
	private void OnCollectButtonClick()
	{	
		// Disarming on the first click keeps repeated clicks from restarting the exit slide.
		CollectButton.RemoveOnClickDelegates();
		
		_state = State.MoveToLeft;
		movestep = 0;
	}

	private void InitForItem()
	{
			string spriteName = _items[_currentItemNum].icon;
			// Icons found in the bike atlas use the bike sprite; anything else goes to ItemIcon.
			if(BikeItemIcon.atlas.GetSprite(spriteName) == null)
			{
				ItemIcon.spriteName = _items[_currentItemNum].icon;             
				UIAtlas.Sprite sp = ItemIcon.GetAtlasSprite();             
				// The width scale follows the sprite's aspect ratio: a y scale of 100 with a
				// 200×100 sprite gives an x scale of 200.
				float newX = ItemIcon.transform.localScale.y * sp.outer.width / sp.outer.height;             
				ItemIcon.transform.localScale = new Vector3(newX, ItemIcon.transform.localScale.y, ItemIcon.transform.localScale.z);             
				ItemIcon.gameObject.SetActive(true);             
				BikeItemIcon.gameObject.SetActive(false);				
			}
			else
			{
				BikeItemIcon.spriteName = _items[_currentItemNum].icon;             
				UIAtlas.Sprite sp = BikeItemIcon.GetAtlasSprite();             
				float newX = BikeItemIcon.transform.localScale.y * sp.outer.width / sp.outer.height;             
				BikeItemIcon.transform.localScale = new Vector3(newX, BikeItemIcon.transform.localScale.y, BikeItemIcon.transform.localScale.z);             
				ItemIcon.gameObject.SetActive(false);             
				BikeItemIcon.gameObject.SetActive(true);			
			}
			
			ItemName.text = _items[_currentItemNum].name;             
			// A count of 1 hides the counter; otherwise it reads like "x3".
			if (_items[_currentItemNum].count == 1)
			{
				CountObj.gameObject.SetActive(false);
			}
			else
            {
				CountObj.gameObject.SetActive(true);
				CountLabel.text = "x" + _items[_currentItemNum].count.ToString();
			}
	}
	
	private void Close()
	{		
		_ownMBox.Close();
		_items = null;
		if(UIManager.IsOnGUI() == true)
		{
			(UIManager.GUIManager.PVPConsumablesScreen as PVPConsumablesScreen).PanelOnShow = PVPConsumablesScreen.States.Inventory;			
			UIManager.GUIManager.PVPConsumablesScreen.Show();			
		}
	}

	private void SetX(float x)
	{
		Vector3 v = IconsOffset.transform.localPosition;
		v.x = x;
		IconsOffset.transform.localPosition = v;
	}
}
