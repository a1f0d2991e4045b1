/*
 * Fills a purchase confirmation with a caption, text and a price in hard or soft currency. Yes and
 * No each close the owning box and then run the matching callback.
 */
using UnityEngine;

public class ConfirmationContent : MonoBehaviour 
{
	public UILabel Caption;
	public UILabel Text;
	public MoneyCounter Price;
	public ButtonHelper YesButton;
	public ButtonHelper NoButton;
	private System.Action _OnYesClick;
	private System.Action _OnNoClick;
	private MessageBox _ownMBox;
	
	/// <summary>
	/// Инициализация окна-подтверждения покупки.
	/// </summary>
	public void Init( MessageBox ownMBox, string text, string caption, int price, bool isHardCurrency, System.Action OnYesClick, System.Action OnNoClick )
	{
		_ownMBox = ownMBox;
		Caption.text = caption;
		Text.text = text;
		Price.currencyType = isHardCurrency ? MoneyCounter.CurrencyType.Hard : MoneyCounter.CurrencyType.Soft;
		Price.SetValue( price, " [FFFFFF]?" );
		_OnYesClick = OnYesClick;
		_OnNoClick = OnNoClick;
		
		
		// The box closes before the callback runs, and either callback may be null.
		YesButton.SetOnClickDelegate( ()=>
		{
			_ownMBox.Close();
			if( _OnYesClick != null )
				_OnYesClick();
		});
		NoButton.SetOnClickDelegate( ()=>
		{
			_ownMBox.Close();
			if( _OnNoClick != null )
				_OnNoClick();
		});
	}
}
