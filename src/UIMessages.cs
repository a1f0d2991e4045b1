using System.Collections.Generic;
using Game;
using UnityEngine;
using Zenmetor.Localization;

public class UIMessages
{
	/// <summary>
	/// Holds the open pause dialog so CheckClosePauseDialog can close it from anywhere. The close
	/// delegate added in CreateGameplayPauseMessage clears it, so a closed box is never closed
	/// twice.
	/// </summary>
	static MessageBox GameplayPauseMessageBox = null;
	
	private UIPanel _msgBoxes_anchorMessageBoxPanel = null;
	private List<MessageBox> _msgBoxes_stack = null;
	private MessageBox _msgBoxes_currentlyShowed = null;
	private UISprite _msgBoxes_grayBackground = null;
	private UICamera _msgBoxes_UICamera = null;
	private Camera _msgBoxes_Camera = null;

    public static UIMessages Instance
    {
        get { return UIManager.UIMessages; }
    }

    public static void AddMessageBoxToStack(MessageBox msgBox)
    {
        Instance.MsgBoxes_AddMessageBoxToStack(msgBox);
    }

    public static void AddMessageBoxOnTopOfStack(MessageBox msgBox)
    {
        // Unlike AddMessageBoxToStack, this returns quietly when the UIManager has no UIMessages
        // instance.
        if (Instance == null) return;
		Instance.MsgBoxes_AddMessageBoxOnTopOfStack(msgBox);
    }

	public static int GetMessageBoxesStackLength()
	{
		return Instance.MsgBoxes_GetStackLength();
	}

	public static Transform GetMessageBoxesParent()
    {
		return Instance == null ? null : Instance.MsgBoxes_GetMessageBoxesParent();
	}

    public static MessageBox CreateExtremeDifficultyMessage(string Text, string Caption, System.Action OnContinue, System.Action OnUpgrade)
    {
        // Closes the box before running the caller's action, so a dialog opened by that action
        // lands on a stack that no longer holds this one.
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1200.0f, 605.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/DifficultyRaceContent");

        go.transform.FindChild("ButtonContinue").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate( 
            ()=>
            {
                mBox.Close();
                OnContinue();
            }
        );

        go.transform.FindChild("ButtonUpgrade").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate( 
            ()=>
            {
                mBox.Close();
                OnUpgrade();
            }
        );

        go.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = Text;
        go.transform.FindChild("Caption").gameObject.GetComponent<UILabel>().text = Caption;

        AddMessageBoxOnTopOfStack(mBox);

        return mBox;
    }

	public static MessageBox CreatePVPIsTemporaryLockedMessage()
	{
		var mBox = MessageBox.Create(
			Strings.GetParticularString("PVP temporary locked by throttle", "The PVP servers are currently full. Please try again later."),
		    string.Empty,
		    1100.0f,
		    475.0f);
		AddMessageBoxOnTopOfStack(mBox);
		return mBox;
	}

    public static MessageBox CreateDay1PrizeMessage(string msgText)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1400.0f, 950.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/Day1PrizeContent");
        var content = go.GetComponent<Day1PrizeContent>();

        content.ButtonOK.SetOnClickDelegate(
            () =>
            {
                mBox.Close();
            });

        content.Text.text = msgText;

        AddMessageBoxOnTopOfStack(mBox);
        return mBox;    
    }

    public static MessageBox CreateDay1PrizeCompleteMessage(ItemRef prizedItem, string msgText)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1420.0f, 1100.0f);
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/Day1PrizeCompleteContent");
        var content = go.GetComponent<Day1PrizeCompleteContent>();

        content.Init(prizedItem, msgText, mBox);

        AddMessageBoxOnTopOfStack(mBox);
        return mBox;
    }
	
	public static MessageBox CreateAchievePopup(string iconSpriteName, string Caption, string Text)
	{
		// Zero size with no background and non-modal makes this a bare overlay whose look comes
		// only from the AchieveContent prefab.
		var mBox = MessageBox.Create(string.Empty, string.Empty, 0.0f, 0.0f);
		mBox.RemoveBackgroundFully();
		mBox.CloseButtonEnable = false;
		mBox.Modal = false;
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/AchieveContent");
		var content = go.GetComponent<AchieveContent>();
		
		content.Init(iconSpriteName, Caption, Text, mBox);
		AddMessageBoxOnTopOfStack(mBox);
		return mBox;    
	}

	public static MessageBox CreateEnergyPopupMessage()
	{
		
		MessageBox msgBox = MessageBox.Create(string.Empty, string.Empty, 1330.0f, 1135.0f);
		// Both energy panels live in one box. Their layer is changed to match the box so the
		// messages camera renders them, and the offsets of -320 and 216 stack them vertically.
		EnergyScreenPVP energyScreenPVP = msgBox.AddPrefabFromResources("Prefabs/Screens/EnergyScreen/EnergyScreenPVP").gameObject.GetComponent<EnergyScreenPVP> ();
		UIUtils.ChangeObjectsIerarchyLayer(energyScreenPVP.gameObject, msgBox.gameObject.layer);
		energyScreenPVP.transform.localPosition = new Vector3(0, -320.0f, 0);
		energyScreenPVP.NeededCount = 0;
		energyScreenPVP.OnEnoughAction = null;
		energyScreenPVP.OwnMBox = msgBox;

		EnergyScreenPVE energyScreenPVE = msgBox.AddPrefabFromResources("Prefabs/Screens/EnergyScreen/EnergyScreenPVE").gameObject.GetComponent<EnergyScreenPVE> ();
		UIUtils.ChangeObjectsIerarchyLayer(energyScreenPVE.gameObject, msgBox.gameObject.layer);
		energyScreenPVE.transform.localPosition = new Vector3(0, 216.0f, 0);
		energyScreenPVE.NeededCount = 0;
		energyScreenPVE.OnEnoughAction = null;
		energyScreenPVE.OwnMBox = msgBox;

		AddMessageBoxOnTopOfStack(msgBox);
		return msgBox;
	}

    public static void CreateYesNoQuestionMessage(
        string Text,
        string Caption,
        System.Action OnYesClick,
        System.Action OnNoClick)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/YesNoContent");
        var content = go.GetComponent<YesNoContent>();

        content.ButtonYes.SetOnClickDelegate(
            () =>
            {
                // Here the caller's action runs before Close, the reverse of the extreme
                // difficulty and equip trick dialogs. Keep this order if the callbacks expect the
                // box to still be on the stack.
                if (null != OnYesClick)
                    OnYesClick();
                mBox.Close();
            }
        );
        content.ButtonYesText.text = Strings.GetParticularString("Simple question dialog", "YES");

        content.ButtonNo.SetOnClickDelegate(
            () =>
            {
                if (null != OnNoClick)
                    OnNoClick();
                mBox.Close();
            }
        );
        content.ButtonNoText.text = Strings.GetParticularString("Simple question dialog", "NO");

        content.LabelCaption.text = Caption;
        content.LabelText.text = Text;

        AddMessageBoxOnTopOfStack(mBox);
    }


    public static void CreateConfirmationQuestionMessage(string Text, string Caption, int Price, bool IsHardCurrency, System.Action OnYesClick, System.Action OnNoClick = null)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
        mBox.CloseButtonEnable = false;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/ConfirmationContent");
        var content = go.GetComponent<ConfirmationContent>();
        content.Init(mBox, Text, Caption, Price, IsHardCurrency, OnYesClick, OnNoClick);

        AddMessageBoxOnTopOfStack(mBox);
    }

	public static void CreateNeedToUpgradeTricksMessage(string Text, System.Action OnOkClick, System.Action OnCancelClick)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1380.0f, 700.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/NeedToUpgradeTricksContent");
		var content = go.GetComponent<NeedToUpgradeTricksContent>();
		content.Init(Text, OnOkClick, OnCancelClick, mBox);
        AddMessageBoxOnTopOfStack(mBox);
    }
	
	public static void CreateInvalideVehicleMessage(string Text, System.Action OnOkClick, System.Action OnCancelClick)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1380.0f, 700.0f);
		mBox.CloseButtonEnable = false;
		
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/InvalideVehicleContent");
		var content = go.GetComponent<InvalideVehicleContent>();
		content.Init(Text, OnOkClick, OnCancelClick, mBox);
		AddMessageBoxOnTopOfStack(mBox);
	}

    public static MessageBox CreateErrorWithDetailsMessage(
        string Text, 
        string Caption,
        string Button1Text,
        System.Action Button1Action,
        string Button2Text,
        System.Action Button2Action,
        System.Action OnDetailsClick
        )
    {
        var mBox = MessageBox.Create(Text, Caption, 1100.0f, 760.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/ErrorWithDetailsContent");

        ButtonHelper ButtonDetails = go.transform.FindChild("ButtonDetails").gameObject.GetComponent<ButtonHelper>();
        // A null action hides its button instead of leaving a button with nothing to do.
        if(null == OnDetailsClick)
        {
            ButtonDetails.gameObject.SetActive(false);
        }
        else
        {
            ButtonDetails.SetOnClickDelegate(OnDetailsClick);
        }

        ButtonHelper ButtonRetry = go.transform.FindChild("ButtonRetry").gameObject.GetComponent<ButtonHelper>();
        if(null == Button1Action)
        {
            ButtonRetry.gameObject.SetActive(false);
        }
        else
        {
            ButtonRetry.SetOnClickDelegate(Button1Action);
            ButtonRetry.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = Button1Text;
        }

        ButtonHelper ButtonQuit = go.transform.FindChild("ButtonQuit").gameObject.GetComponent<ButtonHelper>();
        if(null == Button2Action)
        {
            ButtonQuit.gameObject.SetActive(false);
        }
        else
        {
            ButtonQuit.SetOnClickDelegate(Button2Action);
            ButtonQuit.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = Button2Text;
        }

        // When only one of Retry and Quit is shown, the remaining button moves to the midpoint of
        // the two prefab positions so it sits centred. For example, Retry at (-200,-300) and Quit
        // at (200,-300) puts a lone Quit at (0,-300).
        if(null == Button1Action)
        {
            ButtonQuit.transform.localPosition = (ButtonRetry.transform.localPosition + ButtonQuit.transform.localPosition) * 0.5f;
        }
        else if(null == Button2Action)
        {
            ButtonRetry.transform.localPosition = (ButtonRetry.transform.localPosition + ButtonQuit.transform.localPosition) * 0.5f;
        }

        AddMessageBoxOnTopOfStack(mBox);

        return mBox;
    }

    public static void CreateCanNotConnectToServerMessage(System.Action OnRetry)
    {
        var mBox = MessageBox.Create(
            Strings.GetParticularString("Network error msg", "THIS GAME REQUIRES AN INTERNET CONNECTION VIA WI-FI, 3G OR EDGE CONNECTION. CHECK YOUR DEVICE SETTINGS AND TRY AGAIN."),
            Strings.GetParticularString("Network error msg", "CANNOT CONNECT TO SERVER"),
            1100.0f,
            800.0f);
        mBox.CloseButtonEnable = false;
        mBox.Modal = true;
        mBox.SetButtons(Strings.GetParticularString("Network error msg", "RETRY"), OnRetry);
        AddMessageBoxOnTopOfStack(mBox);
    }

    public static void CreatePrizesMessage(string Caption, SeasonPrizeRef seasonPrize)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty);
        mBox.RemoveBackgroundFully();
        mBox.CloseButtonEnable = false;
        mBox.Modal = true;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/PrizesContent");
        var content = go.gameObject.GetComponent<PrizesContent>();
		
		content.Init(Caption, seasonPrize, mBox);
        // Prize and unlock boxes are appended to the end of the stack rather than put on top. They
        // wait until every box ahead of them has closed instead of hiding the one on screen.
        AddMessageBoxToStack(mBox);
    }

	public static void CreatePrizesMessage(string Caption, List<PackageItemRef> items)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty);
		mBox.RemoveBackgroundFully();
		mBox.CloseButtonEnable = false;
		mBox.Modal = true;
		
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/PrizesContent");
		var content = go.gameObject.GetComponent<PrizesContent>();
		content.Init(Caption, items, mBox);
		AddMessageBoxToStack(mBox);
	}

    public static void CreateUnlockedByRPMessage(TrickRef trick)
    {
        var mBox = MessageBox.Create(
           string.Empty, string.Empty);
        mBox.RemoveBackgroundFully();
        mBox.CloseButtonEnable = false;
        mBox.Modal = true;

        var go = mBox.AddPrefabFromResources("Prefabs/Elements/UnlockedByRPContent");
        var content = go.gameObject.GetComponent<UnlockedByRPContent>();

        content.Init(trick, mBox);
        AddMessageBoxToStack(mBox);
    }

	public static void CheckClosePauseDialog()
	{
		if (null == GameplayPauseMessageBox)
			return;
		GameplayPauseMessageBox.Close();
	}
	
    public static MessageBox CreateGameplayPauseMessage(System.Action OnResumeClick, System.Action OnRestartClick, System.Action OnQuitClick, int FuelPrice)
    {
        var mBox = MessageBox.Create(string.Empty, Strings.GetParticularString("GameplayPauseCaption", "PAUSE"), 850.0f, 750.0f);
        mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/GameplayPauseContent");
        var content = go.GetComponent<GameplayPauseContent>();
        content.Init(OnResumeClick, OnRestartClick, OnQuitClick, FuelPrice, mBox);

        AddMessageBoxOnTopOfStack(mBox);

        GameplayPauseMessageBox = mBox;
        // Clearing the static reference on close keeps CheckClosePauseDialog from acting on a box
        // that is already gone.
        mBox.AddOnCloseDelegate(()=>GameplayPauseMessageBox = null);
        return mBox;
    }

	public static MessageBox CreateTimeBlockMessage(string message)
	{
		UILabel unused = null;
		// The out overload always assigns the label, so setting its text straight after is valid.
		// The box is already on the stack by then, so the text changes on a box that may already
		// be showing.
		var mBox = CreateTimeBlockMessage(out unused);
		unused.text = message;
		return mBox;
	}
	
	public static MessageBox CreateTimeBlockMessage()
	{
		return CreateTimeBlockMessage(Strings.GetParticularString("Timeblock window", "Connecting..."));
	}
	
	/// <summary>
	/// The caption label is looked up after the box is queued. Callers keep it to update the text
	/// while the block is displayed.
	/// </summary>
	public static MessageBox CreateTimeBlockMessage(out UILabel captionLabel)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.CloseButtonEnable = false; 
		mBox.RemoveBackground();
		
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TimeBlockContent");
		AddMessageBoxOnTopOfStack(mBox);
		captionLabel = go.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		return mBox;
	}

	public static MessageBox CreateIAPResultMessageBox(bool IsCancel, bool IsError, bool IsOk, bool IsHC, int Count, string iapIcon)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/IAPResultContent");
		var content = go.GetComponent<IAPResultContent>();
		if(IsCancel)
		{
			content.InitForCancel(mBox);
		}
		if(IsError)
		{
			content.InitForError(mBox);
		}
		if(IsOk)
		{
			content.InitForOk(mBox, IsHC, Count, iapIcon);
		}
		
		AddMessageBoxOnTopOfStack(mBox);

		return mBox;
	}

    public static MessageBox CreateOneTimeOfferMessageBox(ItemRef item, bool ConfirmLeave, System.Action onShowMeAction, System.Action onLeaveAction)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1400.0f, 1050.0f);
        mBox.CloseButtonEnable = false;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/OneTimeOfferContent");
        var content = go.GetComponent<OneTimeOfferContent>();
        content.Init(item, ConfirmLeave, onShowMeAction, onLeaveAction, mBox);

        AddMessageBoxOnTopOfStack(mBox);

        return mBox;
    }

	public static MessageBox CreateChangeNameMessageBox()
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.RemoveBackground();
		mBox.CloseButtonEnable = false;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/ChangeNameContent");
		var content = go.GetComponent<ChangeNameContent>();
		content.Init(mBox);

		AddMessageBoxOnTopOfStack(mBox);

		return mBox;
	}

    public static MessageBox CreateEquipTrickMessage(int neededTricks, System.Action onOkAction, System.Action onCancelAction)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
        mBox.CloseButtonEnable = false;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/EquipTrickContent");

        // Only counts of 2 or 3 show a text variant. Any other value leaves both hidden.
        go.transform.FindChild("Text2").gameObject.SetActive(neededTricks == 2);
        go.transform.FindChild("Text3").gameObject.SetActive(neededTricks == 3);

        go.transform.FindChild("ButtonOk").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(
            () =>
            {
                mBox.Close();
                onOkAction();
            }
        );
        go.transform.FindChild("ButtonCancel").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(
            () =>
            {
                mBox.Close();
                onCancelAction();
            }
        );

        AddMessageBoxOnTopOfStack(mBox);

        return mBox;
    }

	public static MessageBox CreateTutorialMechanicMessage(string text, string But1Text, System.Action But1Action, string But2Text, System.Action But2Action)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.CloseButtonEnable = false; 
		mBox.GrayBackgroundDensity = 0.9f;

		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TutorialMechanicContent");
		go.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = text;

		go.transform.FindChild("ButtonOk").gameObject.SetActive(false);
		ButtonHelper Button1 = go.transform.FindChild("Button1").gameObject.GetComponent<ButtonHelper>();
		ButtonHelper Button2 = go.transform.FindChild("Button2").gameObject.GetComponent<ButtonHelper>();

		// The second button appears only when it has both a label and an action. Otherwise Button1
		// moves to a fixed spot so it does not sit where the two-button layout put it.
		if(false == string.IsNullOrEmpty(But2Text) && null != But2Action)
		{
			Button2.gameObject.SetActive(true);
			Button2.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = But2Text;
			Button2.SetOnClickDelegate(
				()=>
				{
					mBox.Close();
					But2Action();
				}
			);
		}
		else
		{
			Button1.transform.localPosition = new Vector3(170f, -296f, 0f);
		}

		Button1.gameObject.SetActive(true);
		Button1.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = But1Text;
		Button1.SetOnClickDelegate(
			()=>
			{
				mBox.Close();
				But1Action();
			}
		);
		
		AddMessageBoxOnTopOfStack(mBox);

		return mBox;
	}

	public static MessageBox CreateTutorialMechanicMessage(string Text, System.Action onCloseAction)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.CloseButtonEnable = false; 
		mBox.GrayBackgroundDensity = 0.9f;
		
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TutorialMechanicContent");
		go.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = Text;

		go.transform.FindChild("ButtonOk").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(
			()=>
			{
				mBox.Close();
				if(null != onCloseAction)
				{
					onCloseAction();
				}
			}
		);
		
		AddMessageBoxOnTopOfStack(mBox);
		
		return mBox;
	}

    public static MessageBox CreateTutorialGirlMessage(string text, string But1Text, System.Action But1Action, string But2Text, System.Action But2Action)
    {
        var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
        mBox.CloseButtonEnable = false; 

        (mBox._caption).GetComponent<Anchor>().horizontalOffsetValue = 130f;

        GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TutorialGirlContent");
        go.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = text;

        go.transform.FindChild("ButtonOk").gameObject.SetActive(false);
        ButtonHelper Button1 = go.transform.FindChild("Button1").gameObject.GetComponent<ButtonHelper>();
        ButtonHelper Button2 = go.transform.FindChild("Button2").gameObject.GetComponent<ButtonHelper>();

        if (false == string.IsNullOrEmpty(But2Text) && null != But2Action)
        {
            Button2.gameObject.SetActive(true);
            Button2.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = But2Text;
            Button2.SetOnClickDelegate(
                () =>
                {
                    mBox.Close();
                    But2Action();
                }
            );
        }
        else
        {
            Button1.transform.localPosition = new Vector3(170f, -296f, 0f);
        }

        Button1.gameObject.SetActive(true);
        Button1.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = But1Text;
        Button1.SetOnClickDelegate(
            () =>
            {
                mBox.Close();
                But1Action();
            }
        );

        AddMessageBoxOnTopOfStack(mBox);

        return mBox;
    }

	public static MessageBox CreateTutorialGirlMessage(Game.UI_TutorialGirlTooltip tooltip, string Text, System.Action onCloseAction)
	{
		var mBox = MessageBox.Create(string.Empty, string.Empty, 1100.0f, 760.0f);
		mBox.CloseButtonEnable = false; 

        (mBox._caption).GetComponent<Anchor>().horizontalOffsetValue = 130f;
		
		GameObject go = mBox.AddPrefabFromResources("Prefabs/Elements/TutorialGirlContent");
		go.transform.FindChild("Text").gameObject.GetComponent<UILabel>().text = Text;
		
		go.transform.FindChild("ButtonOk").gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(
			()=>
			{
				mBox.Close();
				// Marks the tooltip done before the caller's close action runs. Either one may be
				// null.
				if(null != tooltip)
				{
					tooltip.Done();
				}
				if(null != onCloseAction)
				{
					onCloseAction();
				}
			}
		);
		
		AddMessageBoxOnTopOfStack(mBox);
		
		return mBox;
	}

	/// <summary>
	/// Resolves the camera, panel and backdrop sprite by fixed child paths under the UIManager.
	/// Renaming those objects breaks this lookup.
	/// </summary>
	void MsgBoxes_InitOwnPanel()
	{
		_msgBoxes_UICamera = UIManager.Instance.transform.FindChild("MessagesCamera").gameObject.GetComponent<UICamera>();
		_msgBoxes_Camera = _msgBoxes_UICamera.gameObject.GetComponent<Camera>();
		_msgBoxes_anchorMessageBoxPanel = _msgBoxes_UICamera.transform.FindChild("AnchorMessageBox/Panel").gameObject.GetComponent<UIPanel>();
		_msgBoxes_grayBackground = _msgBoxes_UICamera.transform.FindChild("AnchorMessageBox/PanelGB/GrayBackground").gameObject.GetComponent<UISprite>();
        // The messages camera stays off until a box is added, so it costs nothing while no dialog
        // is up.
        TurnMessagesCamera(false);
	}
	
	/// <summary>
	/// Must run after the UIManager wakes, because the lookups above go through UIManager.Instance.
	/// </summary>
	public void AfterUIManagerAwake()
	{
		MsgBoxes_InitOwnPanel();
		MsgBoxes_Reinit();
	}
	
	public void OnSceneClose()
	{
		// Dropping the stack on scene close forgets every queued box. Their later close callbacks
		// then return early because the box is no longer in the stack.
		MsgBoxes_Reinit();
	}

    public void TurnMessagesCamera(bool enable)
    {
        _msgBoxes_UICamera.gameObject.SetActive(enable);
    }
	
	int MsgBoxes_GetStackLength()
	{
		return _msgBoxes_stack.Count;
	}
	
	void MsgBoxes_AddMessageBoxToStack(MessageBox msgBox)
	{
		// Rejecting a box already in the stack stops a second close delegate from being attached
		// to it.
		if (null == msgBox || _msgBoxes_stack.Contains(msgBox))
			return;

        TurnMessagesCamera(true);
		
		_msgBoxes_stack.Add(msgBox);
		// The box stays hidden until it reaches index 0 and nothing else is shown. If the stack
		// was empty, RefreshStack shows it at once.
		msgBox.Visible = false;
		msgBox.AddOnCloseDelegate(()=>MsgBoxes_OnMessageBoxClose(msgBox));
		MsgBoxes_RefreshStack();
	}

    void MsgBoxes_AddMessageBoxOnTopOfStack(MessageBox msgBox)
    {
        if (null == msgBox || _msgBoxes_stack.Contains(msgBox))
            return;

        TurnMessagesCamera(true);

        if (null != _msgBoxes_currentlyShowed)
        {
            // Hides the current box without removing it, so it shows again when the new top box
            // closes.
            _msgBoxes_currentlyShowed.Visible = false;
        }

        // 0 = highes priority to show
        _msgBoxes_stack.Insert(0, msgBox);

        msgBox.Visible = false;
        msgBox.AddOnCloseDelegate(() => MsgBoxes_OnMessageBoxClose(msgBox));

        // Force display
        _msgBoxes_currentlyShowed = null;

        MsgBoxes_RefreshStack();
    }

	
    void MsgBoxes_OnMessageBoxClose(MessageBox msgBox)
	{
		// A box that was never stacked, or was dropped by a reinit, is ignored here.
		if (false == _msgBoxes_stack.Contains(msgBox))
			return;
		
		_msgBoxes_stack.Remove(msgBox);
		if (_msgBoxes_currentlyShowed.GetInstanceID().Equals(msgBox.GetInstanceID()))
		{
			_msgBoxes_currentlyShowed = null;
		}

        MsgBoxes_RefreshStack();
        // Turning the camera off only after the refresh lets the refresh hide the backdrop first.
        if (_msgBoxes_stack.Count == 0)
        {
            TurnMessagesCamera(false);
        }
	}
	
	Transform MsgBoxes_GetMessageBoxesParent()
	{ 
		return (null == _msgBoxes_anchorMessageBoxPanel) ? null : _msgBoxes_anchorMessageBoxPanel.transform;	
	}
	
	/// <summary>
	/// A new box is shown only when nothing is current, which keeps exactly one box visible. The
	/// sound plays once per box shown, not on every refresh.
	/// </summary>
	void MsgBoxes_RefreshStack()
	{
		if (0 == _msgBoxes_stack.Count)
		{
			_msgBoxes_currentlyShowed = null;
			return;
		}

		if (null == _msgBoxes_currentlyShowed)
		{
			_msgBoxes_currentlyShowed = _msgBoxes_stack[0];
			_msgBoxes_currentlyShowed.Visible = true;
			GUISounds.Instance.Play(GUISounds.Sounds.PopUpWindow);
		}
	
		// The backdrop is black, and its alpha is the current box's GrayBackgroundDensity, for
		// example 0.9 for the tutorial mechanic boxes. With no current box the backdrop is off.
		if (null == _msgBoxes_currentlyShowed || false == _msgBoxes_currentlyShowed.IsNeedGrayBackground())
		{
			_msgBoxes_grayBackground.gameObject.SetActive(false);
		}
		else
		{
			_msgBoxes_grayBackground.gameObject.SetActive(true);
			_msgBoxes_grayBackground.color = new Color(0.0f, 0.0f, 0.0f, _msgBoxes_currentlyShowed.GrayBackgroundDensity);
		}
	}

	void MsgBoxes_Reinit()
	{
		// This replaces the list without closing the boxes in it. Those objects are left to
		// whatever destroys them with the scene.
		_msgBoxes_stack = new List<MessageBox>{};
		_msgBoxes_currentlyShowed = null;
	}
}
