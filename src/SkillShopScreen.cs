/*
 * Runs the trick shop screen: a horizontal list of tricks, a details plate with purchase buttons,
 * and three slots into which the selected trick can be equipped. InitScreen rebuilds the list from
 * the store each time OnShow runs, and SelectElement is the single place where the selected trick,
 * its details panels and the preview animation are updated. Each frame, OnAfterUpdate eases the
 * list toward the selected item, animates the slot panel, syncs the scroll indicator and polls
 * exclusions. Every sixth frame it rebuilds the screen if the store's trick set has changed.
 * Purchase buttons first offer a bank dialog, then a confirmation, and only then buy.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;
using Zenmetor.Localization;

public class SkillShopScreen : GUIScreen
{
    public GameObject             SkillShopElementPrefab;
    public HorizontalScrollList   ScrollList;
    public UISprite               ScrollLineSprite;
    public UISprite               ScrollPointSprite;
    public UIEventListener        ScrollerEventListener;
    public SkillShopTopButton     TopButtonSlot1;
    public SkillShopTopButton     TopButtonSlot2;
    public SkillShopTopButton     TopButtonSlot3;
    public ButtonHelper           EquipButton;
    public ButtonHelper           ButtonCancelEquip;
    public UILabel                HaveRPLabel;
    public UILabel                HaveScoringLabel;
    public GameObject             EquipBackground;
    public SkillShopCenterPanel   CenterPanel;
    public SkillShopPlate         TrickInfoPlate;
    public SkillShopEquipPopup    EquipPopup;
    public ButtonHelper           ButtonApply;
    public ButtonHelper           ButtonCancel;

    /// <summary>
    /// The selected trick and its current-or-default grade, both set only by SelectElement; equip
    /// and purchase handlers act on this trick.
    /// </summary>
    private TrickRef                    _selectedTrick;
    private TrickGradeRef               _selectedTrickGrade;
    /// <summary>
    /// Ids of every trick in the store at the last InitScreen, Invisible ones included, so its size
    /// matches the store list rather than the element count.
    /// </summary>
    private readonly HashSet<string>    _tricksHashSet = new HashSet<string>();
    /// <summary>
    /// A trick queued by SetTrickForShown for ShowAndSelectTrick; it is cleared once consumed.
    /// </summary>
    private TrickRef                    _trickForShown;
    public Transform                    UpperTricksPanel;
    /// <summary>
    /// Set by each selection and cleared by any touch press or release on an element, so a user's
    /// touch stops the automatic easing toward the selected item.
    /// </summary>
    private bool                        _needTryToScrollToSelectedItem;
    /// <summary>
    /// Frame counter that throttles CheckRuntimeChanges.
    /// </summary>
    private int                         checkStep = 0;

    public SkillShopScreen()
    {
    }
    #region RUNTIME

    /// <summary>
    /// Static, so the last selected index carries over between showings and is the fallback
    /// selection when no better trick is found.
    /// </summary>
    static int _selectedelement = 0;

    /// <summary>
    /// If the screen is hidden, the trick waits in _trickForShown until OnShow consumes it.
    /// </summary>
    public void SetTrickForShown(TrickRef trick)
    {
        _trickForShown = trick;
        if (IsShown)
        {
            ShowAndSelectTrick();
        }
    }

    /// <summary>
    /// Picks, among listed tricks whose current grade is Available and whose rank is not 5 (the
    /// level bar's top), the one with the highest score. Because bestScore starts at 0, only scores
    /// above zero qualify, and on ties the earlier element wins; null means none qualified.
    /// </summary>
    private TrickRef FindBestAvailableTrick()
    {
        TrickRef bestTrick = null;
        int bestScore = 0;
        for (int i = 0; i < ScrollList.GetElements().Count; i++)
        {
            SkillShopElement element = ScrollList.GetElements()[i].gameObject.GetComponent<SkillShopElement>();
            TrickRef trickRef = element.GetTrickRef();
            TrickGradeRef trickGradeRef = Env.play.info.GetTrickCurrentOrDefaultGrade(trickRef);
            PurchaseState purchaseState = Env.play.info.GetTrickGradePurchaseState(trickGradeRef);
            if (purchaseState == PurchaseState.Available && Env.play.info.GetTrickRank(trickRef) != 5)
            {
                int trickScore = Env.play.info.GetTrickScore(trickRef);
                if (bestScore < trickScore)
                {
                    bestScore = trickScore;
                    bestTrick = trickRef;
                }
            }
        }
        return bestTrick;
    }


    /// <summary>
    /// Selects and scrolls to every element matching the queued trick, then clears the queue even
    /// when nothing matched, so a trick is shown at most once.
    /// </summary>
    private void ShowAndSelectTrick() {
        if (_trickForShown == null)
            return;
        for (int i = 0; i < ScrollList.GetElements().Count; i++)
        {
            SkillShopElement element = ScrollList.GetElements()[i].gameObject.GetComponent<SkillShopElement>();
            if (_trickForShown.Equals(element.GetTrickRef()))
            {
                SelectElement(i);
                ScrollList.ScrollToElement(ScrollList.GetElements()[i]);
            }
        }
        _trickForShown = null;
    }

    protected override void OnAwake()
    {
        DefBackwardScreen = null;

        // Dragging the scroll bar area moves the list through OnDragSlider.
        ScrollerEventListener.onDrag += OnDragSlider;

        TrickInfoPlate.BuyByRPButton.SetOnClickDelegate(OnBuyByRPButtonClick);
        TrickInfoPlate.BuyByHCButton.SetOnClickDelegate(OnBuyByHCButtonClick);
        TrickInfoPlate.BuyBySCButton.SetOnClickDelegate(OnBuyBySCButtonClick);
        // The HC-only button shares the HC purchase flow.
        TrickInfoPlate.BuyByHCOnlyButton.SetOnClickDelegate(OnBuyByHCButtonClick);
        TrickInfoPlate.DeliveryButton.SetOnClickDelegate(OnDeliveryButtonClick);

        TopButtonSlot1.OwnButton.SetOnClickDelegate( () => EquipToSlotClick(TrickSlot.Slot1));
        TopButtonSlot2.OwnButton.SetOnClickDelegate( () => EquipToSlotClick(TrickSlot.Slot2));
        TopButtonSlot3.OwnButton.SetOnClickDelegate( () => EquipToSlotClick(TrickSlot.Slot3));

        EquipButton.SetOnClickDelegate(TryToEquipClick);

        TopButtonSlot1.InactiveButton.SetOnClickDelegate(() => OnInactivateButtonClick(TopButtonSlot1.GetYourTrick()));
        TopButtonSlot2.InactiveButton.SetOnClickDelegate(() => OnInactivateButtonClick(TopButtonSlot2.GetYourTrick()));
        TopButtonSlot3.InactiveButton.SetOnClickDelegate(() => OnInactivateButtonClick(TopButtonSlot3.GetYourTrick()));

        TrickInfoPlate.BuyByHCButton.SetFlowType(UIElement.STORE_PURCHASE_TRICK);
        TrickInfoPlate.BuyBySCButton.SetFlowType(UIElement.STORE_PURCHASE_TRICK);
        TrickInfoPlate.BuyByHCOnlyButton.SetFlowType(UIElement.STORE_PURCHASE_TRICK);
        TopButtonSlot1.OwnButton.SetFlowType(UIElement.SKILLSHOP_TRICKPLATE1_BTN);
        TopButtonSlot2.OwnButton.SetFlowType(UIElement.SKILLSHOP_TRICKPLATE2_BTN);
        TopButtonSlot3.OwnButton.SetFlowType(UIElement.SKILLSHOP_TRICKPLATE3_BTN);
        EquipButton.SetFlowType(UIElement.SKILLSHOP_EQUIP_BTN);

        // Leaves equip mode without equipping.
        ButtonCancelEquip.SetOnClickDelegate(() => SwitchEquipState(false));
    }

    /// <summary>
    /// Tapping an occupied slot's inactive button jumps the list to that slot's trick. The offset
    /// uses the average element width; with a full width of 4200 over 10 elements and a screen
    /// width of 1000, index 3 gives dest 1260 - 500 = 760 and offset -760.
    /// </summary>
    private void OnInactivateButtonClick(TrickRef trick)
    {
        // Slot taps are ignored while the trick scroller is locked by an exclusion.
        if (Env.play.exclusions.IsInactive(UIElement.TRICKS_SCROLLER))
        {
            return;
        }

        if (trick == null)
        {
            return;
        }

        for (int i = 0; i < ScrollList.GetElements().Count; i++)
        {
            SkillShopElement element = ScrollList.GetElements()[i].GetComponent<SkillShopElement>();
            if (null != element && trick == element.GetTrickRef())
            {
                SelectElement(trick);
                float elementWidth = this.ScrollList.GetFullWidth() / this.ScrollList.GetElements().Count;
                float dest = elementWidth * i - UIManager.ActiveScreenWidth * .5f;
                ScrollList.SetCurrentOffset(-dest);
                return;
            }
        }
    }

    private void TryToEquipClick()
    {
        SwitchEquipState(true);
    }

    /// <summary>
    /// Puts the currently selected trick into the slot, closes equip mode, and then notifies any
    /// registered equip handler.
    /// </summary>
    private void EquipToSlotClick(TrickSlot slot)
    {
        Env.play.EquipTrick(_selectedTrick, slot);
        SwitchEquipState(false);

        Game_TrickEquipHandler handler = Env.play.exclusions.Get<Game_TrickEquipHandler>();
        if (handler != null)
            handler.onEquiped();
    }

    protected override void BeforeFirstShow()
    {
        // The list is made 15 units wider than the active screen.
        ScrollList.ListWidth = UIManager.ActiveScreenWidth + 15;
    }

    protected override void OnShow()
    {
        // Background touches stay off while this screen is shown; OnHide turns them back on.
        UIManager.TurnBackgroundTouchEnable(false);
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);
        UIManager.GUIManager.Background3D.UnloadModel();
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.DeepShadow);
        // Rebuilds the list before any selection, because every branch below looks elements up by
        // index or trick.
        InitScreen();
        EquipPopup.Hide();
        UIManager.GUIManager.SkillParametersPlate.Show();

        // Selection priority: a pending override exclusion (consumed here), then a trick queued by
        // SetTrickForShown, then the best available trick, then the remembered index.
        Game.UI_OverrideTrickShopState overrideState = null;
        if (Env.play.exclusions.Has<Game.UI_OverrideTrickShopState>())
        {
            overrideState = Env.play.exclusions.Get<Game.UI_OverrideTrickShopState>();
            SelectElement(overrideState.trickToBeSelectedByDefault);
            Env.play.exclusions.Remove(overrideState);
        }
        else if (_trickForShown == null)
        {
            _trickForShown = FindBestAvailableTrick();
            if (_trickForShown == null)
            {
                // Falls back to the remembered index, clamped to the current list; nothing is
                // selected if the list is empty.
                if (ScrollList.GetElements().Count > 0)
                    SelectElement(Mathf.Min(_selectedelement, ScrollList.GetElements().Count - 1));
            }
            else
            {
                ShowAndSelectTrick();
            }
        }
        else
        {
            ShowAndSelectTrick();
        }
        
        //update UpperTricksPanel animation
        UpperTricksPanel.localPosition = new Vector3(0, 415f, 100f);

        UIManager.GUIManager.SkillParametersPlate.ShowByRotating();
        // Also restarts the preview animation of the selected trick.
        SwitchEquipState(false);
        //--Notify playhaven about store opening
        Env.playhaven.Handle_TricksStore_Launch();
        BadgeNewCountController.IComeIn(BadgeNewCountController.Category.Tricks);
        // The vehicle spawned here is destroyed in OnHide.
        UIManager.GUIManager.BikeTricksPreview.SpawnVehicle();
    }

    /// <summary>
    /// Eases the slot panel each frame toward its target for the current equip state: alpha moves
    /// 10% of the way and the local y position 25%. Going from 415 to -450, the first frame gives
    /// (-450 + 415 * 3) * 0.25 = 198.75; alpha from 0 goes to 0.1, then to 0.19.
    /// </summary>
    void UpdateUpperTricksPanelPosition()
    {
        //alpha 0 1 (equip screen visible)
        var widget = UpperTricksPanel.gameObject.GetComponent<UIPanel>();
        float needAlpha = EquipBackground.activeSelf ? 1 : 0;
        float curAlpha = widget.alpha;
        curAlpha = (needAlpha + curAlpha * 9) *  0.1f; 
        float needX = EquipBackground.activeSelf ? -450 : 415;
        float curX = UpperTricksPanel.localPosition.y;
        curX = (needX + curX * 3) * 0.25f;
        UpperTricksPanel.localPosition = new Vector3(0, curX, 100);
        widget.alpha = curAlpha;
    }

    /// <summary>
    /// Equip mode shows the equip background, turns the slot buttons active and hides the
    /// parameters plate and the bike. Leaving it restores both and replays the selected trick's
    /// animation, which needs a selected trick whose animation field is integer text, because
    /// int.Parse throws otherwise.
    /// </summary>
    private void SwitchEquipState(bool equipState)
    {
        EquipBackground.SetActive(equipState);
        TopButtonSlot1.SwitchState(equipState);
        TopButtonSlot2.SwitchState(equipState);
        TopButtonSlot3.SwitchState(equipState);

        if( equipState ) {
            UIManager.GUIManager.SkillParametersPlate.Hide();
            UIManager.GUIManager.BikeTricksPreview.HideBike();
        }
        else {
            UIManager.GUIManager.SkillParametersPlate.Show();
            UIManager.GUIManager.BikeTricksPreview.ShowBike();
            UIManager.GUIManager.BikeTricksPreview.ShowAnimation(int.Parse(_selectedTrick.animation));
        }
    }

    protected override void OnHide()
    {
        UIManager.GUIManager.SkillParametersPlate.Hide();
        UIManager.TurnBackgroundTouchEnable(true);
        UIManager.GUIManager.BikeTricksPreview.DestroyVehicle();
    }

    /// <summary>
    /// Scroll offset that brings item itemNum's left edge to mid-screen, using the same 420 width
    /// that AddElement gives each element. With item 2 and a screen width of 1000: 840 - 500 = 340,
    /// so the offset is -340.
    /// </summary>
    float GetItemScrollOffset( int itemNum )
    {
        const float ItemSize = 420f;
        float dest = ItemSize * itemNum - UIManager.ActiveScreenWidth * .5f;
        return -dest;
    }

    protected override void OnAfterUpdate()
    {
        //fix initial scrolling position
        if( _needTryToScrollToSelectedItem ) 
        {
            var curOffset = ScrollList.GetCurrentOffset();
            var needOffset = GetItemScrollOffset( _selectedelement );
            // Moves 20% of the remaining distance each frame; from offset 0 toward -340, the first
            // frame gives -68.
            var updatedOffset = (curOffset * 4 + needOffset) * 0.2f;
            ScrollList.SetCurrentOffset( updatedOffset );
        }

        UpdateUpperTricksPanelPosition();

        float valueFromScroller = Mathf.Clamp01(ScrollList.GetScrollValue());
        var pos = ScrollPointSprite.transform.localPosition;
        // Maps the clamped 0..1 scroll value onto the scroll line's width, starting at the line's
        // own x.
        pos.x = ScrollLineSprite.transform.localScale.x * valueFromScroller + ScrollLineSprite.transform.localPosition.x;
        ScrollPointSprite.transform.localPosition = pos;

        // Polled each frame so that exclusions added or removed while the screen is open take
        // effect at once.
        ScrollList.TurnedOn = !Env.play.exclusions.IsInactive(UIElement.TRICKS_SCROLLER);
        ButtonCancelEquip.gameObject.SetActive(!Env.play.exclusions.Has<UI_IgnoreEquipConfirmation>());

        // The same override check as in OnShow, so an override arriving while the screen is open
        // is applied and consumed.
        if (Env.play.exclusions.Has<Game.UI_OverrideTrickShopState>())
        {
            var overrideState = Env.play.exclusions.Get<Game.UI_OverrideTrickShopState>();
            SelectElement(overrideState.trickToBeSelectedByDefault);
            Env.play.exclusions.Remove(overrideState);
        }

        CheckRuntimeChanges();
    }

    /// <summary>
    /// Does its work only once every six calls: checkStep counts 0 to 5 with early returns, then
    /// resets. Besides refreshing the score and rank labels, it calls OnShow to rebuild the screen
    /// when the store's trick count differs from the cached set or any store id is missing from it.
    /// </summary>
    void CheckRuntimeChanges()
    {
        if(checkStep < 5)
        {
            checkStep++;
            return;
        }
        checkStep = 0;

        HaveScoringLabel.text = Env.play.info.GetAvgTrickScore(Env.play.info.GetEquippedTricks(), StatsContext.UI).ToString();
        HaveRPLabel.text = UIUtils.AddCommasToCountStr(Env.play.state.lifetimePvPRank.ToString());

        var realTricksId = Env.play.info.GetAllTricksInStore();
        if (realTricksId.Count != _tricksHashSet.Count)
        {
            OnShow();
            return;
        }
        for (int i = 0; i < realTricksId.Count; i++)
        {
            if (!_tricksHashSet.Contains(realTricksId[i].id))
            {
                OnShow();
                return;
            }
        }
    }

    /// <summary>
    /// num must be a valid index into the list's elements.
    /// </summary>
    private void SelectElement(int num)
    {
        var element = ScrollList.GetElements()[num].GetComponent<SkillShopElement>();
        SelectElement(element, true);
    }

    /// <summary>
    /// Selects the first element whose trick equals the given one; with no match, nothing changes
    /// and no sound plays.
    /// </summary>
    private void SelectElement(TrickRef trick)
    {
        for(int i = 0; i < ScrollList.GetElements().Count; i++)
        {
            SkillShopElement element = ScrollList.GetElements()[i].GetComponent<SkillShopElement>();
            if (element.GetTrickRef().Equals(trick))
            {
                SelectElement(element, true);
                break;
            }
        }
    }

    /// <summary>
    /// Marks only the matching element as selected and deselects the rest, then loads the trick
    /// into the info plate, centre panel, parameters plate and bike preview. forcedUpdate is passed
    /// through to the info plate. The scroll flag and the sound are set even if no element matched.
    /// </summary>
    private void SelectElement(SkillShopElement selectedElement, bool forcedUpdate)
    {
        for(int i = 0; i < ScrollList.GetElements().Count; i++)
        {
            SkillShopElement element = ScrollList.GetElements()[i].GetComponent<SkillShopElement>();
            if (element.Equals(selectedElement))
            {
                element.SetSelected(true);
                _selectedTrick = element.GetTrickRef();
                _selectedTrickGrade = Env.play.info.GetTrickCurrentOrDefaultGrade(_selectedTrick);

                TrickInfoPlate.Init(_selectedTrick, forcedUpdate);
                CenterPanel.Init(_selectedTrick);

                UIManager.GUIManager.SkillParametersPlate.Init(_selectedTrick);
                UIManager.GUIManager.BikeTricksPreview.ShowAnimation(int.Parse(_selectedTrick.animation));

                _selectedelement = i;
            }
            else
            {
                element.SetSelected(false);
            }
        }
        _needTryToScrollToSelectedItem = true;
        GUISounds.Instance.Play( GUISounds.Sounds.ButtonSelection );
    }

    bool _wasMove;

    /// <summary>
    /// A release counts as a tap only if no drag happened since the press; the extended scroller
    /// handler runs after the selection, even when the target has no SkillShopElement.
    /// </summary>
    void OnPress(GameObject go, bool pressed)
    {
        _needTryToScrollToSelectedItem = false;
        if (pressed)
            _wasMove = false;
        else
        {
            if (_wasMove)
                return;
            var element = go.GetComponent<SkillShopElement>();
            if (Env.play.exclusions.IsInactive(UIElement.TRICKS_SCROLLER))
                return;

            if (null != element)
            {
                SelectElement(element, false);
            }

            var handler = Env.play.exclusions.GetExtendedHandler(UIElement.TRICKS_SCROLLER);
            if(handler != null)
                handler();
        }
    }

    void OnDrag(GameObject go, Vector2 dragVector)
    {
        _wasMove = true;
    }


    /// <summary>
    /// Counts store tricks whose current grade is neither Locked, Invisible nor LockedByRPLimit;
    /// returns 0 when the UI manager is missing or not on the GUI.
    /// </summary>
    public static int GetAvailTricks()
    {
        if (null == UIManager.Instance || !UIManager.IsOnGUI())
        {
            return 0;
        }

        var allTricks = Env.play.info.GetAllTricksInStore();
        int avail = 0;
        for (int i = 0; i < allTricks.Count; i++)
        {
            var trickRef = allTricks[i];
            var trickGradeRef = Env.play.info.GetTrickCurrentOrDefaultGrade(trickRef);
            PurchaseState purchaseState = Env.play.info.GetTrickGradePurchaseState(trickGradeRef);
            if (purchaseState != PurchaseState.Locked && purchaseState != PurchaseState.Invisible && purchaseState != PurchaseState.LockedByRPLimit)
                avail++;
        }

        return avail;
    }

    /// <summary>
    /// True as soon as any trick's next grade is both Available and on sale; tricks with no next
    /// grade are skipped.
    /// </summary>
    public static bool CheckSales()
    {
        var allTricks = Env.play.info.GetAllTricksInStore();
        for (int i = 0; i < allTricks.Count; i++)
        {
            var trickRef = allTricks[i];
            var trickGradeRef = Env.play.info.GetTrickNextGrade(trickRef);
            if (trickGradeRef != null)
            {
                PurchaseState purchaseState = Env.play.info.GetTrickGradePurchaseState(trickGradeRef);
                if (purchaseState == PurchaseState.Available && trickGradeRef.get_isOnSale())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears and refills the list in store order. Invisible tricks get no element but are still
    /// added to _tricksHashSet. isLastElement is true only for the store's final entry, so when
    /// that entry is Invisible, no element receives it.
    /// </summary>
    private void InitScreen()
    {
        ScrollList.Clear();
        var tricks = Env.play.info.GetAllTricksInStore();
        _tricksHashSet.Clear();
        for (int i = 0; i < tricks.Count; i++)
        {
            var trickRef = tricks[i];
            _tricksHashSet.Add(trickRef.id);
            var trickGradeRef = Env.play.info.GetTrickCurrentOrDefaultGrade(trickRef);
            PurchaseState purchaseState = Env.play.info.GetTrickGradePurchaseState(trickGradeRef);
            switch (purchaseState)
            {
                case PurchaseState.Purchased:
                case PurchaseState.Available:
                case PurchaseState.Delivering:
                case PurchaseState.Locked:
                case PurchaseState.AvailableForFree:
                case PurchaseState.LockedByRPLimit:
                    AddElement(trickRef, tricks.Count - 1 == i);
                    break;
                case PurchaseState.Invisible:
                    break;
            }
        }
    }

    private void AddElement(TrickRef trick, bool isLastElement)
    {
        // Each element reports presses and drags to this screen, and also gives its touch rect to
        // the list, which scrolls on its own.
        GameObject newElementGo = Instantiate(SkillShopElementPrefab)as GameObject;
        SkillShopElement newElement = newElementGo.GetComponent<SkillShopElement>();
        newElement.Init(trick, !isLastElement);
        newElement.TouchRect.onPress += OnPress;
        newElement.TouchRect.onDrag += OnDrag;

        // Element width 420 must match ItemSize in GetItemScrollOffset for the automatic scroll to
        // line up.
        ScrollList.AddElement(newElement.gameObject, 420);
        ScrollList.AddTouchEventListener(newElement.TouchRect);
    }

    private void OnDragSlider(GameObject go, Vector2 vec)
    {
        if (!ScrollList.TurnedOn)
        {
            return;
        }
        // The inverse of the indicator mapping in OnAfterUpdate: the drag distance, corrected for
        // screen size, is divided by the line width and added to the 0..1 scroll value.
        ScrollList.SetScrollValue(Mathf.Clamp01(ScrollList.GetScrollValue() + vec.x * UIManager.ScreenSizeCorrector.x / ScrollLineSprite.transform.localScale.x));
    }

    private void ReinitElements()
    {
    }

    private void OnBuyBySCButtonClick()
    {
        TrickGradeRef nextGrade = Env.play.info.GetTrickNextGrade(_selectedTrick);

        // When the bank dialog is shown instead, the purchase stops here; otherwise a confirmation
        // shows the final price and DoBuyBySCButtonClick runs only on confirm.
        if (BankDialog.CreateDialogIfNeedForPurchasing(Env.play.info.GetTrickNextGrade(_selectedTrick), Purchase.DurableBySC))
            return;

        UIMessages.CreateConfirmationQuestionMessage(
            Strings.GetParticularString("Trick learning confirmation question text", "DO YOU REALLY WANT LEARN TRICK FOR"),
            Strings.GetParticularString("Trick learning confirmation question caption", "CONFIRM LEARN TRICK CAPTION"),
            UIUtils.GetFinalItemPrice(nextGrade, false),
            false, DoBuyBySCButtonClick);
    }

    /// <summary>
    /// Lets an exclusion-registered purchase handler react to a completed purchase.
    /// </summary>
    private void HandlePurchase()
    {
        Game_TrickPurchaseHandler handler = Env.play.exclusions.Get<Game_TrickPurchaseHandler>();
        if (handler != null)
            handler.onPurchased();
    }

    /// <summary>
    /// The RP purchase runs immediately, with no bank dialog or confirmation.
    /// </summary>
    private void OnBuyByRPButtonClick()
    {
        Env.play.PurchaseTrickGrade(Env.play.info.GetTrickNextGrade(_selectedTrick), Purchase.FreeByRPLimit);
        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);
        ReinitElements();
        HandlePurchase();
    }

    private void DoBuyBySCButtonClick()
    {
        Env.play.PurchaseTrickGrade(Env.play.info.GetTrickNextGrade(_selectedTrick), Purchase.DurableBySC);
        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);
        ReinitElements();
        HandlePurchase();
    }

    private void OnBuyByHCButtonClick()
    {
        var trickGrade = Env.play.info.GetTrickNextGrade(_selectedTrick);

        // The same flow as the SC purchase, but paid in HC.
        if (BankDialog.CreateDialogIfNeedForPurchasing(Env.play.info.GetTrickNextGrade(_selectedTrick), Purchase.InstantByHC))
            return;

        UIMessages.CreateConfirmationQuestionMessage(
            Strings.GetParticularString("Trick learning confirmation question text", "DO YOU REALLY WANT LEARN TRICK FOR"),
            Strings.GetParticularString("Trick learning confirmation question caption", "CONFIRM LEARN TRICK CAPTION"),
            UIUtils.GetFinalItemPrice(trickGrade, true),
            true, DoBuyByHCButtonClick);
    }

    private void DoBuyByHCButtonClick()
    {
        Env.play.PurchaseTrickGrade(Env.play.info.GetTrickNextGrade(_selectedTrick), Purchase.InstantByHC);
        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);
        ReinitElements();
        HandlePurchase();
    }

    /// <summary>
    /// Asks to finish a delivering grade at once for its delivery HC price, after the bank check.
    /// </summary>
    private void OnDeliveryButtonClick()
    {
        var trickGrade = Env.play.info.GetTrickNextGrade(_selectedTrick);

        if (BankDialog.CreateDialogIfNeedForDelivery(Env.play.info.GetTrickNextGrade(_selectedTrick)))
            return;

        UIMessages.CreateConfirmationQuestionMessage(
            Strings.GetParticularString("Trick instant learning confirmation question text", "DO YOU REALLY WANT INSTANT LEARN TRICK FOR"),
            Strings.GetParticularString("Trick instant learning question caption", "CONFIRM INSTANT LEARN TRICK CAPTION"),
            trickGrade.deliveryPrice_HC,
            true, DoDeliveryButtonClick);
    }

    /// <summary>
    /// Forces the delivery of the selected trick's next grade; unlike the purchase paths, it does
    /// not notify the purchase handler.
    /// </summary>
    private void DoDeliveryButtonClick()
    {
        TrickGradeDelivery delivery = Env.play.info.GetTrickGradeDeliveryState(Env.play.info.GetTrickNextGrade(_selectedTrick));
        Env.play.ForceTrickGradeDelivering(delivery);
        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);
        ReinitElements();
    }        
    #endregion
}
