/*
 * Card for one trick slot. Update polls the slot every frame. A locked slot with no trick is
 * redrawn as locked on each poll. Otherwise the card rebuilds only when the first socketed boost
 * changes, showing the boost's name, tinted description, rarity colour and buff countdown, or the
 * empty-slot text.
 */
using UnityEngine;
using Game;

public class PVPItemCard_Trick : PVPItemCardBase
{
	public GameObject UpperPart;
	public SelfCountdownLabel TimeLabel;
	public UISprite ImageSlot;
	public UISprite BackGlow;
	public UISprite TrickIcon;
	public UISprite BoostIcon;
	public UILabel Caption;
	public UILabel Text;

	private TrickSlot _slot;
	private bool _firstTime = true;
	private TrickSocketItemRef _oldstItemRef;

	public void Init(TrickSlot slot)
	{
		_firstTime = true;
		_slot = slot;
		TryToReinit();
	}

	public override void SetSelected (bool isSelected)
	{
		BackGlow.gameObject.SetActive(isSelected);
	}

	public void TryToReinit()
	{
		TrickRef trickRef = Env.play.info.GetTrickAtSlot(_slot);
		// Locking is checked only when the slot holds no trick, so a slot with a trick is never
		// drawn as locked.
		bool isLocked = (null == trickRef) ? Env.play.info.IsTrickSlotLocked(_slot) : false;

		if(isLocked)
		{
			SetTrickImage( true, null);
			ImageSlot.color = UnityEngine.Color.white;
			Caption.text = Zenmetor.Localization.Strings.GetParticularString("Locked tricks slot","LOCKED"); 
			string str = Zenmetor.Localization.Strings.GetParticularString("Locked tricks slot", "TO UNLOCK COMPLETE TIER {0}");
			// Slot2 asks for tier 1, and every other locked slot asks for tier 2.
			str = string.Format(str, (_slot == TrickSlot.Slot2) ? "1" : "2");
			Text.text = str;
			UpperPart.gameObject.SetActive(false);
			return;
		}
		
		System.Collections.Generic.List<TrickSocketItemRef> list = (null == trickRef) ? null : Env.play.info.GetTrickSocketedItems(trickRef);
		// Only the first socketed item of the trick is shown.
		TrickSocketItemRef sockedItemRef = (null == list) ? null : list[0];
		 
		// The locked branch returns before this point, so the change tracking covers only the
		// unlocked states.
		if(_firstTime || (_oldstItemRef != sockedItemRef))
		{ 
			_firstTime = false;
			_oldstItemRef = sockedItemRef;
			SetTrickImage( false, sockedItemRef);
			
			if(null == sockedItemRef)
			{
				ImageSlot.color = UnityEngine.Color.white;
				Caption.text = Zenmetor.Localization.Strings.GetParticularString("Empty tricks slot","EMPTY"); 
				Text.text = Zenmetor.Localization.Strings.GetParticularString("Empty tricks slot","CLICK TO EQUIP A BOOST");
				UpperPart.gameObject.SetActive(false);
			}
			else
			{
				ImageSlot.color = UIUtils.GetColorByRarity(sockedItemRef.rarity);
				Caption.text = sockedItemRef.name; 
				Text.text = UIUtils.ColorizeNumsInString(sockedItemRef.description, "[00DBFF]");

				// The countdown comes from the trick's first ongoing socket buff.
				Game.TrickSocketItemBuff stBuff = Env.play.info.GetOngoingTrickSocketBuffs(trickRef)[0]; 

				UpperPart.gameObject.SetActive(true);
				TimeLabel.Show(stBuff.durableToBeFinished);				
			} 
		}
	}

	/// <summary>
	/// Locked shows only the trick icon, empty shows neither icon, and a socketed boost shows only
	/// its own icon.
	/// </summary>
	private void SetTrickImage( bool isLocked, TrickSocketItemRef sockedItem)
	{
		if(isLocked)
		{ 
			TrickIcon.gameObject.SetActive(true);
			BoostIcon.gameObject.SetActive(false);
		}
		else if(null == sockedItem)
		{ 
			TrickIcon.gameObject.SetActive(false);
			BoostIcon.gameObject.SetActive(false);
		}
		else
		{
			TrickIcon.gameObject.SetActive(false);
			BoostIcon.gameObject.SetActive(true);
			BoostIcon.spriteName = sockedItem.icon; 
		}
	}
	
	void Update () 
	{ 
		TryToReinit();
	}
} 
