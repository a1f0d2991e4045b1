/*
 * Shows a colored badge over a shop item. It is red with a localized sale text or a discount
 * percent, yellow with a localized "New" text, or hidden. Init stores the item and, when CheckNew
 * is set, decides once whether the item counts as new, marking it in PlayerPrefs so that the same
 * key shows as new only on its first showing. Update recalculates the state on one call in six.
 * SetState changes the sprite and label only when the state differs from the last one applied.
 */
using UnityEngine;
using Zenmetor.Localization;

public class SaleBadge : MonoBehaviour
{
    public UISprite     Background;
    public UILabel      Label;
    private Game.ItemRef _iRef             = null;
    /// <summary>
    /// Only when this is set does Init work out the new flag; otherwise the badge can never reach
    /// the New state.
    /// </summary>
    public bool         CheckNew           = false;
    private bool        isMeANew           = false;
    private int         _updateStep        = 0;

    private enum State
    {
        Default,
        Sale,
        SaleByOffer,
        New
    };

    /// <summary>
    /// Null until the first SetState, so the first call always applies visuals, even for Default.
    /// </summary>
    private State? _prevState = null;        
    
    void Awake()
    {
        // Copies the parent's layer onto the badge, its sprite and its label so all of them render
        // on the parent's layer.
        int layer = transform.parent.gameObject.layer;
        this.gameObject.layer   = layer;
        Background.gameObject.layer = layer;
        Label.gameObject.layer  = layer;
        if ( null == this.gameObject.GetComponent<UIPanel>() )
        {
            UIPanel newpanel = (UIPanel)gameObject.AddComponent<UIPanel>();
            newpanel.UpdateDrawcalls();
        }
    }

    public void Init( Game.ItemRef iRef )
    {
        _iRef = iRef;
        if ( CheckNew )
        {
            bool isNew = false;
            string keyLastName = string.Empty;
            // Each item kind has its own rule for new: vehicles and customizations count when
            // Available, trick grades also when AvailableForFree. Trick grades key on their parent
            // trick's id, so all grades of one trick share one key.
            if ( _iRef is Game.VehicleRef )
            {
                isNew = Game.PurchaseState.Available == 
                    Env.play.info.GetVehiclePurchaseState( _iRef as Game.VehicleRef );
                keyLastName = _iRef.id;
            }
            else if ( _iRef is Game.TrickGradeRef )
            {
                var tgItem = _iRef as Game.TrickGradeRef;
                var tgItemState = Env.play.info.GetTrickGradePurchaseState( tgItem );
                isNew = Game.PurchaseState.AvailableForFree == tgItemState ||
                        Game.PurchaseState.Available == tgItemState;
                keyLastName = tgItem.parentTrick.id;
            }
            else if ( _iRef is Game.CustomizationRef )
            {
                var customizationState = Env.play.info.GetCustomizationPurchaseState(
                                            Env.play.info.GetSelectedVehicle().vehicle,
                                            _iRef as Game.CustomizationRef );
                isNew = Game.PurchaseState.Available == customizationState;
                keyLastName = _iRef.id;
            }
            if ( !isNew )
            {
                isMeANew = false;
            }
            else
            {
                string newKey = "item_not_new_" + keyLastName;

                // The key is written on the first showing, so a later Init with the same key finds
                // it and the badge no longer shows New; only the key's presence matters, not its
                // stored value.
                isMeANew = !PlayerPrefs.HasKey( newKey );
                if ( isMeANew )
                {
                    PlayerPrefs.SetString( newKey, "!" );
                }
            }
        }
        // Advances the same throttle counter as a frame would, so SetState runs here only if the
        // counter has already reached 5.
        Update();
    }

    void Update()
    {
        // The counter climbs from 0 to 5 on skipped calls and resets when SetState runs, so the
        // state is recalculated on every sixth call.
        if ( _updateStep < 5 )
        {
            _updateStep++;
            return;
        }
        _updateStep = 0;
        SetState();
    }

    private bool IsMeNew()
    {
        return isMeANew;
    }

    /// <summary>
    /// The discount is the larger fraction off the HC or SC original price, and a currency with no
    /// positive original price counts as 0. Example: original HC 200 and offer HC 150 give 0.25, SC
    /// gives 0, so the label reads "25%".
    /// </summary>
    private string GetOfferPercents( Game.ItemRef item )
    {
        float offerHC = 0;
        float offerSC = 0;
        if ( 0 < item.get_originalprice_HC() )
        {
            offerHC = ( (float)item.get_originalprice_HC() - (float)item.offerprice_HC ) / ((float)item.get_originalprice_HC());
        }
        if ( 0 < item.get_originalprice_SC() )
        {
            offerSC = ( (float)item.get_originalprice_SC() - (float)item.offerprice_SC ) / ((float)item.get_originalprice_SC() );
        }
        float percent = Mathf.Max( offerHC, offerSC );
        return Mathf.RoundToInt( percent * 100 ).ToString() + "%";
    }

    private bool IsPurchased()
    {
        if ( _iRef is Game.VehicleRef )
        {
            return Game.PurchaseState.Purchased == 
                Env.play.info.GetVehiclePurchaseState( _iRef as Game.VehicleRef );
        }
        if ( _iRef is Game.TrickGradeRef )
        {
            return Game.PurchaseState.Purchased ==
                Env.play.info.GetTrickGradePurchaseState( _iRef as Game.TrickGradeRef );
        }
        if ( _iRef is Game.CustomizationRef )
        {
            return Game.PurchaseState.Purchased ==
                Env.play.info.GetCustomizationPurchaseState(
                                            Env.play.info.GetSelectedVehicle().vehicle,
                                            _iRef as Game.CustomizationRef );
        }
        return false;
    }

    /// <summary>
    /// Priority: a sale flag beats a sold-as-offer item, a purchased item loses either sale badge,
    /// and New shows only when nothing else applies.
    /// </summary>
    void SetState()
    {
        var state = State.Default;
        if ( null != _iRef )
        {
            if ( _iRef.get_isOnSale() )
            {
                state = State.Sale;
            }
            else if ( Env.play.info.IsItemSoldAsOffer( _iRef ) )
            {
                state = State.SaleByOffer;
            }
        }
        if ( state == State.Sale || state == State.SaleByOffer )
        {
            if ( IsPurchased() )
            {
                state = State.Default;
            }
        }
        if ( state == State.Default && IsMeNew() )
        {
            state = State.New;
        }
        
        // Unchanged states return early, so the label text and colors are set only on a
        // transition.
        if ( _prevState.HasValue && _prevState.Value == state ) return;

        _prevState = state;
        switch ( state )
        {
            case State.Default:
                Background.gameObject.SetActive( false );
                Label.gameObject.SetActive( false );
                break;
            case State.Sale:
                Background.color    = new Color( 0.855f, 0f, 0f, 1f );
                Label.text          = Zenmetor.Localization.Strings.GetParticularString( "Reference", _iRef.get_saleTextId() );
                Label.color         = Color.white;
                Background.gameObject.SetActive( true );
                Label.gameObject.SetActive( true );
                break;
            case State.SaleByOffer:
                Background.color    = new Color( 0.855f, 0f, 0f, 1f );
                Label.text          = GetOfferPercents( _iRef );
                Label.color         = Color.white;
                Background.gameObject.SetActive( true );
                Label.gameObject.SetActive( true );
                break;
            case State.New:
                Background.color    = new Color( 1f, 0.847f, 0.0039f, 1f );
                Label.text          = Zenmetor.Localization.Strings.GetParticularString( "New badge", "New" );
                Label.color         = Color.black;
                Background.gameObject.SetActive( true );
                Label.gameObject.SetActive( true );
                break;
        }
    }
}
