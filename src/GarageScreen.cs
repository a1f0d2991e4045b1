/*
 * Garage hub screen that sends the player to the bike shop, upgrades, customization, skills or the
 * next screen, and drives the 3D garage backdrop. OnAwake wires the five buttons. OnShow sets the
 * backgrounds, loads the player's bike and makes clicks on the 3D background toggle the top
 * plate's preview mode. It may also show one upgrade recommendation after an event. Each update
 * reads the preview-mode step to slide the bottom buttons, block input and hide the offer plates;
 * OnHide replaces the background click handler with an empty one and puts the top plate back in
 * normal mode.
 */
using UnityEngine;

public class GarageScreen : GUIScreen
{
    public ButtonHelper buttonShop;
    public ButtonHelper buttonUpgrades;
    public ButtonHelper buttonCustomize;
    public ButtonHelper buttonTricks;
    public ButtonHelper buttonNext;

    public OffersPlatesController offersPlatesController;

    public GameObject BlockCollider;
    public Transform BottomButtonsTransform;

    protected override void OnAwake()
    {
        // Going back from the garage leads to the safe house screen.
        DefBackwardScreen = UIManager.GUIManager.SafeHouseScreen;

        this.buttonShop.AddOnClickDelegate(OnButtonShopClick);
        this.buttonUpgrades.AddOnClickDelegate(OnButtonUpgradesClick);
        this.buttonCustomize.AddOnClickDelegate(OnButtonCustomizeClick);
        this.buttonTricks.AddOnClickDelegate(OnButtonTricksClick);
        this.buttonNext.AddOnClickDelegate(OnButtonNextClick);

        this.buttonShop.SetFlowType(Game.UIElement.GARAGE_BIKES_BTN);
        this.buttonUpgrades.SetFlowType(Game.UIElement.GARAGE_UPGRADES_BTN);
        this.buttonCustomize.SetFlowType(Game.UIElement.GARAGE_CUSTOM_BTN);
        this.buttonTricks.SetFlowType(Game.UIElement.GARAGE_SKILLS_BTN);
        this.buttonNext.SetFlowType(Game.UIElement.GARAGE_NEXT_BTN);
    }

    protected override void BeforeFirstShow()
    {
    }

    protected override void OnShow()
    {
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Shadow);

        Update3DBikeModel();

        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);
        UIManager.GUIManager.Background3D.SetFreeMode(false);
        UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.Garage);
        // OnHide swaps this handler for an empty lambda, so clicks on the background from other
        // screens do not toggle the garage preview.
        UIManager.GUIManager.Background3D.OnBackgroundClick = SwitchToPreviewMode;

        CheckForRecommendedUpgrade();
        UIUserOffers.CheckOffers();
    }

    public void Update3DBikeModel()
    {
        UIManager.GUIManager.Background3D.LoadPlayerBikeModel();
    }

    protected override void OnHide()
    {
        UIManager.GUIManager.Background3D.OnBackgroundClick = () => { };
        UIManager.GUIManager.MainTopPlate.SwitchToNormalMode();
    }

    private void OnButtonShopClick()
    {
        GUIManager.Instance.BikeShopScreen.Show();
    }
    private void OnButtonUpgradesClick()
    {
        GUIManager.Instance.UpgradesScreen.Show();
    }
    private void OnButtonCustomizeClick()
    {
        GUIManager.Instance.CustomizationScreen.Show();
        Env.playhaven.Handle_CustomizationStore_Launch();
    }
    private void OnButtonTricksClick()
    {
        GUIManager.Instance.SkillShopScreen.Show();
    }
    private void OnButtonNextClick()
    {
        // The exclusions object picks which screen to show for GARAGE, given the race map screen,
        // and that result is shown.
        Env.play.exclusions.GetNextScreenThroughOverrided(Game.UIScreen.GARAGE, GUIManager.Instance.RaceMapScreen).Show();
    }

    /// <summary>
    /// Nothing in this class resets the flag, so one instance shows the recommendation check at
    /// most once.
    /// </summary>
    private bool alreadyChecked;
    private void CheckForRecommendedUpgrade()
    {
        if (Env.play.currentEvent == null)
            return;
        // Only need to check after an event ends
        if (Env.play.currentEventSummary.winLose == Game.WinLose.Current)
            return;
        // Only check once after returning from an event
        if (alreadyChecked)
            return;
        // The flag is set before the lookup, so a null recommendation still uses up the single
        // check.
        alreadyChecked = true;
        Game.UpgradeRecommendation ur = Env.play.info.CheckUpgradeRecommendation();
        if (ur == null)
            return;
        string strOk = Zenmetor.Localization.Strings.GetParticularString("RecommendedUpgradeAnswer", "OK");
        string strYes = Zenmetor.Localization.Strings.GetParticularString("RecommendedUpgradeAnswer", "YES");
        string strNo = Zenmetor.Localization.Strings.GetParticularString("RecommendedUpgradeAnswer", "NO");

        // Assume the player wants to search for an upgrade.
        // Send them to the upgrade screen and filter for the relevant part
        switch (ur.scenario)
        {
            // Only the Reminder scenario shows anything; any other scenario leaves the screen as
            // it is.
            case Game.UpgradeRecommendation.Scenario.Reminder:
                // The OK callback sets the upgrades screen's filter to the recommended part before
                // showing it, so the screen opens on that part.
                UIMessages.CreateTutorialGirlMessage(ur.recommendationMessage, strOk,
                    () =>
                    {
                        (GUIManager.Instance.UpgradesScreen as UpgradesScreen).SetUpgradeTypeForShow(ur.recommendedPart);
                        GUIManager.Instance.UpgradesScreen.Show();
                    }, string.Empty);
                break;
        }
    }

    protected override void OnAfterUpdate()
    {
        UpdateForPeview();
    }

    private void SwitchToPreviewMode()
    {
        UIManager.GUIManager.MainTopPlate.SwitchMode();
    }

    private float? _oldStep;

    private void UpdateForPeview()
    {
        var step = UIManager.GUIManager.MainTopPlate.GetPreviewModeStep();

        // Frames where the step has not changed do no layout work.
        if (_oldStep.HasValue && Mathf.Approximately(_oldStep.Value, step))
            return;

        _oldStep = step;

        // With step 0.5, input is blocked, the buttons move to y -200 and the offer plates are
        // hidden. With step 0, nothing is blocked, the buttons sit at y 0 and the offers show.
        // Between 0.01 and 0.02, input is blocked but the offers are still visible.
        BlockCollider.SetActive(0.01f <= step);

        BottomButtonsTransform.localPosition = new Vector3(0.0f, -400.0f * step, 100.0f);

        offersPlatesController.gameObject.SetActive(step < 0.02f);
    }
}
