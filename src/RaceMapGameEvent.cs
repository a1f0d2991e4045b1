/*
 * Drives one race-map marker for an event group. Init reads progress, lock state, PvP status and
 * visibility from Env.play.info and styles the labels and sprites to match. A PvP gauntlet marker
 * shows a weekly-leaderboard countdown that refreshes itself, and it pulses its centre sprite
 * every frame. Press and drag events from two child listeners are re-raised with the marker's own
 * GameObject, so subscribers receive the marker rather than the child.
 */
using UnityEngine;
using Game;
using System;

public class RaceMapGameEvent : MonoBehaviour
{
	public StaticEventGroupRef OwnEventGroupRef { 
		get; 
		private set;  
	}
	
	/// <summary>
	/// The empty default delegates let OnPress and OnDrag invoke these fields without a null check,
	/// even when nothing has subscribed.
	/// </summary>
	public UIEventListener.BoolDelegate OnPressEvent = delegate(GameObject go, bool state) {};
	
	public UIEventListener.VectorDelegate OnDragEvent = delegate(GameObject go, Vector2 delta) {};
	
	public RaceTypePanelController RaceTypeController;
	
	public UILabel LabelSityName;
	public UILabel LabelDifficulty;
	public UILabel LabelProgress;
	public UISlider ProgressBar;
	public UISprite CenterSprite;
	public UISprite CenterLockedSprite;
	
	public UIEventListener LabelsEventListener;
	public UIEventListener BottomEventListener;
	

    /// <summary>
    /// Set to true only for unlocked groups.
    /// </summary>
    public bool IsEventNeedBezier
    {
        get;
        private set;
    }
	
	public bool IsPVP {
		get;
		private set;
	}
	
	public bool IsCurrentTier {
		get;
		private set;
	}
	
	
	/// <summary>
	/// These are the two ends of the PvP pulse that UpdatePVPColor blends between.
	/// </summary>
	private Color pvp_clr1 = new Color32(255,174,0, 255);
	private Color pvp_clr2 = new Color32(255, 240, 150, 255);
	
	private void Awake()
	{
		LabelsEventListener.onPress += OnPress;
		LabelsEventListener.onDrag += OnDrag;
		BottomEventListener.onPress += OnPress;
		BottomEventListener.onDrag += OnDrag;
	}

	public void Init(StaticEventGroupRef staticEventGroupRef)
	{
		OwnEventGroupRef = staticEventGroupRef;
		// All flags are reset because Init may run again on the same marker.
		IsEventNeedBezier = false;
		IsPVP = false;
        IsCurrentTier = false;

		float progress = Env.play.info.GetEventGroupProgress(OwnEventGroupRef);
		ProgressBar.sliderValue = progress;
		
		bool isLocked = Env.play.info.IsEventGroupLocked(staticEventGroupRef);
		SetLocked(isLocked);
		
		if (isLocked)
		{
			CenterSprite.gameObject.SetActive(false);
			CenterLockedSprite.gameObject.SetActive(true);
			
			LabelProgress.text = Zenmetor.Localization.Strings.GetParticularString("Racemap screen", "LOCKED");
			LabelProgress.color = Color.gray;
		}
		else
		{
			CenterSprite.gameObject.SetActive(true);
			CenterLockedSprite.gameObject.SetActive(false);
			
			IsEventNeedBezier = true;
			
			if (staticEventGroupRef.Equals(Env.play.info.GetPVPGauntletGroup()))
			{
				IsPVP = true;
				LabelSityName.color = new Color32(255, 174, 0, 255);
				LabelDifficulty.color = new Color32(255, 174, 0, 255);
				
				// Reuses an existing countdown component or adds one. It stays hidden until the
				// leaderboard refresh callback shows it.
				SelfCountdownLabel scl = LabelProgress.gameObject.GetComponent<SelfCountdownLabel>();
				if(null == scl)
				{
					scl = LabelProgress.gameObject.AddComponent<SelfCountdownLabel>();
				}
				
				scl.Hide();
				UpdateLeaderboardsTimer();
			}
			else
			{
				// Only unlocked groups that are not PvP get a tier check.
				IsCurrentTier = Env.play.info.GetCurrentTier() == OwnEventGroupRef.tier;
				LabelProgress.color = Color.white;
				// With progress 0.25 the text becomes "[BF4000]25%[FFFFFF] " followed by the
				// localized word, so only the percentage is tinted.
				LabelProgress.text = "[" + GetProgressHexColor(progress) + "]" + Mathf.RoundToInt(progress * 100) + "%[FFFFFF] " + Zenmetor.Localization.Strings.GetParticularString("Racemap screen", "COMPLETE");
			}
		}
		
		LabelSityName.text = OwnEventGroupRef.name;
		LabelDifficulty.text = OwnEventGroupRef.description;
		
		// Visibility is applied last, so a hidden marker is still fully initialized.
		gameObject.SetActive(Env.play.info.IsEventGroupVisible(OwnEventGroupRef));
		
	}
	
	private void UpdateLeaderboardsTimer()
	{
		Env.leaderboards.RefreshLeaderboards(OnLeaderboardsRefreshed);
	}
	
	/// <summary>
	/// Adds the weekly leaderboard's remaining time to the current UTC time to get the countdown's
	/// end. When the countdown finishes, it refreshes the leaderboards again, which repeats this
	/// cycle.
	/// </summary>
	private void OnLeaderboardsRefreshed()
	{
		LeaderboardInfo lbi = Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week);
		System.TimeSpan leaderboardEndUtc = Env.leaderboards.GetTimeToLeaderboardComplete(lbi);

		SelfCountdownLabel scl = LabelProgress.gameObject.GetComponent<SelfCountdownLabel>();
		scl.DMHSFormat = true;
		scl.Show(Env.playTime.UtcNow + leaderboardEndUtc, "[888888]{0}[FFFFFF]");
		scl.OnFinishAction = UpdateLeaderboardsTimer;
	}
	
	/// <summary>
	/// Blends linearly from red at 0 to green at 1 and writes each channel as two uppercase hex
	/// digits. For 0.25 the result is R=191, G=64, B=0, giving "BF4000".
	/// </summary>
	private string GetProgressHexColor(float progress)
	{
		
		progress = Mathf.Clamp01(progress);
		
		Color color1 = Color.red;
		Color color2 = Color.green;
		Color color = color1 * (1 - progress) + color2 * progress;
	
		string c1 = Mathf.RoundToInt(color.r * 255).ToString("X");
		if (c1.Length == 1) c1 = "0" + c1;
		
		string c2 = Mathf.RoundToInt(color.g * 255).ToString("X");
		if (c2.Length == 1) c2 = "0" + c2;
		
		string c3 = Mathf.RoundToInt(color.b * 255).ToString("X");
		if (c3.Length == 1) c3 = "0" + c3;
		
		
		return c1 + c2 + c3;
	}

	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Pulses only while the unlocked centre sprite is active.
		if(IsPVP && CenterSprite.gameObject.activeSelf)
			UpdatePVPColor();
	}
	
	private void SetLocked(bool isLocked)
	{
		
	}
	
	private void OnPress(GameObject go, bool state)
	{
		OnPressEvent(gameObject, state);
	}
	

	private void OnDrag(GameObject go, Vector2 delta)
	{
		OnDragEvent(gameObject, delta);
	}
	
	private void UpdatePVPColor()
	{
		// The rate swings between 0 and 1 roughly every 0.7 s (2π/9). At 1 the sprite is pure
		// pvp_clr1, and at 0 it is pure pvp_clr2. Using real time keeps the pulse running even
		// when Time.timeScale changes.
		float rate = 0.5f + Mathf.Sin(Time.realtimeSinceStartup * 9) * 0.5f;
		CenterSprite.color = pvp_clr1 * rate + pvp_clr2 * (1 - rate);
	}
}
