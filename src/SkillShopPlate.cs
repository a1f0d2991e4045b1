using Game;
using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Purchase plate of the trick selected in the skill shop. It offers what can be done with the
/// trick's next grade: buy it for soft or hard currency (hard only when it has no soft price), learn
/// it free once the rank-point limit is reached, speed up its delivery, or it shows why the grade is
/// locked, or that every grade is learned. The state is read every frame and the plate redrawn when
/// it changes; the screen hooks the buttons.
/// </summary>
public class SkillShopPlate : MonoBehaviour
{
	public GameObject BuyObject;
	public GameObject BuyHCOnlyObject;
	public GameObject BuyByRPObject;
	public GameObject DeliveryObject;
	public GameObject LockedObject;
	public UILabel LockedText;
	/// <summary>
	/// Shown when the trick has no further grade.
	/// </summary>
	public GameObject MaxLevelObject;

	public ButtonHelper BuyByRPButton;
	public ButtonHelper BuyByHCButton;
	public ButtonHelper BuyBySCButton;
	public ButtonHelper BuyByHCOnlyButton;
	public ButtonHelper DeliveryButton;

	public PricePlate SoftCurrencyPriceItem;
	public PricePlate HardCurrencyPriceItem;
	public PricePlate HardCurrencyOnlyPriceItem;

	public UILabel DeliveryPriceLabel;
	public SelfCountdownLabel DeliveryTimeLabel;

	private enum PlateState
	{
		NoSet,
		Buy,
		BuyHCOnly,
		BuyByRP,
		Delivery,
		Locked,
		LockedByRP,
		MaxLevel,
		Nothing,
	}

	private TrickRef _trick;
	private TrickGradeRef _grade;
	private PlateState _state = PlateState.NoSet;

	/// <summary>
	/// Selecting the trick already shown keeps the plate as it is unless forcedUpdate is set;
	/// otherwise the plate is redrawn at once.
	/// </summary>
	public void Init(TrickRef trick, bool forcedUpdate)
	{
		if (!forcedUpdate && trick == _trick && PlateState.NoSet != _state)
			return;

		_trick = trick;
		_grade = null;
		_state = PlateState.NoSet;
		Update();
	}

	void Update()
	{
		if (null == _trick)
			return;

		TrickGradeRef grade = Env.play.info.GetTrickNextGrade(_trick);
		PlateState state = GetState(grade);
		if (state == _state && grade == _grade)
			return;

		_state = state;
		_grade = grade;
		Redraw();
	}

	private PlateState GetState(TrickGradeRef grade)
	{
		if (null == grade)
			return PlateState.MaxLevel;

		switch (Env.play.info.GetTrickGradePurchaseState(grade))
		{
		case PurchaseState.Available:
			return (0 == grade.get_price_SC() && 0 != grade.get_price_HC()) ? PlateState.BuyHCOnly : PlateState.Buy;
		case PurchaseState.AvailableForFree:
			return PlateState.BuyByRP;
		case PurchaseState.Delivering:
			return PlateState.Delivery;
		case PurchaseState.Locked:
			return PlateState.Locked;
		case PurchaseState.LockedByRPLimit:
			return PlateState.LockedByRP;
		default:
			return PlateState.Nothing;
		}
	}

	private void Redraw()
	{
		SetActive(BuyObject, PlateState.Buy == _state);
		SetActive(BuyHCOnlyObject, PlateState.BuyHCOnly == _state);
		SetActive(BuyByRPObject, PlateState.BuyByRP == _state);
		SetActive(DeliveryObject, PlateState.Delivery == _state);
		SetActive(LockedObject, PlateState.Locked == _state || PlateState.LockedByRP == _state);
		SetActive(MaxLevelObject, PlateState.MaxLevel == _state);

		switch (_state)
		{
		case PlateState.Buy:
			SoftCurrencyPriceItem.ValType = PricePlate.ValueType.SC;
			SoftCurrencyPriceItem.Init(_grade);
			HardCurrencyPriceItem.ValType = PricePlate.ValueType.HC;
			HardCurrencyPriceItem.Init(_grade);
			// A grade with no hard price is bought for soft currency only.
			BuyByHCButton.gameObject.SetActive(0 != _grade.get_price_HC());
			break;
		case PlateState.BuyHCOnly:
			HardCurrencyOnlyPriceItem.ValType = PricePlate.ValueType.HC;
			HardCurrencyOnlyPriceItem.Init(_grade);
			break;
		case PlateState.Delivery:
			DeliveryPriceLabel.text = UIUtils.AddCommasToCountStr(_grade.deliveryPrice_HC.ToString());
			TrickGradeDelivery delivery = Env.play.info.GetTrickGradeDeliveryState(_grade);
			DeliveryTimeLabel.Show(delivery.durableToBeFinished, Strings.GetParticularString("Skillshop screen", "Delivery at: {0}"));
			break;
		case PlateState.Locked:
			// An unowned trick is locked until the tier before its own is beaten, so a tier 3
			// trick reads "complete tier 2".
			LockedText.text = string.Format(Strings.GetParticularString("Skillshop screen", "TO UNLOCK COMPLETE TIER {0}"), _trick.tier - 1);
			break;
		case PlateState.LockedByRP:
			LockedText.text = string.Format(Strings.GetParticularString("Skillshop screen", "REACH {0} RP TO UNLOCK"),
				UIUtils.AddCommasToCountStr(Env.play.info.GetRPLimitForTrickGrade(_grade).ToString()));
			break;
		}
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (null != go && go.activeSelf != active)
			go.SetActive(active);
	}
}
