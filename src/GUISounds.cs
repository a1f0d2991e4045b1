/*
 * Singleton that plays menu and HUD sound effects chosen through the Sounds enum. Awake maps each
 * enum value to a SoundInfo holding a sound name. On Play, a SoundInfo fetches its effect from the
 * sound manager on first use, disposes any previous instance and spawns a fresh one, so each sound
 * has at most one live instance. Stop halts and releases that instance.
 */
using UnityEngine;
using Zenmetor;
using Zenmetor.SoundManager;

public class GUISounds : MonoSingleton<GUISounds> 
{
	
	//pub 
	public enum Sounds
	{
		/// <summary>
		/// None is ignored by Play and Stop; every other value is used directly as an index into
		/// _sounds.
		/// </summary>
		None = -1,
		Click = 0,
		ButtonSelection,
		Error,
		PopUpWindow,
		RecieveHC,
		RecieveSC,
		SpendHC,
		SpendSC,
		TrickLearned,
		UpgradeInstalled,
		EnrgyFill,
		GoodHUDButtonPress,
		MissHUDButtonPress,
		WinRace,
		LoseRace,
		LevelUp,
		RaceStartClick,
        CompleteMissionSlide
	}

	//priv
	class SoundInfo
	{
		private string _soundName;

		private ISoundEffect _soundEffect;
		private ISoundEffectInstance _soundInstance;

		public SoundInfo(string soundName)
		{
			_soundName = soundName;
		}

		public void Play()
		{
			// The effect is looked up lazily and cached; a null result is retried on the next
			// Play.
			if(null == _soundEffect && ! string.IsNullOrEmpty(_soundName))
				_soundEffect = SRSoundManager.smInstance.GetEffect(_soundName);

			// Replaying disposes the previous instance, cutting off that sound if it is still
			// playing.
			if(null != _soundInstance)
			{
				_soundInstance.Dispose();
				_soundInstance = null;
			}

			if(null != _soundEffect)
			{
				_soundInstance = _soundEffect.SpawnInstance();
				if(null != _soundInstance)
				{
					_soundInstance.Play();
				}
			}
		}

		public void Stop()
		{
			if(null != _soundInstance)
			{
				_soundInstance.Stop();
				_soundInstance.Dispose();
				_soundInstance = null;
			}
		}
	}
	private SoundInfo[] _sounds;
	
	void Awake()
	{
		// Size 18 matches the non-None values, Click (0) through CompleteMissionSlide (17); a new
		// enum value needs a larger array and its own entry.
		_sounds = new SoundInfo[18];
		
		_sounds[(int)Sounds.Click] = new SoundInfo("menu_button_click");
		_sounds[(int)Sounds.ButtonSelection] = new SoundInfo("menu_button_selection");
		_sounds[(int)Sounds.Error] = new SoundInfo("menu_error");
		_sounds[(int)Sounds.PopUpWindow] = new SoundInfo("menu_popup_window");
		_sounds[(int)Sounds.RecieveHC] = new SoundInfo("menu_recieve_hc");
		_sounds[(int)Sounds.RecieveSC] = new SoundInfo("menu_recieve_sc");
		_sounds[(int)Sounds.SpendHC] = new SoundInfo("menu_spend_hc");
		_sounds[(int)Sounds.SpendSC] = new SoundInfo("menu_spend_sc");
		_sounds[(int)Sounds.TrickLearned] = new SoundInfo("menu_trick_learned");
		_sounds[(int)Sounds.UpgradeInstalled] = new SoundInfo("menu_upgrade_installed");
		_sounds[(int)Sounds.EnrgyFill] = new SoundInfo("menu_fuel_refill");
		_sounds[(int)Sounds.GoodHUDButtonPress] = new SoundInfo("gui_normal_press");
		_sounds[(int)Sounds.MissHUDButtonPress] = new SoundInfo("gui_miss_press");
		_sounds[(int)Sounds.WinRace] = new SoundInfo("win_race");
		_sounds[(int)Sounds.LoseRace] = new SoundInfo("lose_race");
		_sounds[(int)Sounds.LevelUp] = new SoundInfo("level_up");
		_sounds[(int)Sounds.RaceStartClick] = new SoundInfo("menu_start_button");
        _sounds[(int)Sounds.CompleteMissionSlide] = new SoundInfo("gui_complete_mission_slide");
	}        

	//pub
	public void Play(Sounds sound)
	{
		if(sound == Sounds.None)
			return;
        // Relies on Awake having filled the array before any Play or Stop.
        _sounds[(int)sound].Play();
	}

	public void Stop(Sounds sound)
	{
		if(sound == Sounds.None)
			return;
        _sounds[(int)sound].Stop();
	}

	void OnDestroy()
	{
	}
}
