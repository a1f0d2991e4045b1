/*
 * Fills a pause-menu panel inside a MessageBox with Resume, Restart and Quit buttons. Init shows
 * the restart fuel cost and wires each button. Restart or Quit is hidden when its callback is
 * null, and the window height and button positions are then adjusted to fit. Restart goes through
 * TryToRestart, which checks resources before running the callback.
 */
using UnityEngine;
using System;

public class GameplayPauseContent : MonoBehaviour {
    public ButtonHelper ButtonResume;
    public ButtonHelper ButtonRestart;
    public ButtonHelper ButtonQuit;
    
    public UILabel RestartCostLabel;

    
    public void Init(Action OnResumeClick, Action OnRestartClick, Action OnQuitClick, int FuelPrice, MessageBox ownMBox) {
        RestartCostLabel.text = FuelPrice.ToString();
        
        // Resume closes the box first and then calls the caller's action.
        ButtonResume.SetOnClickDelegate(() => { 
            ownMBox.Close();     
            OnResumeClick();
        });
        
        if (OnRestartClick == null) {
            ButtonRestart.gameObject.SetActive(false);
        } else {
            ButtonRestart.gameObject.SetActive(true);
            ButtonRestart.SetOnClickDelegate(()=> { TryToRestart(OnRestartClick, ownMBox); } );
        }

        if (OnQuitClick == null) {
            ButtonQuit.gameObject.SetActive(false);
        } else {
            ButtonQuit.gameObject.SetActive(true);
            ButtonQuit.SetOnClickDelegate( ()=> {                            
                ownMBox.Close();
                OnQuitClick();
            });
        }

        // Only two layouts are changed. With neither callback, the height becomes 330 and Resume
        // takes Restart's spot. With only Restart missing, the height becomes 650 and Resume and
        // Quit move to the midpoints around Restart's old spot. Otherwise the prefab layout is
        // kept.
        if (OnQuitClick == null) {
            if (OnRestartClick == null) {
                ownMBox.GetBackground().WndHeight = 330;
                ButtonResume.transform.localPosition = ButtonRestart.transform.localPosition;
            } else {
            }
        } else {
            if (OnRestartClick == null) {
                ownMBox.GetBackground().WndHeight = 650;
                Vector3 posD = (ButtonResume.transform.localPosition + ButtonRestart.transform.localPosition) * 0.5f;
                Vector3 posF = (ButtonQuit.transform.localPosition + ButtonRestart.transform.localPosition) * 0.5f;
                ButtonResume.transform.localPosition = posD;
                ButtonQuit.transform.localPosition = posF;
            } else {
            }
        }

    }


    private void TryToRestart(Action doRestart, MessageBox ownMBox) {
        // With enough resources for the current event, the restart callback runs and the box
        // closes. Otherwise a not-enough-gas message is stacked on top while the pause box stays
        // open.
        bool canStart = Env.play.info.IsEnoughResourcesToStartEvent(Env.play.currentEvent.evt);
        if (canStart) {
            doRestart();
            ownMBox.Close();
        } else {
            MessageBox msg = UIMessages.CreateTutorialGirlMessage(null,
                Zenmetor.Localization.Strings.GetParticularString("Try to restart gameplay message text",
                        "You don't have enough Gas to restart the race."),
                null);
            msg.SetCaption(Zenmetor.Localization.Strings.GetParticularString("Try to restart gameplay message caption", "Not Enough Gas"));
            UIMessages.AddMessageBoxOnTopOfStack(msg);
        }
    }
}
