/*
 * Drives the top bar shown over menu screens. Each frame it polls the player's currencies, energy,
 * XP and selected bike, and pushes changes into counters, bars and labels. It plays a spend or
 * receive sound whenever a currency value moves. Cached previous values, most of them nullable so
 * the first frame always refreshes, keep repeated writes down. One spot holds either the back
 * button or a sign-in/games button, chosen from screen history and tutorial progress. A small
 * state machine, started through SwitchMode or the SwitchTo methods and advanced from Update,
 * fades a set of panels out and back for a bike preview while disabling their colliders.
 */
using UnityEngine;
using System;
using Zenmetor;
using Game;
using Zenmetor.Plugins.ASocial;
using Zenmetor.Localization;

public class GUIMainTopPlate : MonoBehaviour
{
    /// <summary>
    /// Rate of the preview fade per second of Time.deltaTime; at 7 a full 0-to-1 transition takes
    /// about 1/7 s, roughly 0.14 s.
    /// </summary>
    private const float SWITCH_SPEED = 7;

    public ButtonHelper BackButton;
    public ButtonHelper BuyHardCurrencyButton;
    public MoneyCounter HardCurrencyMoneyCounter;
    public MoneyCounter SoftCurrencyMoneyCounter;
    
    public UILabel BikeNameLabel;
    public TierNumAndCarQualityPlate tierNumAndCarQualityPlate;
    public ExperienceBar XPBar;
	
	/// <summary>
	/// Three colored PVP energy segments; each is set to blue, red or fully transparent to show how
	/// many charges remain.
	/// </summary>
	public UISprite EnergyPVPBar1Colored;
	public UISprite EnergyPVPBar2Colored;
	public UISprite EnergyPVPBar3Colored;
	
	public PanelMover Panel1Mover;
	public PanelMover Panel2Mover;
	public PanelMover Panel3Mover;
	
	public ProgressBar EnergyBarPVE;
	public UILabel EnergyBarLabelPVE;
    public ButtonHelper EnergyButton;
	
	private bool    _currentBackButtonVisible;
	/// <summary>
	/// A null cache means nothing has been shown yet, so the first Update writes the counter
	/// without playing a spend or receive sound.
	/// </summary>
	private int?    _prevSCValue 				= null;
    private int?    _prevHCValue 				= null;
    private int?    _prevEnergyPVPValue         = null;
	private int?    _prevEnergyPVEValue         = null;
	/// <summary>
	/// Id of the vehicle whose name is on BikeNameLabel. It is shared by the bike shop branch and
	/// the normal branch of Update, so moving between them with a different id rewrites the label.
	/// </summary>
	private string  _currentCarState			= null;
	/// <summary>
	/// Created in Awake and placed over the back button; it stays null when no object named
	/// ButtonBack is found, and that turns off all of its handling in Update.
	/// </summary>
	private ButtonHelper ButtonGPlus        = null;
	
	
    /// <summary>
    /// Color choice for one PVP energy segment; no means the segment is drawn transparent.
    /// </summary>
    private enum EnergyBarClr
	{
		red,
		blue,
		no
	}

    public GameObject BikeQualityPlate = null;
    public GameObject SkillsScorePlate = null;

    /// <summary>
    /// Nullable so the first UpdateQualityAndScoringPlate call always applies SetActive, whatever
    /// state the plates start in.
    /// </summary>
    private bool? _needScoringPlate = null;
    private bool? _needQualityPlate = null;

    /// <summary>
    /// These colliders are disabled as soon as preview starts and re-enabled only when the return
    /// fade has fully finished, so they cannot be clicked while hidden or half faded.
    /// </summary>
    public Collider[] CollidersForHideInPreviewMode = null;
    /// <summary>
    /// The alpha of these panels follows 1 minus the preview step, so they are opaque in normal
    /// mode and invisible in preview.
    /// </summary>
    public UIPanel[] PanelsForHideInPreviewMode = null;

    private void Awake()
    {
        BackButton.AddOnClickDelegate( OnBackButtonClick );
        BuyHardCurrencyButton.AddOnClickDelegate( OnBuyHardCurrencyButtonClick );
        // Cached so Update only calls SetActive when the wanted visibility differs from the
        // current one.
        _currentBackButtonVisible = BackButton.gameObject.activeSelf;
        EnergyButton.SetOnClickDelegate( ShowBuyEnergyScreen );
        EnergyButton.SetFlowType( UIElement.TOPPLATE_REFILL );
        BuyHardCurrencyButton.SetFlowType( UIElement.TOPPLATE_IAPS );
		
		// Searched by name across the scene; the button prefab below is instantiated even if this
		// search finds nothing.
		GameObject buttonBack = GameObject.Find( "ButtonBack" );
		
		GameObject buttonGPlusObj = GameObject.Instantiate( Resources.Load( "Prefabs/GPlusButton" ) ) as GameObject;
		
		if ( buttonBack != null && buttonGPlusObj != null )
		{
			// The button takes the same parent and local position as the back button, so the two
			// share one spot; Update keeps at most one of them active.
			buttonGPlusObj.transform.parent = buttonBack.transform.parent;
			buttonGPlusObj.transform.localPosition = new Vector3(
  				buttonBack.transform.localPosition.x,
  				buttonBack.transform.localPosition.y,
  				buttonBack.transform.localPosition.z
				);
				
			if ( buttonGPlusObj != null )
			{
				ButtonGPlus = buttonGPlusObj.GetComponent<ButtonHelper>();
				
				if ( ButtonGPlus != null)
				{
					// The button starts with the sign-in handler; Update swaps it to
					// OnButtonGPlusShow once the player is signed in.
					ButtonGPlus.AddOnClickDelegate( OnButtonGPlusLogin );
				}
			}
		}
    }

    private void Start()
    {
        // Arriving from the Boot level, each panel snaps to its second position with 0 as the
        // duration and then moves to its default with 0.4, which gives an entrance slide. On any
        // other level the panels go straight to the default position.
        if( Loading.GetLoadingFromLevelName() == "Boot" )
        {
		   Panel1Mover.enabled = true;
		   Panel1Mover.MoveToSecondPosition(0);
		   Panel1Mover.MoveToDefaultPosition(0.4f);
		   
		   Panel2Mover.enabled = true;
		   Panel2Mover.MoveToSecondPosition(0);
		   Panel2Mover.MoveToDefaultPosition(0.4f);       
		   
		   Panel3Mover.enabled = true;	
		   Panel3Mover.MoveToSecondPosition(0);
		   Panel3Mover.MoveToDefaultPosition(0.4f);
		}
		else
		{
		   Panel1Mover.enabled = true;
		   Panel1Mover.MoveToDefaultPosition();
		   
		   Panel2Mover.enabled = true;
		   Panel2Mover.MoveToDefaultPosition();       
		   
		   Panel3Mover.enabled = true;	
		   Panel3Mover.MoveToDefaultPosition();
		}
       
    }

	/// <summary>
	/// Preview state machine, advanced once per frame by UpdateShowState.
	/// </summary>
	private ShowState _state = ShowState.Normal;
	/// <summary>
	/// Fade progress kept within 0..1: 0 is fully normal, 1 is fully preview.
	/// </summary>
	private float _switchStep;
	private Vector3? prevBQLocPosition;

    private void Update()
    {
        // Runs first so this frame's panel alpha and collider state are settled before the rest of
        // the bar is refreshed.
        UpdateShowState();

        UpdateBikeQualityForUpgradesScreen();

        // The sound direction comes from comparing the old and new values: 500 then 450 plays
        // SpendSC, and 450 then 500 plays RecieveSC.
        if( _prevSCValue == null || _prevSCValue != Env.play.info.GetSoftCurrencyOwned() )
		{
			if ( _prevSCValue != null )
			{
				MonoSingleton<GUISounds>.Instance.Play( 
					( _prevSCValue > Env.play.info.GetSoftCurrencyOwned() ) ?
					GUISounds.Sounds.SpendSC : 
					GUISounds.Sounds.RecieveSC
					);
			}
			
            _prevSCValue = Env.play.info.GetSoftCurrencyOwned();            
            SoftCurrencyMoneyCounter.SetValue( _prevSCValue.Value );
		} 
        
		// Same pattern for hard currency, with its own spend and receive sounds.
		if( _prevHCValue == null || _prevHCValue != Env.play.info.GetHardCurrencyOwned() )
		{
			if ( _prevHCValue != null )
			{
				MonoSingleton<GUISounds>.Instance.Play( 
					( _prevHCValue > Env.play.info.GetHardCurrencyOwned() ) ?
					GUISounds.Sounds.SpendHC : 
					GUISounds.Sounds.RecieveHC
					);
			}
			
			_prevHCValue = Env.play.info.GetHardCurrencyOwned();
            HardCurrencyMoneyCounter.SetValue( _prevHCValue.Value );
        }
		
        // The back button shows only when the GUI manager reports a screen to go back to; the PVP
        // opponent screen overrides this and hides it.
        bool backVisibility = ( null != GUIManager.Instance && null != GUIManager.Instance.GetCurrentBackwardScreen() );

	    if ( backVisibility && GUIManager.ScreenToScrType(GUIManager.Instance.CurrentVisibleScreen) == GUIManager.GUIScreenType.PVPOpponent )
	    { // pvp opponent screen hide current back btn
	        backVisibility = false;
	    }
				
		if ( _currentBackButtonVisible != backVisibility )
		{
			_currentBackButtonVisible = backVisibility;
	        BackButton.gameObject.SetActive( _currentBackButtonVisible );
		}
		
		// Before the tutorial reaches SHOP_COMPLETE the button stays hidden; after that it fills
		// the back button's spot whenever the back button is hidden.
		if ( ButtonGPlus != null )
		{
			if ( Env.play.state.tutorialState < TutorialState.SHOP_COMPLETE )
			{
				ButtonGPlus.gameObject.SetActive( false );
			}
			else
			{
				ButtonGPlus.gameObject.SetActive( ! _currentBackButtonVisible );
				
				if ( ButtonGPlus.gameObject.activeSelf )
				{
					// This runs every frame while the button is visible, so the delegate is set
					// and the sprites reassigned repeatedly. The sprite indices into the atlas
					// list pick the signed-in or signed-out look.
					if ( PlayGameServices.IsSignedIn )
					{
						ButtonGPlus.SetOnClickDelegate( OnButtonGPlusShow );
						
						if ( UnityUtils.FindChild(ButtonGPlus.gameObject, "Background") )
						{	
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").GetComponent<UISprite>().spriteName =
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").GetComponent<UISprite>().atlas.spriteList[5].name;
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").transform.localScale = new Vector3(135, 96, 1);		
							Utils.SetLocalX(UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").transform, 13);											
						}
						
						if ( UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed") )
						{	
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").GetComponent<UISprite>().spriteName =
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").GetComponent<UISprite>().atlas.spriteList[4].name;
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").transform.localScale = new Vector3(135, 96, 1);
							Utils.SetLocalX(UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").transform, 13);
						}
					}
					else
					{
						ButtonGPlus.SetOnClickDelegate( OnButtonGPlusLogin );
						
						if ( UnityUtils.FindChild(ButtonGPlus.gameObject, "Background") )
						{	
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").GetComponent<UISprite>().spriteName =
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").GetComponent<UISprite>().atlas.spriteList[3].name;
							UnityUtils.FindChild(ButtonGPlus.gameObject, "Background").transform.localScale = new Vector3(96, 96, 1);											
						}
						
						if ( UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed") )
						{	
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").GetComponent<UISprite>().spriteName =
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").GetComponent<UISprite>().atlas.spriteList[2].name;
							UnityUtils.FindChild(ButtonGPlus.gameObject, "BackgroundPressed").transform.localScale = new Vector3(96, 96, 1);
						}
					}
				}
			}
		}
	    
        // In the bike shop, the label and quality plate follow the shop's highlighted vehicle and
        // refresh only when its id changes. This branch leaves their active state as the other
        // branch last set it.
        if ( null != GUIManager.Instance && GUIManager.Instance.BikeShopScreen.IsShown )
        {
			if(_currentCarState != (GUIManager.Instance.BikeShopScreen as BikeShopScreen).GetSelectedVehicle().id)
			{
				_currentCarState = (GUIManager.Instance.BikeShopScreen as BikeShopScreen).GetSelectedVehicle().id;
			
				VehicleRef _selected = null;
			
			
				// The player's selected vehicle uses its owned state directly. Any other vehicle
				// is looked up by id and falls back to a default state when the player does not
				// own it.
				if(_currentCarState.Equals(Env.play.info.GetSelectedVehicle ().vehicle.id))
				{
					_selected = Env.play.info.GetSelectedVehicle().vehicle;
					tierNumAndCarQualityPlate.UpdateByCar(Env.play.info.GetOwnedVehicleState(_selected));
				}
				else
				{
					_selected = Env.play.reference.Find<VehicleRef>(_currentCarState);
					
					VehicleState _vs = Env.play.info.GetOwnedVehicleState(_selected);
					
					if(_vs == null)
					{
						_vs = Env.play.info.GetDefaultVehicleState(_selected);
					}
					
					tierNumAndCarQualityPlate.UpdateByCar(_vs);
				}
				
				BikeNameLabel.text = _selected.name;
			}
        }
        else
        {
			// Outside the shop, the name changes only with the selected vehicle id. The plate is
			// refreshed every frame, unless the UI_HidePlayerBike exclusion hides both the plate
			// and the name.
			string id = Env.play.info.GetSelectedVehicle().vehicle.id;
			
			if (!id.Equals(_currentCarState))
			{
				_currentCarState = id;
				BikeNameLabel.text = Env.play.info.GetSelectedVehicle().vehicle.name;
			}
			
            if ( Env.play.exclusions.Has<UI_HidePlayerBike>() )
            {
                tierNumAndCarQualityPlate.gameObject.SetActive(false);
				BikeNameLabel.gameObject.SetActive(false);
			}
			else
			{
                tierNumAndCarQualityPlate.gameObject.SetActive(true);
                BikeNameLabel.gameObject.SetActive(true);
                tierNumAndCarQualityPlate.UpdateByCar(Env.play.info.GetSelectedVehicle());
			}
        }
		
		// XP values are pushed every frame without a cache.
		XPBar.SetValues(
			Env.play.info.GetCurrentLevel(),
			Env.play.info.GetCurrentXP(),
			Env.play.info.GetXPRequiredToNextLevel()
			);
		
		Resource energyRes = Env.play.info.GetResources();
		Resource energyCaps = Env.play.info.GetResourcesCaps();
		
		// A fill sound plays only when PVP energy rises, never on the first frame and never when
		// it falls.
		if ( _prevEnergyPVPValue == null || _prevEnergyPVPValue.Value != energyRes.pvpEnergy )
		{
			if ( _prevEnergyPVPValue != null &&
				 _prevEnergyPVPValue.Value < energyRes.pvpEnergy )
			{
				MonoSingleton<GUISounds>.Instance.Play( GUISounds.Sounds.EnrgyFill );
			}
			
            _prevEnergyPVPValue = energyRes.pvpEnergy;
			// One charge lights only the first segment, in red. Two or three charges light that
			// many segments in blue. Zero or any other count leaves all three transparent.
			switch ( _prevEnergyPVPValue )
			{
			  case 1:
				SetPVPEnergyBars(
					EnergyBarClr.red,
					EnergyBarClr.no,
					EnergyBarClr.no
					);
				break;
			  case 2:
				SetPVPEnergyBars(
					EnergyBarClr.blue,
					EnergyBarClr.blue,
					EnergyBarClr.no
					);
				break;
			  case 3:
				SetPVPEnergyBars(
					EnergyBarClr.blue,
					EnergyBarClr.blue,
					EnergyBarClr.blue
					);
				break;
			  default:
				SetPVPEnergyBars(
					EnergyBarClr.no, 
					EnergyBarClr.no,
					EnergyBarClr.no
					);
				break;
			}
		}
		
		// The bar fill is current over cap, so 3 energy with a cap of 6 gives 0.5, while the label
		// shows the raw 3.
		if ( _prevEnergyPVEValue == null || _prevEnergyPVEValue.Value != energyRes.pveEnergy )
		{
            _prevEnergyPVEValue = energyRes.pveEnergy;
            EnergyBarLabelPVE.text = energyRes.pveEnergy.ToString();
			EnergyBarPVE.Value = (float)energyRes.pveEnergy / (float)energyCaps.pveEnergy;
		}
		
        // Every frame the back button is tagged with a flow type for the visible screen, or null
        // on screens not listed here.
        if ( null != GUIManager.Instance )
        {
            switch ( GUIManager.ScreenToScrType ( UIManager.GUIManager.CurrentVisibleScreen ) )
            {
				case GUIManager.GUIScreenType.Upgrades:
				{
					BackButton.SetFlowType( UIElement.UPGRADES_BACK_BTN );
					break;    
				}
				
				case GUIManager.GUIScreenType.SkillShop:
				{
					BackButton.SetFlowType( UIElement.SKILLSHOP_BACK_BTN );
					break;    
				}
				
				case GUIManager.GUIScreenType.Garage:
				{
					BackButton.SetFlowType( UIElement.GARAGE_BACK_BTN );
					break;    
				}
				
				case GUIManager.GUIScreenType.BikeShop:
				{
					BackButton.SetFlowType( UIElement.BIKESHOP_BACK_BTN );
					break;    
				}
				
				case GUIManager.GUIScreenType.PVPMain:
				{
					BackButton.SetFlowType( UIElement.PVP_MAINSCR_BACK_BTN );
					break;    
				}
				
				case GUIManager.GUIScreenType.PVPConsumables:
				{
					BackButton.SetFlowType( UIElement.PVP_CONSUMABLESSCR_BACK_BTN );
					break;    
				}
				
				default:
				{
					BackButton.SetFlowType( null );
					break;
				}
			}
        }

        // Runs last, after the bike plate has been updated for this frame.
        UpdateQualityAndScoringPlate();
    }
	
	/// <summary>
	/// Applies one color choice to each segment, first to third.
	/// </summary>
	private void SetPVPEnergyBars( EnergyBarClr bar1, EnergyBarClr bar2, EnergyBarClr bar3 )
	{
		TurnEnergyPVPBar( EnergyPVPBar1Colored, bar1 );
		TurnEnergyPVPBar( EnergyPVPBar2Colored, bar2 );
		TurnEnergyPVPBar( EnergyPVPBar3Colored, bar3 );
	}
	
	/// <summary>
	/// Blue and red are opaque; no, and any other value, sets alpha 0 so the segment disappears.
	/// </summary>
	private void TurnEnergyPVPBar( UISprite coloredSprite, EnergyBarClr barState )
	{
		switch ( barState )
		{
			case EnergyBarClr.blue:
				coloredSprite.color = new Color( 0, 0.6f, 1, 1 );
				break;
			case EnergyBarClr.red:
				coloredSprite.color = new Color( 1, 0, 0, 1 );
				break;
			default:
				coloredSprite.color = new Color( 0, 0, 0, 0 );
				break;
		}
	}

    private void OnBackButtonClick()
    {
        UIManager.GUIManager.GoToBackwardScreen();
    }

    private void OnBuyHardCurrencyButtonClick()
    {
        // Opening the bank dialog is handed to FlushOperationsQueue as a callback, not done
        // directly.
        Env.netflow.FlushOperationsQueue(delegate(){ BankDialog.CreateDialog(); });
    }
    
    private void ShowBuyEnergyScreen()
    {
        // In the menu GUI the full energy screen opens, and after gameplay a popup appears
        // instead; in any other state the click does nothing.
        if (UIManager.IsOnGUI())
        {
            GUIManager.Instance.EnergyScreen.Show();
        }
        else if (UIManager.IsOnPostGameplay())
        {
            UIMessages.CreateEnergyPopupMessage();
        }
    }
	
	/// <summary>
	/// Does nothing when already signed in; when the network is unreachable it shows a localized
	/// no-connection message instead of calling SignIn.
	/// </summary>
	private void OnButtonGPlusLogin()
	{
		if ( PlayGameServices.IsSignedIn == true )
		{
			return;
		}
		
		if ( UnityEngine.Application.internetReachability != NetworkReachability.NotReachable )
		{
		  	PlayGameServices.SignIn();
		}
		else
		{
            MessageBox mBox = MessageBox.Create( string.Empty, Strings.GetString("NO NETWORK CONNECTION GENERIC") );
			mBox.SetButtons(
				"Close",
				delegate(){ mBox.Close(); }
				);
			UIMessages.AddMessageBoxOnTopOfStack(mBox);
		}
	}
	
	/// <summary>
	/// Opens a popup built from the GPlusPopup prefab, whose two buttons each close the popup
	/// before opening achievements or leaderboards. Offline, it shows the same no-connection
	/// message as the sign-in handler.
	/// </summary>
	private void OnButtonGPlusShow()
	{
		if ( PlayGameServices.IsSignedIn == false )
		{
			return;
		}
		
		if ( UnityEngine.Application.internetReachability != NetworkReachability.NotReachable )
		{
			MessageBox mBox = MessageBox.Create( string.Empty, string.Empty, 1000, 600 );
			mBox.CloseButtonEnable = true;
			
			GameObject configurableBody = mBox.AddPrefabFromResources("Prefabs/Elements/GPlusPopup");
			
			configurableBody.transform.FindChild("ButtonAchievements").gameObject
				.GetComponent<ButtonHelper>().SetOnClickDelegate( delegate(){
				mBox.Close();
				PlayGameServices.ShowAchievements();
				} );
		
			configurableBody.transform.FindChild("ButtonLeaderboards").gameObject
				.GetComponent<ButtonHelper>().SetOnClickDelegate( delegate(){
				mBox.Close();
				PlayGameServices.ShowLeaderboards();
				} );
			
			UIMessages.AddMessageBoxToStack(mBox);
		}
		else
		{
            MessageBox mBox = MessageBox.Create( string.Empty, Strings.GetString("NO NETWORK CONNECTION GENERIC") );
			mBox.SetButtons(
				"Close",
				delegate(){ mBox.Close(); }
				);
			UIMessages.AddMessageBoxOnTopOfStack(mBox);
		}
	}

    private void UpdateQualityAndScoringPlate()
    {
        // The scoring plate hides on the upgrades screen and the quality plate on the skill shop
        // screen; both show everywhere else, including outside the menu GUI.
        bool needScoring = !(UIManager.IsOnGUI() && GUIManager.Instance.UpgradesScreen.IsShown);
        bool needQuality = !(UIManager.IsOnGUI() && GUIManager.Instance.SkillShopScreen.IsShown);

        if (_needScoringPlate == null || _needScoringPlate.Value != needScoring)
        {
            _needScoringPlate = needScoring;

            SkillsScorePlate.SetActive(needScoring);
        }

        if (_needQualityPlate == null || _needQualityPlate.Value != needQuality)
        {
            _needQualityPlate = needQuality;

            BikeQualityPlate.SetActive(needQuality);
        }
    }

	/// <summary>
	/// States cycle Normal, SwitchToPreview, Preview, SwitchToNormal, then back to Normal; the two
	/// Switch states last while the fade runs.
	/// </summary>
	private enum ShowState
	{
		Normal,
		SwitchToPreview,
		Preview,
		SwitchToNormal
	}

	/// <summary>
	/// Also true during both fades, not only in full preview.
	/// </summary>
	public bool IsInPreviewMode()
	{
		return _state != ShowState.Normal;
	}

	/// <summary>
	/// Current fade progress, within 0..1 after each UpdateShowState clamp.
	/// </summary>
	public float GetPreviewModeStep()
	{
		return _switchStep;
	}

	/// <summary>
	/// Toggles only from a settled state; a call during either fade is ignored.
	/// </summary>
	public void SwitchMode()
	{
		if (_state == ShowState.Normal)
		{
			SwitchToPreviewMode();
		}
		else if (_state == ShowState.Preview)
		{
			SwitchToNormalMode();
		}
	}

	/// <summary>
	/// Works only from Normal. It starts the step at 0, disables the listed colliders at once and
	/// moves the 3D background camera to the preview snap.
	/// </summary>
	public void SwitchToPreviewMode()
	{
		if (_state != ShowState.Normal)
		{
			return;
		}

		_switchStep		= 0;
		_state			= ShowState.SwitchToPreview;

	    for (int i = 0; i < CollidersForHideInPreviewMode.Length; ++i)
	    {
	        CollidersForHideInPreviewMode[i].enabled = false;
	    }

	    UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeShopPreview);

    }

	/// <summary>
	/// Works only from Preview. It starts the step at 1, restores the garage background, biker pose
	/// and bike shop camera snap, and frees the camera; the colliders stay off until the fade ends.
	/// </summary>
	public void SwitchToNormalMode()
	{
		if (_state != ShowState.Preview)
		{
			return;
		}

		_switchStep		= 1;
		_state			= ShowState.SwitchToNormal;

		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);
		UIManager.GUIManager.Background3D.SetBikerPose(Background3D.BikerPose.Garage);
		UIManager.GUIManager.Background3D.SnapTo(Background3D.CameraSnap.BikeShop);

        UIManager.GUIManager.Background3D.SetFreeMode();
	}
	
	/// <summary>
	/// Each frame moves the step by deltaTime times SWITCH_SPEED, upward toward preview or downward
	/// toward normal. At 60 fps one frame moves it about 0.117, so a fade takes about nine frames.
	/// </summary>
	private void UpdateShowState()
	{
		switch (_state)
		{
			case ShowState.SwitchToPreview:
			{
				_switchStep += Time.deltaTime*SWITCH_SPEED;

		        float step = Mathf.Clamp01(_switchStep);

		        for (int i = 0; i < PanelsForHideInPreviewMode.Length; ++i)
		        {
                    PanelsForHideInPreviewMode[i].alpha = 1 - _switchStep;
		        }

				if (_switchStep >= 1)
				{
					_state = ShowState.Preview;
				}
				break;
			}
			
			case ShowState.SwitchToNormal:
			{
				_switchStep -= Time.deltaTime*SWITCH_SPEED;

				float step = Mathf.Clamp01(_switchStep);

                for (int i = 0; i < PanelsForHideInPreviewMode.Length; ++i)
                {
                    PanelsForHideInPreviewMode[i].alpha = 1 - _switchStep;
                }

				// Reaching 0 ends the return and re-enables the colliders that SwitchToPreviewMode
				// disabled.
				if (_switchStep <= 0)
				{
					_state = ShowState.Normal;

					for (int i = 0; i < CollidersForHideInPreviewMode.Length; ++i)
					{
                        CollidersForHideInPreviewMode[i].enabled = true;
					}
				}
				break;
			}
		}
		
		// Keeps the step within 0..1 for the next frame and for GetPreviewModeStep.
		_switchStep = Mathf.Clamp01(_switchStep);
	}

    private void UpdateBikeQualityForUpgradesScreen()
    {

    }
}
