/*
 * Displays one equip slot at the top of the trick shop. Each frame, Update reads the slot from
 * game info and encodes it as an int state: -2 for locked, -1 for empty, or otherwise the equipped
 * trick's rank. The visuals are redrawn only when that state or the trick changes. SwitchState
 * chooses between the active equip button and the inactive one, and a locked slot always stays
 * inactive.
 */
using Game;
using UnityEngine;

public class SkillShopTopButton:MonoBehaviour
{
	private const int LockedSlotState = -2;
	private const int EmptySlotState = -1;

	public ButtonHelper	    OwnButton;
	public ButtonHelper     InactiveButton;
	public UISprite TrickIcon;
	public UILabel	TrickName;
	public UILabel	TrickScore;
	public TrickSkillLevelbar     TrickSkillLevelbar;
	public TrickSlot Slot;
	
	/// <summary>
	/// Last drawn state; null until the first Update, so the first frame always draws.
	/// </summary>
	private int? _oldState = null;
	private TrickRef _prevTrick = null;
	
	/// <summary>
	/// Returns the trick seen by the last Update, or null for a locked or empty slot or before the
	/// first Update.
	/// </summary>
	public TrickRef GetYourTrick()
	{ 
		return _prevTrick;
	}

	public void SwitchState(bool buttonActive)
	{
	    // Relies on the state from Update, so before the first Update a locked slot is not yet
	    // forced inactive.
	    if(_oldState != null && _oldState.Value == LockedSlotState)
	        buttonActive = false;
		OwnButton.gameObject.SetActive(buttonActive);
	    InactiveButton.gameObject.SetActive(!buttonActive);
	}

    void Update()
    {
        int state;
        TrickRef trickRef = null;
        if (Env.play.info.IsTrickSlotLocked(Slot))
        {
            state = LockedSlotState;
        }
        else
        {
            trickRef = Env.play.info.GetTrickAtSlot(Slot);
            if (trickRef == null)
            {
                state = EmptySlotState;
            }
            else
            {
                state = Env.play.info.GetTrickRank(trickRef);
            }
        }
        // A rank change also triggers a redraw, which refreshes the score and the level bar.
        if(_oldState == null || _oldState.Value != state || _prevTrick != trickRef)
        {
            _prevTrick = trickRef;
            _oldState = state;
            UpdateState(state, trickRef);            
        }
    }

	private void UpdateState(int state, TrickRef trickRef)
	{
        if (state == LockedSlotState)
	        UpdateForLockedSlot();
	    else if (state == EmptySlotState)
	        UpdateForEmptySlot();
	    else
	        UpdateSlotForTrick(state, trickRef);
	}

    private void UpdateForLockedSlot()
    {
        TrickIcon.spriteName = "trickback_locked";
        TrickName.color = new Color(0.7f, 0.7f, 0.7f);

        var message = Zenmetor.Localization.Strings.GetParticularString("Skillshop screen", "LOCKED");

        // Slots 2 and 3 replace the generic locked text with their unlock hint.
        if (Slot == TrickSlot.Slot2)
        {
            message = Zenmetor.Localization.Strings.GetParticularString("Skillshop screen", "Beat Tier 1 to unlock");
        }
        if (Slot == TrickSlot.Slot3)
        {
            message = Zenmetor.Localization.Strings.GetParticularString("Skillshop screen", "Beat Tier 2 to unlock");
        }
        TrickName.text = message;

        TrickScore.gameObject.SetActive(false);
        TrickSkillLevelbar.gameObject.SetActive(false);
    }

    private void UpdateForEmptySlot()
    {
        TrickIcon.spriteName = "trickback_empty";
        TrickName.color = new Color(1f, 1f, 1f);
        TrickName.text = Zenmetor.Localization.Strings.GetParticularString("Skillshop screen", "EMPTY");
        TrickScore.gameObject.SetActive(false);
        TrickSkillLevelbar.gameObject.SetActive(false);
    }

    private void UpdateSlotForTrick(int state, TrickRef trickRef)
    {
        TrickIcon.spriteName = trickRef.icon;
        TrickName.color = new Color(0f, 0.7f, 1f);
        TrickName.text = trickRef.name;
        TrickScore.gameObject.SetActive(true);
        TrickScore.text = Env.play.info.GetTrickScore(trickRef).ToString();
        TrickSkillLevelbar.gameObject.SetActive(true);
        TrickSkillLevelbar.Level = Env.play.info.GetTrickRank(trickRef);
    }	
}
