using Game;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// One trick slot in an equip list (the three slots of SkillSelectScreen): the slot's trick with
/// its icon, name, rank pips and score for the event, or the slot shown empty or locked. Init also
/// hands back the slot's state and score, so the owner can compare the slots.
/// </summary>
public class SkillShopEuipqPopupElement : MonoBehaviour
{
    public enum TrickSlotState
    {
        Locked,
        Empty,
        Equipped,
    }

    public UISprite TrickIcon;
    public UILabel TrickName;
    public UILabel TrickScore;
    public TrickSkillLevelbar LevelBar;

    /// <summary>
    /// Shows trick in the slot, or the trick equipped there when trick is null. The score is the
    /// trick's score for ev (its plain score when ev is null), and 0 for an empty or locked slot.
    /// </summary>
    public void Init(TrickSlot slot, TrickRef trick, StaticEventRef ev, out TrickSlotState state, out int score)
    {
        score = 0;

        if (Env.play.info.IsTrickSlotLocked(slot))
        {
            state = TrickSlotState.Locked;
            ShowLocked(slot);
            return;
        }

        if (null == trick)
            trick = Env.play.info.GetTrickAtSlot(slot);

        if (null == trick)
        {
            state = TrickSlotState.Empty;
            ShowEmpty();
            return;
        }

        state = TrickSlotState.Equipped;
        score = (null != ev) ? Env.play.info.GetTrickScoreForEvent(trick, ev) : Env.play.info.GetTrickScore(trick);
        ShowTrick(trick, score);
    }

    private void ShowLocked(TrickSlot slot)
    {
        TrickIcon.spriteName = "trickback_locked";
        TrickName.color = new Color(0.7f, 0.7f, 0.7f);

        // Slots 2 and 3 name their unlock condition, as on the skill shop's slot buttons.
        string message = Strings.GetParticularString("Skillshop screen", "LOCKED");
        if (TrickSlot.Slot2 == slot)
            message = Strings.GetParticularString("Skillshop screen", "Beat Tier 1 to unlock");
        if (TrickSlot.Slot3 == slot)
            message = Strings.GetParticularString("Skillshop screen", "Beat Tier 2 to unlock");
        TrickName.text = message;

        TrickScore.gameObject.SetActive(false);
        LevelBar.gameObject.SetActive(false);
    }

    private void ShowEmpty()
    {
        TrickIcon.spriteName = "trickback_empty";
        TrickName.color = Color.white;
        TrickName.text = Strings.GetParticularString("Skillshop screen", "EMPTY");

        TrickScore.gameObject.SetActive(false);
        LevelBar.gameObject.SetActive(false);
    }

    private void ShowTrick(TrickRef trick, int score)
    {
        TrickIcon.spriteName = trick.icon;
        TrickName.color = new Color(0f, 0.7f, 1f);
        TrickName.text = trick.name;

        TrickScore.gameObject.SetActive(true);
        TrickScore.text = score.ToString();
        LevelBar.gameObject.SetActive(true);
        LevelBar.Level = Env.play.info.GetTrickRank(trick);
    }
}
