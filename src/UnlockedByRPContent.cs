/*
 * Shows a free-trick notice with a localized caption and the trick's icon and name. Collect closes
 * the owning box, so Init must supply that box before the first click.
 */
using UnityEngine;

public class UnlockedByRPContent : MonoBehaviour
{
	public UILabel      Caption;

	public UISprite		ItemIcon;
	public UILabel      ItemName;
	
	public ButtonHelper CollectButton;
	
	private MessageBox _ownMBox;
	
	private void Awake()
	{
		CollectButton.SetOnClickDelegate(Close);
	}
	
	public void Init(Game.TrickRef trick, MessageBox ownMBox)
	{
		_ownMBox = ownMBox;
		
		Caption.text = Zenmetor.Localization.Strings.GetParticularString("Notification", "YOU EARNED A FREE TRICK!(caption)");

		ItemIcon.spriteName = trick.icon;
		ItemName.text = trick.name;
	}
	
	private void Close()
	{		
		_ownMBox.Close();
    }
}
