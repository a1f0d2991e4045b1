/*
 * Builds the string-keyed parameter maps attached to analytics events. Each method creates a fresh
 * dictionary, usually computes values through a new Calculator over the current Env.play.state,
 * and adds entries under short fixed keys. Most values come from calling ToString on calculator
 * results. The maps are independent of each other, so callers combine a default map with one
 * context-specific map per event. No method keeps state between calls, so each map reflects the
 * game state at the moment it is built.
 */
namespace Analytics {
  public class Data {
    /// <summary>
    /// Collects the player-wide context that Kontagent merges into most events: the monetization
    /// flag, currency balances, levels, mission, bike, gear, sockets, tricks, ranking points, time
    /// in game and both energy pools. Keys must stay distinct, because Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> GetDefaultData() {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);

      // User Context
      data.Add("hm", calc.HasUserPreviouslyMonetized().ToString());
      data.Add("hc", calc.HardCurrencyBalance().ToString());
      data.Add("sc", calc.SoftCurrencyBalance().ToString());

      data.Add("pl", calc.PlayerLevel().ToString());
      data.Add("gl", calc.GameLevel().ToString());
      data.Add("mid", calc.MissionID().ToString());
      // BikeID, RiderGear, EquippedSocketBuffs and EquippedTricks already return strings, so they
      // are added as they are. If one of them is null or empty, Kontagent.LogEvent drops it before
      // sending.
      data.Add("bid", calc.BikeID());
      data.Add("brt", calc.BikePowerRating().ToString());
      data.Add("gid", calc.RiderGear());
      data.Add("sock", calc.EquippedSocketBuffs());
      data.Add("tid", calc.EquippedTricks());
      data.Add("rp", calc.RankingPoints().ToString());
      data.Add("tig", calc.TimeInGame().ToString());
      data.Add("pvef", calc.CurrentPVEEnergy().ToString());
      data.Add("pvpf", calc.CurrentPVPEnergy().ToString());

      return data;
    }

    /// <summary>
    /// The box name, type, context and origin are all derived by the calculator from the given
    /// context and stored under b_-prefixed keys.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> GetMysteryBoxData(MysteryBoxContext context) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);

      data.Add("b_name", calc.MysteryBoxName(context));
      data.Add("b_type", calc.MysteryBoxType(context));
      data.Add("b_cont", calc.MysteryBoxContext(context));
      data.Add("b_origin", calc.MysteryBoxOrigin(context));

      return data;
    }

    /// <summary>
    /// Every IAP field is a string computed from the context. Kontagent.LogEvent strips any that
    /// are null or empty, so a field that is empty for a given purchase step is not sent.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> GetIAPData(IAPContext context) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);

      data.Add("transaction_id", calc.IAPTransactionId(context));
      data.Add("iap_origin", calc.IAPOrigin(context));
      data.Add("fail_code", calc.IAPFailCode(context));
      data.Add("iap_pack", calc.IAPPack(context));
      data.Add("iap_recommended", calc.IAPRecommended(context));
      data.Add("iap_type", calc.IAPType(context));

      return data;
    }

    public System.Collections.Generic.Dictionary<string, string> GetEconomyData(EconomyContext context, EconomyTransaction transaction) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);

      // Race id and the FTB flag are added only when the play state is loaded and a current event
      // with its evt is set. Otherwise both keys are absent rather than empty; ftb is "1" when an
      // FTB offer exists and "0" when it does not.
      if (Env.flags.Has(EnvFlags.PlayStateLoaded) && Env.play.currentEvent != null && Env.play.currentEvent.evt != null) {
        data.Add("rid", Env.play.currentEvent.evt.id);
        data.Add("ftb", Env.play.info.GetFTBOffer() != null ? "1" : "0" );
      }

      // The transaction kind decides which context fields are read. A kind not listed here leaves
      // only the optional rid and ftb entries.
      switch(transaction) {
        case EconomyTransaction.ReceiveCurrency: {
          data.Add("source", context.currencySource.ToString());
          data.Add("cur", context.currencyType.ToString());
          data.Add("amt", context.currencyAmount.ToString());
          break;
        }

        case EconomyTransaction.SpendCurrency: {
          // The item falls back to the category name when no specific item is set, so the item key
          // is always filled for a spend.
          data.Add("item", context.item != null ? context.item.id : context.itemCategory.ToString());
          // Quantity is logged only for multiples: an itemAmount of 3 gives item_amt "3", while 1
          // or 0 leaves the key out.
          if (context.itemAmount > 1) data.Add("item_amt", context.itemAmount.ToString());
          data.Add("item_category", context.itemCategory.ToString());
          data.Add("cur", context.currencyType.ToString());
          data.Add("amt", context.currencyAmount.ToString());
          break;
        }

        case EconomyTransaction.ReceiveReward: {
          data.Add("item", context.item != null ? context.item.id : context.itemCategory.ToString());
          // An unset amount of 0 is reported as 1, so a single reward reads item_amt "1"; negative
          // values pass through unchanged. The ItemRecommend case below follows the same rule.
          int amount = context.itemAmount != 0 ? context.itemAmount : 1;
          data.Add("item_amt", amount.ToString());
          data.Add("item_category", context.itemCategory.ToString());
          break;
        }

        case EconomyTransaction.ItemRecommend: {
          data.Add("item", context.item != null ? context.item.id : context.itemCategory.ToString());
          int amount = context.itemAmount != 0 ? context.itemAmount : 1;
          data.Add("item_amt", amount.ToString());
          data.Add("item_category", context.itemCategory.ToString());
          break;
        }
      }
      return data;
    }

    /// <summary>
    /// The calculator derives the navigation origin and destination from the context.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, string> GetNavigationData(NavigationContext context) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();

      Calculator calc = new Calculator(Env.play.state);
      data.Add("origin", calc.NavigationFrom(context));
      data.Add("destination", calc.NavigationTo(context));

      return data;
    }

    public System.Collections.Generic.Dictionary<string, string> GetProgressionData(EventContext context, bool includeRaceResult) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);

      // Race fields need both a profile and its evt. Without them the map holds only md and,
      // during the tutorial, step_number.
      if (context.profile != null && context.profile.evt != null) {
        data.Add("rm", calc.RaceMode(context));
        data.Add("rtr", calc.RaceTier(context).ToString());
        data.Add("rid", calc.RaceID(context));
        data.Add("rd", calc.RaceDiffuculty(context).ToString());
        // The result fields read context.result.playerResult and opponentResult, so a caller
        // passing true must have context.result set.
        if(includeRaceResult) {
          data.Add("prslt", calc.PilotResult(context, context.result.playerResult));
          data.Add("orslt", calc.PilotResult(context, context.result.opponentResult));
          data.Add("pscore", calc.PilotFinalScore(context, context.result.playerResult).ToString());
          data.Add("oscore", calc.PilotFinalScore(context, context.result.opponentResult).ToString());
        }
      }

      data.Add("md", calc.MissionDifficulty().ToString());

      // The step number is attached only while the tutorial is still before the SHOP_COMPLETE state,
      // relying on the enum's integer order.
      if((int)Env.play.state.tutorialState < (int)(Game.TutorialState.SHOP_COMPLETE)) {
        data.Add("step_number", calc.TutorialStepNumber(context).ToString());
      }
      return data;
    }

    public System.Collections.Generic.Dictionary<string, string> GetPVPData(PVPContext context, bool includeRaceResult) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      Calculator calc = new Calculator(Env.play.state);
      // A second Calculator over the opponent's play state fills the same loadout keys, prefixed
      // with o.
      Calculator oppCalc = new Calculator(context.oppState);

      data.Add("wsw", calc.WinStreaks().ToString());
      data.Add("wst", calc.WinStreaksTier().ToString());
      // bid, brt, gid, sock and tid repeat keys from GetDefaultData. When Kontagent.Merge combines
      // the two maps, the copy from the default map is kept.
      data.Add("bid", calc.BikeID());
      data.Add("brt", calc.BikePowerRating().ToString());
      data.Add("gid", calc.RiderGear());
      data.Add("sock", calc.EquippedSocketBuffs());
      data.Add("tid", calc.EquippedTricks());

      // Race mode, the opponent's loadout and the results are included only when the event profile
      // and its evt exist. context.evt itself must not be null, since it is dereferenced here.
      if (context.evt.profile != null && context.evt.profile.evt != null) {
        data.Add("rm", calc.RaceMode(context.evt));
        data.Add("obid", oppCalc.BikeID());
        data.Add("obrt", oppCalc.BikePowerRating().ToString());
        data.Add("ogid", oppCalc.RiderGear());
        data.Add("osock", oppCalc.EquippedSocketBuffs());
        data.Add("otid", oppCalc.EquippedTricks());
        if(includeRaceResult) {
          data.Add("prslt", calc.PilotResult(context.evt, context.evt.result.playerResult));
          data.Add("orslt", calc.PilotResult(context.evt, context.evt.result.opponentResult));
        }
      }

      // rpb is present whatever the race state.
      data.Add("rpb", calc.RankPointsBuffActive().ToString());
      return data;
    }

    public System.Collections.Generic.Dictionary<string, string> GetErrorData(Services.OperationError error) {
      System.Collections.Generic.Dictionary<string, string> data = new System.Collections.Generic.Dictionary<string, string>();
      string status;
      // Maps Unity's reachability to a label: no network gives "unknown", carrier data gives
      // "3G/edge" and local area network gives "wifi". Any other value falls through to "none".
      switch (UnityEngine.Application.internetReachability) {
        case UnityEngine.NetworkReachability.NotReachable : status = "unknown"; break;
        case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork : status = "3G/edge"; break;
        case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork : status = "wifi"; break;
        default : status = "none"; break;
      }
      data.Add("netw", status);
      data.Add("err", error.GetErrorPath());

      return data;
    }		
  }
}
