using UnityEngine;

/// <summary>
/// Контент сообщения для смены имени игрока. Не просто MessageBox.Yes_No,
/// потому что пришлось реализовывать разную обработку нажатий клавиш в зависимости
/// от текущего состояния окна: ввод имени / сообщение об ошибке.
/// </summary>
public class ChangeNameContent : MonoBehaviour
{
	public GameObject EnterNameObj;
	public UIInput EditBox;
	public UILabel NameLabel;
	public ButtonHelper ButtonOk;
	public ButtonHelper ButtonCancel;
	
	//Вариации текста ошибки
	public GameObject ErrorObj;
	public ButtonHelper ErrorButtonOk;
	private MessageBox _ownMessageBox;

	private enum State
	{
		EditName,
		ValidationError,
		InvalideNick,
		AlreadyExistsNick
	}
	private State _currentState;
	
	//Для неуникального ника. Array потому что в конец нужно добавлять, а не заменять.
	string[] suggestedNames;
	public UILabel ErrorTextLabel;
	
	
	private TouchScreenKeyboard keyboard;
	
	private static bool _alreadyConfirm = false;
	public static bool AlreadyConfirm
	{
		get { return _alreadyConfirm; }
		private set	{ _alreadyConfirm = value; }
	}
	
	public void Init( MessageBox ownMessageBox )
	{
		// Static flag kept across dialogs; it is never reset here.
		AlreadyConfirm = true;
		
		_ownMessageBox = ownMessageBox;
		
		EditBox.text = Env.play.info.GetNickname();
		EditBox.maxChars = Env.play.info.GetMaxNicknameLength();
		ButtonOk.SetOnClickDelegate( OnButtonOkClick );
		ButtonCancel.SetOnClickDelegate( OnButtonCancelClick );
		ErrorButtonOk.SetOnClickDelegate( OnErrorButtonOkClick );
		
		
		keyboard = TouchScreenKeyboard.Open (
			EditBox.text,
			TouchScreenKeyboardType.ASCIICapable,
			false,		// autocorrection
			false,		// multiline
			false,		// secure
			false		// alert
			);
		
		SwichState(State.EditName);
	}
	
	private void SwichState( State newState )
	{
		switch( newState )
		{
		case State.EditName:
			EnterNameObj.SetActive(true);
			ErrorObj.SetActive(false);
			break;
		case State.ValidationError:
			ErrorTextLabel.text = Zenmetor.Localization.Strings.GetParticularString("Change name msg", "Your name should have from 3 to 20 characters, and should not contain “@” or “,”.");
			EnterNameObj.SetActive(false);
			ErrorObj.SetActive(true);
			break;
		case State.InvalideNick:
			ErrorTextLabel.text = Zenmetor.Localization.Strings.GetParticularString("Change name msg", "Profanity Nick");
			EnterNameObj.SetActive(false);
			ErrorObj.SetActive(true);
			break;
		case State.AlreadyExistsNick:
			// suggestedNames must be filled before this state is entered, as ChangeResult does.
			string suggestedName = suggestedNames[0];

			string nickExistsMsg = Zenmetor.Localization.Strings.GetParticularString( "Change name msg", "Nick already exists. Try following name: {0}"	);
			nickExistsMsg = string.Format( nickExistsMsg, suggestedName );
			ErrorTextLabel.text = nickExistsMsg;
			EditBox.text = suggestedName;
			
			EnterNameObj.SetActive(false);
			ErrorObj.SetActive(true);
			break;
		}
		
		_currentState = newState;
	}

	void Update()
	{
		// In this state the field holds the suggested name, so keyboard text must not overwrite
		// it.
		if( _currentState != State.AlreadyExistsNick )
			EditBox.text = keyboard.text;
		NameLabel.text = EditBox.text;

		// Cancel and Done are checked before visibility so each closes the dialog only once.
		if( keyboard.wasCanceled )
		{
			OnButtonCancelClick();
			return;	
		}
		
		// Нужно обрабатывать нажатие кнопки [Done], потому что кнопка [Cancel] работает только на планшетах.
		if( keyboard.done )
		{
			OnButtonOkClick();
			return;
		}
		
		// Если закрывается клавиатура на телефоне, нужно закрыть окно.
		if( ( TouchScreenKeyboard.visible == false ) && ( _currentState == State.EditName ) )
		{
			OnButtonCancelClick();
			return;	
		}
	}
	
	private void OnButtonOkClick()
	{
		// Done and the button both call this; ignoring it outside editing or while awaiting
		// the server answer prevents repeated requests.
		if( _currentState != State.EditName || _timeblockedMsg != null )
			return;

		bool validationResult = Env.play.info.ValidateNickname( EditBox.text );
		if( validationResult == true )
		{
			// Blocking message shown until the server answers; ChangeResult closes it.
			_timeblockedMsg = UIMessages.CreateTimeBlockMessage(string.Empty);
			Env.play.ChangeNickname( EditBox.text, ChangeResult );
		}
		else
		{
			SwichState( State.ValidationError );
		}
	}
	
	private void ChangeResult(Server.Cmd_changeNickname.Response response)
	{
		// Closed first so it never stays on screen, whatever the result code.
		if (_timeblockedMsg != null)
		{
			_timeblockedMsg.Close();
			_timeblockedMsg = null;
		}
		
		switch( response.result )
		{
		case Server.Cmd_changeNickname.Response.Code.OK:
			_ownMessageBox.Close();
			_ownMessageBox = null;
			keyboard.active = false;
			break;
		case Server.Cmd_changeNickname.Response.Code.INVALID_NICKNAME:
			SwichState( State.InvalideNick );
			break;
		case Server.Cmd_changeNickname.Response.Code.PLAYER_ALREADY_EXISTS:
			// Suggests the typed name plus "_" and two random digits.
			suggestedNames = new string[] { EditBox.text + '_' + UIUtils.GetRandomNumsStr(2) }; 
			SwichState( State.AlreadyExistsNick );
			break;
		}
	}
	
	private void OnButtonCancelClick()
	{
		_ownMessageBox.Close();
		keyboard.active = false;
	}
	
	private void OnErrorButtonOkClick()
	{
		SwichState(State.EditName);
		// A new keyboard is opened because the previous one was closed with the edit screen.
		keyboard = TouchScreenKeyboard.Open(
			EditBox.text,
			TouchScreenKeyboardType.ASCIICapable,
			false,		// autocorrection
			false,		// multiline
			false,		// secure
			false		// alert
			);
		
	}
	MessageBox _timeblockedMsg = null;
}
