/*
 * Reports app-tracking actions to AStats.MobileAppTracking: tutorial completion, app open and
 * close, purchase revenue, and gameplay-time milestones at 15, 30 and 60 minutes. StartUp
 * initializes tracking and subscribes to completed purchases. Update polls play time and fires
 * each milestone once per instance.
 */
namespace Services {
  public class MAT : Service {
    public bool enabled = true;
    public bool blocked = true;

    private System.Collections.Generic.List<TimeInGameEvent> timeInGameEvents = new System.Collections.Generic.List<TimeInGameEvent>();
    /// <summary>
    /// Sent starts as true when the milestone had already been reached at creation, so a milestone
    /// that was passed before is not reported.
    /// </summary>
    private class TimeInGameEvent {
      public int Min;
      public string EventName;
      public bool Sent;
      public TimeInGameEvent(int min, int timeInGameMin) {
        this.Min = min;
        this.EventName = "event_" + min.ToString();
        this.Sent = timeInGameMin >= min;
      }
    }
    /// <summary>
    /// -1 marks that the milestones are not yet built; the first Update replaces it with the whole
    /// minutes played.
    /// </summary>
    private int timeInGameMin = -1;

    public MAT() : base() {}

    public override void StartUp() 
    {
      base.StartUp();
      AStats.MobileAppTracking.Init();
      Env.iaps.OnPurchaseCompleted += Handle_OnPurchaseCompleted;
    }

    /// <summary>
    /// Finds the first IAPRef whose productId matches and reports its defaultPrice as USD revenue;
    /// an unknown product reports nothing. This handler does not check enabled.
    /// </summary>
    private void Handle_OnPurchaseCompleted(IAPs.Transaction t) {
      Game.IAPRef iapRef = null;
      foreach(Game.IAPRef iAPRef in Env.play.reference.GetAll<Game.IAPRef>()) {
        if (iAPRef.productId == t.productId) {
          iapRef = iAPRef;
          break;
        }
      }
      if (iapRef != null) AStats.MobileAppTracking.RevenueTracking("iap_purchased", iapRef.defaultPrice, "USD");
    }

    public void Disable()
    { enabled = false; }

    public void Enable()
    { enabled = true; }

    public void TUTORIAL__COMPLETED() 
    {
      if ( ! enabled) return;
      AStats.MobileAppTracking.TrackAction("tutorial_complete");
    }

    public void APP__PAUSED(bool pause)
    {
      if ( ! enabled) return;
      // Pausing reports "close" and resuming reports "open".
      AStats.MobileAppTracking.TrackAction(pause ? "close" : "open");
    }

    private void APP__GAMEPLAY_TIME(int min, TimeInGameEvent tigEvent)
    {
      if ( ! enabled) return;
      // Fires only the first time the minute count reaches the threshold.
      if ( ! tigEvent.Sent && min >= tigEvent.Min) {
        AStats.MobileAppTracking.TrackAction(tigEvent.EventName);
        tigEvent.Sent = true;
      }
    }

    public override void Update() 
    {
      base.Update();

      // On the first Update, the minutes already played decide which milestones start as sent.
      // With 20 minutes played, event_15 is marked sent while event_30 and event_60 wait.
      if (timeInGameMin == -1) {
        timeInGameMin = Env.playTime.GetTimeInGame(false) / 60;
        timeInGameEvents.Add(new TimeInGameEvent(15, timeInGameMin));
        timeInGameEvents.Add(new TimeInGameEvent(30, timeInGameMin));
        timeInGameEvents.Add(new TimeInGameEvent(60, timeInGameMin));
      }

      int inGameSeconds = Env.playTime.GetTimeInGame(false);
      int min = inGameSeconds / 60;
      // Milestones are checked only when a new whole minute has passed. Seconds are floored, so
      // 119 s counts as minute 1.
      if (min > timeInGameMin) {
        timeInGameEvents.ForEach(tigEvent => APP__GAMEPLAY_TIME(min, tigEvent));
        timeInGameMin = min;
        Env.playTime.GetTimeInGame(true);
      }
    }

    public override void OnApplicationPause(bool pause)
    {
      APP__PAUSED(pause);
    }
  }
}
