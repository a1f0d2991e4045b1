/*
 * Shows the contents of a mystery box offer in a horizontal list with its own scroll bar, and lets
 * the player buy a single box or, when a sale bundle exists, the bundle as well.
 * ShowForViewMysteryBoxContent stores the offer in a static field and shows the screen. OnShow
 * then reads that field to pick one of two layouts, fill the prices, fill the list and bind the
 * buy buttons, so the field must be set before the screen appears. A purchase goes through the
 * bank helper, then a confirmation, then the purchase call with HC or SC chosen by the box's HC
 * price. Each frame the scroll point follows the list, and dragging the bar moves the list.
 */
using System.Collections.Generic;

using UnityEngine;

using Game;
using Zenmetor.Localization;

using LocalizationStrings = Zenmetor.Localization.Strings;

public class MysteryBoxScreen : GUIScreen
{
	public HorizontalScrollList	    ElementsList;
    public UISprite                 ScrollLineSprite;
    public UISprite                 ScrollPointSprite;
    public UIEventListener          ScrollerEventListener;

    public GameObject               ObjectVariant1;

    public ButtonHelper ButtonBuy;
    public UISprite BuyHCIcon;
    public UISprite BuySCIcon;
    public UILabel  BuyPrice;

    public GameObject               ObjectVariant2;

    public ButtonHelper ButtonBuy1;
    public UISprite BuyHCIcon1;
    public UISprite BuySCIcon1;
    public UILabel  BuyPrice1;
    
    public ButtonHelper ButtonBuy2;
    public UISprite BuyHCIcon2;
    public UISprite BuySCIcon2;
    public UILabel  BuyPrice2;
    public UILabel  BuyDescription2;
    
    public GameObject   ElementPrefab;

    /// <summary>
    /// This field is static so the show helper can set it before OnShow runs, and every handler on
    /// the screen reads it.
    /// </summary>
    private static MysteryBoxSaleRef _currentMysteryBoxSaleRef;

    public static void ShowForViewMysteryBoxContent(MysteryBoxSaleRef MysteryBoxSaleRef)
    {
        _currentMysteryBoxSaleRef = MysteryBoxSaleRef;
        GUIManager.Instance.MysteryBoxScreen.Show();
    }

	protected override void OnAwake()
	{
		DefBackwardScreen = null;

        // Subscribed once at awake, so showing the screen again does not add the drag handler a
        // second time.
        ScrollerEventListener.onDrag += OnDragSlider;
	}

	protected override void BeforeFirstShow()
	{
	}

	protected override void OnShow()
	{
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);

        //--------------------------------------------------------------------
        //variantation
        if (_currentMysteryBoxSaleRef.saleBox == null)
        {
            ObjectVariant1.SetActive(true);
            ObjectVariant2.SetActive(false);

            // A nonzero HC price wins, and only a zero HC price shows the SC price and icon; the
            // other two price slots and TryToBuy use the same rule.
            if (_currentMysteryBoxSaleRef.singleBox.price_HC != 0)
            {
                BuyPrice.text = _currentMysteryBoxSaleRef.singleBox.price_HC.ToString();
                BuyHCIcon.gameObject.SetActive(true);
                BuySCIcon.gameObject.SetActive(false);
            }
            else
            {
                BuyPrice.text = _currentMysteryBoxSaleRef.singleBox.price_SC.ToString();
                BuyHCIcon.gameObject.SetActive(false);
                BuySCIcon.gameObject.SetActive(true);
            }
        }
        else
        {
            ObjectVariant1.SetActive(false);
            ObjectVariant2.SetActive(true);

            //single box
            if (_currentMysteryBoxSaleRef.singleBox.price_HC != 0)
            {
                BuyPrice1.text = _currentMysteryBoxSaleRef.singleBox.price_HC.ToString();
                BuyHCIcon1.gameObject.SetActive(true);
                BuySCIcon1.gameObject.SetActive(false);
            }
            else
            {
                BuyPrice1.text = _currentMysteryBoxSaleRef.singleBox.price_SC.ToString();
                BuyHCIcon1.gameObject.SetActive(false);
                BuySCIcon1.gameObject.SetActive(true);
            }
            //discount box
            if (_currentMysteryBoxSaleRef.saleBox.price_HC != 0)
            {
                BuyPrice2.text = _currentMysteryBoxSaleRef.saleBox.price_HC.ToString();
                BuyHCIcon2.gameObject.SetActive(true);
                BuySCIcon2.gameObject.SetActive(false);
            }
            else
            {
                BuyPrice2.text = _currentMysteryBoxSaleRef.saleBox.price_SC.ToString();
                BuyHCIcon2.gameObject.SetActive(false);
                BuySCIcon2.gameObject.SetActive(true);
            }
            // The bundle's keysCount fills the placeholder in the localized description.
            string text = Zenmetor.Localization.Strings.GetParticularString("Mysterybox screen", "[AAAAAA] Open [FFFFFF]{0} boxes");
            BuyDescription2.text = string.Format(text, _currentMysteryBoxSaleRef.saleBox.keysCount);
        }
        // The list shows the prizes of the single box, even when a sale bundle is offered.
        FillData();

        // The lambdas read the static field when clicked, not when bound, so they act on whatever
        // offer is current at click time.
        ButtonBuy.SetOnClickDelegate(()=>
                                     {
                                        TryToBuy(_currentMysteryBoxSaleRef.singleBox);
                                     }
                                     );
        ButtonBuy1.SetOnClickDelegate(()=>
                                      {
                                            TryToBuy(_currentMysteryBoxSaleRef.singleBox);
                                      }
                                      );
        ButtonBuy2.SetOnClickDelegate(()=>
                                      {
                                            TryToBuy(_currentMysteryBoxSaleRef.saleBox);
                                      }
                                      );
	}

    private void TryToBuy(MysteryBoxRef mysBox)
    {
        // The purchase type follows the HC price: nonzero means an instant HC purchase, zero means
        // SC. When the bank helper reports that it opened a dialog, no confirmation is shown.
        if (BankDialog.CreateDialogIfNeedForPurchasing(mysBox, mysBox.price_HC != 0 ? Purchase.InstantByHC : Purchase.DurableBySC))
            return;
        // The price flag and the fourth argument are both true exactly when the box has an HC
        // price, matching the HC or SC choice made above.
        UIMessages.CreateConfirmationQuestionMessage(
            LocalizationStrings.GetParticularString("Mysteryboxike purchase confirmation question text", "DO YOU REALLY WANT PURCHASE MYSTERYBOX FOR"),
            LocalizationStrings.GetParticularString("Mysterybox purchase confirmation question caption", "CONFIRM MYSTERYBOX BIKE CAPTION"), mysBox.price_HC != 0 ? UIUtils.GetFinalItemPrice(mysBox,true): UIUtils.GetFinalItemPrice(mysBox,false),
            0 != mysBox.price_HC,
            () =>
               {
                   DoBuy(mysBox);
               });
    }

    private void DoBuy (MysteryBoxRef mysBox)
    {
        // Recomputes the same HC-or-SC choice as TryToBuy, so the confirmed price and the purchase
        // type agree.
        Env.play.PurchaseMysteryBox(mysBox, mysBox.price_HC != 0 ? Purchase.InstantByHC : Purchase.DurableBySC);  
    }
	
	protected override void OnAfterUpdate()
	{
        // Maps the list's scroll value onto the bar: with value 0.5 and a bar scale of 400, the
        // point sits at x 200. Clamping keeps the point on the bar when the value leaves the range
        // 0 to 1.
        float value = Mathf.Clamp01(ElementsList.GetScrollValue());

        Vector3 pos = ScrollPointSprite.transform.localPosition;
        pos.x = value * ScrollLineSprite.transform.localScale.x;
        ScrollPointSprite.transform.localPosition = pos;

    }
    
    protected override void OnHide()
    {
        // Removing the cards on hide lets Unity unload assets that are no longer referenced.
        ElementsList.Clear();
        Resources.UnloadUnusedAssets();
    }
    
    
    private void FillData()    
    {
        // Clearing first keeps a repeated show from adding cards on top of the old ones.
        ElementsList.Clear();
        List<PackageItemRef> list = new List<PackageItemRef>();
        list = Env.play.info.GetPrizeContent(_currentMysteryBoxSaleRef.singleBox);
        for (int i = 0; i < list.Count; ++i)
        {
                AddElement(list[i].item);
        }
    }

    private void AddElement(ItemRef item)
    {
        GameObject go = Instantiate(ElementPrefab) as GameObject;
        PVPItemCard card = go.GetComponent<PVPItemCard>();
        
        // Mystery boxes among the prizes get the box card; every other item gets a view-only
        // inventory card with no callbacks.
        if(item is MysteryBoxRef)
        {
            card.InitForMysteryBox(item as MysteryBoxRef, false, false);
        }
        else
        {
            card.InitForInventoryItem(item, PVPItemCard_InventoryItem.UseFlow.View, null, null, null);
        }
        
        // The card width is passed so the list can lay the cards out, and the card's touch
        // listener is registered with the list too.
        ElementsList.AddElement(go, card.GetCardWidth());
        ElementsList.AddTouchEventListener(card.GetEventListener());
    }

    private void OnDragSlider(GameObject go, Vector2 vec)
    { 
        float prev = ScrollPointSprite.transform.localPosition.x;
        
        // The drag delta arrives in screen pixels and is scaled to UI units by ActiveScreenWidth
        // over Screen.width, e.g. 1024 over 2048 turns a 100-pixel drag into 50 units.
        float dragX = prev + vec.x *(UIManager.ActiveScreenWidth/Screen.width);
        
        // Turns the new point position back into a scroll value: x 200 plus 50 on a bar of 400
        // gives 0.625. OnAfterUpdate then moves the point to match.
        ElementsList.SetScrollValue(Mathf.Clamp01(dragX / ScrollLineSprite.transform.localScale.x));
    }
    
}
