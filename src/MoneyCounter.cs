/*
 * Shows one currency amount, with the hard or soft icon and label color picked by currencyType;
 * Awake shows 0, and SetValue writes later amounts with an optional suffix.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MoneyCounter : MonoBehaviour
{
    public enum CurrencyType
    {
        Hard,
        Soft
    }

    public enum Align
    {
        Top         = 0,
        Bottom      = 1,
        Left        = 2,
        Right       = 3,
        TopLeft     = 4,
        TopRight    = 5,
        BottomLeft  = 6,
        BottomRight = 7
    }

	public Align align;

    public CurrencyType currencyType = CurrencyType.Hard;

    public Color HCLabelColor;
    public Color SCLabelColor;

    public UISprite HCSprite;
    public UISprite SCSprite;

    public UILabel CountLabel;

    /// <summary>
    /// Starts at -1 so the 0 from Awake counts as a change and is written to the label.
    /// </summary>
    private int _oldMoneyCount = -1;
	
	private void Awake ()
	{
		UpdateStates( 0, string.Empty );
	}

    public void SetValue( int count, string postfix )
    {
        UpdateStates( count, postfix );
    }

    public void SetValue( int count )
    {
        UpdateStates( count, string.Empty );
    }

    /// <summary>
    /// Icon visibility and color are reapplied on every call, but the text is rewritten only when
    /// the count changes, so a new postfix with an unchanged count is not shown.
    /// </summary>
    private void UpdateStates( int count, string postfix )
    {
		HCSprite.gameObject.SetActive( CurrencyType.Hard == currencyType );
		SCSprite.gameObject.SetActive( CurrencyType.Soft == currencyType );

        CountLabel.color = ( currencyType == CurrencyType.Soft ) ? SCLabelColor : HCLabelColor;
        
        if( _oldMoneyCount != count )
        {
            _oldMoneyCount = count;

            CountLabel.text = UIUtils.AddCommasToCountStr( count.ToString() ) + postfix;
        }
    }
}
