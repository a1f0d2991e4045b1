/*
 * Hosts five plates (boost bike, boost trick, inventory, inventory shop and mystery boxes) plus a
 * bottom bar of four buttons. SwitchPanels does all switching: it hides every plate, then
 * initializes the plate for the chosen state with the shared ItemCardPrefab and highlights the
 * matching button, or none for More. OnShow opens the panel requested through PanelOnShow, which
 * ShowOnTab sets, or BoostBike when none is requested, and then clears the request. The static
 * EquipBag is shared selection state; it is cleared on each bottom button click, on show and on
 * hide. Per-frame updates are passed on to the mystery boxes and inventory plates.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class PVPConsumablesScreen : GUIScreen {
    //-----------------
    #region screen's prefab components
    public PVPConsumablesBoostBikePlate BoostBikePlate;
    public PVPConsumablesBoostTrickPlate BoostTrickPlate;
    public PVPConsumablesInventoryPlate InventoryPlate;
    public PVPConsumablesInventoryShopPlate InventoryShopPlate;
    public PVPConsumablesMysteryBoxesPlate MysteryBoxesPlate;

    public ButtonHelper ButtonReEquipTricks;
    public ButtonHelper ButtonHelp;

    // buttons in bottom line
    public UIBottomButton ButtonBoostBike;
    public UIBottomButton ButtonBoostTricks;
    public UIBottomButton ButtonInventory;
    public UIBottomButton ButtonGetMore;

    public GameObject MechanicImage;
    public GameObject ItemCardPrefab;
    #endregion
    //-----------------
    #region screen's programming
    #region enums
    // list of all states
    public enum States {
        None,
        BoostBike,
        BoostTricks,
        Inventory,
        Shop,
        More // just mystery boxes list
    } // end of states
    #endregion

    /// <summary>
    /// Starts as None, so the first non-forced SwitchPanels call to any real state still builds a
    /// plate.
    /// </summary>
    private States _currentState;

    #region bag
    // This class needed to pass as reference
    public class EquipBag {
        /// <summary>
        /// Clear puts the bag back to Empty with both item references null.
        /// </summary>
        public enum Type {
            Empty,
            BikeSocket1,
            BikeSocket2,
            Trick1Slot,
            Trick2Slot,
            Trick3Slot,
            vehicleSocketItemRef,
            trickSocketItemRef,
        };

        public Type type;
        public TrickSocketItemRef _trickSocketItemRef;
        public VehicleSocketItemRef _vehicleSocketItemRef;

        public EquipBag() {
            Clear();
        }

        public void Clear() {
            type = Type.Empty;
            _trickSocketItemRef = null;
            _vehicleSocketItemRef = null;
        }
    };
    /// <summary>
    /// One static instance is shared by every screen instance. The Bag setter drops any assignment,
    /// so callers can only change the contents of this instance.
    /// </summary>
    private static EquipBag _equipBag = new EquipBag();
    public static EquipBag Bag {
        get { return _equipBag; }
        set { }
    }
    #endregion

    //-----------------
    public States? PanelOnShow { get; set; }
    //-----------------
    // opens Inventory with given tab
    public static void ShowInventoryTab( PVPConsumablesInventoryPlate.InventoryTab inventoryTab ) {
        // Emulates a click on the matching tab of the inventory plate, found through the
        // GUIManager singleton. It does not switch the screen to the Inventory state itself, and
        // None matches no case, so nothing happens.
        switch (inventoryTab) {
        case PVPConsumablesInventoryPlate.InventoryTab.All:
            ((PVPConsumablesScreen) GUIManager.Instance.PVPConsumablesScreen).InventoryPlate.TabAll.EmulateClick();
            break;
        case PVPConsumablesInventoryPlate.InventoryTab.Bikes:
            ((PVPConsumablesScreen) GUIManager.Instance.PVPConsumablesScreen).InventoryPlate.TabBikes.EmulateClick();
            break;
        case PVPConsumablesInventoryPlate.InventoryTab.Boxes:
            ((PVPConsumablesScreen) GUIManager.Instance.PVPConsumablesScreen).InventoryPlate.TabBoxes.EmulateClick();
            break;
        case PVPConsumablesInventoryPlate.InventoryTab.Tricks:
            ((PVPConsumablesScreen) GUIManager.Instance.PVPConsumablesScreen).InventoryPlate.TabTricks.EmulateClick();
            break;
        }
    }

    //-----------------
    public static void ShowOnTab(States tab) {
        // Nothing happens unless UIManager.IsOnGUI() is true. The request is stored before Show so
        // that OnShow can read it.
        if (UIManager.IsOnGUI()) {
            ((PVPConsumablesScreen) UIManager.GUIManager.PVPConsumablesScreen).PanelOnShow = tab;
            UIManager.GUIManager.PVPConsumablesScreen.Show();
        }
    }

    //-----------------
    public static int GetAvailInventoryItemsCount() {
        List<ItemRef> list = Env.play.info.GetInventory();
        int count = 0;

        // An item is counted once for each of the three type checks it passes; all other item
        // types add nothing.
        for (int i = 0; i < list.Count; ++i ) {
            ItemRef item = list[i];
            if (item is TrickSocketItemRef) {
                ++count;
            }
            if (item is VehicleSocketItemRef) {
                ++count;
            }
            if (item is MysteryBoxRef) {
                ++count;
            }
        }
        return count;
    }
    //-----------------
    #region initial stuff
    protected override void OnAwake() {

        DefBackwardScreen = null;

        // hide all plates
        BoostBikePlate.Hide();
        BoostTrickPlate.Hide();
        InventoryPlate.Hide();
        MysteryBoxesPlate.Hide();

        // binds
        ButtonBoostBike.SetOnClickDelegate(
            delegate {
                // Each bottom button clears the bag and switches without forcing, so tapping the
                // button of the current panel keeps that plate as it is.
                Bag.Clear();
                SwitchPanels(States.BoostBike, false);
            } );
        ButtonBoostTricks.SetOnClickDelegate(
            delegate {
                Bag.Clear();
                SwitchPanels(States.BoostTricks, false);
            } );
        ButtonInventory.SetOnClickDelegate(
            delegate {
                Bag.Clear();
                SwitchPanels(States.Inventory, false);
            } );
        ButtonGetMore.SetOnClickDelegate(
            delegate {
                Bag.Clear();
                SwitchPanels(States.Shop, false);
            } );

        ButtonReEquipTricks.SetFlowType(Game.UIElement.PVP_RE_EQUIP_TRICKS_BTN);
        ButtonReEquipTricks.SetOnClickDelegate(
            delegate {
                GUIManager.Instance.SkillShopScreen.Show();
            } );


        ButtonHelp.SetOnClickDelegate( OnButtonHelpClick );

        // add flows
        ButtonBoostBike.SetFlowType(Game.UIElement.PVP_Consumables_ButtonBoostBike);
        ButtonBoostTricks.SetFlowType(Game.UIElement.PVP_Consumables_ButtonBoostTricks);
        ButtonInventory.SetFlowType(Game.UIElement.PVP_Consumables_ButtonInventory);
        ButtonGetMore.SetFlowType(Game.UIElement.PVP_Consumables_ButtonGetMore);
    }

    //-----------------
    void OnButtonHelpClick() {
        MemoContent.Show(
            Zenmetor.Localization.Strings.GetParticularString("PVPMechanicHelp", "PVPMechanicHelpText"),
            Zenmetor.Localization.Strings.GetParticularString("PVPMechanicHelp", "PVPMechanicHelpCaption"),
            Zenmetor.Localization.Strings.GetParticularString("Text on OK buttons", "Ok"),
            null);
    }

    //-----------------
    void LightButton(UIBottomButton but) {
        // Equals(null) is false for every button, so LightButton(null) deselects all four. A
        // selected button never auto-fades.
        ButtonBoostBike.Selected = ButtonBoostBike.Equals(but);
        ButtonBoostTricks.Selected = ButtonBoostTricks.Equals(but);
        ButtonInventory.Selected = ButtonInventory.Equals(but);
        ButtonGetMore.Selected = ButtonGetMore.Equals(but);

        ButtonBoostBike.AutoFadeOut = !ButtonBoostBike.Selected;
        ButtonBoostTricks.AutoFadeOut = !ButtonBoostTricks.Selected;
        ButtonInventory.AutoFadeOut = !ButtonInventory.Selected;
        ButtonGetMore.AutoFadeOut = !ButtonGetMore.Selected;
    }
    #endregion

    //-----------------
    protected override void OnShow() {
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
        UIManager.GUIManager.Background3D.SetBackgroundType(
            Background3D.BackType.None);

        // The bag is emptied before any plate is built.
        Bag.Clear();

        // if after creation was called show another panel, show it immediately
        SwitchPanels(PanelOnShow.HasValue ? PanelOnShow.Value : States.BoostBike, true);
        PanelOnShow = null;

        // flow event
        UI_PvpConsumablesScreenHandler handler = Env.play.GetExclusion<UI_PvpConsumablesScreenHandler>();
        // The handler is optional; when it is null, no show event is sent.
        if (handler != null) {
            handler.onShow();
        }
    }

    //-----------------
    //clear screen data
    protected override void OnHide() {
        BoostBikePlate.Hide();
        BoostTrickPlate.Hide();
        InventoryPlate.Hide();
        InventoryShopPlate.Hide();
        MysteryBoxesPlate.Hide();

        Bag.Clear();

        Resources.UnloadUnusedAssets();
    }

    //-----------------
    protected override void BeforeFirstShow() {
    }

    //-----------------
    // Show panel by given state. Update only if screen is not shown yet or forcedUpdate.
    public void SwitchPanels( States newState, bool forcedUpdate ) {
        // forcedUpdate skips the same-state check.
        if (!forcedUpdate && _currentState == newState) {
            return;
        }
        _currentState = newState;

        // re-equip tricks btn is shown only on boost tricks screen
        ButtonReEquipTricks.gameObject.SetActive( States.BoostTricks == _currentState );

        MechanicImage.SetActive(_currentState == States.BoostBike || States.BoostTricks == _currentState);

        // hide all plates
        BoostBikePlate.Hide();
        BoostTrickPlate.Hide();
        InventoryPlate.Hide();
        InventoryShopPlate.Hide();
        MysteryBoxesPlate.Hide();

        // show needed states
        switch (_currentState) {
        case States.BoostBike:
            BoostBikePlate.InitAndShow(ItemCardPrefab);
            LightButton(ButtonBoostBike);
            break;
        case States.BoostTricks:
            BoostTrickPlate.InitAndShow(ItemCardPrefab);
            LightButton(ButtonBoostTricks);
            break;
        case States.Inventory:
            InventoryPlate.InitAndShow(ItemCardPrefab);
            LightButton(ButtonInventory);
            break;
        case States.Shop:
            InventoryShopPlate.InitAndShow(ItemCardPrefab);
            LightButton(ButtonGetMore);
            break;
        case States.More:
            MysteryBoxesPlate.InitAndShow(ItemCardPrefab);
            LightButton(null);
            break;
        }
    }

    //-----------------
    protected override void OnAfterUpdate() {
        // Only these two plates get the per-frame update from this screen.
        MysteryBoxesPlate.OnAfterUpdate();
        InventoryPlate.OnAfterUpdate();
    }
    #endregion
}
