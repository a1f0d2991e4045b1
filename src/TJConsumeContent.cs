/*
 * Shows a message box reporting a Tapjoy bonus amount, placed on top of the message stack. Init
 * binds the OK button to close the box, formats the amount into a localized sentence, and shows a
 * fixed icon using the first of three sprites whose atlas contains it.
 */
using UnityEngine;
using Game;

public class TJConsumeContent : MonoBehaviour
{
	public UILabel ItemNameLabel;
	public UISprite ItemBikeImage;
	public UISprite ItemMysteryBoxImage;
	public UISprite ItemMoneysImage;

	public static void CreateTJConsumeContent(int gainHC)
	{
		// Show Message Box
		MessageBox mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.CloseButtonEnable = false;
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TJConsumeContent");
		TJConsumeContent tjConsumeContent = go.GetComponent<TJConsumeContent>();
		tjConsumeContent.Init(gainHC, mBox);
		
		UIMessages.AddMessageBoxOnTopOfStack(mBox);
	}

	public void Init(int gainHC, MessageBox ownMBox)
	{
		// Ok button delegate
		((UnityEngine.Component)base.transform.FindChild("ButtonOk")).gameObject.GetComponent<ButtonHelper>().AddOnClickDelegate(() => 
		{
			ownMBox.Close();
		});
		
		// Item name
		string tjItemName = Zenmetor.Localization.Strings.GetParticularString("TapJoy consume notification", "You have received TJ bonus {0}.");
		tjItemName = string.Format(tjItemName, gainHC.ToString());
		ItemNameLabel.text = tjItemName;
		
		// -- Add image of item
		ApplyImage("bank_hc_4");

	}
	
	/// <summary>
	/// Tries the bike, mystery box and money sprites in that order; the first atlas holding
	/// iconName gets the name and is activated. If no atlas holds it, every sprite stays unchanged.
	/// </summary>
	private void ApplyImage(string iconName)
	{
		// trying to find image in atlas of this item
		if(ItemBikeImage.atlas.GetSprite(iconName) != null) 
		{ 
			ItemBikeImage.spriteName = iconName; 
			ItemBikeImage.gameObject.SetActive(true); 
			return; 
		}
		
		if(ItemMysteryBoxImage.atlas.GetSprite(iconName) != null) 
		{ 
			ItemMysteryBoxImage.spriteName = iconName; 
			ItemMysteryBoxImage.gameObject.SetActive(true); 
			return; 
		}
		
		if(ItemMoneysImage.atlas.GetSprite(iconName) != null) 
		{ 
			ItemMoneysImage.spriteName = iconName; 
			ItemMoneysImage.gameObject.SetActive(true); 
			return; 
		}
	}


}
