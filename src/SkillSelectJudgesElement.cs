/*
 * Shows one event judge's preferred trick: its name, icon, the trick's score for the event and the
 * judge's scoring multiplier. It also shows the buttons that fit the trick's state. Init fills the
 * labels and resets the stored state to Unknown. Unity calls Update every frame. Update derives
 * the state from the player's owned and equipped tricks and the grade's purchase state. It redraws
 * the buttons and level bar only when that state differs from the last one applied. Show re-runs
 * Init with the stored judge and event.
 */
using UnityEngine;

/// <summary>
/// Judge on SkillSelectScreen
/// </summary>
public class SkillSelectJudgesElement : MonoBehaviour
{
    public ButtonHelper ButtonEquip;
    public ButtonHelper ButtonBuy;
    public ButtonHelper ButtonDelivery;
	public GameObject ButtonEquipped;

    public UILabel TrickNameLabel;
    public UILabel TrickScoreValueLabel;
    public UILabel TrickScoreValueMultiplierLabel;
    public TrickSkillLevelbar LevelBar;
    public UISprite TrickIcon;

    private Game.JudgeRef _judgeRef;
    private Game.StaticEventRef _ev;
    private Game.TrickRef _trick;

    enum TrickState
    {
        Unknown,            // Скилл-элемент только создан и тут нет ни одной знакомой кнопки, информации нет
        AvailToPurchase,    // Скилл еще никогда не приобретался, но вместе с тем и не приобретается - доступен для покупки
        InDelivery,         // Скилл в данный момент не доставлен, доставка запущена
        AvailToEquip,       // Скилл куплен и не используется в экипировке, но доступен для надевания
        Equipped            // Скилл куплен и используется в экипировке
    }

    /// <summary>
    /// The state last applied to the buttons. CalculateNewTrickState never returns Unknown, so
    /// setting Unknown forces the next UpdateButtonsByState to redraw.
    /// </summary>
    private TrickState _trickState;


    // ------------------------------------------------------------------------
    /// <summary>
    /// Принять для отображения судью
    /// </summary>
    public void Init(Game.JudgeRef judgeRef, Game.StaticEventRef ev)
    {
        _judgeRef = judgeRef;
        _ev = ev;
        _trick = _judgeRef.prefferedTrick;

        TrickNameLabel.text = _trick.name;
        TrickIcon.spriteName = _trick.icon;
        // The score label shows the trick's score for this event. The multiplier label shows the
        // judge's preferred scoring, not the trick's own value.
        TrickScoreValueLabel.text = Env.play.info.GetTrickScoreForEvent(_trick, _ev).ToString();
        TrickScoreValueMultiplierLabel.text = judgeRef.prefferedScoring.ToString();

        // Resets the state so the Update call below redraws the buttons, even if the trick's state
        // matches the one shown for a previous judge.
        _trickState = TrickState.Unknown;
        
        Update();
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Спрятать все кнопки
    /// </summary>
    public void HideButtons()
    {
        // _trickState stays as it is. Update will therefore not show these buttons again until the
        // computed state changes or Init runs. LevelBar is left visible.
        ButtonEquip.gameObject.SetActive(false);
        ButtonBuy.gameObject.SetActive(false);
        ButtonEquipped.gameObject.SetActive(false);
        ButtonDelivery.gameObject.SetActive(false);
    }

    // ------------------------------------------------------------------------
    /// <summary>
    /// Показать себя
    /// </summary>
    public void Show()
    {
        // Uses the judge and event stored by an earlier Init. Calling Show first would pass nulls
        // into Init.
        Init(_judgeRef, _ev);
    }

    // ------------------------------------------------------------------------
    TrickState CalculateNewTrickState()
    {
        // Ownership is checked first, so an owned trick is never reported as in delivery. Equipped
        // applies only to owned tricks.
        if (Env.play.info.GetOwnedTricks().Contains(_trick))
        {
            if (Env.play.info.GetEquippedTricks().Contains(_trick))
                return TrickState.Equipped;
            else
                return TrickState.AvailToEquip;
        }

        // For a trick that is not owned, only a Delivering purchase state on its
        // current-or-default grade counts. Any other state leaves it available to purchase.
        Game.TrickGradeRef grade = Env.play.info.GetTrickCurrentOrDefaultGrade(_trick);
        Game.PurchaseState gradePurchaseState = Env.play.info.GetTrickGradePurchaseState(grade);

        if (gradePurchaseState == Game.PurchaseState.Delivering)
            return TrickState.InDelivery;

        return TrickState.AvailToPurchase;
    }

    // ------------------------------------------------------------------------
    void UpdateButtonsByState(TrickState newState)
    {
        // Redraws only on a state change, so the level bar rank is read once per change, not every
        // frame.
        if (_trickState == newState)
            return;

        _trickState = newState;

        switch (_trickState)
        {
        case TrickState.Equipped:
            ButtonEquip.gameObject.SetActive(false);
            ButtonBuy.gameObject.SetActive(false);
            ButtonDelivery.gameObject.SetActive(false);
            ButtonEquipped.gameObject.SetActive(true);
            LevelBar.gameObject.SetActive(true);
            // Only the owned states show the level bar, set from the player's rank for this trick.
            LevelBar.Level = Env.play.info.GetTrickRank(_trick);
            break;
        case TrickState.AvailToEquip:
            ButtonEquip.gameObject.SetActive(true);
            ButtonBuy.gameObject.SetActive(false);
            ButtonDelivery.gameObject.SetActive(false);
            ButtonEquipped.gameObject.SetActive(false);
            LevelBar.gameObject.SetActive(true);
            LevelBar.Level = Env.play.info.GetTrickRank(_trick);
            break;
        case TrickState.AvailToPurchase:
            ButtonEquip.gameObject.SetActive(false);
            ButtonBuy.gameObject.SetActive(true);
            ButtonEquipped.gameObject.SetActive(false);
            ButtonDelivery.gameObject.SetActive(false);
            LevelBar.gameObject.SetActive(false);
            break;
        case TrickState.InDelivery:
            ButtonEquip.gameObject.SetActive(false);
            ButtonBuy.gameObject.SetActive(false);
            ButtonEquipped.gameObject.SetActive(false);
            ButtonDelivery.gameObject.SetActive(true);
            LevelBar.gameObject.SetActive(false);
            break;
        }
    }

    void Update()
    {
        // Polled every frame, so purchases, deliveries and equips made elsewhere show up without a
        // call from the screen.
        TrickState newState = CalculateNewTrickState();
        UpdateButtonsByState(newState);
    }
}
