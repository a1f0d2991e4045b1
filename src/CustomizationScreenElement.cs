/*
 * A single tile in the customization list. It shows the entry's icon, a dimmed icon with a lock
 * when the entry is Locked, an OWNED or EQUIPPED stamp once purchased, and a glow when selected.
 * Init stores the reference and vehicle state that the state check reads. Update then re-polls
 * purchase and equip state every UPDATEPERIOD calls, so buying or fitting updates the tile without
 * the list being rebuilt.
 */
using UnityEngine;
using Game;
using Zenmetor.Localization;

public class CustomizationScreenElement : MonoBehaviour
{
    private const int UPDATEPERIOD = 5; //period in frames when we do a heavy check

    public UISprite BackGlow;
    public UISprite Icon;
    public UISprite LockIcon;
    public UIEventListener TouchRect;
    public UILabel NameLabel;
	
    public GameObject RightDividor;
	public SaleBadge saleBadge;

	public UISprite StampSprite;	//OWNED or EQUIPPED sprite
	public UILabel StampText;		//OWNED or EQUIPPED label
	

    private CustomizationRef _custRef;
    private VehicleState _vehState;

    private int _orderNum;
    private int _updateStep;


    public int GetOrderNum()
    {
        return _orderNum;
    }

    public CustomizationRef GetCustomizationRef()
    {
        return _custRef;
    }

	/// <summary>
	/// The counter increases on every call, forced or not. An unforced call does the check only
	/// when the count is a multiple of UPDATEPERIOD, for example on counts 5, 10 and 15; the forced
	/// call from Init also advances it.
	/// </summary>
	private void ForcedUpdate(bool isForced)
    {
        _updateStep++;
        //we should not do it on every frame - that's pretty heavy operation
        if (isForced || _updateStep % UPDATEPERIOD == 0)
        {
            // Despite its name, the flag is true when the entry is Locked. Locked tiles get a
            // 45%-alpha icon and a lock, with no stamp.
            bool availabled = (Game.PurchaseState.Locked == Env.play.info.GetCustomizationPurchaseState(_vehState.vehicle, _custRef));
            Icon.color = availabled ? new Color(1.0f, 1.0f, 1.0f, 0.45f) : Color.white;

            if (availabled)
            {
                StampSprite.gameObject.SetActive(false);
				StampText.gameObject.SetActive(false);
                LockIcon.gameObject.SetActive(true);
            }
            else
            {
                // Only Purchased entries get a stamp: blue EQUIPPED when equipped, grey OWNED
                // otherwise.
                bool purchand = Game.PurchaseState.Purchased == Env.play.info.GetCustomizationPurchaseState(_vehState.vehicle, _custRef);
                bool equipped = Env.play.info.IsCustomizationEquipped(_vehState, _custRef);

                LockIcon.gameObject.SetActive(false);
                if (!purchand)
                {
                    StampSprite.gameObject.SetActive(false);
					StampText.gameObject.SetActive(false);
                }
                else
                {
                    StampSprite.gameObject.SetActive(true);
					StampText.gameObject.SetActive(true);
					StampText.text = equipped ? Strings.GetParticularString("CustomizationShop","EQUIPPED") : Strings.GetParticularString("CustomizationShop","OWNED");
					StampSprite.color = equipped ? new Color(0f,0.7f,1f,1f) : new Color(0.58f,0.58f,0.58f,1f);
                }
            }
        }
    }
 

    void Update()
    {
        ForcedUpdate(false);
    }

    /// <summary>
    /// The order number is what the screen matches to select this tile, and the divider is skipped
    /// if the prefab has none. The tile starts unselected, and a forced refresh makes it correct
    /// before the first periodic check.
    /// </summary>
    public void Init(CustomizationRef custRef, int orderNum, bool needRightDivider, Game.VehicleState vehState)
    {
        _custRef = custRef;
        _vehState = vehState;
        saleBadge.Init(custRef);
        _orderNum = orderNum;

        if (RightDividor != null)
            RightDividor.SetActive(needRightDivider);

        Icon.spriteName = custRef.icon;

        SetSelected(false);
        ForcedUpdate(true);
    }

    public void SetSelected(bool isSelected)
    {
        if (BackGlow != null)
            BackGlow.gameObject.SetActive(isSelected);
    }
}
