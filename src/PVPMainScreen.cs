/*
 * Drives the PVP hub screen: on show it sets the plaid background, fills the win-streak and
 * rank-point bonus labels, and starts the weekly leaderboard countdown, re-arming both timers
 * through their finish actions. Mode buttons set the race mode on the shared opponent screen and
 * open it, or go through an energy refill when PVP energy is zero. The random-race button honours
 * a forced-mode exclusion, else picks a mode at random, limited to Motocross or StepUp when too
 * few tricks are equipped. Guest-named players get a rename dialog first, and the PVP tutorial
 * handler runs only once no such dialog is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Zenmetor.Localization;

[AnalysisExclude]
public class PVPMainScreen : GUIScreen
{
	public ButtonHelper ButtonMMMotocross;
	public ButtonHelper ButtonMMSpeedAndStyle;
	public ButtonHelper ButtonMMStepUp;
	public ButtonHelper ButtonMMFreeStyle;
	public ButtonHelper ButtonMMRandomRace;
	
	
	public ButtonHelper ButtonPVPRules;
	public ButtonHelper ButtonPVPStandings;
	public ButtonHelper ButtonPrizes;
	public ButtonHelper ButtonMechanic;

	
	public ButtonHelper CurrentWinStreakButtonHelp;
	public UILabel CurrentWinStreakDescriptionLabel;
    public UILabel CurrentWinStreakLabel;
	public UILabel NextWinStreakTierMainPrizeLabel;
	public UISprite NextWinStreakTierMainPrizeIcon;
	public SelfCountdownLabel RankPointBonusDescriptionLabel;
	public UILabel RankPointBonusLabel;
	
	public SelfCountdownLabel LeaderboardsTimerLabel;
	
	private MessageBox _changeNickDialog;
	
	protected override void OnAwake()
	{
		// Back navigation from this screen goes to the race map screen.
		DefBackwardScreen = GUIManager.Instance.RaceMapScreen;
		ButtonMMMotocross.SetOnClickDelegate(OnButtonMMMotocrossClick);
		ButtonMMSpeedAndStyle.SetOnClickDelegate(OnButtonMMSpeedAndStyleClick);
		ButtonMMStepUp.SetOnClickDelegate(OnButtonMMStepUpClick);
		ButtonMMFreeStyle.SetOnClickDelegate(OnButtonMMFreeStyleClick);
		ButtonMMRandomRace.SetOnClickDelegate(OnButtonMMRandomRaceClick);		
		
		ButtonPVPRules.SetOnClickDelegate(OnButtonPVPRulesClick);
		ButtonPVPStandings.SetOnClickDelegate(OnButtonPVPStandingsClick);
		ButtonPrizes.SetOnClickDelegate(OnButtonPrizesClick);
		ButtonMechanic.SetOnClickDelegate(OnButtonMechanicClick);
		
		CurrentWinStreakButtonHelp.SetOnClickDelegate(OnCurrentWinStreakButtonHelpClick);
		
		ButtonPVPRules.SetFlowType(UIElement.PVP_ButtonPVPRules);
		ButtonPVPStandings.SetFlowType(UIElement.PVP_ButtonPVPStandings);
        ButtonPrizes.SetFlowType(UIElement.PVP_ButtonPrizes);
        ButtonMechanic.SetFlowType(UIElement.PVP_ButtonMechanic);
		ButtonMMRandomRace.SetFlowType(UIElement.PVP_ButtonGoRandomRace);
		
	}
	
    protected override void BeforeFirstShow()
	{
		if (ChangeNameContent.AlreadyConfirm) 
			return;

		string nick = Env.play.info.GetNickname();
		// Matches a missing nickname or one of six or more characters that begins with "Guest_";
		// && binds tighter than ||, so the Length>5 test keeps Substring(0,6) in range for short
		// names.
		if ( null == nick || nick.Length>5 &&
		     nick.Substring(0,6).Equals("Guest_") )
		{
			// Holding the dialog in _changeNickDialog makes OnShow defer the tutorial check; the
			// close delegate clears the field and runs the check then.
			_changeNickDialog = UIMessages.CreateChangeNameMessageBox();
			_changeNickDialog.AddOnCloseDelegate(OnChangeNickDialogClose);
		}
	}

	private void OnChangeNickDialogClose()
	{
		_changeNickDialog = null;
		CheckPVPTutorial();
		
	}
	
	private void CheckPVPTutorial()
	{
		UI_PvpMainScreenHandler handler = Env.play.GetExclusion<UI_PvpMainScreenHandler>();
		if( handler != null )
			handler.onShow();
	}
	
	protected override void OnShow()
	{
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
		
		RefreshRankPointBonus();
		UpdateLeaderboardsTimer();
		
		// While the rename dialog is still open, the tutorial waits for OnChangeNickDialogClose.
		if(null == _changeNickDialog)
		{
			CheckPVPTutorial();
		}
	}
	
	/// <summary>
	/// Rebuilds the win-streak text, the rank-point bonus countdown and percentage, and the next
	/// win-streak tier's main prize; it is also the countdown's finish action, so it runs again
	/// when the bonus timer ends.
	/// </summary>
	private void RefreshRankPointBonus()
	{
		string ss = Strings.GetParticularString("PVP main screen","Win [FF5500]{0}[FFFFFF] more races to receive a reward");
		
		// The number of wins still needed fills {0}; [FF5500] and [FFFFFF] are inline color tags
		// for the label.
		ss = string.Format( ss, Env.play.info.GetRankedPVPWinsToNextWinStreakTier() );
		
		CurrentWinStreakDescriptionLabel.text = ss;

		RankPointsBuff buff = Env.play.info.GetOngoingRankPointsBuff();
		// With no ongoing buff the countdown component is disabled, its UILabel shows static text,
		// and the bonus reads 0%.
		if( null == buff )
		{
			RankPointBonusDescriptionLabel.enabled = false;
			RankPointBonusDescriptionLabel.gameObject.GetComponent<UILabel>().text = Strings.GetParticularString("PVP main screen","Win a race to activate RP Bonus");
			RankPointBonusDescriptionLabel.gameObject.SetActive(true);
			
			RankPointBonusLabel.text = "0%";
		}
		else 
		{
			RankPointBonusDescriptionLabel.enabled = true;
			string format = Strings.GetParticularString("PVP main screen","Win a race within [FF5500]{0}[FFFFFF] to claim your RP Bonus");
			// Counts down to one second past the buff's end time and re-enters this method when
			// done, so the panel switches to the no-buff state after the buff expires.
			RankPointBonusDescriptionLabel.Show( buff.durableToBeFinished.AddSeconds(1), format );
			RankPointBonusDescriptionLabel.OnFinishAction = RefreshRankPointBonus;
			
			// bonusRatio is a fraction: 0.25 becomes "+25%" after rounding to the nearest integer.
			RankPointBonusLabel.text = "+"+Mathf.RoundToInt(buff.bonusRatio*100).ToString()+"%";
			
		}

		CurrentWinStreakLabel.text = Strings.GetParticularString("Main PVP screen","CURRENT WIN STREAK:")
											+" [00FF00]"+Env.play.info.GetRankedPVPWinStreaksCount();

		List<PackageItemRef> content = Env.play.info.GetPrizeContent(Env.play.info.GetRankedPVPNextWinStreakTier().prize);
		// The first entry of the tier's prize content is taken as the main prize, so that list
		// must hold at least one entry.
		ItemRef mainPrize = content[0].item;

		NextWinStreakTierMainPrizeIcon.spriteName = mainPrize.icon;
		UIAtlas.Sprite sprite = NextWinStreakTierMainPrizeIcon.GetAtlasSprite();
        // Width is rescaled from the current height to keep the sprite's aspect ratio: a height
        // scale of 40 on a 128x64 sprite gives an x scale of 80.
        float scaleX = NextWinStreakTierMainPrizeIcon.transform.localScale.y * sprite.outer.width / sprite.outer.height;
		NextWinStreakTierMainPrizeIcon.transform.localScale =
            new Vector3(scaleX,
			            NextWinStreakTierMainPrizeIcon.transform.localScale.y,
			            NextWinStreakTierMainPrizeIcon.transform.localScale.z);
		
        NextWinStreakTierMainPrizeLabel.text =  mainPrize.name;
	}
	
	protected override void OnHide()
	{
	}
	
	public void OnButtonPVPRulesClick ()
	{
		MemoContent.Show(Strings.GetParticularString("PVPRules", "PVPRulesText"),
                          Strings.GetParticularString("PVPRules", "PVPRulesCaption"),
                			Strings.GetParticularString("Text on OK buttons", "Ok"),
                       null
            		);
	}
	
	public void OnButtonPVPStandingsClick ()
	{
		GUIManager.Instance.PVPLeaderboardsScreen.Show();
		// Both the leaderboards and the prizes screen get this screen as their back target, so
		// moving between the two still returns here.
		GUIManager.Instance.PVPLeaderboardsScreen.SetDefaultBackwardScreen( this );
		GUIManager.Instance.PVPPrizesScreen.SetDefaultBackwardScreen( this );
	}
	
	public void OnButtonPrizesClick ()
	{
		GUIManager.Instance.PVPPrizesScreen.Show();
		GUIManager.Instance.PVPLeaderboardsScreen.SetDefaultBackwardScreen( this );
		GUIManager.Instance.PVPPrizesScreen.SetDefaultBackwardScreen( this );
	}
	
	public void OnButtonMechanicClick ()
	{
		GUIManager.Instance.PVPConsumablesScreen.Show();
	}

    private bool CheckEnoughEnergy()
	{
		// With zero PVP energy the refill flow opens instead and its callback shows the opponent
		// screen; false tells the caller not to show it too.
		if(Env.play.info.GetResources().pvpEnergy == 0)
		{
			EnergyScreen.RefillEnergy( true, 1, ()=>{ GUIManager.Instance.PVPOpponentScreen.Show(); } );
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Each mode handler sets the mode and the re-find flag on the opponent screen before the
	/// energy check, so the refill callback opens that screen already set for the chosen mode.
	/// </summary>
	public void OnButtonMMMotocrossClick ()
	{
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).RaceMode = RaceMode.Motocross;
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).NeedRefindOpponent = true;
		if (!CheckEnoughEnergy())
			return;
		GUIManager.Instance.PVPOpponentScreen.Show();
	}
	
	public void OnButtonMMSpeedAndStyleClick ()
	{
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).RaceMode = RaceMode.SpeedAndStyle;
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).NeedRefindOpponent = true;
		if (!CheckEnoughEnergy())
			return;
		GUIManager.Instance.PVPOpponentScreen.Show();
	}
	
	public void OnButtonMMStepUpClick ()
	{
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).RaceMode = RaceMode.StepUp;
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).NeedRefindOpponent = true;
		if (!CheckEnoughEnergy())
			return;
		GUIManager.Instance.PVPOpponentScreen.Show();
	}
	
	public void OnButtonMMFreeStyleClick ()
	{
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).RaceMode = RaceMode.Freestyle;
		(GUIManager.Instance.PVPOpponentScreen as PVPOpponentScreen).NeedRefindOpponent = true;
		if (!CheckEnoughEnergy())
			return;		
		
		GUIManager.Instance.PVPOpponentScreen.Show();
	}

	
	/// <summary>
	/// A positive required-trick count opens the equip-trick message, whose first action opens the
	/// skill shop and whose second does nothing, and returns false.
	/// </summary>
	private bool CheckTrickRequirement()
	{
		int trickReqCount = GetRequiredPVPTricksCount();
		if( trickReqCount > 0 )
		{
			UIMessages.CreateEquipTrickMessage
			(
				trickReqCount,
				()=> { GUIManager.Instance.SkillShopScreen.Show(); },
				()=> { }
			);
			return false;
		}
		return true;
	}
	
	private bool CheckValidTricksEquipped()
	{
		VehicleRef vehicleRef = Env.play.info.GetSelectedVehicle().vehicle;
		int trickCount = Env.play.info.GetEquippedTricks().Count;
		// Required tricks equal the bike tier capped at 3: a tier 5 bike needs three equipped
		// tricks and a tier 1 bike needs one.
		int validTrickCount = Mathf.Min(vehicleRef.tier, 3);
		return trickCount >= validTrickCount;
	}
	
	
	private void OnButtonMMRandomRaceClick()
	{
		Race_ForcePvpGamemode MinigameRestriction = Env.play.GetExclusion<Race_ForcePvpGamemode>();
		if( null != MinigameRestriction )
		{
			// A forced-mode exclusion picks the handler directly; a mode not listed here falls
			// through to the random choice below.
			switch( MinigameRestriction.mode )
			{
			case RaceMode.Freestyle:
				OnButtonMMFreeStyleClick();
				return;
			case RaceMode.Motocross:
				OnButtonMMMotocrossClick();
				return;
			case RaceMode.SpeedAndStyle:
				OnButtonMMSpeedAndStyleClick();
				return;
			case RaceMode.StepUp:
				OnButtonMMStepUpClick();
				return;
			}
		}		
		
		bool TrickValid = CheckValidTricksEquipped();

		if( TrickValid )
		{
			// Range(0,15) yields 0 to 14, so modulo 4 gives cases 0 to 2 four times each and case
			// 3 three times: Freestyle has 3 in 15 odds and each other mode 4 in 15.
			switch (UnityEngine.Random.Range(0,15)%4)
			{
			case 0:
				OnButtonMMMotocrossClick();
				break;
			case 1:
				OnButtonMMSpeedAndStyleClick();
				break;
			case 2:
				OnButtonMMStepUpClick();
				break;
			case 3:
				OnButtonMMFreeStyleClick();
				break;
			}
		}
		else
		{
			// Without enough equipped tricks only Motocross (cases 0 and 1, 8 in 15) or StepUp
			// (cases 2 and 3, 7 in 15) can be picked.
			switch (UnityEngine.Random.Range(0,15)%4)
			{
				case 0:
				case 1:
					OnButtonMMMotocrossClick();
					break;
				case 2:
				case 3:
					OnButtonMMStepUpClick();
					break;
			}
		}
	}	
	
	private int GetRequiredPVPTricksCount()
	{
		VehicleRef vehicleRef = Env.play.info.GetSelectedVehicle().vehicle;
		// The tier is clamped to 1..3 and filled trick slots are counted; if fewer slots are
		// filled, the whole clamped tier is returned, else 0. Example: a tier 2 bike with one
		// trick gives 2.
		int selected = Mathf.Clamp(vehicleRef.tier, 1, 3);
		int equipped = 0;
		if( null != Env.play.info.GetTrickAtSlot(TrickSlot.Slot1) ) equipped++;
		if( null != Env.play.info.GetTrickAtSlot(TrickSlot.Slot2) ) equipped++;
		if( null != Env.play.info.GetTrickAtSlot(TrickSlot.Slot3) ) equipped++;
		
		return ( equipped < selected ) ? (selected) : (0);
	}

	
	private void UpdateLeaderboardsTimer()
	{
		// Requests a leaderboard refresh; the countdown itself is set in the callback.
		Env.leaderboards.RefreshLeaderboards(OnLeaderboardsRefreshed);
	}
	
	private void OnLeaderboardsRefreshed()
	{
		LeaderboardInfo leaderboardInfo = Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week);
		TimeSpan span = Env.leaderboards.GetTimeToLeaderboardComplete(leaderboardInfo);
		// Counts down to now plus one second plus the time left on the weekly board, shown in
		// white.
		LeaderboardsTimerLabel.Show(Env.playTime.UtcNow.AddSeconds(1)+span, "[FFFFFF]{0}[FFFFFF]");
		// Only a positive remaining span re-arms the refresh, so a board with no time left does
		// not start another refresh each time the countdown finishes.
		if(span.TotalMilliseconds>0)
			LeaderboardsTimerLabel.OnFinishAction = UpdateLeaderboardsTimer;

	}

    private void OnCurrentWinStreakButtonHelpClick ()
	{
		MemoContent.Show( Strings.GetParticularString("PVPWinStreakHelp","PVPWinStreakHelpText"),
			             Strings.GetParticularString("PVPWinStreakHelp","PVPWinStreakHelpCaption"),
			             Strings.GetParticularString("Text on OK buttons", "Ok"),
			             null
		);
	}
	
	
}
