/*
 * Fills the event details panel with the event's race mode, icon or character avatar, description,
 * difficulty lamps, win rewards and fuel cost. Show stores the three refs and the selected
 * vehicle, then fills each widget from Env.play.info. Update polls the selected vehicle every
 * frame and, when it changes, re-runs Show with the stored refs so that the difficulty, reward and
 * cost values are redrawn. Update does nothing until Show has stored a vehicle. Hide destroys the
 * avatar before it deactivates the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Zenmetor.Localization;


public class RaceMapEventInfoPanel : MonoBehaviour
{
	public UILabel RaceModeLabel;
	public UILabel RaceTypeDescriptionLabel;
	public UILabel DifficultyLabel;
	
	public UISprite DifficultyLamp1;
	public UISprite DifficultyLamp2;
	public UISprite DifficultyLamp3;
	public UISprite DifficultyLamp4;
	
	public UILabel Rewards1ValueLabel;
	public UISprite Rewards1SCIcon;
	public UISprite Rewards1HCIcon;
	
	public UILabel Rewards2ValueLabel;
	public UISprite Rewards2SCIcon;
	public UISprite Rewards2HCIcon;
	
	public GameObject ImageCup;
	public GameObject ImageFlag;
	public GameObject ImageCalendar;
	
	public UILabel FuelPriceLabel;

    public ButtonHelper ButtonGO;
	
	public StorylineCharacterLoader CharacterIcon;
	
	private StaticEventGroupRef _currentEventGroupRef;
	private StaticEventChainRef _currentEventChainRef;
	private StaticEventRef _currentEventRef;
	
	/// <summary>
	/// Lights the first 1 to 4 lamps in a colour chosen by the difficulty and paints the rest
	/// black. For Hard, lamps 1 to 3 are yellow and lamp 4 is black. A value that no case covers
	/// leaves one lamp in the starting green and an empty label.
	/// </summary>
	void DrawDifficulty(Difficulty diff)
	{
		Color32 color = new Color32(112, 255, 77, 255);
		
		int lamps = 1;
		string diffStr = string.Empty;
		switch (diff)
		{
		case Difficulty.Easy:
			lamps = 1;
			color = new Color32(0, 139, 0, 255);
			diffStr = Strings.GetParticularString("PVE prerace screen", "DIFFICULTY");
		break;
		case Difficulty.Challenging:
			lamps = 2;
			color = new Color32(140, 255, 0, 255);
			diffStr = Strings.GetParticularString("PVE prerace screen", "DIFFICULTY");
		break;
		case Difficulty.Hard:
			lamps = 3;
			color = new Color32(255, 230, 0, 255);
			diffStr = Strings.GetParticularString("PVE prerace screen", "DIFFICULTY");
		break;
		case Difficulty.Extreme:
			lamps = 4;
			color = new Color32(255, 0, 0, 255);
			diffStr = Strings.GetParticularString("PVE prerace screen", "DIFFICULTY");
		break;
		}
		
		DifficultyLabel.text = diffStr;
		DifficultyLamp1.color = lamps > 0 ? color : new Color32(0, 0, 0, 255);
		DifficultyLamp2.color = lamps > 1 ? color : new Color32(0, 0, 0, 255);
		DifficultyLamp3.color = lamps > 2 ? color : new Color32(0, 0, 0, 255);
		DifficultyLamp4.color = lamps > 3 ? color : new Color32(0, 0, 0, 255);
	}
	
	/// <summary>
	/// Does a linear search using Equals. If the event is not in the list, it returns 0, so the
	/// labels fall back to the chain's first event.
	/// </summary>
	private int FindEventIndex(List<StaticEventRef> arr, StaticEventRef ev)
	{
		for (int i = 0; i < arr.Count; i++)
			if (arr[i].Equals(ev))
				return i;
		
		return 0;
	}
	
	/// <summary>
	/// Reads the race mode of the event at the given index in the stored chain, so Show must assign
	/// _currentEventChainRef before calling this.
	/// </summary>
	void SetRaceTypeAndModeLabels(int EventNum)
	{
		RaceModeLabel.text = UIUtils.GetRaceModeStr(_currentEventChainRef.events[EventNum].rules.raceMode);
	}
	
	public void Show(StaticEventGroupRef currentEventGroupRef, StaticEventChainRef currentEventChainRef, StaticEventRef currentEventRef)
	{
		// Stores the vehicle first so that Update has a baseline to compare against.
		_currentVehicle = Env.play.info.GetSelectedVehicle().vehicle;
		_currentEventGroupRef = currentEventGroupRef;
		_currentEventChainRef = currentEventChainRef;
		_currentEventRef = currentEventRef;
		
		List<StaticEventRef> arr = _currentEventChainRef.events;
		int num = FindEventIndex(arr, _currentEventRef);
		SetRaceTypeAndModeLabels(num);
		
		int iconNum = Random.Range(0, 100) % 3;
		
		// Removes any avatar from an earlier Show, so a refresh never leaves a stale character
		// image on screen.
		CharacterIcon.HideAndDestroy();
		
		// Without a character icon, the chain's icon string turns on at most one of the three
		// images. Any other string hides all three.
		if (string.IsNullOrEmpty(currentEventRef.charIcon))
		{
            ImageCup.gameObject.SetActive(currentEventChainRef.icon == "cup");    
            ImageFlag.gameObject.SetActive(currentEventChainRef.icon == "flag");
            ImageCalendar.gameObject.SetActive(currentEventChainRef.icon == "calendar");
		}
		else
		{
			ImageCup.gameObject.SetActive(false);
			ImageFlag.gameObject.SetActive(false);
			ImageCalendar.gameObject.SetActive(false);
			//Bring the avatar
			CharacterIcon.ShowImage("Images/Storyline/" + currentEventRef.charIcon);			
		}

        RaceTypeDescriptionLabel.text = currentEventChainRef.description;
		
		Difficulty diff = Env.play.info.GetEventDifficulty(_currentEventRef);
		DrawDifficulty(diff);
		EventReward reward = Env.play.info.GetEventReward(_currentEventRef, WinLose.Win);
		
		// When soft currency is non-zero, slot 1 shows it and slot 2 shows hard currency, which is
		// hidden if it is 0. Otherwise slot 1 shows the hard amount and slot 2 is hidden by its
		// zero count. For example, SC=0 and HC=5 gives slot 1 showing "5" with the HC icon.
		if(0 != reward.SC)
		{
			DrawRewards1(reward.SC, true);
			DrawRewards2(reward.HC, false);
		}
		else
		{
			DrawRewards1(reward.HC, false);
			DrawRewards2(0, true);
		}
		
		Resource res = Env.play.info.GetResourcesRequiredToStartEvent(_currentEventRef);
		// Uses the PvE energy cost when it is non-zero, otherwise the PvP cost.
		int requirement = res.pveEnergy != 0 ? res.pveEnergy : res.pvpEnergy;
		FuelPriceLabel.text = requirement.ToString();
		
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// A zero count hides the label and both icons. Otherwise it shows the count with exactly one
	/// currency icon.
	/// </summary>
	private void DrawRewards1(int count, bool isSoftCurrency)
	{
		if (0 == count)
		{
			Rewards1ValueLabel.gameObject.SetActive(false);
			Rewards1SCIcon.gameObject.SetActive(false);
			Rewards1HCIcon.gameObject.SetActive(false);
			return;
		}
		
		Rewards1ValueLabel.text = count.ToString();
		Rewards1ValueLabel.gameObject.SetActive(true);
		
		Rewards1SCIcon.gameObject.SetActive(isSoftCurrency);
		Rewards1HCIcon.gameObject.SetActive(!isSoftCurrency);
	}
	
	/// <summary>
	/// Applies the same rules as DrawRewards1, but to the second reward slot.
	/// </summary>
	private void DrawRewards2(int count, bool isSoftCurrency)
	{
		if (0 == count)
		{
			Rewards2ValueLabel.gameObject.SetActive(false);
			Rewards2SCIcon.gameObject.SetActive(false);
			Rewards2HCIcon.gameObject.SetActive(false);
			return;
		}
				
		Rewards2ValueLabel.text = count.ToString();
		Rewards2ValueLabel.gameObject.SetActive(true);
		
		Rewards2SCIcon.gameObject.SetActive(isSoftCurrency);
		Rewards2HCIcon.gameObject.SetActive(!isSoftCurrency);
	}

    public void Hide()
    {
		CharacterIcon.HideAndDestroy();
        gameObject.SetActive(false);
    }
	
	/// <summary>
	/// Stays null until the first Show call, which keeps Update idle before then.
	/// </summary>
	VehicleRef _currentVehicle;
	
	private void Update()
	{
		if (null == _currentVehicle) return;
		
		VehicleRef current = Env.play.info.GetSelectedVehicle().vehicle;
		
		if (_currentVehicle == current) return;
		
		_currentVehicle = current;
		
		Show(_currentEventGroupRef, _currentEventChainRef, _currentEventRef); //refresh!
	}
}
