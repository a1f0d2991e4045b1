/*
 * Runs the in-game bank, where the player buys gold (hard currency) or cash (soft currency) packs.
 * The static CreateDialog entry points work out any shortfall, fill the shared AnalyticsContext,
 * wrap the bank prefab in a MessageBox and call Init on its BankDialog. Init wires the buttons,
 * builds one plate per pack through InitPlates and sets the header through ShowPage. Tapping a
 * plate leads to PurchaseIAP, which starts a netflow operation and shows TimeBlock; its callbacks
 * route to OnOk or OnCancel, which lift the placement exclusion and hide the block. Closing the
 * box ends the IAP session and runs the caller's callback, while Update keeps the arrows and
 * counters current each frame.
 */
using UnityEngine;
using System;
using Analytics;
using Services;
using StoreCapability = Zenmetor.Plugins.AInAppPurchase.StoreCapability;
using IAPPurchase = Services.IAPPurchase;

public class BankDialog : MonoBehaviour
{
    private const string BANKSCR_PREFAB_PATH = "Prefabs/Plates/Bank/Bank";
    private const string BANK_SP_PREFAB_PATH = "Prefabs/Plates/Bank/BankSmallPlate";
    private const string BANK_FTB_PREFAB_PATH = "Prefabs/Plates/Bank/BankFTBPlate";

    /// <summary>
    /// Shared by every dialog instance. CreateDialog replaces it with a fresh context, and
    /// PurchaseIAP and OnCancel fill in iap and failCode before each analytics event.
    /// </summary>
    public static IAPContext AnalyticsContext = new IAPContext();

    public GameObject PageYouNeedMoreGoldObject;
    public UISprite PageYouNeedMoreGoldBackground;
    public UILabel PageYouNeedMoreGoldLabel;

    public GameObject PageYouNeedMoreCashObject;
    public UISprite PageYouNeedMoreCashBackground;
    public UILabel PageYouNeedMoreCashLabel;

    public GameObject PageYouNeedMoreObject;
    public UILabel PageYouNeedMoreLabel;

    public ButtonHelper ButtonWatchVideo;
    public ButtonHelper ButtonMoreFree;
    public ButtonHelper ButtonClose;
    public ButtonHelper ButtonPageMoreGold;
    public ButtonHelper ButtonPageMoreCash;

    public GameObject LeftArrow;
    public GameObject RightArrow;

    public UIEventListener LeftTouchRect;
    public UIEventListener RightTouchRect;

    public MoneyCounter SCCounter;
    public MoneyCounter HCCounter;

    public HorizontalScrollList ScrollList;

    public GameObject TimeBlock;

    private MessageBox _parentMBox;

    /// <summary>
    /// Starts as a no-op, but Init overwrites it with the caller's callback, which may be null;
    /// OnCloseDialog checks for that.
    /// </summary>
    private System.Action _OnClose = () => { };

    public enum CurrencyType { SoftCurrency, HardCurrency };

    /// <summary>
    /// Opens on the gold page with no shortfall, so both tabs show and GetRecommendedIAP uses the
    /// game's default recommendation.
    /// </summary>
    public static void CreateDialog()
    {
        CreateDialog(CurrencyType.HardCurrency, 0);
    }

    public static bool CreateDialogIfNeedForPurchasing(Game.PricedRef priceRef, Game.Purchase purchase, System.Action OnClose = null)
    {
        var price = Env.play.info.GetPurchaseItemCost(priceRef, purchase);
        return CreateDialogIfNeedForPurchasing(price.HC, price.SC, OnClose);
    }

    /// <summary>
    /// Hard currency is checked first, so if both balances are short only the gold shortfall is
    /// shown. Example: priceHC 30 with 10 owned opens the gold page with wantage 20. Returns true
    /// when a dialog was opened, so the caller can stop its purchase; false means both balances
    /// cover the price.
    /// </summary>
    public static bool CreateDialogIfNeedForPurchasing(int priceHC, int priceSC, System.Action OnClose)
    {
        var ownedSC = Env.play.info.GetCurrencyOwned();
        if (ownedSC.HC < priceHC)
        {
            CreateDialog(CurrencyType.HardCurrency, priceHC - ownedSC.HC, OnClose);
            return true;
        }
        else if (ownedSC.SC < priceSC)
        {
            CreateDialog(CurrencyType.SoftCurrency, priceSC - ownedSC.SC, OnClose);
            return true;
        }
        else return false;
    }

    public static bool CreateDialogIfNeedForDelivery(Game.PricedRef priceRef, System.Action OnClose = null)
    {
        // Owned amount minus the forced-delivery cost; a negative component is the shortfall and
        // is negated into a positive wantage (5 HC owned against a cost of 12 gives -7, so wantage
        // 7).
        var price = Env.play.info.GetPurchaseItemForcedDevlieryCost(priceRef);
        var count = Env.play.info.GetCurrencyOwned();
        var dif = count - price;

        if (dif.HC < 0)
        {
            CreateDialog(CurrencyType.HardCurrency, -dif.HC, OnClose);
            return true;
        }
        else if (dif.SC < 0)
        {
            CreateDialog(CurrencyType.SoftCurrency, -dif.SC, OnClose);
            return true;
        }
        return false;
    }

    public static void CreateDialog(CurrencyType cType, int wantage)
    {
        CreateDialog(cType, wantage, null);
    }

    public static void CreateDialog(CurrencyType cType, int wantage, System.Action OnClose)
    {
        // A new context for each opening keeps values from an earlier bank session out of this
        // one's events.
        AnalyticsContext = new IAPContext();
        AnalyticsContext.recommendedIap = GetRecommendedIAP(cType, wantage);

        // origin records which screen was visible when the bank opened; "Unresolved" is used when
        // no GUIManager exists.
        if (null != GUIManager.Instance)
        {
            AnalyticsContext.origin = GUIManager.ScreenToScrType(UIManager.GUIManager.CurrentVisibleScreen).ToString();
        }
        else
        {
            AnalyticsContext.origin = "Unresolved";
        }

        Env.kontagent.IAPS__ADDCURRENCY_BTN_CLICKED(AnalyticsContext);

        // The box is created empty, with its own close button and background removed; the bank
        // prefab brings its own close button, wired in Init.
        var mbox = MessageBox.Create(string.Empty, string.Empty);
        mbox.CloseButtonEnable = false;
        mbox.RemoveBackground();

        var bank_GO = mbox.AddPrefabFromResources(BankDialog.BANKSCR_PREFAB_PATH);
        var bankDialog = bank_GO.GetComponent<BankDialog>();
        // Init runs after the prefab is added because it needs the parent box to register close
        // handling and to push it onto the message stack.
        bankDialog.Init(cType, wantage, mbox, OnClose);
    }

    private void Init(CurrencyType cType, int wantage, MessageBox parentMBox, System.Action OnClose)
    {
        Env.playhaven.Handle_BankStart();
        _OnClose = OnClose;

        _parentMBox = parentMBox;
        // CloseDialog and OnIAPsFailed both close through the message box, so OnCloseDialog runs
        // for them as well.
        _parentMBox.AddOnCloseDelegate(OnCloseDialog);
        ButtonClose.SetOnClickDelegate(CloseDialog);

        // Switching tabs rebuilds the list with wantage 0, so no shortfall-based scrolling happens
        // after a manual tab change.
        ButtonPageMoreGold.AddOnTapDelegate(() =>
        {
            SetMorGoldCashPageActive(CurrencyType.HardCurrency);
            InitPlates(CurrencyType.HardCurrency, 0);
        });

        ButtonPageMoreCash.AddOnTapDelegate(() =>
        {
            SetMorGoldCashPageActive(CurrencyType.SoftCurrency);
            InitPlates(CurrencyType.SoftCurrency, 0);
        });

        InitPlates(cType, wantage);
        ShowPage(cType, wantage);

        UIMessages.AddMessageBoxOnTopOfStack(_parentMBox);

        ButtonMoreFree.SetOnClickDelegate(OnButtonMoreFreeClick);

    }
    void Awake()
    {
        // The video button is hidden here and the more-free button is moved into its place on
        // screen.
        ButtonWatchVideo.gameObject.SetActive(false);
        ButtonMoreFree.gameObject.transform.position = ButtonWatchVideo.gameObject.transform.position;
    }

    void OnButtonMoreFreeClick()
    {
        Env.tapjoy.OpenOfferwall();
    }

    void ToClose(GameObject obj)
    {
        CloseDialog();
    }

    void OnIAPsReady()
    {
        TimeBlock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the overlay, closes the bank and shows the generic IAP failure message box.
    /// </summary>
    void OnIAPsFailed()
    {
        TimeBlock.gameObject.SetActive(false);
        _parentMBox.Close();
        UIMessages.CreateIAPResultMessageBox(false, true, false, false, 0, string.Empty);
    }

    void CloseDialog()
    {
        _parentMBox.Close();
    }

    void OnCloseDialog()
    {
        // Ends the IAP session and drops the plates before handing control back to the caller's
        // callback.
        Env.iaps.EndIAPs();
        ScrollList.Clear();
        if (null != _OnClose)
        {
            _OnClose();
        }
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// The selected tab is drawn white and the other gray, and the selected tab's collider is
    /// turned off so only the other tab reacts. Example: HardCurrency leaves the gold tab's
    /// collider disabled and the cash tab's enabled.
    /// </summary>
    void SetMorGoldCashPageActive(CurrencyType cType)
    {
        PageYouNeedMoreGoldBackground.color = (CurrencyType.HardCurrency == cType) ? Color.white : Color.gray;
        PageYouNeedMoreGoldLabel.color = (CurrencyType.HardCurrency == cType) ? Color.white : Color.gray;
        ButtonPageMoreGold.gameObject.GetComponent<BoxCollider>().enabled = CurrencyType.SoftCurrency == cType;

        PageYouNeedMoreCashBackground.color = (CurrencyType.SoftCurrency == cType) ? Color.white : Color.gray;
        PageYouNeedMoreCashLabel.color = (CurrencyType.SoftCurrency == cType) ? Color.white : Color.gray;
        ButtonPageMoreCash.gameObject.GetComponent<BoxCollider>().enabled = CurrencyType.HardCurrency == cType;
    }

    void ShowPage(CurrencyType cType, int wantage)
    {
        // With no shortfall both tabs are shown with gold selected; otherwise the tabs are hidden
        // and a single banner names the amount.
        if (0 == wantage)
        {
            PageYouNeedMoreObject.SetActive(false);
            PageYouNeedMoreGoldObject.SetActive(true);
            PageYouNeedMoreCashObject.SetActive(true);
            SetMorGoldCashPageActive(CurrencyType.HardCurrency);
        }
        else
        {
            PageYouNeedMoreObject.SetActive(true);
            PageYouNeedMoreGoldObject.SetActive(false);
            PageYouNeedMoreCashObject.SetActive(false);

            SetMorGoldCashPageActive(cType);

            var str = Zenmetor.Localization.Strings.GetParticularString("Bank screen", "YOU NEED {0} MORE {1}");
            var strGold = Zenmetor.Localization.Strings.GetParticularString("Bank screen", "GOLD");
            var strCash = Zenmetor.Localization.Strings.GetParticularString("Bank screen", "CASH");
            // The localized template takes the wantage as {0} and, as {1}, the localized word GOLD
            // for hard currency or CASH for soft.
            str = string.Format(str, wantage, CurrencyType.HardCurrency == cType ? strGold : strCash);
            PageYouNeedMoreLabel.text = str;
        }
    }

    void AddFTBPlate(CurrencyType cType, int wantage)
    {
        // The offer plate is added only when CheckFTBOffer returns data; InitPlates calls this
        // right after clearing the list, so it always sits at the front.
        var ftb_data = FTBOfferData.CheckFTBOffer();
        if (null == ftb_data) return;
        var go = Instantiate(Resources.Load(BANK_FTB_PREFAB_PATH) as GameObject) as GameObject;
        ScrollList.AddElement(go, 430f);
        var plate = go.GetComponent<FTBBankPlate>();
        // When the offer plate fires its callback, the whole list is rebuilt with the same type
        // and wantage.
        plate.Init(ftb_data, () => InitPlates(cType, wantage));
        ScrollList.AddTouchEventListener(plate.GetEventListener());
    }

    void InitPlates(CurrencyType cType, int wantage)
    {
        var go = Resources.Load(BANK_SP_PREFAB_PATH) as GameObject;
        // Clearing first lets this run again, on a tab switch or offer callback, without
        // duplicating plates.
        ScrollList.Clear();
        var IAPs = (CurrencyType.SoftCurrency == cType) ?  Env.play.info.GetSoftIAPs() : Env.play.info.GetHardIAPs();

        AddFTBPlate(cType, wantage);

        var recommendedIAP = GetRecommendedIAP(cType, wantage);
        GameObject recommendedObject = null;

        for (int i = 0; i < IAPs.Count; i++)
        {
            var iap = IAPs[i];
            var plt_go = Instantiate(go) as GameObject;
            ScrollList.AddElement(plt_go, 430f);
            BankPlate plt = plt_go.GetComponent<BankPlate>();
            string recommendedText = string.Empty;
            // Badge text is chosen by exact gain amounts, and later checks overwrite earlier ones,
            // so a pack matching both SC 10000 and HC 1325 would show "BEST VALUE!". Packs
            // matching none of the four amounts get no badge.
            if (iap.gain_HC == 200)
            {
                recommendedText = Zenmetor.Localization.Strings.GetParticularString("BANK_DESCRIPTION", "MOST POPULAR");
            }
            if (iap.gain_SC == 10000)
            {
                recommendedText = Zenmetor.Localization.Strings.GetParticularString("BANK_DESCRIPTION", "MOST POPULAR");
            }
            if (iap.gain_HC == 1325)
            {
                recommendedText = Zenmetor.Localization.Strings.GetParticularString("BANK_DESCRIPTION", "BEST VALUE!");
            }
            if (iap.gain_SC == 66500)
            {
                recommendedText = Zenmetor.Localization.Strings.GetParticularString("BANK_DESCRIPTION", "BEST VALUE!");
            }
            plt.Init(iap, recommendedText);
            // iap is declared inside the loop body, so each delegate captures its own pack.
            plt.OnClickAction = delegate ()
            {
                var copy = iap;
                PurchaseIAP(copy); 
            };

            ScrollList.AddTouchEventListener(plt.GetEventListener());

            if (iap == recommendedIAP)
            {
                recommendedObject = plt.gameObject;
            }
        }

        // Scrolling happens only when there is a shortfall; with wantage 0 the list stays at its
        // start even when a recommended pack exists.
        if(0 != wantage && null != recommendedObject)
        {
            ScrollList.ScrollToElement(recommendedObject, true);
        }
    }

    /// <summary>
    /// With wantage 0 the game's default recommendation for the currency is returned. Otherwise the
    /// pack chosen is the smallest one that gains strictly more than the shortfall, with the
    /// largest pack as a fallback.
    /// </summary>
    private static Game.IAPRef GetRecommendedIAP(CurrencyType cType, int wantage)
    {
        Game.IAPRef recommendedIAP = null;

        if (0 == wantage)
        {
            recommendedIAP = (CurrencyType.SoftCurrency == cType) ? Env.play.info.GetRecommendedSoftIAP() : Env.play.info.GetRecommendedHardIAP();
        }
        else
        {
            // The other currency's threshold is -1, so a pack's zero gain in that currency still
            // passes the > test.
            var hardAdd = (CurrencyType.HardCurrency == cType) ? wantage : -1;
            var softAdd = (CurrencyType.SoftCurrency == cType) ? wantage : -1;

            var IAPs = (CurrencyType.SoftCurrency == cType) ? Env.play.info.GetSoftIAPs() : Env.play.info.GetHardIAPs();

            Game.IAPRef maxIAP = null;
            foreach (var iap in IAPs)
            {
                // maxIAP tracks the largest pack and is used only when no pack exceeds the
                // shortfall.
                if ((maxIAP == null) || (maxIAP.gain_HC < iap.gain_HC) || (maxIAP.gain_SC < iap.gain_SC))
                {
                    maxIAP = iap;
                }

                // Example with gold packs of 100, 200 and 1325 and wantage 150: 100 fails, 200 is
                // taken, and 1325 is not smaller, so 200 is recommended. With wantage 5000 nothing
                // qualifies and 1325 is returned.
                if (iap.gain_HC > hardAdd && iap.gain_SC > softAdd)
                {
                    if (null == recommendedIAP || recommendedIAP.gain_HC > iap.gain_HC || recommendedIAP.gain_SC > iap.gain_SC)
                    {
                        recommendedIAP = iap;
                    }
                }
            }

            if (null == recommendedIAP)
            {
                recommendedIAP = maxIAP;
            }
        }
        return recommendedIAP;
    }

    private void PurchaseIAP(Game.IAPRef iap)
    {

        // Pending playhaven content is cancelled and placements are suspended by an exclusion for
        // the length of the purchase; OnOk and OnCancel remove it again.
        Env.playhaven.CancelCurrentContentRequest();
        Env.play.exclusions.AddExclusion(new Game.UI_SuspendPlacementBecauseIAP());
        AnalyticsContext.iap = iap;
        Env.kontagent.IAPS__PURCHASE_CLICKED(AnalyticsContext);

        // The gold gain if it is nonzero, otherwise the cash gain; this is passed on to OnOk.
        var count = (0 != iap.gain_HC ? iap.gain_HC : iap.gain_SC);

        Env.netflow.ExecuteOperation
            (
        new IAPPurchase(iap)
        {
            OnSucceed = () =>
            {
                TimeBlock.gameObject.SetActive(false);
            },

            OnValidationQueued = (Server.Cmd_validateIAP validationRequest) =>
            {
                // The dialog treats the purchase as successful once the receipt is queued for
                // server validation; OnSucceed only hides the wait overlay.
                OnOk((0 != iap.gain_HC), count, iap.icon);
            },

            OnCanceled = () =>
            {
                OnCancel(false, 0);
            },

            OnDeniedByParentalControl = () =>
            {
                // A parental-control denial is passed as a non-error cancel that carries its fail
                // code, so OnCancel can log it as a failure.
                OnCancel(false, (int)IAPs.TransactionState.FailedCodeType.PURCHASE_DENIED_BY_PARENTAL_CONTROL);
            },

            OnTransactionFailed = (int errCode) =>
            {
                OnCancel(true, errCode);
            }
        }
        );

        // The overlay blocks input while the transaction runs; OnSucceed and AfterPurchase hide
        // it.
        TimeBlock.gameObject.SetActive(true);
    }

    private void OnOk(bool IsHC, int Count, string iapIcon)
    {
        Env.play.exclusions.RemoveExclusions<Game.UI_SuspendPlacementBecauseIAP>();

        Env.kontagent.IAPS__PURCHASE_SUCCESSED(AnalyticsContext);

        AfterPurchase();
    }

    private void OnCancel(bool isError, int errorCode)
    {
        Env.play.exclusions.RemoveExclusions<Game.UI_SuspendPlacementBecauseIAP>();

        // Errors show the failure message; code -1 is logged as a validation failure and any other
        // code as a purchase failure.
        if (isError)
        {
            UIMessages.CreateIAPResultMessageBox(false, true, false, false, 0, string.Empty);
			AnalyticsContext.failCode = errorCode;
            if (errorCode == -1)
                Env.kontagent.IAPS__VALIDATION_FAILED(AnalyticsContext);
            else
			    Env.kontagent.IAPS__PURCHASE_FAILED(AnalyticsContext);
        }
        else
        {
            // Cancels show the cancel message. A parental-control denial is still logged as a
            // failed purchase with its code, while a plain cancel is logged as canceled and
            // reported to playhaven.
            UIMessages.CreateIAPResultMessageBox(true, false, false, false, 0, string.Empty);
            if (errorCode == (int)IAPs.TransactionState.FailedCodeType.PURCHASE_DENIED_BY_PARENTAL_CONTROL)
            {
                AnalyticsContext.failCode = errorCode;
                Env.kontagent.IAPS__PURCHASE_FAILED(AnalyticsContext);
            }
            else
            {
                Env.kontagent.IAPS__PURCHASE_CANCELED(AnalyticsContext);
                Env.playhaven.Handle_IAPCancelledInStore();
            }
        }
        AfterPurchase();
    }

    private void AfterPurchase()
    {
        TimeBlock.gameObject.SetActive(false);
    }

    void Update()
    {
        // Arrows hide within 0.005 of either end of the scroll value: at 0 only the right arrow
        // shows, at 1 only the left, and in between both.
        var scroll = ScrollList.GetScrollValue();
        var lArrowFlag = scroll > 0.005f;
        var rArrowFlag2 = scroll < 0.995f;

        if (LeftArrow.gameObject.activeSelf != lArrowFlag)
        {
            LeftArrow.gameObject.SetActive(lArrowFlag);
        }
        if (RightArrow.gameObject.activeSelf != rArrowFlag2)
        {
            RightArrow.gameObject.SetActive(rArrowFlag2);
        }

        int newValue = Env.play.info.GetSoftCurrencyOwned();
        int newValue2 = Env.play.info.GetHardCurrencyOwned();
        // The cached counts start as null, so the first frame always sets both counters; after
        // that a counter is set only when its balance changes.
        if ((null == oldSCCount) || (oldSCCount.Value != newValue))
        {
            oldSCCount = newValue;
            SCCounter.SetValue(newValue);
        }
        if ((null == oldHCCount) || (oldHCCount.Value != newValue2))
        {
            oldHCCount = newValue2;
            HCCounter.SetValue(newValue2);
        }
    }
    int? oldSCCount = null;
    int? oldHCCount = null;
}
