/*
 * Shows one bike in the store list: icon, tier colour and name, rating, a state stamp and an
 * optional banner. Its state comes from the vehicle's purchase state. It is re-read on Init and
 * then every 20th frame, and the stamps and rating label are redrawn only when the state changes.
 */
using Game;
using Zenmetor.Localization;
using UnityEngine;

public class BikeShopScreenElement : MonoBehaviour
{
	private enum ItemState
	{
		NoSet,
		Fitted,
		Purchased,
		Available,
		Delivering,
		Locked,
		Invisible
	}

	/// <summary>
	/// Period between state polls, in frames.
	/// </summary>
	private const int UPDATEPERIOD = 20;

	public UISprite BikeIcon;

	public UISprite StampSprite;

	public UILabel StampText;

	public UISprite LockedSprite;

	public UISprite TierBackground;

	public UILabel TierNameLabel;

	public UILabel RankLabel;

	public SaleBadge saleBadge;

	public UILabel BikeName;

	public UISprite Glow;

	public GameObject BannerObject;

	public UILabel BannerText;

	private VehicleRef _vehicle;

	private ItemState _state;

	private int _orderNum;

	private int _updateStep;

	/// <summary>
	/// Starts at -1 so that the first rating computed always differs and the label gets written.
	/// </summary>
	private int _oldRating = -1;

	public VehicleRef GetVehicle()
	{
		return _vehicle;
	}

	public int GetOrderNum()
	{
		return _orderNum;
	}

	public void Init(VehicleRef vehicle, int orderNum)
	{
		_vehicle = vehicle;
		_orderNum = orderNum;
		BikeIcon.spriteName = _vehicle.icon;
		TierBackground.color = UIUtils.GetTierColor(_vehicle.tier);
		TierNameLabel.text = UIUtils.GetTierName(_vehicle.tier);
		BikeName.text = _vehicle.name;
		saleBadge.Init(vehicle);
		SetSelected(false);
		ForcedUpdate(true);
	}

	/// <summary>
	/// Purchased becomes Fitted when the vehicle equals the player's selected vehicle; any state
	/// not listed maps to Invisible.
	/// </summary>
	private ItemState PurchaseStateToItemState(PurchaseState pState, VehicleRef vehicle, VehiclePartRef part)
	{
		switch (pState)
		{
		case PurchaseState.Available:
			return ItemState.Available;
		case PurchaseState.Delivering:
			return ItemState.Delivering;
		case PurchaseState.Locked:
			return ItemState.Locked;
		case PurchaseState.Purchased:
			if (Env.play.info.GetSelectedVehicle().vehicle.Equals(vehicle))
			{
				return ItemState.Fitted;
			}
			return ItemState.Purchased;
		default:
			return ItemState.Invisible;
		}
	}

	public void SetSelected(bool IsSelected)
	{
		Glow.gameObject.SetActive(IsSelected);
	}

	private ItemState GetNewState()
	{
		return PurchaseStateToItemState(Env.play.info.GetVehiclePurchaseState(_vehicle), _vehicle, null);
	}

	/// <summary>
	/// The initial state is NoSet, so the first call always enters the branch. The rating uses the
	/// owned vehicle state, or the default one if the bike is not owned. Locked bikes get a faded
	/// icon, and Invisible has no case, leaving the stamps as they were.
	/// </summary>
	private void WorkState(ItemState newState)
	{
		int num = _oldRating;
		if (_state != newState)
		{
			_state = newState;
			VehicleState vehicleState = Env.play.info.GetOwnedVehicleState(_vehicle);
			if (vehicleState == null)
			{
				vehicleState = Env.play.info.GetDefaultVehicleState(_vehicle);
			}
			VehicleStats vehicleStats = Env.play.info.GetVehicleStats(vehicleState, StatsContext.UI);
			num = ((int)vehicleStats.Rating);
			BikeIcon.color = ((_state == ItemState.Locked) ? new Color(1f, 1f, 1f, 0.45f) : Color.white);
			switch (_state)
			{
			case ItemState.Locked:
				StampSprite.gameObject.SetActive(false);
				StampText.gameObject.SetActive(false);
				LockedSprite.gameObject.SetActive(true);
				break;
			case ItemState.Delivering:
				StampSprite.gameObject.SetActive(true);
				StampSprite.color = Color.blue;
				StampText.gameObject.SetActive(true);
				StampText.text = Strings.GetParticularString("BikeShop_BikeState", "DELIVERING");
				LockedSprite.gameObject.SetActive(false);
				break;
			case ItemState.Available:
				StampSprite.gameObject.SetActive(false);
				StampText.gameObject.SetActive(false);
				LockedSprite.gameObject.SetActive(false);
				break;
			case ItemState.Purchased:
				StampSprite.gameObject.SetActive(true);
				StampSprite.color = new Color(0.58f, 0.58f, 0.58f);
				StampText.gameObject.SetActive(true);
				StampText.text = Strings.GetParticularString("BikeShop_BikeState", "OWNED");
				LockedSprite.gameObject.SetActive(false);
				break;
			case ItemState.Fitted:
				StampSprite.gameObject.SetActive(true);
				StampSprite.color = new Color(0f, 0.7f, 1f);
				StampText.gameObject.SetActive(true);
				StampText.text = Strings.GetParticularString("BikeShop_BikeState", "EQUIPPED");
				LockedSprite.gameObject.SetActive(false);
				break;
			}
		}
		if (_oldRating != num)
		{
			_oldRating = num;
			RankLabel.text = _oldRating.ToString();
		}
	}

	/// <summary>
	/// Counts frames and re-reads the state when forced or on each 20th step; the banner is
	/// refreshed at the same time.
	/// </summary>
	private void ForcedUpdate(bool isForced)
	{
		_updateStep++;
		if (isForced || _updateStep % 20 == 0)
		{
			ItemState newState = GetNewState();
			WorkState(newState);
			if (NeedBanner(newState))
			{
				BannerText.text = GetBannerText(_vehicle.banner);
				BannerObject.gameObject.SetActive(true);
			}
			else
			{
				BannerObject.gameObject.SetActive(false);
			}
		}
	}

	private string GetBannerText(VehicleBanner banner)
	{
		switch (banner)
		{
		case VehicleBanner.FREE_WITH_ANY_GOLD_PURCHASE:
			return Strings.GetParticularString("FirstTimeBuyerOffer", "FREE! FOR GOLD PURCHASE");
		case VehicleBanner.BONUS_300_SC:
			return Strings.GetParticularString("VehicleBanner", "300 BONUS SC\nEVERY RACE!");
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// A banner shows only for Available bikes. The gold-purchase banner also needs the offer to be
	/// enabled.
	/// </summary>
	private bool NeedBanner(ItemState state)
	{
		if (_vehicle.banner == VehicleBanner.NO_BANNER)
		{
			return false;
		}
		if (state != ItemState.Available)
		{
			return false;
		}
		switch (_vehicle.banner)
		{
		case VehicleBanner.FREE_WITH_ANY_GOLD_PURCHASE:
			return FTBOfferData.CheckFTBOfferEnable();
		case VehicleBanner.BONUS_300_SC:
			return true;
		default:
			return false;
		}
	}

	private void Update()
	{
		ForcedUpdate(false);
	}
}
