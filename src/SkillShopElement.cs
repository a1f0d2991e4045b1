using Game;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// One trick tile of the skill shop's scroller: icon, name, score, rank pips and a stamp for its
/// state (equipped, owned, learning, free, locked). It rereads the state every UPDATEPERIOD frames,
/// or at once on Init, so purchases and equips made elsewhere show up.
/// </summary>
public class SkillShopElement : MonoBehaviour
{
	private enum ItemState
	{
		NoSet,
		Equipped,
		Owned,
		Available,
		AvailableForFree,
		Delivering,
		Locked,
	}

	private const int UPDATEPERIOD = 20;

	/// <summary>
	/// Touch area of the tile. It must sit on the tile's own object: the screen finds the tile from
	/// the object that was pressed. Taken from the tile's object when left empty.
	/// </summary>
	public UIEventListener TouchRect;

	public UISprite TrickIcon;
	public UILabel TrickName;
	public UILabel TrickScore;
	public TrickSkillLevelbar LevelBar;
	public UISprite Glow;

	public UISprite StampSprite;
	public UILabel StampText;
	public UISprite LockedSprite;

	public SaleBadge saleBadge;

	/// <summary>
	/// Link drawn towards the next tile; the last tile has none.
	/// </summary>
	public GameObject LinkObject;

	private TrickRef _trick;
	private ItemState _state = ItemState.NoSet;
	private int _oldScore = -1;
	private int _oldRank = -1;
	private int _updateStep;

	void Awake()
	{
		if (null == TouchRect)
		{
			TouchRect = UIEventListener.Get(gameObject);
		}
	}

	public TrickRef GetTrickRef()
	{
		return _trick;
	}

	public void Init(TrickRef trick, bool needLink)
	{
		_trick = trick;

		TrickIcon.spriteName = trick.icon;
		TrickName.text = trick.name;

		if (null != LinkObject)
			LinkObject.SetActive(needLink);

		if (null != saleBadge)
		{
			// The badge follows the grade the player would buy next, or the last one when all are
			// learned.
			TrickGradeRef nextGrade = Env.play.info.GetTrickNextGrade(trick);
			saleBadge.Init(nextGrade ?? Env.play.info.GetTrickCurrentOrDefaultGrade(trick));
		}

		_state = ItemState.NoSet;
		_oldScore = -1;
		_oldRank = -1;
		SetSelected(false);
		ForcedUpdate(true);
	}

	public void SetSelected(bool IsSelected)
	{
		Glow.gameObject.SetActive(IsSelected);
	}

	void Update()
	{
		ForcedUpdate(false);
	}

	private void ForcedUpdate(bool isForced)
	{
		if (null == _trick)
			return;

		_updateStep++;
		if (!isForced && _updateStep % UPDATEPERIOD != 0)
			return;

		WorkState(GetNewState());

		int score = Env.play.info.GetTrickScore(_trick);
		if (_oldScore != score)
		{
			_oldScore = score;
			TrickScore.text = score.ToString();
		}

		int rank = Env.play.info.GetTrickRank(_trick);
		if (_oldRank != rank)
		{
			_oldRank = rank;
			if (null != LevelBar)
			{
				LevelBar.gameObject.SetActive(rank > 0);
				LevelBar.Level = rank;
			}
		}
	}

	/// <summary>
	/// A learning next grade shows as learning even on an owned trick; otherwise the state of the
	/// current (or first) grade decides, with an owned trick shown equipped when it sits in a slot.
	/// </summary>
	private ItemState GetNewState()
	{
		TrickGradeRef nextGrade = Env.play.info.GetTrickNextGrade(_trick);
		if (null != nextGrade && PurchaseState.Delivering == Env.play.info.GetTrickGradePurchaseState(nextGrade))
			return ItemState.Delivering;

		TrickGradeRef grade = Env.play.info.GetTrickCurrentOrDefaultGrade(_trick);
		switch (Env.play.info.GetTrickGradePurchaseState(grade))
		{
		case PurchaseState.Purchased:
			return Env.play.info.GetEquippedTricks().Contains(_trick) ? ItemState.Equipped : ItemState.Owned;
		case PurchaseState.Delivering:
			return ItemState.Delivering;
		case PurchaseState.AvailableForFree:
			return ItemState.AvailableForFree;
		case PurchaseState.Locked:
		case PurchaseState.LockedByRPLimit:
		case PurchaseState.Invisible:
			return ItemState.Locked;
		default:
			return ItemState.Available;
		}
	}

	private void WorkState(ItemState newState)
	{
		if (_state == newState)
			return;
		_state = newState;

		TrickIcon.color = (ItemState.Locked == _state) ? new Color(1f, 1f, 1f, 0.45f) : Color.white;
		LockedSprite.gameObject.SetActive(ItemState.Locked == _state);

		switch (_state)
		{
		case ItemState.Equipped:
			SetStamp(new Color(0f, 0.7f, 1f), Strings.GetParticularString("Skillshop_TrickState", "EQUIPPED"));
			break;
		case ItemState.Owned:
			SetStamp(new Color(0.58f, 0.58f, 0.58f), Strings.GetParticularString("Skillshop_TrickState", "OWNED"));
			break;
		case ItemState.Delivering:
			SetStamp(Color.blue, Strings.GetParticularString("Skillshop_TrickState", "LEARNING"));
			break;
		case ItemState.AvailableForFree:
			SetStamp(new Color(0f, 0.8f, 0f), Strings.GetParticularString("Skillshop_TrickState", "FREE"));
			break;
		default:
			StampSprite.gameObject.SetActive(false);
			StampText.gameObject.SetActive(false);
			break;
		}
	}

	private void SetStamp(Color color, string text)
	{
		StampSprite.gameObject.SetActive(true);
		StampSprite.color = color;
		StampText.gameObject.SetActive(true);
		StampText.text = text;
	}
}
