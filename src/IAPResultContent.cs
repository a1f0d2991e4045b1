using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Result box of a bank (in-app) purchase: one panel for a cancelled purchase, one for an error and
/// one for a success, which names the amount of hard or soft currency received and shows the
/// purchase's icon. Every panel's Ok button closes the box.
/// </summary>
public class IAPResultContent : MonoBehaviour
{
	public GameObject CaseOkObject;
	public GameObject CaseErrorObject;
	public GameObject CaseCancelObject;

	public ButtonHelper ButtonOk;

	public UILabel CountLabel;
	public UISprite HCIcon;
	public UISprite SCIcon;

	/// <summary>
	/// Images tried in order for the purchase's icon; the first whose atlas has it is shown.
	/// </summary>
	public UISprite ItemMoneysImage;
	public UISprite ItemBikeImage;
	public UISprite ItemMysteryBoxImage;

	public void InitForCancel(MessageBox ownMBox)
	{
		ShowCase(CaseCancelObject, ownMBox);
	}

	public void InitForError(MessageBox ownMBox)
	{
		ShowCase(CaseErrorObject, ownMBox);
	}

	/// <summary>
	/// Count is the amount received, in hard currency when IsHC is set and soft currency otherwise.
	/// </summary>
	public void InitForOk(MessageBox ownMBox, bool IsHC, int Count, string iapIcon)
	{
		ShowCase(CaseOkObject, ownMBox);

		string text = IsHC
			? Strings.GetParticularString("IAP result", "You have received {0} gold.")
			: Strings.GetParticularString("IAP result", "You have received {0} coins.");
		CountLabel.text = string.Format(text, UIUtils.AddCommasToCountStr(Count.ToString()));

		if (null != HCIcon)
			HCIcon.gameObject.SetActive(IsHC);
		if (null != SCIcon)
			SCIcon.gameObject.SetActive(!IsHC);

		if (!string.IsNullOrEmpty(iapIcon))
			ApplyImage(iapIcon);
	}

	/// <summary>
	/// Exactly the given panel is shown, and Ok closes the box.
	/// </summary>
	private void ShowCase(GameObject caseObject, MessageBox ownMBox)
	{
		if (null != CaseOkObject)
			CaseOkObject.SetActive(CaseOkObject == caseObject);
		if (null != CaseErrorObject)
			CaseErrorObject.SetActive(CaseErrorObject == caseObject);
		if (null != CaseCancelObject)
			CaseCancelObject.SetActive(CaseCancelObject == caseObject);

		ButtonOk.SetOnClickDelegate(() => { ownMBox.Close(); });
	}

	private void ApplyImage(string iconName)
	{
		UISprite[] images = new UISprite[] { ItemMoneysImage, ItemBikeImage, ItemMysteryBoxImage };
		for (int i = 0; i < images.Length; i++)
		{
			UISprite image = images[i];
			if (null == image)
				continue;
			if (null != image.atlas && null != image.atlas.GetSprite(iconName))
			{
				image.spriteName = iconName;
				image.gameObject.SetActive(true);
				return;
			}
		}
	}
}
