/*
 * A pre-race screen for the current event. It shows the three trick slots and the three judges'
 * preferred tricks, and lets the player buy a trick, equip one into a slot, revert, or start the
 * race. OnShow takes a snapshot of the equipped tricks for Revert. Pressing a judge's Equip enters
 * equip mode with a second snapshot. Each slot click restores that snapshot and then equips the
 * chosen trick into the game state at once. Apply keeps the result, and Cancel restores the
 * snapshot. Purchases go through BuyPopup, whose buttons are rebound to the clicked trick. After
 * every change, Reinit refreshes both plates.
 */
using System.Collections.Generic;
using Racing;
using UnityEngine;

///<summary>
///Skill select screen.
///</summary>
public class SkillSelectScreen : GUIScreen
{
    public ButtonHelper ButtonProceed;
    public ButtonHelper ButtonRevert;
    public ButtonHelper ButtonApply;
    public GameObject ButtonApplyGray;
    public ButtonHelper ButtonCancel;

    public UISprite ShadowSpriteLeft;
    public UISprite ShadowSpriteCenter;
    public UISprite ShadowSpriteRight;

    public UISprite SelectorRect1;
    public UISprite SelectorRect2;
    public UISprite SelectorRect3;

    public SkillShopEuipqPopupElement equippedSlot1;
    public SkillShopEuipqPopupElement equippedSlot2;
    public SkillShopEuipqPopupElement equippedSlot3;

    public SkillSelectJudgesElement judgesSlot1;
    public SkillSelectJudgesElement judgesSlot2;
    public SkillSelectJudgesElement judgesSlot3;

    public UISprite EquippedBackGlowSprite1;
    public UISprite EquippedBackGlowSprite2;
    public UISprite EquippedBackGlowSprite3;

    public UILabel LabelMaxScore;

    public UILabel LabelYourTricks;
    public UILabel LabelChooseToReplace;

    public SkillSelectScreenPopup BuyPopup; 

    public UISprite GreenGlow;
    public UISprite RedGlow;
 
    //default tricks
    Game.TrickRef[] _defTricks = new Game.TrickRef[3];

    //backup in case if trick is being replaced
    Game.TrickRef[] _beforeEquipTricks = new Game.TrickRef[3];

    /// <summary>
    /// Filled through out parameters by FillEquippedPlate. Index 0 to 2 matches Slot1 to Slot3.
    /// </summary>
    SkillShopEuipqPopupElement.TrickSlotState[] _slotsStates = new SkillShopEuipqPopupElement.TrickSlotState[3];
    int[] _slotsScores = new int[3];

    // ------------------------------------------------------------------------
    Game.TrickRef _trickToEquip = null;

    // ------------------------------------------------------------------------
    protected override void OnAwake()
    {
        DefBackwardScreen = null;

        ButtonProceed.AddOnClickDelegate(OnButtonProceedClick);
        BuyPopup.ButtonCancel.SetOnClickDelegate(OnBuyCancel);
        ButtonRevert.SetOnClickDelegate(OnButtonRevertClick);
        ButtonApply.SetOnClickDelegate(OnEquipApply);
        ButtonCancel.SetOnClickDelegate(OnEquipCancel);
    }

    // ------------------------------------------------------------------------
    protected override void BeforeFirstShow()
    {
    }

    // ------------------------------------------------------------------------
    protected override void OnShow()
    {
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);

        // The slot click handlers are rebound on every show. Each lambda passes its own fixed
        // slot.
        equippedSlot1.gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() => { OnEquipToSlot(Game.TrickSlot.Slot1); });
        equippedSlot2.gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() => { OnEquipToSlot(Game.TrickSlot.Slot2); });
        equippedSlot3.gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(() => { OnEquipToSlot(Game.TrickSlot.Slot3); });

        // The snapshot must come before SwitchVisualToDefState. That call compares the equipped
        // tricks with _defTricks, so on a fresh show the comparison finds no change and Revert
        // stays hidden.
        _defTricks = GetEquippedTricks();

	    SwitchVisualToDefState();

        _trickToEquip = null;

        Reinit();
    }

    // ------------------------------------------------------------------------
    protected override void OnHide()
    {
    }

    // ------------------------------------------------------------------------
    private void Reinit()
    {
        FillEquippedPlate();
        FillJudgesPlate();
    }

    // ------------------------------------------------------------------------
    void FillEquippedPlate()
    {
        Game.StaticEventRef ev = Env.play.currentEvent.evt;

        equippedSlot1.Init(Game.TrickSlot.Slot1, null, ev, out _slotsStates[0], out _slotsScores[0]);
        equippedSlot2.Init(Game.TrickSlot.Slot2, null, ev, out _slotsStates[1], out _slotsScores[1]);
        equippedSlot3.Init(Game.TrickSlot.Slot3, null, ev, out _slotsStates[2], out _slotsScores[2]);

        // The large score is the average score of the equipped tricks for this event.
        int scoreEquipped = Env.play.info.GetAvgTrickScoreForEvent(Env.play.info.GetEquippedTricks(), ev);
        LabelMaxScore.text = scoreEquipped.ToString();

        var prefferedTricks = Env.play.info.GetPrefferedTricksForEvent(ev);
        int scorePreffered = Env.play.info.GetAvgTrickScoreForEvent(prefferedTricks, ev);
        // Red shows when the judges' preferred tricks would average more than the equipped ones.
        // Otherwise green shows, ties included. Green reads Red's state, so Red must be set first.
        RedGlow.gameObject.SetActive((scorePreffered > scoreEquipped));
        GreenGlow.gameObject.SetActive(!RedGlow.gameObject.activeSelf);
    }

    // ------------------------------------------------------------------------
    void FillJudgesPlate()
    {
        Game.StaticEventRef ev = Env.play.currentEvent.evt;

        // Indexes 0 to 2 are read directly, so the event needs at least three judges.
        List<Game.JudgeRef> judges = Env.play.info.GetJudgesForEvent(ev);

        // Init resets each judge element's state, which also brings back buttons hidden by
        // HideButtons.
        judgesSlot1.Init(judges[0], ev);
        judgesSlot2.Init(judges[1], ev);
        judgesSlot3.Init(judges[2], ev);

        judgesSlot1.ButtonBuy.SetOnClickDelegate(() => {
            OnBuyClick(judges[0].prefferedTrick);
        });
        judgesSlot2.ButtonBuy.SetOnClickDelegate(() => {
            OnBuyClick(judges[1].prefferedTrick);
        });
        judgesSlot3.ButtonBuy.SetOnClickDelegate(() => {
            OnBuyClick(judges[2].prefferedTrick);
        });

        // Delivery buttons open the same buy popup as Buy. The popup picks the buy or delivery
        // plate from the trick's state.
        judgesSlot1.ButtonDelivery.SetOnClickDelegate(() => {
            OnBuyClick(judges[0].prefferedTrick);
        });
        judgesSlot2.ButtonDelivery.SetOnClickDelegate(() => {
            OnBuyClick(judges[1].prefferedTrick);
        });
        judgesSlot3.ButtonDelivery.SetOnClickDelegate(() => {
            OnBuyClick(judges[2].prefferedTrick);
        });

        judgesSlot1.ButtonEquip.SetOnClickDelegate(() => {
            // The judge number 1 to 3 picks the left, centre or right shadow in
            // SwitchVisualToEquipState.
            SwitchToEquipView(1, judges[0].prefferedTrick);
        });
        judgesSlot2.ButtonEquip.SetOnClickDelegate(() => {
            SwitchToEquipView(2, judges[1].prefferedTrick);
        });
        judgesSlot3.ButtonEquip.SetOnClickDelegate(() => {
            SwitchToEquipView(3, judges[2].prefferedTrick);
        });
    }

    // ------------------------------------------------------------------------
    void OnBuyCancel()
    {
        BuyPopup.Hide();
    }

    // ------------------------------------------------------------------------
    void SwitchToEquipView(int judgeNum, Game.TrickRef trickToEquip)
    {
        SwitchVisualToEquipState(judgeNum);

        // Taken on entering equip mode, so the placements of earlier clicks can be undone.
        _beforeEquipTricks = GetEquippedTricks();

        _trickToEquip = trickToEquip;

        LabelYourTricks.gameObject.SetActive(false);
        LabelChooseToReplace.gameObject.SetActive(true);
    }

    // ------------------------------------------------------------------------
    void OnEquipToSlot(Game.TrickSlot slot)
    {
        // Ignores slot clicks outside equip mode and clicks on locked slots.
        if (_trickToEquip == null)
            return;

        if (Env.play.info.IsTrickSlotLocked(slot))
            return;

        // Restores the snapshot first, so choosing another slot moves the trick instead of leaving
        // a copy behind. Example: trick T clicked on Slot1, then on Slot2, ends in Slot2 only,
        // with Slot1 back to its snapshot trick.
        EquipTricksFromArray(_beforeEquipTricks);

        if( ! Env.play.info.IsTrickSlotLocked(slot))
            Env.play.EquipTrick(_trickToEquip, slot);

        // Equipping has already changed the game state, so refreshing the plate shows the new
        // slots and score.
        FillEquippedPlate();

        //selector rects on skills
        SelectorRect1.gameObject.SetActive(Game.TrickSlot.Slot1 == slot);
        SelectorRect2.gameObject.SetActive(Game.TrickSlot.Slot2 == slot);
        SelectorRect3.gameObject.SetActive(Game.TrickSlot.Slot3 == slot);

        // After a slot is chosen, the grey Apply is replaced with the active one.
        ButtonApply.gameObject.SetActive(true);
        ButtonApplyGray.gameObject.SetActive(false);
    }

    // ------------------------------------------------------------------------
    void OnButtonRevertClick()
    {
        // Each slot gets its trick from the OnShow snapshot. A null entry de-equips that slot.
        if( _defTricks[0] != null )
            Env.play.EquipTrick(_defTricks[0], Game.TrickSlot.Slot1);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot1);

        if (_defTricks[1] != null)
            Env.play.EquipTrick(_defTricks[1], Game.TrickSlot.Slot2);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot2);

        if (_defTricks[2] != null)
            Env.play.EquipTrick(_defTricks[2], Game.TrickSlot.Slot3);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot3);

        ButtonRevert.gameObject.SetActive(false);

        Reinit();
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Реинициализировать кнопки, чтобы соответствовали состоянию со старыми закупленными закупками
    /// </summary>
    void SwitchVisualToDefState()
    {
        _trickToEquip = null;

        LabelYourTricks.gameObject.SetActive(true);
        LabelChooseToReplace.gameObject.SetActive(false);

        ShadowSpriteLeft.gameObject.SetActive(false);
        ShadowSpriteCenter.gameObject.SetActive(false);
        ShadowSpriteRight.gameObject.SetActive(false);

        ButtonProceed.gameObject.SetActive(true);
        // Revert appears only when the equipped tricks differ from the OnShow snapshot.
        ButtonRevert.gameObject.SetActive(CheckEquippedChanges(_defTricks));
        ButtonApply.gameObject.SetActive(false);
        ButtonApplyGray.gameObject.SetActive(false);
        ButtonCancel.gameObject.SetActive(false);

        SelectorRect1.gameObject.SetActive(false);
        SelectorRect2.gameObject.SetActive(false);
        SelectorRect3.gameObject.SetActive(false);

        EquippedBackGlowSprite1.gameObject.SetActive(false);
        EquippedBackGlowSprite2.gameObject.SetActive(false);
        EquippedBackGlowSprite3.gameObject.SetActive(false);
    }

    // ------------------------------------------------------------------------
    void SwitchVisualToEquipState(int judgeNum)
    {
        LabelYourTricks.gameObject.SetActive(false);
        LabelChooseToReplace.gameObject.SetActive(true);

        // The shadow matches the judge number, 1 for left, 2 for centre, 3 for right.
        ShadowSpriteLeft.gameObject.SetActive(1 == judgeNum);
        ShadowSpriteCenter.gameObject.SetActive(2 == judgeNum);
        ShadowSpriteRight.gameObject.SetActive(3 == judgeNum);

        ButtonProceed.gameObject.SetActive(false);
        ButtonRevert.gameObject.SetActive(false);
        ButtonApply.gameObject.SetActive(false);
        // Apply starts grey until a slot is chosen in OnEquipToSlot.
        ButtonApplyGray.gameObject.SetActive(true);
        ButtonCancel.gameObject.SetActive(true);

        SelectorRect1.gameObject.SetActive(false);
        SelectorRect2.gameObject.SetActive(false);
        SelectorRect3.gameObject.SetActive(false);

        // The glow marks only the unlocked slots, which are the only ones OnEquipToSlot accepts.
        EquippedBackGlowSprite1.gameObject.SetActive(!Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot1));
        EquippedBackGlowSprite2.gameObject.SetActive(!Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot2));
        EquippedBackGlowSprite3.gameObject.SetActive(!Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot3));

        // Judge buttons stay hidden until Reinit calls Init on each judge element, which happens
        // on Apply and Cancel.
        judgesSlot1.HideButtons();
        judgesSlot2.HideButtons();
        judgesSlot3.HideButtons();
    }

    // ============================================================
    Game.TrickRef[] GetEquippedTricks()
    {
        Game.TrickRef[] tricks = new Game.TrickRef[3];

        // A locked slot is recorded as null, whatever GetTrickAtSlot returns for it.
        tricks[0] = Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot1) ? null : Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot1);
        tricks[1] = Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot2) ? null : Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot2);
        tricks[2] = Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot3) ? null : Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot3);

        return tricks;
    }

    // ------------------------------------------------------------
    // Экипировать тричи из массива
    // ------------------------------------------------------------
    void EquipTricksFromArray(Game.TrickRef[] tricks)
    {
        // A null entry de-equips that slot, so locked or empty slots in a snapshot are cleared on
        // restore.
        if (tricks[0] != null)
            Env.play.EquipTrick(tricks[0], Game.TrickSlot.Slot1);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot1);

        if (tricks[1] != null)
            Env.play.EquipTrick(tricks[1], Game.TrickSlot.Slot2);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot2);

        if (tricks[2] != null)
            Env.play.EquipTrick(tricks[2], Game.TrickSlot.Slot3);
        else
            Env.play.DeEquipTrickAt(Game.TrickSlot.Slot3);
    }

    // ------------------------------------------------------------------------
    void OnButtonProceedClick()
    {
        // Without enough resources for the event, the energy screen opens and the event is not
        // started.
        if (!Env.play.info.IsEnoughResourcesToStartEvent(Env.play.currentEvent.evt))
        {
            UIManager.GUIManager.EnergyScreen.Show();
            return;
        }

        Env.play.StartEvent(Env.play.currentEvent.evt);

        // The track loads only in the flush callback, after the queued network operations are sent
        // with a maintenance status check. Exception handling is turned off just before the load.
        Env.netflow.FlushOperationsQueue(() =>
        {
            Env.netflow.DisableExceptionsHandling();
            TrackLoader.LoadTrack(Env.play.currentEvent.evt.track.trackPrefab);
        },
        Services.Netflow.FlushOptions.CheckMaintenanceStatus);
    }

	// ------------------------------------------------------------
    void OnBuyClick(Game.TrickRef trick)
    {
        // The three popup buttons are rebound on every click, so each callback acts on the trick
        // last clicked.
        BuyPopup.ButtonBuyByHardCurrency.SetOnClickDelegate(() => { OnBuyByHCApply(trick); });
        BuyPopup.ButtonBuyBySoftCurrency.SetOnClickDelegate(() => { OnBuyBySCApply(trick); });
        BuyPopup.ButtonDeliveryCurrency.SetOnClickDelegate(() => { OnDeliveryApply(trick); });

        BuyPopup.Show(trick);
    }

    /// <summary>
    /// The placement was already applied in OnEquipToSlot. Apply only leaves equip mode and
    /// refreshes, which shows Revert if the slots now differ from the OnShow snapshot.
    /// </summary>
    void OnEquipApply()
    {
        SwitchVisualToDefState();
        Reinit();
    }

    void OnEquipCancel()
    {
        // Undoes any tentative placement by restoring the equip-mode snapshot before returning to
        // the default view.
        EquipTricksFromArray(_beforeEquipTricks);

        SwitchVisualToDefState();
        Reinit();
    }

    // ------------------------------------------------------------
    void OnBuyByHCApply(Game.TrickRef trick)
    {
        // Purchases act on the trick's next grade. If BankDialog returns true, the purchase is
        // skipped and the popup stays open.
        if (BankDialog.CreateDialogIfNeedForPurchasing(Env.play.info.GetTrickNextGrade(trick), Game.Purchase.InstantByHC, null))
            return;

        Env.play.PurchaseTrickGrade(Env.play.info.GetTrickNextGrade(trick), Game.Purchase.InstantByHC);
        // The learned sound plays for hard-currency purchases and delivery, but not for soft
        // currency.
        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);

        Reinit();
        BuyPopup.Hide();
    }

    // ------------------------------------------------------------
    void OnBuyBySCApply(Game.TrickRef trick)
    {
        if (BankDialog.CreateDialogIfNeedForPurchasing(Env.play.info.GetTrickNextGrade(trick), Game.Purchase.DurableBySC, null))
            return;

        // A soft-currency purchase uses the durable purchase type. Reinit then refreshes the judge
        // elements, which may now show the trick as in delivery.
        Env.play.PurchaseTrickGrade(Env.play.info.GetTrickNextGrade(trick), Game.Purchase.DurableBySC);

        Reinit();
        BuyPopup.Hide();
    }

    // ------------------------------------------------------------
    void OnDeliveryApply(Game.TrickRef trick)
    {
        if (BankDialog.CreateDialogIfNeedForDelivery(Env.play.info.GetTrickNextGrade(trick), null))
            return;
        
        // Forces delivery of the next grade's delivery state, once the dialog check above has
        // returned false.
        Game.TrickGradeDelivery deliveryRef = Env.play.info.GetTrickGradeDeliveryState(Env.play.info.GetTrickNextGrade(trick));
        Env.play.ForceTrickGradeDelivering(deliveryRef);

        GUISounds.Instance.Play(GUISounds.Sounds.TrickLearned);

        Reinit();
        BuyPopup.Hide();
    }

    // ------------------------------------------------------------
    //checks if equipped tricks differ from given
    // ------------------------------------------------------------
    bool CheckEquippedChanges(Game.TrickRef[] tricks)
    {
        // Locked slots are skipped. Open slots are compared with the array by reference, and the
        // first difference returns true.
        if( ! Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot1) && Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot1) != tricks[0] )
            return true;

        if (!Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot2) && Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot2) != tricks[1])
            return true;

        if (!Env.play.info.IsTrickSlotLocked(Game.TrickSlot.Slot3) && Env.play.info.GetTrickAtSlot(Game.TrickSlot.Slot3) != tricks[2])
            return true;

        return false;
    }    
}
