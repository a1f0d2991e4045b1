/*
 * Shows one vehicle socket's boost as a card. Update polls the socketed item every frame and
 * rebuilds only when it differs from the last one seen. A socketed item with a running buff fills
 * in the name, description, rarity colour and countdown. Otherwise the empty-slot text is shown.
 */
using System.Collections.Generic;

public class PVPItemCard_Bike : PVPItemCardBase
{
	public UnityEngine.GameObject UpperPart;
	public SelfCountdownLabel TimeLabel;
	public UISprite ImageSlot;
	public UISprite BackGlow;
	public UISprite BoostIcon;
	public UILabel Caption;
	public UILabel Text; 

	/// <summary>
	/// Socket and vehicle set by Init, read on every poll.
	/// </summary>
	private Game.Socket _socket;
	private Game.VehicleRef _vehicle;
	/// <summary>
	/// Forces the first poll to rebuild even when the socket is empty and the last item is still
	/// null.
	/// </summary>
	private bool _firstTime = true;
	private Game.VehicleSocketItemRef _oldvsRef;

	public UIEmphasizer CardEmphasizer;
	
	public void Init(Game.Socket socket, Game.VehicleRef vehicle)
	{
		_socket = socket;
		_vehicle = vehicle;
		TryToReinit();
		// Setting the flag again after the rebuild makes the next Update rebuild once more.
		_firstTime = true;
	}

	/// <summary>
	/// Returns the first ongoing buff on this vehicle whose socket matches this card's socket, or
	/// null when none matches.
	/// </summary>
	private Game.VehicleSocketItemBuff GetVehicleSocketItemBuff(Game.VehicleSocketItemRef vsRef)
	{
		List<Game.VehicleSocketItemBuff> buffs = Env.play.info.GetOngoingVehicleSocketBuffs(Env.play.info.GetOwnedVehicleState(_vehicle));
		for (int ind=0; ind < buffs.Count; ++ind)
		{
			if (buffs[ind].socket == _socket)
			{
				return buffs[ind];
			}
		} 

		return null;
	}
	
	private void TryToReinit()
	{
		Game.VehicleSocketItemRef vsRef = null; 
		Env.play.info.GetVehicleSocketedItemsBySockets(_vehicle).TryGetValue(_socket, out vsRef);
		
		// The same item reference means nothing to redraw, so the countdown and labels are left as
		// they are.
		if(!_firstTime && (vsRef == _oldvsRef))
		{
			return;
		}
		
		_firstTime = false;
		_oldvsRef = vsRef;

		if(null == vsRef)
		{
			InitByEmpty();
			return;
		}

		BoostIcon.spriteName = vsRef.icon;  
		BoostIcon.gameObject.SetActive(true);

		Game.VehicleSocketItemBuff vsBuff = GetVehicleSocketItemBuff(vsRef);
		// An item without a running buff is drawn as empty, and InitByEmpty also hides the icon
		// just turned on.
		if(null == vsBuff)
		{
			InitByEmpty();
			return;
		}

		UpperPart.gameObject.SetActive(true);
		Caption.text = vsRef.name;
		Text.text = vsRef.description;
		TimeLabel.Show(vsBuff.durableToBeFinished);
		// When the countdown ends the card turns empty, though _oldvsRef keeps the item, so it
		// stays empty until the socket's item changes.
		TimeLabel.OnFinishAction = this.InitByEmpty;
		ImageSlot.color = UIUtils.GetColorByRarity(vsRef.rarity);
	}

	public override void SetSelected (bool isSelected)
	{
		BackGlow.gameObject.SetActive(isSelected);
	}
	
	private void InitByEmpty()
	{
		UpperPart.gameObject.SetActive(false);
		BoostIcon.gameObject.SetActive(false);
		Caption.text = Zenmetor.Localization.Strings.GetParticularString("Bike boost slot","EMPTY"); 
		Text.text = Zenmetor.Localization.Strings.GetParticularString("Bike boost slot", "Tap here to equip an enhancement");
		ImageSlot.color = UnityEngine.Color.white;
	}	

	void Update ()
	{ 
		TryToReinit();
	}	
}
