/*
 * Shows a mechanic-assistance purchase panel with two PvE offers, or, while an assistance is
 * running, hides the offers and shows what remains of it. Init stores the message box, takes the
 * first two offers from the PvE list, wires the buttons and builds the view through Update. Update
 * is also Unity's per-frame callback. It derives a state from the ongoing time and race
 * assistances and rebuilds the labels only when that state differs from _astate. Purchases go
 * through a confirmation dialog, and the new state is picked up by a later Update, not right after
 * buying.
 */
using UnityEngine;
using Zenmetor.Localization;
using Game;

using LocalizationStrings = Zenmetor.Localization.Strings;

public class MechanicScreen : MonoBehaviour 
{
    public GameObject Variant1;
    public GameObject Variant2;

    public ButtonHelper Variant1Button;
    public ButtonHelper Variant2Button;

    public UILabel Variant1PriceLabel;
    public UILabel Variant2PriceLabel;
    public UILabel Variant1TextLabel;
    public UILabel Variant2TextLabel;
    public UILabel BoostTimeLeftLabel;

    public UILabel MechanicCaption1;
    public UILabel MechanicCaption2;
    public UILabel MechanicText1;
    public UILabel MechanicText2;

    /// <summary>
    /// Unknown is never produced by Update's checks, so storing it forces the next Update to
    /// rebuild the view.
    /// </summary>
    private enum AssistState { Unknown, No, ByTime, ByRace};
    private MessageBox _mBox;
    private Game.MechanicAssistanceRef _variant1Ref;
    private Game.MechanicAssistanceRef _variant2Ref;
    private AssistState _astate;

    public void Init(MessageBox ownMessageBox)
    {
        _mBox = ownMessageBox;
        // Starting from Unknown makes the Update call below rebuild the view, since Update only
        // yields No, ByTime or ByRace.
        _astate = AssistState.Unknown;

        // Requires at least two PvE offers; the first feeds the first button and the second feeds
        // the second.
        _variant1Ref = Env.play.info.GetAllMechanicAssistances(Game.PvMode.PvE)[0];
        _variant2Ref = Env.play.info.GetAllMechanicAssistances(Game.PvMode.PvE)[1];
        Variant1Button.AddOnClickDelegate(OnVariant1ButtonClick);
        Variant2Button.AddOnClickDelegate(OnVariant2ButtonClick);

        Update();
    }

    private void OnVariant1ButtonClick()
    {
        TryToPurchase(_variant1Ref);
    }

    private void OnVariant2ButtonClick()
    {
        TryToPurchase(_variant2Ref);
    }

    private void TryToPurchase(MechanicAssistanceRef mRef)
    {
        // When the bank helper reports that it opened a dialog for this HC purchase, the
        // confirmation is skipped and nothing is bought here.
        if (BankDialog.CreateDialogIfNeedForPurchasing(mRef, Purchase.InstantByHC))//HC only
            return;

        // The purchase itself runs only in the callback, after the player confirms the price that
        // GetFinalItemPrice produced.
        UIMessages.CreateConfirmationQuestionMessage(
            LocalizationStrings.GetParticularString("Boost purchase confirmation question text", "DO YOU REALLY WANT PURCHASE BOOST FOR"), 
            LocalizationStrings.GetParticularString("Boost purchase confirmation question caption", "CONFIRM PURCHASE BOOST CAPTION"), 
            UIUtils.GetFinalItemPrice(mRef, true),
            true,
            () => 
               {
                    Game.MechanicAssistanceRef tmpLocalRef = mRef;
                    Env.play.PurchaseMechanicAssistance(tmpLocalRef);
               }
            );
    }

    private void Update()
    {
        AssistState state = AssistState.No;

        // The race check comes second, so when both kinds are ongoing, ByRace wins.
        if (Env.play.info.GetOngoingMechanicTimeAssistance(PvMode.PvE) != null)
        {
            state = AssistState.ByTime;
        }

        if (Env.play.info.GetOngoingMechanicCountAssistance(PvMode.PvE) != null)
        {
            state = AssistState.ByRace;
        }

        // Rebuilding only on a change means the per-frame call does nothing while the state stays
        // the same.
        if (_astate != state)
        {
            _astate = state;

            switch (_astate)
            {
                // With no assistance, both offers are shown with their prices, the remaining-time
                // label is hidden, and the first caption and text are shown.
                case AssistState.No:
                    {
                        InitVariant(Variant1, Variant1TextLabel, Variant1PriceLabel, _variant1Ref);
                        InitVariant(Variant2, Variant2TextLabel, Variant2PriceLabel, _variant2Ref);
                        BoostTimeLeftLabel.gameObject.SetActive(false);

                        MechanicCaption1.gameObject.SetActive(true);
                        MechanicCaption2.gameObject.SetActive(false);
                        MechanicText1.gameObject.SetActive(true);
                        MechanicText2.gameObject.SetActive(false);
                    }
                    break;
                case AssistState.ByTime:
                    {
                        // Passing null hides both offers while a time assistance runs, and the
                        // second caption and text replace the first ones.
                        InitVariant(Variant1, Variant1TextLabel, Variant1PriceLabel, null);
                        InitVariant(Variant2, Variant2TextLabel, Variant2PriceLabel, null);
                        InitRemainedForTime();

                        MechanicCaption1.gameObject.SetActive(false);
                        MechanicCaption2.gameObject.SetActive(true);
                        MechanicText1.gameObject.SetActive(false);
                        MechanicText2.gameObject.SetActive(true);
                    }
                    break;
                case AssistState.ByRace:
                    {
                        InitVariant(Variant1, Variant1TextLabel, Variant1PriceLabel, null);
                        InitVariant(Variant2, Variant2TextLabel, Variant2PriceLabel, null);
                        // Same layout as ByTime, but the remaining label shows a race count
                        // instead of a countdown.
                        InitRemainedForRace();

                        MechanicCaption1.gameObject.SetActive(false);
                        MechanicCaption2.gameObject.SetActive(true);
                        MechanicText1.gameObject.SetActive(false);
                        MechanicText2.gameObject.SetActive(true);
                    }
                    break;
            }
        }
    }

    private void InitRemainedForTime()
    {
        // Update chose ByTime only after this same call returned non-null, so mta is read here
        // without a check.
        MechanicTimeAssistance mta = Env.play.info.GetOngoingMechanicTimeAssistance(PvMode.PvE);

        //prevent display zero countdown timer to be show some seconds
        BoostTimeLeftLabel.gameObject.GetComponent<SelfCountdownLabel>().enabled = true;
        // With 90 seconds left, the label starts from 91, so it reaches zero one second after the
        // assistance's end time.
        BoostTimeLeftLabel.gameObject.GetComponent<SelfCountdownLabel>().Show(mta.durableToBeFinished.AddSeconds(1), LocalizationStrings.GetParticularString("Mechanic  screen", "REMAINED : {0}"));
        BoostTimeLeftLabel.gameObject.GetComponent<SelfCountdownLabel>().OnFinishAction = ()=> 
        {
            // Resetting the state here makes the next Update differ from the stored state and rebuild
            // the offers, provided the time assistance is gone by then.
            _astate = AssistState.Unknown;
        };
    }

    private void InitRemainedForRace()
    {
        // Update chose ByRace only after this same call returned non-null, so mca is read without
        // a check.
        MechanicCountAssistance mca = Env.play.info.GetOngoingMechanicCountAssistance(PvMode.PvE);

        string text = LocalizationStrings.GetParticularString("Mechanic screen", "REMAINED {0} RACES");
        // The remaining count is the target minus the races already run, e.g. countToBeFinished 5
        // and countCurrent 2 give "REMAINED 3 RACES".
        text = string.Format(text, (mca.countToBeFinished - mca.countCurrent).ToString());

        //prevent display zero countdown timer to be show some seconds before update
        BoostTimeLeftLabel.gameObject.GetComponent<SelfCountdownLabel>().enabled = false;
        // The text is set once per rebuild, and a rebuild happens only when Update sees a state
        // change.
        BoostTimeLeftLabel.text = text;
        BoostTimeLeftLabel.gameObject.SetActive(true);
    }

    private void InitVariant(GameObject obj, UILabel textLabel, UILabel priceLabel, MechanicAssistanceRef mar)
    {
        // Null means the offer slot is hidden, which Update uses while any assistance is running.
        if (mar == null)
        {
            obj.SetActive(false);
            return;
        }

        obj.SetActive(true);

        // Races offers show a race count, and any other duration type is shown as minutes, e.g.
        // durationValue 30 gives "30 MINUTES". Both branches show the HC price.
        if (mar.durationType == Game.DurationType.Races)
        {
            string text = LocalizationStrings.GetParticularString("Mechanic screen", "{0} RACES");
            text = string.Format(text, mar.durationValue);
            textLabel.text = text;
            priceLabel.text = mar.price_HC.ToString();
        }
        else
        {
            string text = LocalizationStrings.GetParticularString("Mechanic screen", "{0} MINUTES");
            text = string.Format(text, mar.durationValue);
            textLabel.text = text;
            priceLabel.text = mar.price_HC.ToString();
        }
    }
}
