/*
 * Colors the UILabel on the same object once, in Start: white for soft currency, yellow-green for
 * hard currency, or chosen from which currency icon is showing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PriceLabelColorizer : MonoBehaviour
{
	public enum ColorBy
	{
		DefaultSC,
		DefaultHC,
		ByIcons,
	}
    readonly Color ColorForSoftCurrency = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    readonly Color ColorForHardCurrency = new Color(0.9f, 1.0f, 0.0f, 1.0f);

	public ColorBy UseColor;
	public UISprite SCIcon;
	public UISprite HCIcon;
	
	private UILabel _ownLabel;
	
	void Start()
	{
		_ownLabel = gameObject.GetComponent<UILabel>();
		
		ResetColor();
	}
	
	private void ResetColor()
	{
		switch (UseColor)
		{
			case ColorBy.DefaultSC:
				_ownLabel.color = ColorForSoftCurrency;
				break;
			
			case ColorBy.DefaultHC:
				_ownLabel.color = ColorForHardCurrency;
				break;
			
			case ColorBy.ByIcons:
				// ByIcons looks only at whether SCIcon is active: if it is, the label gets the
				// soft-currency color, otherwise the hard-currency color.
				_ownLabel.color = SCIcon.gameObject.activeSelf ? ColorForSoftCurrency : ColorForHardCurrency;
				break;
		}
	}
}
