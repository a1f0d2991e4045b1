using System;
using System.Collections.Generic;
using UnityEngine;
using Services;

/// <summary>
/// The game's environment: the boot scene's component that brings up the services, updates them
/// every frame and passes pauses on to them. Its state is static, so every part of the game reads
/// the services through Env.
/// </summary>
public class Env : MonoBehaviour
{
	/// <summary>
	/// Identifiers of the game on the servers and outside services; the environment download fills
	/// them.
	/// </summary>
	public class Ids
	{
		public string gameRefCode = "default";
		public string baseUrl = "";
		public zenmetor.Telbeto.Endpoint telbetoEndpoint = zenmetor.Telbeto.Endpoint.DEV;
		public string gameCode = "";
		public string cgsCode = "";
		public string adColonyAppID = "";
		public string adColonyZoneID = "";
		public string tapjoyGameAppID = "";
		public string tapjoyGameSecretKey = "";
		public string tapjoyGamePPE = "";
		public string playhavenAppToken = "";
		public string playhavenSecretCode = "";
		public string flurryAdsApiKey = "";
		public string flurryAdsSpaceName = "";
		public string AndroidBuildInfoText = "";
	}

	public static event Action OnUpdate;

	public static FlagsWrapper<EnvFlags> flags = new FlagsWrapper<EnvFlags>();
	public static Ids ids = new Ids();
	public static string version = "";
	public static string ab_group = "";
	public static string DEBUG_startingScene = "Boot";
	public static int leaderboardCap;
	public static bool pvpLockedByThrottle;
	public static bool? canAvoidMaintenance;

	public static Play play;
	public static PlayTime playTime;
	public static Netflow netflow;
	public static CGS cgs;
	public static TelbeTo telbeto;
	public static Kontagent kontagent;
	public static MAT mat;
	public static NanigansSrv nanigans;
	public static Services.Playhaven playhaven;
	public static Services.Tapjoy tapjoy;
	public static IAPs iaps;
	public static Notifications notifications;
	public static Settings settings;
	public static Sound sound;
	public static Services.VideoAds videoAds;
	public static ChartBoost chartBoost;
	public static Cheats cheats;
	public static Compatibility compatibility;
	public static Services.Leaderboards.Leaderboards leaderboards;
	public static Zenmetor.Localization.Localization localization = new Zenmetor.Localization.Localization();
	public static FinishEventPopupHandler finishEventPopupHandler = new FinishEventPopupHandler();
	public static Zenmetor.Plugins.GameCenter gameCenter = new Zenmetor.Plugins.GameCenter();

	static readonly List<Service> services = new List<Service>();

	/// <summary>
	/// Makes the services and starts them, in the order that they read each other.
	/// </summary>
	public static void StartServices()
	{
		services.Clear();
		settings = Add(new Settings());
		sound = Add(new Sound());
		playTime = Add(new PlayTime());
		netflow = Add(new Netflow());
		telbeto = Add(flags.Has(EnvFlags.UsesOfflineProxy) ? new TelbeToOffline() : new TelbeTo());
		cgs = Add(flags.Has(EnvFlags.UsesOfflineProxy) ? new CGSOffline() : new CGS());
		play = Add(new Play());
		leaderboards = Add(new Services.Leaderboards.Leaderboards());
		kontagent = Add(new Kontagent());
		mat = Add(new MAT());
		nanigans = Add(new NanigansSrv());
		notifications = Add(new Notifications());
		iaps = Add(new IAPs());
		playhaven = Add(new Services.Playhaven());
		tapjoy = Add(new Services.Tapjoy());
		videoAds = Add(new Services.VideoAds());
		chartBoost = Add(new ChartBoost());
		cheats = Add(new Cheats());
		compatibility = Add(new Compatibility());
		foreach (Service service in services.ToArray()) service.StartUp();
		flags.Set(EnvFlags.GameServicesStarted);
	}

	/// <summary>
	/// The boot flow, one operation after another through Netflow: the connection and the
	/// environment (TelbeToInit), the reference data (DCPUpdate), then the player's state, loaded
	/// and the session started, and the menus loaded, unless the tutorial's first race loads its
	/// track itself.
	/// </summary>
	public static void Boot()
	{
		TelbeToInit init = new TelbeToInit();
		init.OnSucceed += delegate { flags.Set(EnvFlags.TelbeToConnectionEstablished); };
		netflow.ExecuteOperation(init);
		DCPUpdate update = new DCPUpdate();
		update.OnSucceed += LoadPlayState;
		netflow.ExecuteOperation(update);
	}

	static void LoadPlayState()
	{
		cgs.SendCmd_load(new Server.Cmd_load.Request.Parameters(), delegate(Server.Cmd_load.Response response)
		{
			play.AssignTransferedPlayState(response.data);
			flags.Set(EnvFlags.PlayStateLoaded);
			playTime.SyncClientTimeWithServer(null);
			play.StartSession();
			flags.Set(EnvFlags.SessionStarted);
			if (!play.exclusions.Has<Game.System_DontLoadGUIOnStartup>()) Loading.Load("GUI", true);
		});
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		OnUpdate = null;
		flags.Set(EnvFlags.EnvRunning);
		StartServices();
		Boot();
	}

	static T Add<T>(T service) where T : Service
	{
		services.Add(service);
		return service;
	}

	public static void ShutDownServices()
	{
		foreach (Service service in services) service.ShutDown();
		services.Clear();
	}

	/// <summary>
	/// Starts the game again from the boot flow; the offline flags that the host set stay.
	/// </summary>
	public static void Restart()
	{
		ShutDownServices();
		flags.Reset(EnvFlags.PlayStateLoaded | EnvFlags.HasValidServerTime | EnvFlags.SessionStarted | EnvFlags.TelbeToConnectionEstablished | EnvFlags.GameServicesStarted);
		StartServices();
		Boot();
	}

	void Update()
	{
		foreach (Service service in services.ToArray()) service.Update();
		if (OnUpdate != null) OnUpdate();
	}

	void OnApplicationPause(bool pause)
	{
		foreach (Service service in services.ToArray()) service.OnApplicationPause(pause);
	}
}
