/*
 * Shows one trick slot as a boost tile: Init stores a click action and sets the image, caption,
 * text and slot colour from the slot's locked state, and a tap on the object runs the stored
 * action.
 */
using UnityEngine;
using Zenmetor;
using Zenmetor.Localization;

public class PVPConsumablesBoostTrickPlateItem : MonoBehaviour
{
    public GameObject UpperPart;
	public SelfCountdownLabel TimeLabel;
    public UISprite ImageSlot;
    public UISprite BackGlow;
    public UISprite TrickImage;
    public UILabel Caption;
    public UILabel Text;

	private System.Action _OnClickAction = null;

	/// <summary>
	/// Needs a UIEventListener on the same object; clicks before Init find no action and do
	/// nothing.
	/// </summary>
	void Awake()
	{
		gameObject.GetComponent<UIEventListener>().onClick = OnClick;
	}

	private void OnClick(GameObject go)
	{
		if (_OnClickAction != null)
		{
			_OnClickAction();
		}
	}

    public void Init(Game.TrickSlot slot,
		System.Action OnClickAction)
    {
		_OnClickAction = OnClickAction;

		var ActiveColor = Color.cyan;
		var ActiveCaption = "MEGABOOST";
		var ActiveText = "BOOST ALL PARAMETERS FOREVER!";

        SetTrickImage(slot);

		bool IsLocked = Env.play.info.IsTrickSlotLocked (slot);

		Caption.text = IsLocked ? Strings.GetParticularString ("PVP consumables screen", "LOCKED") : ActiveCaption;
		Text.text = IsLocked ? string.Empty : ActiveText;

		UpperPart.gameObject.SetActive (false);

		ImageSlot.color = IsLocked ? Color.white : ActiveColor;

    }

    /// <summary>
    /// Three cases: a locked slot shows the locked back, an unlocked slot without a trick shows the
    /// empty back with the glow on, otherwise the trick's own icon without glow.
    /// </summary>
    private void SetTrickImage(Game.TrickSlot slot)
    {
        bool IsLocked = Env.play.info.IsTrickSlotLocked(slot);
        if (IsLocked)
        {
            TrickImage.spriteName = "trickback_locked";
            BackGlow.gameObject.SetActive(false);
            return;
        }

        Game.TrickRef trick = Env.play.info.GetTrickAtSlot(slot);
        if (trick == null)
        {
            //  Trick is not selected;
            TrickImage.spriteName = "trickback_empty";
            BackGlow.gameObject.SetActive(true);
            return;
        }

        TrickImage.spriteName = trick.icon;
        BackGlow.gameObject.SetActive(false);

    }
}
