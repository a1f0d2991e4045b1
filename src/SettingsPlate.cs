/*
 * Drives the settings screen: three two-state switchers for music, sounds and notifications,
 * buttons that open links or memo dialogs, and four hidden corner buttons. Reinit copies the
 * current settings into the switchers. Update notices any switcher change, writes it back to the
 * sound manager or the notification settings, and saves. Clicks and saved changes pass through
 * TestAwaitingButton, which tracks a fixed hidden sequence and sets _canShowHiddenInfo when that
 * sequence is completed.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;

public class SettingsPlate : MonoBehaviour 
{
	public UIBoolSwitcher	MusicSwitcher;
	public UIBoolSwitcher	SoundSwitcher;
	public UIBoolSwitcher	NotificationsSwitcher;

    public ButtonHelper     ButtonAbout;
    public ButtonHelper     ButtonHelp;
    public ButtonHelper     ButtonCredits;
    public ButtonHelper     ButtonForum;
    public ButtonHelper     ButtonContactSupport;
    public ButtonHelper     ButtonPrivacy;
	public ButtonHelper     ButtonGetMoreGames;	

	public ButtonHelper     ButtonRestorePurchases;
	
	public ButtonHelper     HiddenButton_TopLeft;
	public ButtonHelper     HiddenButton_TopRight;
	public ButtonHelper     HiddenButton_BottomLeft;
	public ButtonHelper     HiddenButton_BottomRight;

	private UIBoolSwitcher.SwitcherState?   _oldMusicEnableState			= null;
	private UIBoolSwitcher.SwitcherState?   _oldSoundEnableState			= null;
	private UIBoolSwitcher.SwitcherState?   _oldNotificationsState			= null;

    private int     _currentAwaitingHiddenButton = 0;
    private bool    _canShowHiddenInfo = false;
    /// <summary>
    /// The order to press is: top-left, bottom-right, top-right, bottom-left, then About.
    /// _currentAwaitingHiddenButton indexes the next expected step.
    /// </summary>
    private HiddenButtonType[] _awaitingHiddenButtons = new HiddenButtonType[5] 
        { 
            HiddenButtonType.TopLeft, 
            HiddenButtonType.BottomRight, 
            HiddenButtonType.TopRight, 
            HiddenButtonType.BottomLeft,
            HiddenButtonType.About
        };
    private enum HiddenButtonType
    {
        Noset,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        About
    }

	
    void Awake()
	{
        ButtonPrivacy.SetOnClickDelegate(OnButtonPrivacyClick );
        ButtonContactSupport.SetOnClickDelegate(OnButtonContactSupportClick);
        ButtonForum.SetOnClickDelegate(OnButtonForumClick);
        ButtonAbout.SetOnClickDelegate(OnButtonAboutClick);
        ButtonHelp.SetOnClickDelegate(OnButtonHelpClick);
        ButtonCredits.SetOnClickDelegate(OnButtonCreditsClick);
        ButtonGetMoreGames.SetOnClickDelegate(OnButtonGetMoreGamesClick);
        
        HiddenButton_TopLeft.SetOnClickDelegate(ButtonTopLeftClick);
        HiddenButton_TopRight.SetOnClickDelegate( ButtonTopRightClick);
        HiddenButton_BottomLeft.SetOnClickDelegate(ButtonBottomLeftClick);
        HiddenButton_BottomRight.SetOnClickDelegate(ButtonBottomRightClick);

        // Noset never matches a sequence step, so this resets the sequence and clears
        // _canShowHiddenInfo.
        TestAwaitingButton(HiddenButtonType.Noset);
	    
        // When more-games is unsupported, both the button component and the GameObject named
        // "ButtonGetMoreGames" are destroyed at once.
        if (!Zenmetor.Plugins.AAds.Advertising.GetMoreGamesSupported)
        {
            DestroyImmediate(ButtonGetMoreGames);
            DestroyImmediate(GameObject.Find("ButtonGetMoreGames"));
        }
    }

    public void Reinit()
    {
		// A volume above 0.5 maps to the Right (on) position; Update writes back only 1 or 0.
		MusicSwitcher.SwitchImmediate( SRSoundManager.smInstance.VolumeMusic  > 0.5f ? UIBoolSwitcher.SwitcherState.Right : UIBoolSwitcher.SwitcherState.Left );
		SoundSwitcher.SwitchImmediate( SRSoundManager.smInstance.VolumeSounds > 0.5f ? UIBoolSwitcher.SwitcherState.Right : UIBoolSwitcher.SwitcherState.Left );
		NotificationsSwitcher.SwitchImmediate( Env.notifications.Enabled ? UIBoolSwitcher.SwitcherState.Right : UIBoolSwitcher.SwitcherState.Left );
    }

	void Update()
	{
		bool needSave = false;

		// The cached states start null, so the first Update applies all three switcher states,
		// logs the notification event and saves.
		if ( null == _oldMusicEnableState || _oldMusicEnableState.Value != MusicSwitcher.CurrentState )
		{
			_oldMusicEnableState     = MusicSwitcher.CurrentState;
			SRSoundManager.smInstance.VolumeMusic = MusicSwitcher.CurrentState == UIBoolSwitcher.SwitcherState.Right ? 1.0f : 0.0f;
			
			needSave = true;
		}

		if ( null == _oldSoundEnableState || _oldSoundEnableState.Value != SoundSwitcher.CurrentState )
		{
			_oldSoundEnableState     = SoundSwitcher.CurrentState;
			SRSoundManager.smInstance.VolumeSounds = SoundSwitcher.CurrentState == UIBoolSwitcher.SwitcherState.Right ? 1.0f : 0.0f;
			
			needSave = true;
		}
		
		if ( null == _oldNotificationsState || _oldNotificationsState.Value != NotificationsSwitcher.CurrentState )
		{
			_oldNotificationsState    = NotificationsSwitcher.CurrentState;
			Env.notifications.Enabled = NotificationsSwitcher.CurrentState == UIBoolSwitcher.SwitcherState.Right;
			ANotificationManager.SetEnabled( Env.notifications.Enabled );
			// Logs a stats event each time the notification switcher's state is applied.
			AStats.Kontagent.LogEvent("NOTIFICATION_SETTING_CHANGED", "DCP", null, null, null, null);
			needSave = true;
		}

		if ( needSave )
		{
		    // Any saved switcher change counts as a wrong step and restarts the hidden sequence.
		    TestAwaitingButton( HiddenButtonType.Noset );
		    
			Env.settings.Save();
		}
	}

    private void OnButtonForumClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
        Application.OpenURL( "http://forum.example/forumdisplay.php?136-Motocross-Meltdown" );
    }

    private void OnButtonContactSupportClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
        Application.OpenURL( "http://support.example/app/ask" );
    }
    
    private void OnButtonPrivacyClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
		Application.OpenURL("http://www.publisher.example/legal");
    }
    
    private void OnButtonAboutClick()
    {
        // About counts as the last step of the hidden sequence; the dialog opens either way.
        TestAwaitingButton( HiddenButtonType.About );
		String versionName = "Motocross Meltdown  v." + AJavaTools.GameInfo.GetVersionName();
        MemoContent.Show( string.Format( Strings.GetString("AboutTextAndroid"), versionName ) + "\n" + Env.ids.AndroidBuildInfoText,
            Strings.GetParticularString( "AboutMemoInSettings", "AboutCaption" ),
            Strings.GetParticularString("Text on OK buttons", "Ok") );
    }
    
    private void OnButtonHelpClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
        MemoContent.Show( Strings.GetParticularString( "HelpMemoInSettings", "HelpText"),
            Strings.GetParticularString( "HelpMemoInSettings", "HelpCaption" ),
            Strings.GetParticularString( "Text on OK buttons", "Ok" ) );
    }
    
    private void OnButtonCreditsClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
        MemoContent.Show( Strings.GetParticularString( "CreditsMemoInSettings", "CreditsText"),
            Strings.GetParticularString( "CreditsMemoInSettings", "CreditsCaption" ),
            Strings.GetParticularString( "Text on OK buttons", "Ok" ) );
    }
    
    private void OnButtonGetMoreGamesClick()
    {
        TestAwaitingButton( HiddenButtonType.Noset );
		Env.playhaven.Handle_MoreGamesClick();
    }

    /// <summary>
    /// A match advances to the next step, and reaching the end wraps the index to 0 and sets
    /// _canShowHiddenInfo. Any mismatch, including a repeated press, restarts from the first step
    /// and clears the flag. Example: top-left then top-right fails at the second step and resets to
    /// 0.
    /// </summary>
    private void TestAwaitingButton( HiddenButtonType but )
    {
        if ( _awaitingHiddenButtons[ _currentAwaitingHiddenButton ] == but )
        {
            _currentAwaitingHiddenButton++;
            if ( _awaitingHiddenButtons.Length == _currentAwaitingHiddenButton )
            {
                _currentAwaitingHiddenButton = 0;                
                _canShowHiddenInfo = true;
            }
        }
        else
        {
            _currentAwaitingHiddenButton = 0;            
            _canShowHiddenInfo = false;
        }
    }
    
    private void ButtonTopLeftClick()
    {
        TestAwaitingButton( HiddenButtonType.TopLeft );
    }
    
    private void ButtonTopRightClick()
    {
        TestAwaitingButton( HiddenButtonType.TopRight );
    }
    
    private void ButtonBottomLeftClick()
    {
        TestAwaitingButton( HiddenButtonType.BottomLeft );
    }
    
    private void ButtonBottomRightClick()
    {
        TestAwaitingButton( HiddenButtonType.BottomRight );
    }
	
}
