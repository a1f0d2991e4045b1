/*
 * Loads and saves sound and music volume through PlayerPrefs under a version key; Load runs at
 * StartUp.
 */
using UnityEngine;

namespace Services
{
  public class Settings : Service
  {
    public Settings()
    {      
    }

    public override void StartUp()
    {
      base.StartUp();

      Load();
    }

    public void Load()
    {
      // A missing version key or volume key reads as 1; any other stored version leaves both
      // volumes unchanged.
      int ver = PlayerPrefs.HasKey("ver") ? PlayerPrefs.GetInt("ver") : 1;
      switch (ver)
      {
        case 1:
          SRSoundManager.smInstance.VolumeSounds = PlayerPrefs.HasKey("soundVol") ? PlayerPrefs.GetFloat("soundVol") : 1;
          SRSoundManager.smInstance.VolumeMusic = PlayerPrefs.HasKey("musicVol") ? PlayerPrefs.GetFloat("musicVol") : 1;
          break;
      }
    }

    public void Save()
    {
      PlayerPrefs.SetInt("ver", 1);

      PlayerPrefs.SetFloat("soundVol", SRSoundManager.smInstance.VolumeSounds);
      PlayerPrefs.SetFloat("musicVol", SRSoundManager.smInstance.VolumeMusic);

      PlayerPrefs.Save();
    }
  }
}
