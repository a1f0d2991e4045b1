/*
 * The hub screen that has no default back target. OnAwake wires each button that is present to a
 * handler that opens the profile, PVP leaderboards, achievements, settings, the next screen or
 * more games. The first show slides both panels in only when arriving from the Boot level. Every
 * show sets the backgrounds, loads the player's bike model and queries owned purchases. After each
 * update the leaderboards lock and the reward point queries are refreshed.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Plugins.AAds;

public class SafeHouseScreen : GUIScreen
{
	public ButtonHelper ButtonProfile;
	public ButtonHelper ButtonLeaderboards;
	public ButtonHelper ButtonAchievements;
	public ButtonHelper ButtonOptions;
	public ButtonHelper ButtonNext;	
	public ButtonHelper MoreGames;
	public PanelMover Panel1Mover;
	public PanelMover Panel2Mover;

	protected override void OnAwake()
	{
		DefBackwardScreen = null;

		if(null != ButtonProfile) {
			ButtonProfile.AddOnClickDelegate(OnButtonProfileClick);
		}
		
		if(null != ButtonLeaderboards) {
			ButtonLeaderboards.AddOnClickDelegate(OnButtonLeaderboardsClick);
		}
		
		if(null != ButtonAchievements) {
			ButtonAchievements.AddOnClickDelegate(OnButtonAchievementsClick);
		}
	
		if(null != ButtonOptions) {
			ButtonOptions.AddOnClickDelegate(OnButtonOptionsClick);
		}

		if(null != ButtonNext)
		{
			ButtonNext.AddOnClickDelegate(OnButtonNextClick);
		}

		if(null != MoreGames)
			MoreGames.AddOnClickDelegate(OnMoreGamesClick);
	}
		
	protected override void BeforeFirstShow() {
		// Coming from Boot, the panels snap to their second position and then move back to default
		// with 0.4 passed. Otherwise they are placed at default with 0.
		if(Loading.GetLoadingFromLevelName() == "Boot")
		{
			Panel1Mover.enabled = true;
			Panel1Mover.MoveToSecondPosition(0.0f);
			Panel1Mover.MoveToDefaultPosition(0.4f);

			Panel2Mover.enabled = true;
			Panel2Mover.MoveToSecondPosition(0.0f);
			Panel2Mover.MoveToDefaultPosition(0.4f);
		}
		else
		{
			Panel1Mover.enabled = true;
			Panel1Mover.MoveToDefaultPosition(0.0f);
			Panel2Mover.enabled = true;
			Panel2Mover.MoveToDefaultPosition(0.0f);
		}
	}

	protected override void OnShow()
	{
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.SafeHouse);
		UIManager.GUIManager.Background3D.LoadPlayerBikeModel();
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
		
		Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.QueryOwnedItems();
	}

	protected override void OnHide()
	{
	}

	private void OnButtonProfileClick()
	{
		GUIManager.Instance.ProfileScreen.Show();	
	}

	private void OnButtonLeaderboardsClick()
	{
		// When throttled, only a message is shown. Otherwise both PVP screens are told to return
		// here.
		if(Env.play.info.IsPVPLockedByThrottle())
		{
			UIMessages.CreatePVPIsTemporaryLockedMessage();
			return;
		}

		GUIManager.Instance.PVPLeaderboardsScreen.SetDefaultBackwardScreen(this);
		GUIManager.Instance.PVPPrizesScreen.SetDefaultBackwardScreen(this);

		GUIManager.Instance.PVPLeaderboardsScreen.Show();			
	}

	private void OnButtonAchievementsClick()
	{
		// Without authentication, a message box is shown with its close button disabled and a
		// single OK button that closes it.
		if(!Env.gameCenter.isAuthenticated)
		{
			string text = Strings.GetParticularString("Leaderboards window", "Please login to Game Center to access Achievements");
			var msgBox = MessageBox.Create(text, string.Empty, 950f, 480f, true);
			msgBox.CloseButtonEnable = false;
			msgBox.SetButtons(Zenmetor.Localization.Strings.GetParticularString("Just OK", "OK"), 
				() => {
					msgBox.Close();	
				});

			UIMessages.AddMessageBoxOnTopOfStack(msgBox);
			return;
		}

		Env.gameCenter.ShowAchievements();
	}

	private void OnButtonOptionsClick()
	{
		GUIManager.Instance.SettingsScreen.Show();	
	}

	private void OnButtonNextClick()
		{
		// The garage screen is the default. The exclusions object returns the screen that is
		// actually shown.
		var screen = Env.play.exclusions.GetNextScreenThroughOverrided(Game.UIScreen.MAIN_SCREEN, GUIManager.Instance.GarageScreen);
		screen.Show();
		}
	
	private void OnMoreGamesClick()
	{
		Env.playhaven.Handle_MoreGamesClick();
	}

	protected override void OnAfterUpdate() 
	{
		(ButtonLeaderboards as UIBottomButton).Locked = Env.play.info.IsPVPLockedByRules();
		SponsorPay.QueryRewards();
		Zenmetor.Plugins.AAds.Tapjoy.GetPoints();
	}
}
