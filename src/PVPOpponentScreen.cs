using UnityEngine;
using Game;

/// <summary>
/// PvP pre-race screen: looks up an opponent for the chosen race mode, shows both riders, and starts
/// the ranked race, plain or boosted; another opponent can be looked up instead.
/// </summary>
public class PVPOpponentScreen : GUIScreen
{
	public PVPOpponentPlate PlayerPlate;
	public PVPOpponentPlate OpponentPlate;

	public ButtonHelper ButtonGoNormalRace;
	public ButtonHelper ButtonGoBoostedRace;
	public ButtonHelper ButtonGoRandomRace;

	/// <summary>
	/// Shown while the opponent is being looked up.
	/// </summary>
	public GameObject SearchingObject;

	/// <summary>
	/// Race mode that the opponent is looked up for.
	/// </summary>
	public RaceMode RaceMode { get; set; }

	/// <summary>
	/// When set, the next show looks up a new opponent; cleared once the lookup is made.
	/// </summary>
	public bool NeedRefindOpponent { get; set; }

	private bool _searching;
	private bool _opponentFound;

	protected override void OnAwake()
	{
		DefBackwardScreen = GUIManager.Instance.PVPMainScreen;

		ButtonGoNormalRace.SetFlowType(UIElement.PVP_ButtonGo_NormalRace);
		ButtonGoBoostedRace.SetFlowType(UIElement.PVP_ButtonGo_BoostedRace);
		ButtonGoRandomRace.SetFlowType(UIElement.PVP_ButtonGoRandomRace);

		ButtonGoNormalRace.SetOnClickDelegate(() => StartRace(false));
		ButtonGoBoostedRace.SetOnClickDelegate(() => StartRace(true));
		ButtonGoRandomRace.SetOnClickDelegate(FindOpponent);
	}

	protected override void OnShow()
	{
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);

		FillPlayerPlate();

		if (NeedRefindOpponent || !_opponentFound)
			FindOpponent();
		else
			UpdateButtons();

		UI_PvpPreraceScreenHandler handler = Env.play.GetExclusion<UI_PvpPreraceScreenHandler>();
		if (handler != null && handler.onShow != null)
			handler.onShow();
	}

	protected override void OnHide()
	{
	}

	private void FillPlayerPlate()
	{
		VehicleState vState = Env.play.info.GetSelectedVehicle();
		PlayerPlate.Init(Env.play.state.nickname, Env.play.state.lifetimePvPRank, vState,
			CountEquippedTrickItems(Env.play.info), Env.play.info.GetVehicleSocketedItems(vState.vehicle).Count);
	}

	private static int CountEquippedTrickItems(IPlayInfo info)
	{
		int count = 0;
		foreach (TrickRef trick in info.GetEquippedTricks())
		{
			// A trick with no item in its socket gives null.
			System.Collections.Generic.List<TrickSocketItemRef> items = info.GetTrickSocketedItems(trick);
			if (null != items)
				count += items.Count;
		}
		return count;
	}

	private void FindOpponent()
	{
		if (_searching)
			return;
		NeedRefindOpponent = false;
		_searching = true;
		_opponentFound = false;
		OpponentPlate.InitDefault();
		UpdateButtons();

		Env.play.FindRankedPVPEvent(RaceMode, OnOpponentFound);
	}

	private void OnOpponentFound(Server.Cmd_findRankedPvpEvent.ResponseTransfered result)
	{
		_searching = false;
		if (result.status != MatchmakingResult.OK)
		{
			MessageBox box = MessageBox.Create(Zenmetor.Localization.Strings.GetParticularString("PVP opponent screen", "OPPONENT NOT FOUND, TRY AGAIN"), string.Empty);
			box.SetButtons(Zenmetor.Localization.Strings.GetParticularString("Just OK", "OK"), () => box.Close());
			UIMessages.AddMessageBoxOnTopOfStack(box);
			UpdateButtons();
			return;
		}

		_opponentFound = true;
		PlayRules opponent = Env.play.currentEvent.pvp_opponentState;
		VehicleState vState = opponent.GetSelectedVehicle();
		OpponentPlate.Init(result.opponentName, result.opponentPlayState.lifetimePvPRank, vState,
			CountEquippedTrickItems(opponent), opponent.GetVehicleSocketedItems(vState.vehicle).Count);
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		if (null != SearchingObject)
			SearchingObject.SetActive(_searching);
		ButtonGoNormalRace.gameObject.SetActive(_opponentFound && !_searching);
		ButtonGoBoostedRace.gameObject.SetActive(_opponentFound && !_searching);
		ButtonGoRandomRace.gameObject.SetActive(!_searching);
	}

	/// <summary>
	/// Without PvP energy the refill opens and the race starts from it; otherwise the race starts
	/// once queued operations are flushed.
	/// </summary>
	private void StartRace(bool boosted)
	{
		if (!_opponentFound || _searching)
			return;

		if (Env.play.info.GetResources().pvpEnergy < 1)
		{
			EnergyScreen.RefillEnergy(true, 1, () => StartRace(boosted));
			return;
		}

		Env.play.StartRankedPVPEvent(boosted);
		// The found opponent is used up by the race; coming back looks up a new one.
		_opponentFound = false;
		Env.netflow.FlushOperationsQueue(() =>
		{
			Env.netflow.DisableExceptionsHandling();
			Racing.TrackLoader.LoadTrack(Env.play.currentEvent.evt.track.trackPrefab);
		}, Services.Netflow.FlushOptions.CheckMaintenanceStatus);
	}
}
