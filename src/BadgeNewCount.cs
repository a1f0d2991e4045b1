/*
 * Drives a badge made of a count label and a background sprite that shows either the number of new
 * items in a BadgeNewCountController category or a rotated "SALE" badge. OnEnable and then Update,
 * every 31st frame, run ForcedUpdate. It checks for a running sale first and falls back to the
 * new-item count only when there is none. _isVisible mirrors whether both child objects are
 * active, so SetActive is only called on a change. SetBadgeMode restyles the badge only when the
 * mode actually changes.
 */
using UnityEngine;
using Game;
using Zenmetor.Localization;

public class BadgeNewCount : MonoBehaviour
{
	private const int CHECK_STEP_DELAY = 30;

	public UILabel CountLabel;
	public UISprite BackSprite;

	public BadgeNewCountController.Category category = BadgeNewCountController.Category.NoSet;

	public bool WatchTheSales = false;
	public Game.PatchGroup WatchGroup;

    private BadgeMode _badgeMode = BadgeMode.NoSet;

    enum BadgeMode
    {
        NoSet,
        ForNew,
        ForSale,
    }

	private bool _isVisible = true;
	private int updateStep = CHECK_STEP_DELAY;
	

	void Awake()
	{
		// Random.Range with ints yields 0..999, so this starts the counter at 0..29 and spreads
		// the first checks of badges created together over different frames.
		updateStep = Random.Range(0, 1000) % CHECK_STEP_DELAY;

		this.CountLabel.gameObject.SetActive(false);
		this.BackSprite.gameObject.SetActive(false);
		this._isVisible = false;
	}

	void CheckNewBadge()
	{
		int val = BadgeNewCountController.GetValue( this.category);

		// This exclusion forces the count to zero, which hides the badge like having nothing new.
		if (Env.play.exclusions.Has<UI_DisableItemsBadges>())
		{
			val = 0;
		}

		if (val == 0)
		{
			if (this._isVisible)
			{
				this._isVisible = false;
				this.CountLabel.gameObject.SetActive(false);
				this.BackSprite.gameObject.SetActive(false);
			}
			return;
		}

		// The mode switches to ForNew only on the hidden-to-visible transition; the label text is
		// refreshed on every check after that.
		if (!this._isVisible)
		{
			this._isVisible = true;
			this.CountLabel.gameObject.SetActive(true);
			this.BackSprite.gameObject.SetActive(true);
            this.SetBadgeMode(  BadgeMode.ForNew);
		}

		this.CountLabel.text = val.ToString();
	}



	/// <summary>
	/// Watchs the market.
	/// Show a "SALE" badge when sale in the current patch-group is available
	/// excluding a tech conditions and coexistence with other SALE badges.
	/// </summary>
	/// <returns><c>true</c>, if market was watched, <c>false</c> otherwise.</returns>
	bool CheckPatchGroup()
	{
		// Returns false unless sales are watched, a sale state exists and now lies within
		// starts..ends inclusive. Listed groups then ask their screen whether discounted items
		// really exist; any other group counts as on sale.
		if (!this.WatchTheSales) return false;

		PatchState patch = Env.play.info.GetSaleStateForGroup(WatchGroup);
		if (patch == null) return false;

		System.DateTime now = Env.playTime.UtcNow;
		if ((patch.starts > now) || (patch.ends < now))
		{
			return false;
		}

		switch( WatchGroup)
		{
		case PatchGroup.Bike:
			return BikeShopScreen.CheckSalesInBikesShop();

		case PatchGroup.Customization:
			// The general customization group counts as on sale if either kits or any
			// customization items are discounted.
			return CustomizationCategoryScreen.CheckSalesInShopForKits() || CustomizationCategoryScreen.CheckSalesInShopForCustItems();

		case PatchGroup.KitsCustomization:
			return CustomizationCategoryScreen.CheckSalesInShopForKits();

		case PatchGroup.BikeCustomization:
			return CustomizationCategoryScreen.CheckSalesInShopForCustItems(CustomizationSlot.Bike);

		case PatchGroup.HelmetCustomization:
			return CustomizationCategoryScreen.CheckSalesInShopForCustItems(CustomizationSlot.Helmet);

		case PatchGroup.JerseyCustomization:
			return CustomizationCategoryScreen.CheckSalesInShopForCustItems(CustomizationSlot.Jersey);

		case PatchGroup.PantsCustomization:
			return CustomizationCategoryScreen.CheckSalesInShopForCustItems(CustomizationSlot.Pants);

		case PatchGroup.Upgrade:
			return UpgradesScreen.CheckSales();

		case PatchGroup.Trick:
			return SkillShopScreen.CheckSales();
		}

		return true;
	}

	void OnEnable()
	{
		ForcedUpdate();
	}

	void Update()
	{
		if (this.updateStep < CHECK_STEP_DELAY)
		{
			this.updateStep++;
			return;
		}

		ForcedUpdate();
	}

	void ForcedUpdate()
	{
		// Resetting the counter makes Update wait another 31 frames, which also covers calls
		// coming from OnEnable.
		updateStep = 0;

		// A running sale takes priority, and the new-item count is not queried at all while it
		// lasts.
		if (CheckPatchGroup())
		{
			this.SetBadgeMode(BadgeMode.ForSale);
			if (!this._isVisible)
			{
				this._isVisible = true;

				this.CountLabel.gameObject.SetActive(true);
				this.BackSprite.gameObject.SetActive(true);
			}
			return;
		}

		
		CheckNewBadge();
	}
	
    void SetBadgeMode(BadgeMode newBadgeMode)
    {
        // This early return avoids restyling every check. ForNew sets no text because
        // CheckNewBadge writes the count itself.
        if (this._badgeMode == newBadgeMode) return;
        this._badgeMode = newBadgeMode;

		if (this._badgeMode == BadgeMode.ForSale)
        {
            // The sale badge is tilted 20 degrees about Z and scaled to 150 instead of the 77 used
            // for the number badge.
            this.CountLabel.transform.rotation = Quaternion.Euler(0f, 0f, 20);
            this.CountLabel.text = Zenmetor.Localization.Strings.GetParticularString("SaleBadge", "SALE");
            this.BackSprite.spriteName = "MoreBadge";
            this.BackSprite.transform.localScale = new Vector3(150f, 150f, 1f);
            return;
        }

        if (this._badgeMode == BadgeMode.ForNew)
        {
            this.CountLabel.transform.rotation = Quaternion.identity;
            this.BackSprite.spriteName = "numberBadge";
            this.BackSprite.transform.localScale = new Vector3(77f, 77f, 1f);
            return;
        }
    }
}
