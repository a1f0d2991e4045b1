/*
 * Static entry points for the mechanic recommendation flow. ShowQuestion reports the
 * recommendation to analytics and registers a recommendation-accept exclusion whose callback
 * reports acceptance. It then stacks a yes/no dialog loaded from Resources. No closes the dialog
 * and removes the exclusion, while Yes closes it and calls ShowMechanic. ShowMechanic fires and
 * removes the exclusion if one is present, then stacks the mechanic screen in a larger message
 * box.
 */
using UnityEngine;

public class MechanicQuestionDialog : MonoBehaviour {

    public ButtonHelper YesButton;
    public ButtonHelper NoButton;

    public static void ShowQuestion()
    {
        Env.kontagent.ECO__MECHANIC_RECOMMENDED(new Analytics.EconomyContext() { itemCategory = Game.ItemCategory.mechanic });
        Env.play.exclusions.AddExclusion(new Game.UI_HandleRecommendationAccept()
        {
            OnRecommendationAccepted = () =>
                {
                    Env.kontagent.ECO__MECHANIC_RECOMMEND_ACCEPTED(new Analytics.EconomyContext() { itemCategory = Game.ItemCategory.mechanic });
                }
        });

        GameObject prefabDialog = Resources.Load("Prefabs/Plates/Mechanic/MechanicQuestionDialog") as GameObject;
        GameObject goDialog = Instantiate(prefabDialog) as GameObject;
        MechanicQuestionDialog component = goDialog.GetComponent<MechanicQuestionDialog>();
        // The 1050 by 900 box has no close button, so only Yes or No can dismiss it.
        MessageBox mBox = MessageBox.Create(string.Empty, string.Empty, 1050.0f, 900.0f, true);
        mBox.AddGameObject(goDialog);
        mBox.CloseButtonEnable = false;

        component.NoButton.AddOnClickDelegate(
            () =>
            {
                mBox.Close();
                Env.play.exclusions.RemoveExclusions<Game.UI_HandleRecommendationAccept>();
            });

        component.YesButton.AddOnClickDelegate(
            () =>
            {
                mBox.Close();
                ShowMechanic();
            });
        UIMessages.AddMessageBoxToStack(mBox);
    }

    public static void ShowMechanic()
    {
        // Acceptance is reported only when an exclusion is registered, as ShowQuestion does.
        // Removing it right after firing means one registration reports acceptance at most once.
        var recAcceptExclusion = Env.play.exclusions.Get<Game.UI_HandleRecommendationAccept>();
        if (recAcceptExclusion != null)
        {
            LangUtils.InvokeEvent(recAcceptExclusion.OnRecommendationAccepted);

            Env.play.exclusions.RemoveExclusions<Game.UI_HandleRecommendationAccept>();
        }

        GameObject prefabMC = Resources.Load("Prefabs/Plates/Mechanic/MechanicScreen") as GameObject;
        GameObject goMC = Instantiate(prefabMC) as GameObject;
        MechanicScreen componentMC = goMC.GetComponent<MechanicScreen>();
        MessageBox mClickerLegendsBox = MessageBox.Create(string.Empty, string.Empty, 1500.0f, 980f, true);

        mClickerLegendsBox.AddGameObject(goMC);
        // The mechanic screen is given the message box it sits in.
        componentMC.Init(mClickerLegendsBox);
        UIMessages.AddMessageBoxToStack(mClickerLegendsBox);
    }
}
