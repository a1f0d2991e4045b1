using UnityEngine;

/// <summary>
/// Moves between the game's scenes (Boot, GUI, the race tracks, PostGameplay): Load puts the
/// loading screen up, when asked, and loads the level through Application.LoadLevel. The loading
/// object is kept across the load, so it knows the level it came from.
/// </summary>
public class Loading : MonoBehaviour
{
	public static Loading CurrentInstance { get; private set; }

	/// <summary>
	/// The loading screen's picture; enabled while a loading screen shows.
	/// </summary>
	public UITexture LoadingScr;

	/// <summary>
	/// The tutorial's hint on the loading screen, while the tutorial overrides it.
	/// </summary>
	public UILabel TutorialHintLabel;

	private Game.UI_OverrideLoadingScreen _tutorialScreen;

	private static string _fromLevelName = "";
	private static bool _gameplayLoading;

	/// <summary>
	/// Level that was open when the current one was asked for ("Boot" after the start).
	/// </summary>
	public static string GetLoadingFromLevelName()
	{
		return _fromLevelName;
	}

	/// <summary>
	/// True while a race track is being loaded, from Load until the track's scene starts.
	/// </summary>
	public static bool IsGameplayLoadingProgress()
	{
		return _gameplayLoading;
	}

	/// <summary>
	/// Loads a level; showLoadingScreen puts the loading screen over the switch.
	/// </summary>
	public static void Load(string levelName, bool showLoadingScreen)
	{
		Load(levelName, showLoadingScreen, false);
	}

	/// <summary>
	/// isGameplay marks a race track, for IsGameplayLoadingProgress. A loading screen that the
	/// tutorial overrides shows its hint and tells the tutorial that it shows, and that it closes.
	/// </summary>
	public static void Load(string levelName, bool showLoadingScreen, bool isGameplay)
	{
		if (null == CurrentInstance)
			Instantiate(Resources.Load("Prefabs/Loading"));   // its Awake makes it the current one
		_fromLevelName = Application.loadedLevelName;
		_gameplayLoading = isGameplay;
		if (null != CurrentInstance.LoadingScr)
			CurrentInstance.LoadingScr.enabled = showLoadingScreen;
		Game.UI_OverrideLoadingScreen tutorialScreen = showLoadingScreen ? Env.play.exclusions.Get<Game.UI_OverrideLoadingScreen>() : null;
		CurrentInstance._tutorialScreen = tutorialScreen;
		CurrentInstance.TutorialHintLabel.text = null != tutorialScreen ? tutorialScreen.TutorialHintText : string.Empty;
		if (null != tutorialScreen)
			LangUtils.InvokeEvent(tutorialScreen.OnShow);
		Application.LoadLevel(levelName);
	}

	void Awake()
	{
		if (null != CurrentInstance && CurrentInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		CurrentInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The new level's objects have started by the first frame after the load: the loading screen
	/// goes down and UIManager is told. A race track has loaded once its HUD is up; its objects are
	/// then told OnLoadingComplete (the Race starts the race on it).
	/// </summary>
	void Update()
	{
		if (null != LoadingScr && LoadingScr.enabled && UIManager.IsLoaded())
		{
			LoadingScr.enabled = false;
			if (null != _tutorialScreen)
				LangUtils.InvokeEvent(_tutorialScreen.OnClose);
			UIManager.OnLoadingFinished();
		}
		if (_gameplayLoading && UIManager.IsOnHUD())
		{
			_gameplayLoading = false;
			foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
				go.SendMessage("OnLoadingComplete", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ApplicationQuit()
	{
		Application.Quit();
	}

	void OnDestroy()
	{
		if (CurrentInstance == this)
			CurrentInstance = null;
	}
}
