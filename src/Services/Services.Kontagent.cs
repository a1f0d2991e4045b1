/*
 * Sends gameplay, economy, IAP, progression, network and push analytics through AStats.Kontagent.
 * Every event method except PUSH__TOKEN returns early when enabled is false. Each one then
 * assembles parameter maps from Analytics.Data, merges them so that earlier maps win key clashes,
 * and passes them to LogEvent with three category strings, an event name, a numeric value and a
 * level. LogEvent strips null or empty values and JSON-encodes the rest as the last payload
 * element. The calc field must be set through AssignPlaystate before most event methods run,
 * because they call calc.OrdinalLevel() without a null check; the network methods fall back to
 * level 0 instead.
 */
namespace Services
{
  public class Kontagent : Service
  {
    /// <summary>
    /// Nested singleton logger registered under the name Env.Kontagent.
    /// </summary>
    public class Logger : LoggerSingleton<Logger>
    {
      public Logger() : base()
      {
        SetLoggerName("Env.Kontagent");
      }
    }

    /// <summary>
    /// Calculator used for levels, IAP pack and cost, and fail reasons. It wraps the state passed
    /// to AssignPlaystate, which need not be the Env.play.state that Analytics.Data reads.
    /// </summary>
    private Analytics.Calculator calc;
    public bool enabled = true;
    public bool blocked = true;

    /// <summary>
    /// Second and third category strings for PROG__TUTORIAL_STEP_COMPLETED. Because they are public
    /// fields, they can be changed at runtime to relabel those events.
    /// </summary>
    public string tutorialStepSt2 = "TUTORIAL_STEP_COMPLETED";
    public string tutorialStepSt3 = string.Empty;

    /// <summary>
    /// Shared builder for parameter maps. It holds no state, so one instance serves all calls.
    /// </summary>
    private Analytics.Data data = new Analytics.Data();

    public Kontagent() : base() {}

    /// <summary>
    /// Built anew on each access from Env.play's current event, summary and results. Two reads
    /// inside one method can therefore see different data if Env.play changes between them.
    /// </summary>
    private Analytics.EventContext currentEvent {
      get { return new Analytics.EventContext() { profile = Env.play.currentEvent, summary = Env.play.currentEventSummary, result = Env.play.currentEventResults }; }
    }

    /// <summary>
    /// Dereferences Env.play.currentEvent, so PvP events require a current event to be set. The
    /// opponent state comes from that event's pvp_opponentState.
    /// </summary>
    private Analytics.PVPContext currentPvP {
      get { return new Analytics.PVPContext() { evt = currentEvent, oppState = Env.play.currentEvent.pvp_opponentState.GetPlayState() }; }
    }

    public override void StartUp()
    {
      base.StartUp();

      AStats.Kontagent.StartSession();
    }

    public string UserId()
    {
      return string.Empty;
    }

    public void Disable()
    { enabled = false; }

    public void Enable()
    { enabled = true; }

    /// <summary>
    /// Must run before any event method that uses calc. Calling it again replaces the calculator
    /// with one over the new state.
    /// </summary>
    public void AssignPlaystate(Game.PlayState state)
    {
      calc = new Analytics.Calculator(state);
    }

    /// <summary>
    /// Copies data1 whole, then adds only the data2 keys not already present, so data1 wins
    /// clashes. For example, merging {bid:"A"} with {bid:"B", rm:"x"} yields {bid:"A", rm:"x"}.
    /// Neither input dictionary is changed.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> Merge(System.Collections.Generic.Dictionary<string, string> data1, System.Collections.Generic.Dictionary<string, string> data2)
    {
      System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
      foreach(string key in data1.Keys) result.Add(key, data1[key]);

      foreach(string key in data2.Keys) {
        if (!result.ContainsKey(key)) result.Add(key, data2[key]);
      }
      return result;
    }

    /// <summary>
    /// Same precedence extended to three maps: data1 wins over data2, and data2 wins over data3.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> Merge(System.Collections.Generic.Dictionary<string, string> data1, System.Collections.Generic.Dictionary<string, string> data2, System.Collections.Generic.Dictionary<string, string> data3)
    {
      System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
      foreach(string key in data1.Keys) result.Add(key, data1[key]);

      foreach(string key in data2.Keys) {
        if (!result.ContainsKey(key)) result.Add(key, data2[key]);
      }

      foreach(string key in data3.Keys) {
        if (!result.ContainsKey(key)) result.Add(key, data3[key]);
      }
      return result;
    }

    /// <summary>
    /// Builds the payload in a fixed order: st1, st2, st3, level, value, then the JSON of data.
    /// level comes before value in the array even though the parameter list names value first.
    /// </summary>
    private void LogEvent(string st1, string st2, string st3, string name, int value, int level, System.Collections.Generic.Dictionary<string, string> data)
    {
      if (data != null) {
        // Keys are copied to a list first because removing entries while enumerating a
        // dictionary's Keys throws. Every null or empty value is dropped, so such fields are
        // absent from the JSON rather than blank. This changes the caller's map.
        foreach(string key in System.Linq.Enumerable.ToList(data.Keys)) {
          if(string.IsNullOrEmpty(data[key])) data.Remove(key);
        }
      }
      // st1, st2, st3 and name are dereferenced through ToString, so none of them may be null.
      AStats.Kontagent.LogEvent(name.ToString(), new string[] {st1.ToString(), st2.ToString(), st3.ToString(), level.ToString(), value.ToString(), Zenmetor.JSON.JSONCodec.Encode(data) });
    }

    #region IAP FUNCTIONS
    public void IAPS__ADDCURRENCY_BTN_CLICKED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      // The event name is the raw context.origin and the value is 0. The other IAP events use the
      // pack name and cost instead.
      LogEvent("IAP", "IAP_ADD_CURRENCY_CLICKED", string.Empty, context.origin, 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
    }

    public void IAPS__PURCHASE_CLICKED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      LogEvent("IAP", "IAP_PURCHASE_CLICKED", string.Empty, calc.IAPPack(context), calc.IAPCost(context), calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
    }

    public void IAPS__PURCHASE_CANCELED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      LogEvent("IAP", "IAP_CANCEL_CLICKED", string.Empty, calc.IAPPack(context), calc.IAPCost(context), calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
    }

    public void IAPS__PURCHASE_FAILED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      LogEvent("IAP", "IAP_FAIL", string.Empty, calc.IAPPack(context), calc.IAPCost(context), calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
    }
	
    public void IAPS__VALIDATION_FAILED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      LogEvent("IAP", "IAP_VALIDATION_FAILED", string.Empty, calc.IAPPack(context), calc.IAPCost(context), calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
    }

    public void IAPS__PURCHASE_SUCCESSED(Analytics.IAPContext context)
    {
      if ( ! enabled) return;
      LogEvent("IAP", "IAP_SUCCESS", string.Empty, calc.IAPPack(context), calc.IAPCost(context), calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetIAPData(context)));
      // Revenue is reported in hundredths of the default price, rounded: a price of 4.99 becomes
      // 499. It is skipped when the context has no iap, but IAP_SUCCESS is still logged.
      if (context.iap != null) AStats.Kontagent.RevenueTracking(UnityEngine.Mathf.RoundToInt(context.iap.defaultPrice * 100f));
    }
    #endregion

    #region ECO FUNCTIONS
    public void ECO__HC_ACQUIRED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      // Only the HC acquisition puts the currency source in st3; the SC and token variants leave
      // it empty. All three use ReceiveCurrency, so source, currency and amount go into the map.
      LogEvent("ECO", "HC_SOURCE", context.currencySource.ToString(), "HC_SOURCE", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ReceiveCurrency)));
    }

    public void ECO__HC_SINK(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      // The HC sink uses the item category as its event name, while the SC and token sinks use a
      // fixed name. All of them pass the spent amount as the value.
      LogEvent("ECO", "HC_SINK", string.Empty, context.itemCategory.ToString(), context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.SpendCurrency)));
    }

    public void ECO__SC_ACQUIRED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "SC_SOURCE", string.Empty, "SC_SOURCE", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ReceiveCurrency)));
    }

    public void ECO__SC_SINK(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "SC_SINK", string.Empty, "SC_SINK", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.SpendCurrency)));
    }

    public void ECO__TOKEN_ACQUIRED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "TOKEN_SOURCE", string.Empty, "TOKEN_SOURCE", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ReceiveCurrency)));
    }

    public void ECO__TOKEN_SINK(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "TOKEN_SINK", string.Empty, "TOKEN_SINK", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.SpendCurrency)));
    }

    public void ECO__REWARD_RECEIVED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      // The value is currencyAmount, while the item details come from the ReceiveReward map, where
      // an amount of 0 becomes item_amt "1".
      LogEvent("ECO", "REWARD_RECEIVED", string.Empty, "REWARD_RECEIVED", context.currencyAmount, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ReceiveReward)));
    }

    public void ECO__MECHANIC_RECOMMENDED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      // Recommendation events carry value 0. The mechanic and item variants differ only in st2 and
      // name, and all share the ItemRecommend map.
      LogEvent("ECO", "MECHANIC_RECOMMEND", string.Empty, "MECHANIC_RECOMMEND", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ItemRecommend)));
    }

    public void ECO__MECHANIC_RECOMMEND_ACCEPTED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "MECHANIC_RECOMMEND_CLICKED", string.Empty, "MECHANIC_RECOMMEND_CLICKED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ItemRecommend)));
    }

    public void ECO__ITEM_RECOMMEND(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "ITEM_RECOMMEND", string.Empty, "ITEM_RECOMMEND", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ItemRecommend)));
    }
    
    public void ECO__ITEM_RECOMMEND_CLICKED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "ITEM_RECOMMEND_CLICKED", string.Empty, "ITEM_RECOMMEND_CLICKED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ItemRecommend)));
    }
    
    public void ECO__ITEM_RECOMMEND_PURCHASED(Analytics.EconomyContext context)
    {
      if ( ! enabled) return;
      LogEvent("ECO", "ITEM_RECOMMEND_PURCHASED", string.Empty, "ITEM_RECOMMEND_PURCHASED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetEconomyData(context, Analytics.EconomyTransaction.ItemRecommend)));
    }

    #endregion

    #region MYSTERY BOX FUNCTIONS
    public void MBOX__OPENED(Analytics.MysteryBoxContext context)
    {
      if ( ! enabled) return;
      // Logged under the CUSTOM category with value 0; the box details come from
      // GetMysteryBoxData.
      LogEvent("CUSTOM", "MBOX_CONTENT", string.Empty, "MBOX_CONTENT", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetMysteryBoxData(context)));
    }
    #endregion

    #region Progression methods
    public void PROG__PVE_RACE_STARTED()
    {
      if ( ! enabled) return;
      // Every PvE start is logged as STANDARD. Story races also log a second, otherwise identical
      // event with st3 STORY, so a story start produces two RACE_STARTED events.
      LogEvent("PROG", "RACE_STARTED", "STANDARD", "RACE_STARTED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, false)));
      // The story check reads profile.evt.parentEvtChain, so a non-null profile also needs its evt
      // and chain set.
      if (currentEvent.profile != null) {
        if (currentEvent.profile.evt.parentEvtChain.isStory) LogEvent("PROG", "RACE_STARTED", "STORY", "RACE_STARTED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, false)));
      }
    }
    
    public void PROG__PVP_RACE_STARTED()
    {
      if ( ! enabled) return;
      LogEvent("PROG", "RACE_STARTED", "PVP", "RACE_STARTED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetPVPData(currentPvP, false)));
    }

    public void PROG__PVE_RACE_FAILED(bool byQuit, bool byRestartInRace)
    {
      if ( ! enabled) return;
      // Results are attached only for a real failure: quitting or restarting mid-race passes
      // false, so prslt, orslt, pscore and oscore are left out. The failure reason from calc
      // becomes the event name.
      LogEvent("PROG", "RACE_FAILED", "STANDARD", calc.FailReason(currentEvent, byQuit, byRestartInRace), 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, ( ! byQuit && ! byRestartInRace))));
      if (currentEvent.profile != null) {
        if (currentEvent.profile.evt.parentEvtChain.isStory) LogEvent("PROG", "RACE_FAILED", "STORY", calc.FailReason(currentEvent, byQuit, byRestartInRace), 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, ( ! byQuit && ! byRestartInRace))));
      }
    }
    
    public void PROG__PVP_RACE_FAILED(bool byQuit)
    {
      if ( ! enabled) return;
      // Only quitting suppresses results here, and false is passed to FailReason as the restart
      // flag.
      LogEvent("PROG", "RACE_FAILED", "PVP", calc.FailReason(currentEvent, byQuit, false), 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetPVPData(currentPvP, ( ! byQuit))));
    }

    public void PROG__PVE_RACE_COMPLETED()
    {
      if ( ! enabled) return;
      // Completions always request race results, so currentEvent.result must be set whenever the
      // race has a profile and evt.
      LogEvent("PROG", "RACE_COMPLETED", "STANDARD", "RACE_COMPLETED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, true)));
      if (currentEvent.profile != null) {
        if (currentEvent.profile.evt.parentEvtChain.isStory) LogEvent("PROG", "RACE_COMPLETED", "STORY", "RACE_COMPLETED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, true)));
      }
    }
    
    public void PROG__PVP_RACE_COMPLETED()
    {
      if ( ! enabled) return;
      LogEvent("PROG", "RACE_COMPLETED", "PVP", "RACE_COMPLETED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetPVPData(currentPvP, true)));
    }

    public void PROG__TUTORIAL_STARTED()
    {
      if ( ! enabled) return;
      // Tutorial start and completion use level 0 rather than the ordinal level.
      LogEvent("PROG", "TUTORIAL_STARTED", string.Empty, "TUTORIAL_STARTED", 0, 0, Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, false)));
    }
    public void PROG__TUTORIAL_STEP_COMPLETED(Game.TutorialStep customTutorialStep)
    {
      // INVALID steps are dropped. The step's integer value is sent as the level and its enum name
      // as the event name, with only the default data attached.
      if (!enabled || customTutorialStep == Game.TutorialStep.INVALID) return;
       LogEvent("PROG", tutorialStepSt2, tutorialStepSt3, string.Format("{0}", customTutorialStep.ToString()), 0, (int)customTutorialStep, data.GetDefaultData());
    }

    public void PROG__PVP_TUTORIAL_STEP_COMPLETED(Game.PvpTutorialStep tutorialStep)
    {
      if (!enabled) return;
      // PvP tutorial steps use fixed category strings, not the public tutorialStepSt2 and
      // tutorialStepSt3 fields.
      LogEvent("PROG", "TUTORIAL_STEP_COMPLETED", "PVP", string.Format("{0}", tutorialStep.ToString()), 0, (int)tutorialStep, data.GetDefaultData());
      UnityEngine.Debug.Log("Event sent " + string.Format("{0}", tutorialStep.ToString()));
    }

    public void PROG__TUTORIAL_COMPLETED()
    {
      if ( ! enabled) return;
      LogEvent("PROG", "TUTORIAL_COMPLETED", string.Empty, "TUTORIAL_COMPLETED", 0, 0, Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, false)));
    }

    public void PROG__LEVEL_UP(int levelAchieved)
    {
      if ( ! enabled) return;
      // The achieved level is passed as the level argument in place of calc.OrdinalLevel().
      LogEvent("PROG", "LEVEL_UP", "PLAYER", "LEVEL_UP", 0, levelAchieved, Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, false)));
    }

    public void PROG__TIER_UP(int tierAchieved)
    {
      if ( ! enabled) return;
      // Tier-ups share the LEVEL_UP name with player level-ups and are told apart by st3 GAME.
      // Race results are requested, so result data must exist when a race profile is set.
      LogEvent("PROG", "LEVEL_UP", "GAME", "LEVEL_UP", 0, tierAchieved, Merge(data.GetDefaultData(), data.GetProgressionData(currentEvent, true)));
    }

    public void PROG__WINSTREAK_UP(int winsInRow)
    {
      if ( ! enabled) return;
      // The streak length becomes the level argument.
      LogEvent("PROG", "WINSTREAK", "PVP", "WINSTREAK", 0, winsInRow, Merge(data.GetDefaultData(), data.GetPVPData(currentPvP, true)));
    }

    public void PROG__WINSTREAK_ENDS()
    {
      if ( ! enabled) return;
      // Results are included only when the current results hold a player result.
      // Env.play.currentEventResults itself must not be null.
      LogEvent("PROG", "WINSTREAK_ENDED", "PVP", "WINSTREAK_ENDED", 0, calc.OrdinalLevel(), Merge(data.GetDefaultData(), data.GetPVPData(currentPvP, ! (Env.play.currentEventResults.playerResult == null))));
    }
    #endregion

    #region Application methods
    public void APP__NETWORK_OPP_FAILED(Services.OperationError error)
    {
      if ( ! enabled) return;
      int level = 0;
      System.Collections.Generic.Dictionary<string, string> defaultData = new System.Collections.Generic.Dictionary<string, string>();
      // Default data and level are filled in only when calc, data and a loaded play state are all
      // present. Errors raised before loading still log, with level 0 and only the network status
      // and error path.
      if (calc != null && data != null && Env.flags.Has(EnvFlags.PlayStateLoaded)) {
        level = calc.OrdinalLevel();
        defaultData = data.GetDefaultData();
      }

      // The operation code becomes st3 and the failure code becomes the event name.
      LogEvent("APP", "ERROR", error.oppCode.ToString(), error.failCode.ToString(), 0, level, Merge(defaultData, data.GetErrorData(error)));
    }
    
    public void APP__NETWORK_OPP_COMPLETE(Services.Operation operation)
    {
      if ( ! enabled) return;
      int level = 0;
      System.Collections.Generic.Dictionary<string, string> defaultData = new System.Collections.Generic.Dictionary<string, string>();
      if (calc != null && data != null && Env.flags.Has(EnvFlags.PlayStateLoaded)) {
        level = calc.OrdinalLevel();
        defaultData = data.GetDefaultData();
      }
      // By default the operation's class name is the event name. For a ServerRequest, the class
      // name moves to st3 and the CGS request's name becomes the event name: a request class X
      // wrapping request Y logs st3 X and name Y.
      string oppName = operation.GetType().Name;
      string reqName = string.Empty;
      if ((operation as Services.ServerRequest) != null) {
        reqName = oppName;
        oppName = (operation as Services.ServerRequest).GetCGSRequest().GetName();
      }
      // The value is the operation's elapsed time in milliseconds, truncated to int.
      LogEvent("APP", "NETWORK_OPP", reqName, oppName, (int)(operation.GetTimeSinceStartMs()), level, defaultData);
    }
    #endregion

    #region Push notifications functions
    public void PUSH__TOKEN(string token)
    {
      // Sent regardless of enabled. A null or empty token is removed by LogEvent, leaving an empty
      // JSON object.
      LogEvent("PUSH_TOKEN", string.Empty, string.Empty, "PUSH_TOKEN", 0, 0, new System.Collections.Generic.Dictionary<string, string>() { { "push_token", token } });
    }
    #endregion
  }
}
