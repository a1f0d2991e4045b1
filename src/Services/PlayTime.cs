/*
 * Game-clock service. Each Update it advances a server-synced UTC time by the elapsed real time,
 * ticks every registered Timer with that period in milliseconds, and accumulates total time in
 * game. That total is written to PlayerPrefs on request. The synced time advances only while the
 * HasValidServerTime flag is set; resuming from pause clears the flag and asks the server for its
 * time again.
 */
using UnityEngine;
using System;
using Server;
using Services;

namespace Services
{
  public class PlayTime : Service
  {
    /// <summary>
    /// Seconds of unsaved play time that must build up before a save request takes effect.
    /// </summary>
    private const int SAVE_TIME_IN_GAME_PERIOD = 10; // in seconds

    float lastUpdateTime;
    float lastRealtimeSinceStartup;

    float timeInGame;
    float timeInGameInSave;
    bool saveTimeInGame;

    /// <summary>
    /// With the UsesOfflineProxy flag the device clock is returned; otherwise the utcNow field,
    /// which holds the device time until a server sync replaces it.
    /// </summary>
    public System.DateTime UtcNow {

      // Y7Y6 : read rules depend on environment

      get { return Env.flags.Has(EnvFlags.UsesOfflineProxy) ? System.DateTime.UtcNow : utcNow; }
      private set { }
    }
    private System.DateTime utcNow = System.DateTime.UtcNow;

    CachedList<Timer> timers = new CachedList<Timer>();

    public PlayTime()
    {
    }

    /// <summary>
    /// Checks if time is acquired from a trusted source
    /// or if not, can be manually adjusted by the user!
    /// </summary>
    public bool HasValidServerTime()
    {
      return Env.flags.Has(EnvFlags.HasValidServerTime);
    }

    public int GetTimeInGame(bool save)
    {
      // The write itself happens in the next Update. Example: timeInGame 125.4 with 112 last saved
      // gives 13.4 > 10, so the flag is set and 125 is returned.
      if (save && SAVE_TIME_IN_GAME_PERIOD < (timeInGame - timeInGameInSave))
      {
        saveTimeInGame = true;
      }

      

      return Mathf.RoundToInt(timeInGame);
    }
    /// <summary>
    /// Y3Y0: Use this carefully!
    /// </summary>
    public void SetClientTimeUsingServerTime(System.DateTime utcNow)
    {
      this.utcNow = utcNow;

      Env.flags.Set(EnvFlags.HasValidServerTime);
    }

    public override void StartUp()
    {
      base.StartUp();
      
      lastUpdateTime = Time.realtimeSinceStartup;
      lastRealtimeSinceStartup = Time.realtimeSinceStartup;

      timeInGame = PlayerPrefs.GetFloat("timeInGame", 0);
    }

    public override void Update()
    {
      base.Update();

      float updateTime = Time.realtimeSinceStartup;
      // Frame time in whole milliseconds, e.g. 0.0166 s becomes 17.
      int period = Mathf.RoundToInt((updateTime - lastUpdateTime) * 1000);

      if (Env.flags.Has(EnvFlags.HasValidServerTime))
      {
        utcNow = utcNow.Add(new System.TimeSpan(0, 0, 0, 0, period));
      }

      lastUpdateTime = updateTime;

      timers.Lock();
      for (int i = 0; i < timers.Count; ++i)
      {
        timers[i].Tick(period);
      }

      timeInGame += updateTime - lastRealtimeSinceStartup;
      lastRealtimeSinceStartup = updateTime;

      if (saveTimeInGame)
      {
        PlayerPrefs.SetFloat("timeInGame", timeInGame);
        timeInGameInSave = timeInGame;
        saveTimeInGame = false;
      }
    }
    
    public override void OnApplicationPause(bool pause)
    {
      if (!pause)
      {
        // Resetting this keeps the paused span out of timeInGame.
        lastRealtimeSinceStartup = Time.realtimeSinceStartup;

        // Y6Y6 : The server time is no longer trusted after resuming
        // and is synced with the server again

        Env.flags.Reset(EnvFlags.HasValidServerTime);
        
        SyncClientTimeWithServer(null);
      }
    }


    public void SyncClientTimeWithServer(Action onFinished)
    {
      // Without Env.cgs no request is sent and onFinished is never invoked.
      if (Env.cgs != null)
      {
        Env.cgs.SendCmd_serverUtcTime
        (
          new Cmd_serverUtcTime.Request.Parameters(),
          delegate (Cmd_serverUtcTime.Response response)
          {
            utcNow = response.serverTime;
            Env.flags.Set(EnvFlags.HasValidServerTime);

            LangUtils.InvokeEvent(onFinished);
          }
        );
      }
    }

    public Timer CreateTimer(float periodMs)
    {
      Timer timer = new Timer(periodMs);
      timers.Add(timer);

      return timer;
    }

    public void DestroyTimer(Timer timer)
    {
      timers.Remove(timer);
    }
  }
}
