using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu scene's screen manager, placed on the UI root beside UIManager. It finds its screens and
/// shared plates among the root's children, shows one screen at a time and moves back along each
/// screen's backward screen. The first screen shown is the one set by SetDefaultScreen (the home
/// screen unless set), or the entry point an exclusion overrides it with.
/// </summary>
public class GUIManager : MonoBehaviour
{
    public enum GUIScreenType
    {
        None,
        SafeHouse,
        Garage,
        Upgrades,
        RaceMap,
        BikeShop,
        SkillShop,
        SkillSelect,
        Customization,
        CustomizationCategory,
        Energy,
        MysteryBox,
        Settings,
        Profile,
        Storyline,
        Leaderboards,
        MatchMaking,
        PVPMain,
        PVPOpponent,
        PVPConsumables,
        PVPLeaderboards,
        PVPPrizes
    }

    static GUIManager _instance = null;
    public static GUIManager Instance { get { return _instance; } }

    /// <summary>
    /// Screen shown when the menu scene next starts; it is used up by that start.
    /// </summary>
    static GUIScreenType _defaultScreen = GUIScreenType.SafeHouse;

    public Background2D Background2D { get; private set; }
    public Background3D Background3D { get; private set; }
    public GUIMainTopPlate MainTopPlate { get; private set; }
    public CarParametersPlate ParametersPlate { get; private set; }
    public SkillParametersPlate SkillParametersPlate { get; private set; }
    public RaceTypePanelController RaceType { get; private set; }
    public RaceMapController RaceMap { get; private set; }
    public TricksPreview BikeTricksPreview { get; private set; }

    public GUIScreen SafeHouseScreen { get; private set; }
    public GUIScreen GarageScreen { get; private set; }
    public GUIScreen UpgradesScreen { get; private set; }
    public GUIScreen RaceMapScreen { get; private set; }
    public GUIScreen BikeShopScreen { get; private set; }
    public GUIScreen SkillShopScreen { get; private set; }
    public GUIScreen SkillSelectScreen { get; private set; }
    public GUIScreen CustomizationScreen { get; private set; }
    public GUIScreen CustomizationCategoryScreen { get; private set; }
    public GUIScreen EnergyScreen { get; private set; }
    public GUIScreen MysteryBoxScreen { get; private set; }
    public GUIScreen SettingsScreen { get; private set; }
    /// <summary>
    /// No class of its own; the scene gives it, if it has one.
    /// </summary>
    public GUIScreen ProfileScreen;
    public GUIScreen StorylineScreen { get; private set; }
    public GUIScreen LeaderboardsScreen { get; private set; }
    public GUIScreen MatchMakingScreen { get; private set; }
    public GUIScreen PVPMainScreen { get; private set; }
    public GUIScreen PVPOpponentScreen { get; private set; }
    public GUIScreen PVPConsumablesScreen { get; private set; }
    public GUIScreen PVPLeaderboardsScreen { get; private set; }
    public GUIScreen PVPPrizesScreen { get; private set; }

    public GUIScreen CurrentVisibleScreen { get; private set; }

    private readonly List<GUIScreen> _screens = new List<GUIScreen>();
    private Game.UI_TutorialGirlTooltip _shownTooltip;

    public static void SetDefaultScreen(GUIScreenType screenType)
    {
        _defaultScreen = screenType;
    }

    public static GUIScreenType ScreenToScrType(GUIScreen screen)
    {
        if (null == screen) return GUIScreenType.None;
        if (screen is SafeHouseScreen) return GUIScreenType.SafeHouse;
        if (screen is GarageScreen) return GUIScreenType.Garage;
        if (screen is UpgradesScreen) return GUIScreenType.Upgrades;
        if (screen is RaceMapScreen) return GUIScreenType.RaceMap;
        if (screen is BikeShopScreen) return GUIScreenType.BikeShop;
        if (screen is SkillShopScreen) return GUIScreenType.SkillShop;
        if (screen is SkillSelectScreen) return GUIScreenType.SkillSelect;
        if (screen is CustomizationScreen) return GUIScreenType.Customization;
        if (screen is CustomizationCategoryScreen) return GUIScreenType.CustomizationCategory;
        if (screen is EnergyScreen) return GUIScreenType.Energy;
        if (screen is MysteryBoxScreen) return GUIScreenType.MysteryBox;
        if (screen is SettingsScreen) return GUIScreenType.Settings;
        if (screen is StorylineScreen) return GUIScreenType.Storyline;
        if (screen is LeaderboardsScreen) return GUIScreenType.Leaderboards;
        if (screen is MatchMakingScreen) return GUIScreenType.MatchMaking;
        if (screen is PVPMainScreen) return GUIScreenType.PVPMain;
        if (screen is PVPOpponentScreen) return GUIScreenType.PVPOpponent;
        if (screen is PVPConsumablesScreen) return GUIScreenType.PVPConsumables;
        if (screen is PVPLeaderboardsScreen) return GUIScreenType.PVPLeaderboards;
        if (screen is PVPMyPrizesScreen) return GUIScreenType.PVPPrizes;
        if (null != _instance && screen == _instance.ProfileScreen) return GUIScreenType.Profile;
        return GUIScreenType.None;
    }

    public GUIScreen GetScreen(GUIScreenType screenType)
    {
        switch (screenType)
        {
            case GUIScreenType.SafeHouse: return SafeHouseScreen;
            case GUIScreenType.Garage: return GarageScreen;
            case GUIScreenType.Upgrades: return UpgradesScreen;
            case GUIScreenType.RaceMap: return RaceMapScreen;
            case GUIScreenType.BikeShop: return BikeShopScreen;
            case GUIScreenType.SkillShop: return SkillShopScreen;
            case GUIScreenType.SkillSelect: return SkillSelectScreen;
            case GUIScreenType.Customization: return CustomizationScreen;
            case GUIScreenType.CustomizationCategory: return CustomizationCategoryScreen;
            case GUIScreenType.Energy: return EnergyScreen;
            case GUIScreenType.MysteryBox: return MysteryBoxScreen;
            case GUIScreenType.Settings: return SettingsScreen;
            case GUIScreenType.Profile: return ProfileScreen;
            case GUIScreenType.Storyline: return StorylineScreen;
            case GUIScreenType.Leaderboards: return LeaderboardsScreen;
            case GUIScreenType.MatchMaking: return MatchMakingScreen;
            case GUIScreenType.PVPMain: return PVPMainScreen;
            case GUIScreenType.PVPOpponent: return PVPOpponentScreen;
            case GUIScreenType.PVPConsumables: return PVPConsumablesScreen;
            case GUIScreenType.PVPLeaderboards: return PVPLeaderboardsScreen;
            case GUIScreenType.PVPPrizes: return PVPPrizesScreen;
        }
        return null;
    }

    /// <summary>
    /// The screen that stands for a flow screen of the game's rules (exclusions name screens so).
    /// </summary>
    public GUIScreen GetScreen(Game.UIScreen uiScreen)
    {
        switch (uiScreen)
        {
            case Game.UIScreen.MAIN_SCREEN: return SafeHouseScreen;
            case Game.UIScreen.GARAGE: return GarageScreen;
            case Game.UIScreen.UPGRADES: return UpgradesScreen;
            case Game.UIScreen.GLOBAL_MAP: return RaceMapScreen;
            case Game.UIScreen.LOCAL_MAP: return RaceMapScreen;
            case Game.UIScreen.TRICKS: return SkillShopScreen;
            case Game.UIScreen.STORE_SCROLLER: return BikeShopScreen;
        }
        return null;
    }

    /// <summary>
    /// Called from UIManager's Awake: finds the screens and plates under the UI root, then lets the
    /// screens wake, all of them known by then.
    /// </summary>
    public void AfterUIManagerAwake()
    {
        _instance = this;

        Background2D = Find<Background2D>();
        Background3D = Find<Background3D>();
        MainTopPlate = Find<GUIMainTopPlate>();
        ParametersPlate = Find<CarParametersPlate>();
        SkillParametersPlate = Find<SkillParametersPlate>();
        RaceType = Find<RaceTypePanelController>();
        RaceMap = Find<RaceMapController>();
        BikeTricksPreview = Find<TricksPreview>();

        _screens.Clear();
        foreach (GUIScreen screen in gameObject.GetComponentsInChildren<GUIScreen>(true))
            Register(screen);
        if (null != ProfileScreen && !_screens.Contains(ProfileScreen))
            _screens.Add(ProfileScreen);

        foreach (GUIScreen screen in _screens)
            screen.Init();
    }

    void Start()
    {
        GUIScreen first = GetScreen(_defaultScreen);
        _defaultScreen = GUIScreenType.SafeHouse;

        if (Env.play != null && Env.play.exclusions.Has<Game.UI_OverrideUIEntryPoint>())
        {
            GUIScreen entry = GetScreen(Env.play.exclusions.Get<Game.UI_OverrideUIEntryPoint>().entryPoint);
            if (null != entry)
                first = entry;
        }

        if (null == first)
            first = SafeHouseScreen;
        if (null != first)
            first.Show();

        // The menus are up: the launch placement is asked (once after the start), and back from a
        // race, the placements and the rate-me that its end wanted.
        Env.playhaven.Handle_GameLaunchPlacement();
        Env.playhaven.FlushQueue();
        RateMeContent.TryToShowAfterGameplay();
    }

    /// <summary>
    /// The menu polls the pending notifications, which show as pop-ups, and the tutorial's tooltips.
    /// </summary>
    void Update()
    {
        UIManager.NotificationManager.CheckNewMessages();
        ShowTooltip();
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// Where back leads from the visible screen, or null when there is no way back.
    /// </summary>
    public GUIScreen GetCurrentBackwardScreen()
    {
        return null == CurrentVisibleScreen ? null : CurrentVisibleScreen.GetBackwardScreen();
    }

    public void GoToBackwardScreen()
    {
        GUIScreen backward = GetCurrentBackwardScreen();
        if (null != backward)
            ShowScreen(backward, true);
    }

    /// <summary>
    /// Hides the visible screen and shows the given one; a backward move keeps the record of where
    /// the target was opened from.
    /// </summary>
    public void ShowScreen(GUIScreen screen, bool backward)
    {
        if (null == screen || screen == CurrentVisibleScreen)
            return;
        GUIScreen previous = CurrentVisibleScreen;
        if (null != previous)
            previous.Hide();
        CurrentVisibleScreen = screen;
        screen.ShowFrom(previous, backward);
        ShowTooltip();
    }

    /// <summary>
    /// The tutorial girl's pending tooltip for the visible screen shows over it (once) until closed,
    /// which marks it done.
    /// </summary>
    private void ShowTooltip()
    {
        Game.UI_TutorialGirlTooltip tooltip = null == Env.play ? null : Env.play.exclusions.Get<Game.UI_TutorialGirlTooltip>();
        if (null == tooltip || tooltip == _shownTooltip || null == CurrentVisibleScreen || GetScreen(tooltip.screen) != CurrentVisibleScreen)
            return;
        _shownTooltip = tooltip;
        UIMessages.CreateTutorialGirlMessage(tooltip, tooltip.textLocalized, tooltip.onClosed);
    }

    private void Register(GUIScreen screen)
    {
        _screens.Add(screen);
        if (screen is SafeHouseScreen) SafeHouseScreen = screen;
        else if (screen is GarageScreen) GarageScreen = screen;
        else if (screen is UpgradesScreen) UpgradesScreen = screen;
        else if (screen is RaceMapScreen) RaceMapScreen = screen;
        else if (screen is BikeShopScreen) BikeShopScreen = screen;
        else if (screen is SkillShopScreen) SkillShopScreen = screen;
        else if (screen is SkillSelectScreen) SkillSelectScreen = screen;
        else if (screen is CustomizationScreen) CustomizationScreen = screen;
        else if (screen is CustomizationCategoryScreen) CustomizationCategoryScreen = screen;
        else if (screen is EnergyScreen) EnergyScreen = screen;
        else if (screen is MysteryBoxScreen) MysteryBoxScreen = screen;
        else if (screen is SettingsScreen) SettingsScreen = screen;
        else if (screen is StorylineScreen) StorylineScreen = screen;
        else if (screen is LeaderboardsScreen) LeaderboardsScreen = screen;
        else if (screen is MatchMakingScreen) MatchMakingScreen = screen;
        else if (screen is PVPMainScreen) PVPMainScreen = screen;
        else if (screen is PVPOpponentScreen) PVPOpponentScreen = screen;
        else if (screen is PVPConsumablesScreen) PVPConsumablesScreen = screen;
        else if (screen is PVPLeaderboardsScreen) PVPLeaderboardsScreen = screen;
        else if (screen is PVPMyPrizesScreen) PVPPrizesScreen = screen;
    }

    /// <summary>
    /// The first one under the UI root, hidden ones included; else anywhere in the scene.
    /// </summary>
    private T Find<T>() where T : Component
    {
        T[] found = gameObject.GetComponentsInChildren<T>(true);
        if (found.Length > 0)
            return found[0];
        return FindObjectOfType<T>();
    }
}
