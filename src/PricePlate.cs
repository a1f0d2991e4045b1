/*
 * Shows an item's price in one currency, chosen by ValType, which callers set before Init. Init
 * picks the currency icon and colour and draws at once. Unity's Update then checks the sale flag
 * and prices every frame and relayouts only when one of them changes. The layout places one
 * centred price, or the original price struck through beside the sale price.
 */
using UnityEngine;
using Game;

public class PricePlate : MonoBehaviour {

	public enum ValueType
	{
		SC,
		HC
	}

	public ValueType ValType;

	public UISprite SCIcon;
	public UISprite HCIcon;
	public UILabel LabelDefPrice;
	public UILabel LabelSalePrice;
	public UISprite AcrossSprite;
	
	/// <summary>
	/// The label positions from the prefab, captured once by FirstInit and used for both layouts.
	/// </summary>
	private Vector3 _defDefPricePosition = Vector3.zero;
	private Vector3 _defSalePricePosition = Vector3.zero;
	private Vector3 _defCenterPricePosition = Vector3.zero;

	private bool _firstInit = true;

	private ItemRef _iRef;
	/// <summary>
	/// Null until the first Update, so the first check always counts as a change and draws the
	/// plate.
	/// </summary>
	private bool? _prevIsOnSale = null;
	private int? _prevDefPrice = null;
	private int? _prevSalePrice = null;

	private void FirstInit()
	{
		if(!_firstInit)
		{ 
			return;
		}
		_firstInit = false;
		_defDefPricePosition = LabelDefPrice.transform.localPosition;
		_defSalePricePosition = LabelSalePrice.transform.localPosition;
		// The midpoint of the two labels, where the single price sits when nothing is on sale.
		_defCenterPricePosition = 0.5f * (_defDefPricePosition + _defSalePricePosition); 
	}

	public void Init(Game.ItemRef iRef)
	{
		FirstInit();
		_iRef = iRef;

		SCIcon.gameObject.SetActive(ValueType.SC == ValType);
		HCIcon.gameObject.SetActive(ValueType.HC == ValType);
		LabelDefPrice.color = (ValueType.SC == ValType) ? Color.white : new Color(0.9f, 1f, 0f, 1f); // yellow for HC 
		LabelSalePrice.color = LabelDefPrice.color;

		// Called directly so the plate is correct before the first frame's Update.
		Update();
	}

	private void Update()
	{
		bool changed = false;

		// Being sold as an offer counts as a sale even when the item's own sale flag is off.
		bool isOnSale = _iRef.get_isOnSale() || Env.play.info.IsItemSoldAsOffer(_iRef);

		if(!_prevIsOnSale.HasValue || (_prevIsOnSale.Value != isOnSale))
		{
			_prevIsOnSale = isOnSale;
			changed = true;
		}

		int defPrice = (ValueType.HC == ValType) ? _iRef.get_originalprice_HC() : _iRef.get_originalprice_SC();
		int salePrice = (ValueType.HC == ValType) ? _iRef.get_saleprice_HC() : _iRef.get_saleprice_SC();

		if(Env.play.info.IsItemSoldAsOffer(_iRef))
		{
			// The offer price replaces the sale price, so the struck-through original is shown
			// next to the offer price.
			salePrice = (ValueType.HC == ValType) ? _iRef.get_offerprice_HC() : _iRef.get_offerprice_SC(); 
		}

		if(!_prevDefPrice.HasValue || (_prevDefPrice.Value != defPrice))
		{
			_prevDefPrice = defPrice;
			changed = true;
		}

		if(!_prevSalePrice.HasValue || (_prevSalePrice.Value != salePrice))
		{
			_prevSalePrice = salePrice;
			changed = true;
		}

		if(changed)
		{
			ResetPlate();
		}
	}

	private void ResetPlate()
	{
		// Reads only the cached values, so Update must have stored all three before this runs.
		if(_prevIsOnSale.Value)
		{
			AcrossSprite.gameObject.SetActive(true);

			LabelDefPrice.gameObject.SetActive(true);
			LabelDefPrice.transform.localPosition = _defDefPricePosition; 
			LabelDefPrice.text = UIUtils.AddCommasToCountStr( _prevDefPrice.Value.ToString() );

			LabelSalePrice.gameObject.SetActive(true);
			LabelSalePrice.transform.localPosition = _defSalePricePosition;
			LabelSalePrice.text = UIUtils.AddCommasToCountStr( _prevSalePrice.Value.ToString() );
		}
		else
		{
			AcrossSprite.gameObject.SetActive(false);

			LabelDefPrice.gameObject.SetActive(true);
			LabelDefPrice.transform.localPosition = _defCenterPricePosition; 
			LabelDefPrice.text = UIUtils.AddCommasToCountStr( _prevDefPrice.Value.ToString() ); 

			LabelSalePrice.gameObject.SetActive(false);
		} 
	}
}
