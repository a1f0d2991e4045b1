/*
 * Runs a PVP tutorial as a chain of states. It steers the player by registering exclusions (screen
 * and button handlers, deactivation lists, emphasis) in Env.play.pvpExclusions. HandleState starts
 * with RemoveExclusions<Exclusion>() and then installs only the exclusions for the given
 * PvpTutorialState. A callback advances by pre-incrementing _state, saving it through
 * Env.play.SavePvpTutorialState and calling HandleState again. Some states advance at once; others
 * wait for a screen to show, a button press, a box purchase, a boost equip or a PVP race result.
 * Milestones are reported as PvpTutorialStep values through Env's step-completed call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Game;
using Server;

using Zenmetor.Localization;

public class PvpTutorial : MonoBehaviour
{   
  /// <summary>
  /// Consumable id of the tutorial's box; FillUseMisteryBoxStep passes it to
  /// UI_EmphasizePvpConsumable so this box is the one highlighted in the Boxes tab.
  /// </summary>
  readonly string SPECIAL_MISTERY_BOX_ID = "mb_pvp_tut";
  /// <summary>
  /// Current state; each advance pre-increments it, so the value saved and the value handed to
  /// HandleState are both the next state.
  /// </summary>
  PvpTutorialState _state;
  
  /// <summary>
  /// Mystery-box sub-step reached from BOOST_MESSAGE. It opens the Boxes tab, limits input to the
  /// selected box and its open and claim buttons, and reports the click and the open. The state
  /// advances once a purchase arrives through UI_HandleBikeBoostPurchase.
  /// </summary>
  private void FillUseMisteryBoxStep()
  {
    RemoveExclusions<Exclusion>();
    
    VehicleSocketItemRef inventoryVehicle = null;

    // With the back button off, the player cannot leave the consumables screen in the middle of
    // this step.
    InactivateUIElement(UIElement.PVP_CONSUMABLESSCR_BACK_BTN);
    AddExclusion(new UI_EmphasizePvpConsumable() { consumableId = SPECIAL_MISTERY_BOX_ID });
    EmphasizeUIElement(UIElement.PVP_Consumables_SelectedMysteryBox);
    PVPConsumablesScreen.ShowInventoryTab(PVPConsumablesInventoryPlate.InventoryTab.Boxes);
    AddExclusion(new UI_ExtendUIElementHandler()
    {
      element = UIElement.PVP_Consumables_SelectedMysteryBox,
      onPressed = delegate()
      {
        Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._09_MBOX_CLICKED);        
      }
    });
    
    EmphasizeUIElement(UIElement.PVP_ButtonMysteryboxOpen);
    AddExclusion(new UI_DeactivateAllItems(new UIElement[]
    {
      UIElement.PVP_Consumables_SelectedMysteryBox,
      UIElement.PVP_ButtonMysteryboxClaim,
      UIElement.PVP_ButtonMysteryboxOpen
    }));
    AddExclusion(new UI_ExtendUIElementHandler()
    {
      element = UIElement.PVP_ButtonMysteryboxOpen,
      onPressed = delegate()
      {
        Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._10_MBOX_OPENED);
      }
    });
    AddExclusion(new UI_HandleBikeBoostPurchase
    {
      onPurchase = delegate(ItemRef itemRef)
      {
        inventoryVehicle = itemRef as VehicleSocketItemRef;
        // HandleState drops every exclusion registered above and installs those of the next state.
        Env.play.SavePvpTutorialState(++_state);
        HandleState(_state);
      }
    });
  }

  /// <summary>
  /// Continues the welcome/explain step once its message is dismissed. It forces the PVP game mode,
  /// leaves only the random-race and back buttons active, and waits for the pre-race screen to lead
  /// the player to the normal race button.
  /// </summary>
  private void FillPvpExplainMessage()
  {
    RemoveExclusions<Exclusion>();    

    AddExclusion(new Race_ForcePvpGamemode());
    AddExclusion(new UI_PvpPreraceScreenHandler
    {
      onShow = delegate() 
      {
        Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._02_RACE_NOW_CLICKED);
        // Drops the main screen's deactivation list before installing the one for the pre-race
        // screen, which allows only the two go buttons.
        RemoveExclusions<UI_DeactivateAllItems>();
        EmphasizeUIElement(UIElement.PVP_ButtonGo_NormalRace);
        AddExclusion(new UI_DeactivateAllItems(new UIElement[]
        {
          UIElement.PVP_ButtonGo_NormalRace,
          UIElement.PVP_ButtonGoRandomRace
        }));

        AddExclusion(new UI_ExtendUIElementHandler
        {
          element = UIElement.PVP_ButtonGo_NormalRace,
          onPressed = delegate() 
          {
            Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._03_RACE_BUTTON_CLICKED);
            // Forcing this value means the increment below lands on the state after
            // PVP_EXPLAIN_MESSAGE, whether the tutorial was entered at WELCOME_MESSAGE or at
            // PVP_EXPLAIN_MESSAGE.
            _state = PvpTutorialState.PVP_EXPLAIN_MESSAGE;
            Env.play.SavePvpTutorialState(++_state);
            HandleState(_state);
            // These race handlers are added after HandleState has run its
            // RemoveExclusions<Exclusion>() call. They therefore stay registered next to the new
            // state's exclusions and report the race start, the finish and the post-race next
            // press.
            AddExclusion(new Race_HandleStart
            {
              onRaceStarted = delegate ()
              {
                Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._04_PVP_RACE_STARTED);
              }
            });

            AddExclusion(new Race_HandleCrossFinishLine()
            {
              onCrossFinishLine = delegate()
              {
                Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._05_PVP_RACE_FINISHED);
              }     
            });
            AddExclusion(new UI_ExtendUIElementHandler
            {
              element = UIElement.POST_RACE_NEXT,
              onPressed = delegate()
              {
                Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._06_POSTRACE_NEXT);
              }
            });          
          } // onPressed
        }); // AddExclusion                
      } // onShow
    });
    EmphasizeUIElement(UIElement.PVP_ButtonGoRandomRace);
    AddExclusion(new UI_DeactivateAllItems(new UIElement[]
    {
      UIElement.PVP_ButtonGoRandomRace,
      UIElement.PVP_MAINSCR_BACK_BTN
    }));

    // Back re-enters the current state, clearing everything set up above and waiting again for the
    // main screen to show the intro message.
    AddExclusion(new UI_ExtendUIElementHandler
    {
      element = UIElement.PVP_MAINSCR_BACK_BTN,
      onPressed = delegate()
        {
          HandleState(_state);
        }
    });
  }

  /// <summary>
  /// Entry point for every state. Callbacks call it again with the incremented state, so the
  /// tutorial moves forward by re-entry rather than by a loop, and only the handlers of one state
  /// are live after each call.
  /// </summary>
  public void HandleState(PvpTutorialState state)
  {
    RemoveExclusions<Exclusion>();

    _state = state;

    switch (state)
    {
      // Both states share one setup: when the PVP main screen shows, step 01 is reported and the
      // intro message appears. Dismissing it continues in FillPvpExplainMessage without changing
      // the state yet.
      case PvpTutorialState.WELCOME_MESSAGE:
      case PvpTutorialState.PVP_EXPLAIN_MESSAGE:
        AddExclusion(new UI_PvpMainScreenHandler
        {
          onShow = delegate() 
          {
            Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._01_PVP_TUTORIAL_STARTED);
            UIMessages.CreateTutorialMechanicMessage
            (
              Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]PVP\n\n\n[FFFFFF]Competing against other players costs energy, not fuel. You're fully charged so let's race!"),
              delegate()
              {
                FillPvpExplainMessage();
              }
            );
          }
        });

        break;
      
      // Nothing to wait for; the next state is saved and handled straight away.
      case PvpTutorialState.GRANT_SPECIAL_BOOST:
        Env.play.SavePvpTutorialState(++_state);
        HandleState(_state);
        
        break;
  
      case PvpTutorialState.BOOST_MESSAGE:
        // If any inventory item is a VehicleSocketItemRef or TrickSocketItemRef, this state is
        // skipped: it advances and returns before any handler is added. With an empty inventory,
        // or none of those types, the player is walked to the mechanic button instead.
        List<ItemRef> inventory = Env.play.info.GetInventory();
        foreach (ItemRef itemRef in inventory)
        {
          if (itemRef is VehicleSocketItemRef || itemRef is TrickSocketItemRef)
          {
            Env.play.SavePvpTutorialState(++_state);
            HandleState(_state);
            return;
          }
        }
        AddExclusion(new UI_PvpMainScreenHandler
        {
          onShow = delegate() 
          {
            EmphasizeUIElement(UIElement.PVP_ButtonMechanic);
            AddExclusion(new UI_DeactivateAllItems(new UIElement[]
            {
              UIElement.PVP_ButtonMechanic
            }));

            UIMessages.CreateTutorialMechanicMessage
            (
              Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]BOOST\n\n\n[FFFFFF]When the competition gets tough, activate a Boost to give you the edge and keep that win streak going!"), 
              delegate()
              {
              }
            );
          }
        });
        // On the consumables screen, bike boost slots are deactivated and only the inventory
        // button stays usable. Its press, registered once the message is dismissed, leads into
        // FillUseMisteryBoxStep.
        AddExclusion(new UI_PvpConsumablesScreenHandler()
        {
          onShow = delegate() 
          {
            Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._07_BOOSTS_CLICKED);
            RemoveExclusions<UI_DeactivateAllItems>();
            AddExclusion(new UI_DeactivateBikeBoostSlots());
            EmphasizeUIElement(UIElement.PVP_Consumables_ButtonInventory);
            AddExclusion(new UI_DeactivateAllItems(new UIElement[]
            {
              UIElement.PVP_Consumables_ButtonInventory
            }));

            UIMessages.CreateTutorialMechanicMessage
            (
              Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]BOOST BOX\n\n\n[FFFFFF]You can only get Boosts from PVP Prizes or Boost Boxes. Here's a complimentary Box for you to open."), 
              delegate()
              {
                // Added only on dismissal, so pressing inventory while the message is still up
                // does not start the box step.
                AddExclusion(new UI_ExtendUIElementHandler()
                {
                  element = UIElement.PVP_Consumables_ButtonInventory,
                  onPressed = delegate()
                  {
                    Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._08_INVENTORY_CLICKED);
                    UnEmphasizeUIElement(UIElement.PVP_Consumables_ButtonInventory);
                    // FillUseMisteryBoxStep begins with RemoveExclusions<Exclusion>(), so this
                    // handler and the rest of this state's exclusions are dropped there.
                    FillUseMisteryBoxStep();
                  }
                });
              }
            );
          }
        });
        
        break;
      
      // Waits for the reward claim, then switches the consumables screen to the Bikes inventory
      // and restricts input to the selected box. Equipping a boost then advances the state.
      case PvpTutorialState.EQUIP_BOOST:
        AddExclusion(new UI_ExtendUIElementHandler()
        {
          element = UIElement.PVP_ButtonMysteryboxClaim,
          onPressed = delegate()
          {
            Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._11_MBOX_REWARD_CLAIMED);

            UIMessages.CreateTutorialMechanicMessage
            (
              Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]EQUIP BOOST\n\n\n[FFFFFF]Now we're talking! Let's equip the boost you just received and start another PVP race."), 
              delegate()
              {
              }
            );

            AddExclusion(new UI_EmphasizePvpConsumable());
            EmphasizeUIElement(UIElement.PVP_Consumables_SelectedMysteryBox);          
            UnEmphasizeUIElement(UIElement.PVP_ButtonMechanic);
            RemoveExclusions<UI_DeactivateAllItems>();
            PVPConsumablesScreen screen = (PVPConsumablesScreen)GUIManager.Instance.PVPConsumablesScreen;
            screen.SwitchPanels(PVPConsumablesScreen.States.Inventory, true);
            PVPConsumablesScreen.ShowInventoryTab(PVPConsumablesInventoryPlate.InventoryTab.Bikes);
            AddExclusion(new UI_OverrideSelectedBikeBoost());
            AddExclusion(new UI_DeactivateAllItems(new UIElement[]
            {
              UIElement.PVP_Consumables_SelectedMysteryBox            
            }));
          }
        });

        // Coming back to the main screen in this state leaves only the mechanic button usable and
        // reapplies the selected bike boost override.
        AddExclusion(new UI_PvpMainScreenHandler
        {
          onShow = delegate() 
          {
            EmphasizeUIElement(UIElement.PVP_ButtonMechanic);
            AddExclusion(new UI_DeactivateAllItems(new UIElement[]
            {
              UIElement.PVP_ButtonMechanic
            }));

            AddExclusion(new UI_OverrideSelectedBikeBoost());                        
          }
        });
        AddExclusion(new UI_PvpConsumablesScreenHandler()
        {
          onShow = delegate() 
          {           
            AddExclusion(new UI_EmphasizePvpConsumable());
            EmphasizeUIElement(UIElement.PVP_Consumables_SelectedMysteryBox);          
            UnEmphasizeUIElement(UIElement.PVP_ButtonMechanic);
            RemoveExclusions<UI_DeactivateAllItems>();
            AddExclusion(new UI_DeactivateAllItems(new UIElement[]
            {
              UIElement.PVP_Consumables_SelectedMysteryBox            
            }));
          }
        });
        AddExclusion(new UI_HandleBoostEquip
        {
          onEquip = delegate()
          {
            Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._12_BOOST_EQUIPPED);
            // The main screen is shown and the box emphasized after HandleState, so these calls
            // act on a UI already set up for the next state.
            Env.play.SavePvpTutorialState(++_state);
            HandleState(_state);
            GUIManager.Instance.PVPMainScreen.Show();            
            EmphasizeUIElement(UIElement.PVP_Consumables_SelectedMysteryBox);
          }
        });

        break;
        
      // Only a finished PVP race counts; PVE results leave the state waiting. On the next
      // main-screen show, dismissing the big-prizes message advances the state.
      case PvpTutorialState.EQUIP_BOOST_COMPLETE:
        AddExclusion(new UI_HandleRaceFinishWithResult
        {
          onRaceFinishedWithResult = delegate(EventProfile.Type type, GameplayResultData data) 
          {                        
            if (type == EventProfile.Type.PVP)
            {              
              AddExclusion(new UI_PvpMainScreenHandler
              {
                onShow = delegate() 
                {
                  Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._13_POPUP_SHOWN);
                  UIMessages.CreateTutorialMechanicMessage
                  (
                    Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]BIG PRIZES\n\n\n[FFFFFF]Keep racing to gain RP, shoot up the leaderboard and earn big prizes."), 
                    delegate()
                    {
                      Env.play.SavePvpTutorialState(++_state);
                      HandleState(_state);
                    }
                  );
                }
              });
            }
          }
        });
        
        break;      

      case PvpTutorialState.WIN_STREAK_EXPLAIN:
        AddExclusion(new UI_HandleRaceFinishWithResult
        {
          onRaceFinishedWithResult = delegate(EventProfile.Type type, GameplayResultData data)
          { 
            if (type == EventProfile.Type.PVP)
            {
              // The result's CurrencyData is read as GameplayPVPResult. Only a PVP race that
              // unlocks a new tier shows the win streak message, so other PVP finishes leave this
              // state waiting.
              GameplayPVPResult result = data.CurrencyData as GameplayPVPResult;
              if (result.NewTierUnlocked)
              { 
                AddExclusion(new UI_PvpMainScreenHandler
                {
                  onShow = delegate() 
                  {
                    Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._14_WINSTREAK_POPUP_SHOWN);
                    UIMessages.CreateTutorialMechanicMessage
                    (
                      Strings.GetParticularString("PVP TUTORIAL", "[00FFFF]WIN STREAK\n\n\n[FFFFFF]Congrats, you got your first win streak bonus. The longer the streak, the better the prizes & RP Bonus."), 
                      delegate()
                      {                      
                        Env.play.SavePvpTutorialState(++_state);
                        HandleState(_state);
                        // Step 15 is reported after HandleState has already set up the next state.
                        Env.kontagent.PROG__PVP_TUTORIAL_STEP_COMPLETED(PvpTutorialStep._15_PVP_TUTORIAL_COMPLETED);
                      }
                    );
                  }
                });
              }
            }
          }
        });
        
        break;
        
      // No exclusions are added, so nothing of the tutorial is registered after the clear at the
      // top.
      case PvpTutorialState.COMPLETE:
        break;
    }
  }

  /// <summary>
  /// Stores into Env.play.pvpExclusions, the same store that HandleState and the Fill methods clear
  /// with RemoveExclusions&lt;Exclusion&gt;().
  /// </summary>
  private void AddExclusion(Exclusion exclusion)
  {
    Env.play.pvpExclusions.AddExclusion(exclusion);   
  }

  private void RemoveExclusions<T>() where T : Exclusion
  {
    Env.play.pvpExclusions.RemoveExclusions<T>();    
  }
  
  private void ReplaceExclusion<T>(T exclusion) where T : Exclusion
  {
    Env.play.pvpExclusions.RemoveExclusions<T>();      
    Env.play.exclusions.AddExclusion(exclusion);  
  }

  private void ActivateUIElement(UIElement element)
  {
    Env.play.pvpExclusions.ActivateUIElement(element);
  }

  private void InactivateUIElement(UIElement element)
  {
    Env.play.pvpExclusions.InactivateUIElement(element);
  }

  private void InactivateUIElements(UIElement[] elements)
  {
    Env.play.pvpExclusions.InactivateUIElements(elements);
  }

  private void EmphasizeUIElement(UIElement element)
  {
    Env.play.pvpExclusions.EmphasizeUIElement(element);
  }

  private void UnEmphasizeUIElement(UIElement element)
  {
    Env.play.pvpExclusions.UnEmphasizeUIElement(element);
  }
}
