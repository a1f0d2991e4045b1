/*
 * Runs the vehicle-upgrade shop screen for the currently selected vehicle, across six part
 * categories that each have an ordered upgrade chain. A category is chosen on show, by a forced
 * part, or by clicking a category button; SelectUpgradeType then picks a starting index in that
 * chain with FindLastAvailablePart, and ReselectCurrentSelectedUpgrade shows that part on the
 * parameter plate, buy/delivery plate and labels. The category is kept in a static field, so it
 * survives hiding and is shared by every instance; the index and the shown part are per instance.
 * The buy, delivery and fit handlers all act on the shown part and then call SelectUpgradeType
 * again to rebuild the view. BeforeFirstShow must wire the buttons and plate callbacks before any
 * of these handlers can fire.
 */
using System;
using System.Collections.Generic;
using Game;
using Zenmetor.Localization;
using UnityEngine;

public class UpgradesScreen : GUIScreen
{
    /// <summary>
    /// Values 0 to 5 match the indices of upgradeButtons used throughout the class (0 Engine, 1
    /// Body, 2 Suspension, 3 Intake, 4 Wheels, 5 Breaks). NoSet (-1) means no category has been
    /// chosen yet, and OnShow then falls back to Engine.
    /// </summary>
    public enum UpgradeType
    {
        NoSet = -1,
        Engine, Body, Suspension, Intake, Wheels, Breaks
    }
    /// <summary>
    /// Because this field is static, the last chosen category is still there the next time the
    /// screen opens. It is also shared across instances, and SetUpgradeTypeForShow can set it
    /// before the screen is shown.
    /// </summary>
    private static UpgradeType _currentUpgradeType = UpgradeType.NoSet;

    // Editor set stuff
    public UIBottomButton[] upgradeButtons;
    public Transform upgradeButtonsOffset;
    public RatingDelta ratingDelta;
    public Transform upgradeIconsOffset;
    public ScrollButtons scrollButtons;
    public BuyDeliveryPlate buyDeliveryPlate;
    public ButtonHelper NextUpgradeButton;
    public ButtonHelper PrevUpgradeButton;
    public UILabel UpgradeDescriptionLabel;
    public UILabel UpgradeStageLabel;
    public UILabel UpgradeTypeNameLabel;
    public TierNumAndCarQualityPlate QualityPlate;
    
    /// <summary>
    /// Holds a part requested from outside. FindLastAvailablePart sets it to null once it finds the
    /// part in a chain, so the request steers only one selection. If the part is never found, the
    /// request stays pending.
    /// </summary>
    private VehiclePartRef _upgradeForcedToShown;
    
    /// <summary>
    /// Index into the current category's upgrade chain. 0 is the stock part, labelled "Stock", and
    /// n &gt; 0 is labelled "Stage n".
    /// </summary>
    private int _currentUpgradeNum;
    /// <summary>
    /// The part at _currentUpgradeNum. The buy, delivery and fit handlers all act on this part.
    /// </summary>
    private VehiclePartRef _part;

    public UpgradesScreen()
    {
    }

    /// <summary>
    /// Any category outside the six handled ones maps to NoSet, which OnShow and
    /// SetForcedShownUpgrade then treat as Engine.
    /// </summary>
    public UpgradeType VehPart2UpgradeType(VehiclePart vPart)
    {
        switch (vPart)
        {
            case VehiclePart.Body: return UpgradeType.Body;
            case VehiclePart.Brakes: return UpgradeType.Breaks;
            case VehiclePart.Engine: return UpgradeType.Engine;
            case VehiclePart.Intake: return UpgradeType.Intake;
            case VehiclePart.Suspension: return UpgradeType.Suspension;
            case VehiclePart.Wheels: return UpgradeType.Wheels;
            default: return UpgradeType.NoSet;
        }
    }

    /// <summary>
    /// The default branch maps NoSet, and any other unlisted value, to Wheels.
    /// </summary>
    public VehiclePart UpgradeType2VehPart(UpgradeType vType)
    {
        switch (vType)
        {
            case UpgradeType.Body: return VehiclePart.Body;
            case UpgradeType.Breaks: return VehiclePart.Brakes;
            case UpgradeType.Engine: return VehiclePart.Engine;
            case UpgradeType.Intake: return VehiclePart.Intake;
            case UpgradeType.Suspension: return VehiclePart.Suspension;
            case UpgradeType.Wheels: return VehiclePart.Wheels;
            default: return VehiclePart.Wheels;
        }
    }

    public void SetUpgradeTypeForShow(VehiclePart vPart)
    {
        SetUpgradeTypeForShow(VehPart2UpgradeType(vPart));
    }

    /// <summary>
    /// Only stores the category. The screen does not change until the next OnShow or Refresh reads
    /// the stored value.
    /// </summary>
    public void SetUpgradeTypeForShow(UpgradeType upType)
    {
        _currentUpgradeType = upType;
    }

    protected override void OnAwake()
    {
        // Sets the screen that backward navigation returns to.
        DefBackwardScreen = UIManager.GUIManager.GarageScreen;
        // All three purchase buttons on the plate are tagged with the same flow type, whichever
        // currency they use.
        buyDeliveryPlate.BuyByHardCurrencyButton.SetFlowType(UIElement.STORE_PURCHASE_UPGRADE);
        buyDeliveryPlate.BuyByHardCurrencyOnlyButton.SetFlowType(UIElement.STORE_PURCHASE_UPGRADE);
        buyDeliveryPlate.BuyBySoftCurrencyButton.SetFlowType(UIElement.STORE_PURCHASE_UPGRADE);
    }

    protected override void OnStart()
    {
    }

    protected override void OnShow()
    {
        // The icons are preloaded before SelectUpgradeType below calls UpgradeIcon.Show.
        UpgradeIcon.PreloadAssets();
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);
        UIManager.GUIManager.Background3D.UnloadModel();
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.DeepShadow);
        UIManager.TurnBackgroundTouchEnable(false);
        UIManager.GUIManager.ParametersPlate.Show();

        // A forced part is resolved before the category is selected, so its category overrides the
        // one kept from the previous show.
        if (_upgradeForcedToShown != null)
        {
            FindCurrentUpgradeType(_upgradeForcedToShown);
        }

        if (_currentUpgradeType == UpgradeType.NoSet)
        {
            SelectUpgradeType(UpgradeType.Engine, true);
        }
        else
        {
            SelectUpgradeType(_currentUpgradeType, true);
        }
        
        // Scrolling happens after the selection, so the scroller lands on the button that has just
        // been highlighted.
        ScrollButtonsToElement(_currentUpgradeType);
        UIManager.GUIManager.ParametersPlate.ShowByRotating();
        Env.playhaven.Handle_UpgradesStore_Launch();
        BadgeNewCountController.IComeIn(BadgeNewCountController.Category.Upgrades);
    }

    /// <summary>
    /// Re-enables the background touch that OnShow turned off. Assets are unloaded only after the
    /// icon is hidden, so the icon's resources can be freed as well.
    /// </summary>
    protected override void OnHide()
    {
        UIManager.TurnBackgroundTouchEnable(true);
        UIManager.GUIManager.ParametersPlate.Hide();
        UpgradeIcon.HideIcon();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Can be called whether or not the screen is shown. When it is hidden, the part is only stored
    /// for OnShow. When it is shown, the same selection steps as OnShow run at once, without the
    /// background setup.
    /// </summary>
    public void SetForcedShownUpgrade(VehiclePartRef vehPart)
    {
        _upgradeForcedToShown = vehPart;
        if (IsShown)
        {
            if (_upgradeForcedToShown != null)
            {
                FindCurrentUpgradeType(_upgradeForcedToShown);
            }

            if (_currentUpgradeType == UpgradeType.NoSet)
            {
                SelectUpgradeType(UpgradeType.Engine, true);
            }
            else
            {
                SelectUpgradeType(_currentUpgradeType, true);
            }

            ScrollButtonsToElement(_currentUpgradeType);
        }
    }

    protected override void OnAfterUpdate()
    {
        // Runs on every update, so the tier and quality plate follows equip changes made by the
        // handlers below.
        QualityPlate.UpdateByCar(Env.play.info.GetSelectedVehicle());
    }
    
    public static bool CheckSalesInCategory(VehiclePart category)
    {
        return CheckSalesInCategory(Env.play.info.GetSelectedVehicle(), category);
    }

    /// <summary>
    /// Returns true only when the chain has a part after the equipped one, that part's purchase
    /// state is Available, and the part reports itself on sale. For example, if stage 2 is equipped
    /// and stage 3 is Locked, the result is false even when stage 3 is on sale. Parts further along
    /// the chain are never checked.
    /// </summary>
    public static bool CheckSalesInCategory(VehicleState vState, VehiclePart category)
    {
        VehiclePartRef currentPart = Env.play.cgsRules.GetEquippedPartByCategory(vState, category);
        VehiclePartRef nextPart = Env.play.cgsRules.GetVehiclePartSuccessor(vState.vehicle, currentPart);

        if (nextPart == null) return false;

        PurchaseState state = Env.play.info.GetVehiclePartPurchaseState(vState, nextPart);

        if (state != PurchaseState.Available) return false;

        return nextPart.get_isOnSale();
    }

    public static bool CheckSales()
    {
        VehicleState selectedVehicle = Env.play.info.GetSelectedVehicle();

        // The OR stops at the first category that reports a sale.
        return (CheckSalesInCategory(selectedVehicle, VehiclePart.Body) ||
            CheckSalesInCategory(selectedVehicle, VehiclePart.Brakes) ||
            CheckSalesInCategory(selectedVehicle, VehiclePart.Engine) ||
            CheckSalesInCategory(selectedVehicle, VehiclePart.Intake) ||
            CheckSalesInCategory(selectedVehicle, VehiclePart.Suspension) ||
            CheckSalesInCategory(selectedVehicle, VehiclePart.Wheels));
    }

    /// <summary>
    /// If the category is none of the six handled ones, _currentUpgradeType is left unchanged.
    /// </summary>
    private void FindCurrentUpgradeType(VehiclePartRef vehPart)
    {
        switch (vehPart.category)
        {
            case VehiclePart.Engine:
                _currentUpgradeType = UpgradeType.Engine;
                break;
            case VehiclePart.Body:
                _currentUpgradeType = UpgradeType.Body;
                break;
            case VehiclePart.Suspension:
                _currentUpgradeType = UpgradeType.Suspension;
                break;
            case VehiclePart.Intake:
                _currentUpgradeType = UpgradeType.Intake;
                break;
            case VehiclePart.Wheels:
                _currentUpgradeType = UpgradeType.Wheels;
                break;
            case VehiclePart.Brakes:
                _currentUpgradeType = UpgradeType.Breaks;
                break;
        }
    }

    /// <summary>
    /// Moves the scroller to a category button by sending it a press followed by a release. This
    /// relies on upgradeButtons being in the enum's index order. NoSet matches no case, so nothing
    /// scrolls.
    /// </summary>
    private void ScrollButtonsToElement(UpgradeType upType)
    {
        switch (upType)
        {
            case UpgradeType.Engine:
                scrollButtons.OnPress(upgradeButtons[0].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[0].gameObject, false);
                break;
            case UpgradeType.Body:
                scrollButtons.OnPress(upgradeButtons[1].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[1].gameObject, false);
                break;
            case UpgradeType.Suspension:
                scrollButtons.OnPress(upgradeButtons[2].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[2].gameObject, false);
                break;
            case UpgradeType.Intake:
                scrollButtons.OnPress(upgradeButtons[3].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[3].gameObject, false);
                break;
            case UpgradeType.Wheels:
                scrollButtons.OnPress(upgradeButtons[4].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[4].gameObject, false);
                break;
            case UpgradeType.Breaks:
                scrollButtons.OnPress(upgradeButtons[5].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[5].gameObject, false);
                break;
        }
    }

    /// <summary>
    /// Each category button's click is ignored while scrollButtons.CanClick is false. The false
    /// argument is passed to SelectUpgradeType, which does not read it.
    /// </summary>
    protected override void BeforeFirstShow()
    {
        upgradeButtons[0].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[0].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Engine, false);
                }
            }
        );

        upgradeButtons[1].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[1].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Body, false);
                }
            }
        );

        upgradeButtons[2].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[2].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Suspension, false);
                }
            }
        );

        upgradeButtons[3].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[3].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Intake, false);
                }
            }
        );

        upgradeButtons[4].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[4].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Wheels, false);
                }
            }
        );

        upgradeButtons[5].SetFlowType(UIElement.UPGRADES_SCROLLER);
        upgradeButtons[5].SetOnClickDelegate(() =>
            {
                if (scrollButtons.CanClick)
                {
                    SelectUpgradeType(UpgradeType.Breaks, false);
                }
            }
        );

        // The parameter plate stays hidden until ReselectCurrentSelectedUpgrade shows it for a
        // chosen part.
        UIManager.GUIManager.ParametersPlate.Hide();


        // Next and Prev only move the index. Their visibility, set in
        // ReselectCurrentSelectedUpgrade, keeps the index inside the chain.
        NextUpgradeButton.SetOnClickDelegate(SelectNextUpgrade);
        PrevUpgradeButton.SetOnClickDelegate(SelectPrevUpgrade);

        // The plate's buy, delivery and fit buttons route to the handlers below, which all use
        // _part.
        buyDeliveryPlate.OnBuyBySoftCurrencyClick = OnBuyBySoftCurrency;
        buyDeliveryPlate.OnBuyByHardCurrencyClick = OnBuyByHardCurrency;
        buyDeliveryPlate.OnDeliveryClick = OnDelivery;
        buyDeliveryPlate.OnFitClick = OnFit;
    }

    /// <summary>
    /// Picks which chain index to show first. A pending forced part wins. Otherwise the first
    /// Delivering part is returned as soon as it is reached. Failing that, a purchased but unfitted
    /// part is returned if it sits after the last fitted one, then the first Available part, then
    /// the last fitted part. For example, [fitted, fitted, purchased, Available] gives 2, [fitted,
    /// Available, Available] gives 1, and an empty or all-locked chain gives 0.
    /// </summary>
    private int FindLastAvailablePart(List<VehiclePartRef> parts)
    {
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);
        
        if (_upgradeForcedToShown != null)
        {
            // The forced part is matched by id, and the request is cleared on the first match.
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i].id.Equals(_upgradeForcedToShown.id))
                {
                    _upgradeForcedToShown = null;
                    return i;
                }
            }
        }
        
        // Starts at 0 so that, when no part is fitted, the stock index is the fallback.
        int lastEquiped = 0;
        int? lastNotEquipped = null;
        int? firstAvailable = null;
        for (int i = 0; i < parts.Count; i++)
        {
            PurchaseState purchaseState = Env.play.info.GetVehiclePartPurchaseState(state, parts[i]);
            if (purchaseState == PurchaseState.Purchased)
            {
                if (Env.play.info.IsVehiclePartEquipped(state, parts[i]))
                {
                    lastEquiped = i;
                }
                else
                {
                    lastNotEquipped = i;
                }
            }
            // Delivering is checked inside the loop, so a delivering part is returned before later
            // parts are examined, even if one of them is fitted.
            if (purchaseState == PurchaseState.Delivering)
            {
                return i;
            }
            if (purchaseState == PurchaseState.Available && !firstAvailable.HasValue)
            {
                firstAvailable = i;
            }
        }
        
        // Only an unfitted purchase that lies beyond the fitted part counts. A purchased but
        // unfitted older stage below the fitted one is skipped.
        if (lastNotEquipped.HasValue && lastNotEquipped.Value > lastEquiped)
        {
            return lastNotEquipped.Value;
        }
        
        if (firstAvailable.HasValue)
        {
            return firstAvailable.Value;
        }

        return lastEquiped;
        
    }

    /// <summary>
    /// Highlights the category button, then recomputes the part index from the chain and redraws.
    /// Because the index is recomputed on every call, a refresh after a purchase lands on whatever
    /// FindLastAvailablePart now picks, not on the part shown before. The forceUpdate argument is
    /// not read.
    /// </summary>
    private void SelectUpgradeType(UpgradeType upType, bool forceUpdate)
    {
        _currentUpgradeType = upType;

        // i is the button index of the chosen category. For NoSet it stays 0 and list stays null.
        int i = 0;
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        List<VehiclePartRef> list = null;

        UpgradeIcon.Show(upType, upgradeIconsOffset);

        switch (upType)
        {
            case UpgradeType.Engine:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Engine);
                i = 0;
                break;
            case UpgradeType.Body:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Body);
                i = 1;
                break;
            case UpgradeType.Suspension:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Suspension);
                i = 2;
                break;
            case UpgradeType.Intake:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Intake);
                i = 3;
                break;
            case UpgradeType.Wheels:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Wheels);
                i = 4;
                break;
            case UpgradeType.Breaks:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Brakes);
                i = 5;
                break;
        }

        for (int j = 0; j < upgradeButtons.Length; j++)
        {
            // Only the selected button is marked Selected. All the others fade out automatically.
            upgradeButtons[j].AutoFadeOut = !(j == i);
            upgradeButtons[j].Selected = (j == i);
        }

        _currentUpgradeNum = FindLastAvailablePart(list);
        
        ReselectCurrentSelectedUpgrade();
        // Resets the rating-delta display from the parameter plate's value after the plate has
        // been re-initialised for the new part.
        ratingDelta.Reset(GUIManager.Instance.ParametersPlate.RatingDelta);
    }

    /// <summary>
    /// No bounds check is made here. The Next button is shown only when a following chain entry
    /// exists and is neither Locked nor Invisible.
    /// </summary>
    private void SelectNextUpgrade()
    {
        _currentUpgradeNum++;
        ReselectCurrentSelectedUpgrade();
    }

    /// <summary>
    /// The Prev button is shown only when the index is above 0, so it cannot step below the stock
    /// part.
    /// </summary>
    private void SelectPrevUpgrade()
    {
        _currentUpgradeNum--;
        ReselectCurrentSelectedUpgrade();
    }

    /// <summary>
    /// Rebuilds the view for the current category, re-running the index choice as well.
    /// </summary>
    public void Refresh()
    {
        SelectUpgradeType(_currentUpgradeType, true);
    }

    /// <summary>
    /// Draws the part at _currentUpgradeNum. This requires _currentUpgradeType to be one of the six
    /// categories and the index to be inside the chain. Otherwise the list lookup below fails.
    /// </summary>
    private void ReselectCurrentSelectedUpgrade()
    {
        UIManager.GUIManager.ParametersPlate.Show();
        UIBottomButton toSelect = null;

        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);

        List<VehiclePartRef> list = null;

        switch (_currentUpgradeType)
        {
            case UpgradeType.Engine:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Engine);
                toSelect = upgradeButtons[0];
                break;
            case UpgradeType.Body:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Body);
                toSelect = upgradeButtons[1];
                break;
            case UpgradeType.Suspension:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Suspension);
                toSelect = upgradeButtons[2];
                break;
            case UpgradeType.Intake:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Intake);
                toSelect = upgradeButtons[3];
                break;
            case UpgradeType.Wheels:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Wheels);
                toSelect = upgradeButtons[4];
                break;
            case UpgradeType.Breaks:
                list = Env.play.info.GetVehicleUpgradeChain(veh, VehiclePart.Brakes);
                toSelect = upgradeButtons[5];
                break;
        }

        _part = list[_currentUpgradeNum];
        UIManager.GUIManager.ParametersPlate.Init(veh, _part);

        buyDeliveryPlate.gameObject.SetActive(true);
        buyDeliveryPlate.InitForVehiclePart(veh, _part);
        
        PrevUpgradeButton.gameObject.SetActive(_currentUpgradeNum > 0);
        if (_currentUpgradeNum < list.Count -1)
        {
            // Only the next entry's state decides whether Next is visible. For example, at index 2
            // of a five-part chain where index 3 is Locked, Next is hidden.
            PurchaseState purchaseState = Env.play.info.GetVehiclePartPurchaseState(state, list[_currentUpgradeNum + 1]);
            NextUpgradeButton.gameObject.SetActive(purchaseState != PurchaseState.Locked && purchaseState != PurchaseState.Invisible);
        }
        else
        {
            NextUpgradeButton.gameObject.SetActive(false);
        }

        string description = _part.description;

        // The category title is copied from the text of the selected button's "LabelText" child
        // label.
        UpgradeTypeNameLabel.text = toSelect.transform.FindChild("LabelText").gameObject.GetComponent<UILabel>().text;

        string stageString = string.Empty;
        // Index 0 shows the localized "Stock", and index 3 shows the localized "Stage 3".
        if (_currentUpgradeNum == 0)
        {
            stageString = Strings.GetParticularString("Upgrades screen", "Stock");
        }
        else
        {
            stageString = string.Format(Strings.GetParticularString("Upgrades screen", "Stage {0}"),
                                              _currentUpgradeNum);
        }

        // The state is null when the selected vehicle is not owned; in that case neither "Fitted"
        // is added nor the description cleared. A fitted part gets " - Fitted" appended and an
        // empty description.
        if (state != null && Env.play.info.IsVehiclePartEquipped(state, _part))
        {
            stageString = stageString + " - " + Strings.GetParticularString("Upgrades screen", "Fitted");
            description = string.Empty;
        }

        UpgradeDescriptionLabel.text = description;
        UpgradeStageLabel.text = stageString;
    }

    /// <summary>
    /// Reads the state of _part, not of the part argument. Equipping happens only when that state
    /// is Purchased, so a part left in any other state, such as Delivering, is not fitted.
    /// </summary>
    private void TryToEquip(VehicleState vState, VehiclePartRef part)
    {
        PurchaseState purchaseState = Env.play.info.GetVehiclePartPurchaseState(vState, _part);
        if (purchaseState == PurchaseState.Purchased)
        {
            MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.UpgradeInstalled);
            Env.play.EquipVehiclePart(vState, _part);
        }
    }

    private void HandlePurchase()
    {
        // The purchase callback runs only when a Game_UpgradePurchaseHandler is registered in
        // exclusions.
        Game_UpgradePurchaseHandler handler = Env.play.exclusions.Get<Game_UpgradePurchaseHandler>();
        if (handler != null)
        {
            handler.onPurchased();
        }
    }

    /// <summary>
    /// The order matters: purchase, try to fit, then rebuild the view, so the redraw sees the new
    /// state. The handler is notified last.
    /// </summary>
    private void DoBuyBySoftCurrency()
    {
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);

        Env.play.PurchaseVehiclePart(state, _part, Purchase.DurableBySC);
        TryToEquip(state, _part);
        SelectUpgradeType(_currentUpgradeType, true);
        HandlePurchase();
    }

    /// <summary>
    /// When CreateDialogIfNeedForPurchasing returns true, the purchase stops here. Otherwise the
    /// price is confirmed, the recommendation check runs, and only then does DoBuyBySoftCurrency
    /// run.
    /// </summary>
    private void OnBuyBySoftCurrency()
    {
        if (BankDialog.CreateDialogIfNeedForPurchasing(_part, Purchase.DurableBySC, null))
        {
            return;
        }

        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Upgrade purchase confirmation question text", "DO YOU REALLY WANT PURCHASE UPGRADE FOR"),
                                                           Strings.GetParticularString("Upgrade purchase confirmation question caption", "CONFIRM PURCHASE UPGRADE CAPTION"),
                                                           UIUtils.GetFinalItemPrice(_part, false), false,
                                                           () => CheckForRecommendation(DoBuyBySoftCurrency), null);
    }

    /// <summary>
    /// Same sequence as the soft-currency buy, but with the InstantByHC purchase type.
    /// </summary>
    private void DoBuyByHardCurrency()
    {
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);

        Env.play.PurchaseVehiclePart(state, _part, Purchase.InstantByHC);
        TryToEquip(state, _part);
        SelectUpgradeType(_currentUpgradeType, true);
        HandlePurchase();
    }

    /// <summary>
    /// Mirrors OnBuyBySoftCurrency for hard currency, asking for the final price with the
    /// hard-currency flag set.
    /// </summary>
    private void OnBuyByHardCurrency()
    {
        if (BankDialog.CreateDialogIfNeedForPurchasing(_part, Purchase.InstantByHC, null))
        {
            return;
        }

        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Upgrade purchase confirmation question text", "DO YOU REALLY WANT PURCHASE UPGRADE FOR"),
                                                           Strings.GetParticularString("Upgrade purchase confirmation question caption", "CONFIRM PURCHASE UPGRADE CAPTION"),
                                                           UIUtils.GetFinalItemPrice(_part, true), true,
                                                           () => CheckForRecommendation(DoBuyByHardCurrency), null);
    }

    /// <summary>
    /// Forces the part's delivery, then tries to fit it and rebuilds the view. Unlike the buy
    /// paths, it does not notify the purchase handler.
    /// </summary>
    private void DoDelivery()
    {
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehiclePartDelivery delivery = Env.play.info.GetVehiclePartDeliveryState(veh, _part);

        Env.play.ForceVehiclePartDelivering(delivery);
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);
        TryToEquip(state, _part);
        SelectUpgradeType(_currentUpgradeType, true);
    }

    /// <summary>
    /// The confirmation shows the part's hard-currency delivery price. No recommendation check is
    /// made on this path.
    /// </summary>
    private void OnDelivery()
    {
        if (BankDialog.CreateDialogIfNeedForDelivery(_part, null))
        {
            return;
        }

        UIMessages.CreateConfirmationQuestionMessage(Strings.GetParticularString("Upgrade delivery confirmation question text", "DO YOU REALLY WANT DELIVERY UPGRADE FOR"),
                                                           Strings.GetParticularString("Upgrade delivery confirmation question caption", "CONFIRM DELIVERY UPGRADE CAPTION"),
                                                           _part.deliveryPrice_HC, true,
                                                           DoDelivery, null);
    }

    /// <summary>
    /// Fits _part without checking its purchase state first, then plays the install sound and
    /// rebuilds the view.
    /// </summary>
    private void OnFit()
    {
        VehicleRef veh = Env.play.info.GetSelectedVehicle().vehicle;
        VehicleState state = Env.play.info.GetOwnedVehicleState(veh);

        Env.play.EquipVehiclePart(state, _part);
        MonoSingleton<GUISounds>.Instance.Play(GUISounds.Sounds.UpgradeInstalled);
        SelectUpgradeType(_currentUpgradeType, true);
    }

    /// <summary>
    /// Uses the same press-then-release scroll as ScrollButtonsToElement. In CheckForRecommendation
    /// it receives the category of the recommended part.
    /// </summary>
    private void ScrollAfterPurchase(UpgradeType upType)
    {
        switch (upType)
        {
            case UpgradeType.Engine:
                scrollButtons.OnPress(upgradeButtons[0].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[0].gameObject, false);
                break;
            case UpgradeType.Body:
                scrollButtons.OnPress(upgradeButtons[1].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[1].gameObject, false);
                break;
            case UpgradeType.Suspension:
                scrollButtons.OnPress(upgradeButtons[2].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[2].gameObject, false);
                break;
            case UpgradeType.Intake:
                scrollButtons.OnPress(upgradeButtons[3].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[3].gameObject, false);
                break;
            case UpgradeType.Wheels:
                scrollButtons.OnPress(upgradeButtons[4].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[4].gameObject, false);
                break;
            case UpgradeType.Breaks:
                scrollButtons.OnPress(upgradeButtons[5].gameObject, true);
                scrollButtons.OnPress(upgradeButtons[5].gameObject, false);
                break;
        }
    }

    /// <summary>
    /// Asks for a recommendation for the current category before buying. With no recommendation the
    /// buy runs at once. Otherwise, depending on the scenario, the dialogs either buy, send the
    /// player to the recommended category, or ask again before buying.
    /// </summary>
    private void CheckForRecommendation(System.Action toBuyAction)
    {
        UpgradeRecommendation recommendation = Env.play.info.CheckUpgradeRecommendationBeforePurchase(UpgradeType2VehPart(_currentUpgradeType));
        if (recommendation == null)
        {
            toBuyAction();
            return;
        }

        string yesPhrase = Strings.GetParticularString("RecommendedUpgradeAnswer", "YES");
        string noPhrase = Strings.GetParticularString("RecommendedUpgradeAnswer", "NO");
        string okPhrase = Strings.GetParticularString("RecommendedUpgradeAnswer", "OK");

        // The second-chance question names the current category's part.
        string confirmation = Strings.GetParticularString("Wrong upgrade confirmation", "Are you sure you want to upgrade [00AAEE]{0}[FFFFFF] and lose traction?");
        confirmation = string.Format(confirmation, UIUtils.GetVehiclePartName(UpgradeType2VehPart(_currentUpgradeType)));

        // The category to scroll to when the player follows the recommendation.
        UpgradeType uType = VehPart2UpgradeType(recommendation.recommendedPart);

        string recommendationMessage = recommendation.recommendationMessage;
        // The message is formatted with the current part name only when it contains "{0}".
        // Otherwise it is shown as it is.
        if (!String.IsNullOrEmpty(recommendationMessage) && recommendationMessage.Contains("{0}"))
        {
            recommendationMessage = string.Format(recommendationMessage, UIUtils.GetVehiclePartName(UpgradeType2VehPart(_currentUpgradeType)));
        }

        switch (recommendation.scenario)
        {
            // Yes buys the current part and then scrolls to the recommended category. No just
            // buys.
            case UpgradeRecommendation.Scenario.CanBuyTwo:
                UIMessages.CreateTutorialGirlMessage(recommendationMessage, yesPhrase,
                                                    () => { toBuyAction(); ScrollAfterPurchase(uType); }, noPhrase,
                                                    () => { toBuyAction(); });
                break;
            // Yes goes to the recommended category without buying. No asks the confirmation
            // question, where yes buys and no goes to the recommended category.
            case UpgradeRecommendation.Scenario.CanBuyRecommended:
                UIMessages.CreateTutorialGirlMessage(recommendationMessage, yesPhrase, 
                                                    () => ScrollAfterPurchase(uType), noPhrase,
                                                    () => UIMessages.CreateTutorialGirlMessage(confirmation, yesPhrase, () => { toBuyAction(); },
                                                                                                               noPhrase, () => ScrollAfterPurchase(uType)));
                break;
            // Yes buys the current part. No goes to the recommended category without buying.
            case UpgradeRecommendation.Scenario.CannotBuyRecommended:
                UIMessages.CreateTutorialGirlMessage(recommendationMessage, yesPhrase,
                                                    () => { toBuyAction(); }, noPhrase,
                                                    () => { ScrollAfterPurchase(uType); });
                break;
            // The buy runs before the message is shown, and the message offers only an OK button
            // that does nothing.
            case UpgradeRecommendation.Scenario.BuyingRecommended:
                toBuyAction();
                UIMessages.CreateTutorialGirlMessage(recommendationMessage, okPhrase, () => { }, String.Empty, null);
                break;
            // Offers the same choices as CanBuyRecommended.
            case UpgradeRecommendation.Scenario.Reminder:
                UIMessages.CreateTutorialGirlMessage(recommendationMessage, yesPhrase,
                                                    () => ScrollAfterPurchase(uType), noPhrase, 
                                                    () => UIMessages.CreateTutorialGirlMessage(confirmation, yesPhrase, () => { toBuyAction(); },
                                                                                                               noPhrase, () => ScrollAfterPurchase(uType)));
                break;
        }
    }
}
