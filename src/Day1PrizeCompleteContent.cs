/*
 * Shows a prize item's icon and name with a message, and the Open button closes the owning box.
 */
using UnityEngine;

public class Day1PrizeCompleteContent : MonoBehaviour 
{
	public ButtonHelper ButtonOpen;

	public UILabel NameLabel;
	public UILabel Text;
	public UISprite PrizeIcon;

	private MessageBox _ownMBox;

	public void Init( Game.ItemRef item, string msgText, MessageBox ownMBox )
	{
		_ownMBox = ownMBox;
		Text.text = msgText;
		PrizeIcon.spriteName = item.icon;
		NameLabel.text = item.name;
		ButtonOpen.SetOnClickDelegate( OnButtonOpenClick );

	}
	
	private void OnButtonOpenClick()
	{
		// The inventory tab opens only when PVP is locked neither by rules nor by throttle. The
		// box closes in both cases.
		if (!Env.play.info.IsPVPLockedByRules() && !Env.play.info.IsPVPLockedByThrottle())
		{
			PVPConsumablesScreen.ShowOnTab(PVPConsumablesScreen.States.Inventory);
		}
		
		_ownMBox.Close();
	}
}
