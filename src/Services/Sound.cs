/*
 * Activates the SRSoundManager when the service starts up.
 */
using UnityEngine;


namespace Services
{
  public class Sound : Service
  {
    public Sound()
    {      
    }

    public override void StartUp()
    {
      base.StartUp();

      SRSoundManager.Activate();
    }
  }
}
