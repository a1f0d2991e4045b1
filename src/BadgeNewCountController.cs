using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Tracks per category how many available items the player has not yet seen: the current count
/// minus the count stored when the screen was last opened.
/// </summary>
public static class BadgeNewCountController
{
	private static Dictionary<Category, CategoryItem> list;

	/// <summary>
	/// The period of available objects number retrieving from a screen
	/// </summary>
	const int UPDATE_PERIOD = 10;

	public enum Category
	{
		NoSet,
		MoreGames,
		PVPInventory,
		Tricks,
		Bikes,
		Upgrades,
	}


	/// <summary>
	/// Every Category value gets an entry here; ForcedUpdate indexes each one directly and would
	/// throw for a category missing from the table.
	/// </summary>
	static BadgeNewCountController()
	{
		var l = new Dictionary<Category, CategoryItem>();
		l.Add(Category.NoSet, new CategoryItem(Category.NoSet));
		l.Add(Category.Bikes, new CategoryItem(Category.Bikes));
		l.Add(Category.MoreGames, new CategoryItem(Category.MoreGames));
		l.Add(Category.PVPInventory, new CategoryItem(Category.PVPInventory));
		l.Add(Category.Tricks, new CategoryItem(Category.Tricks));
		l.Add(Category.Upgrades, new CategoryItem(Category.Upgrades));
		list = l;
	}


	public static int GetValue(Category category)
	{
		CategoryItem ci = null;
		if (!list.TryGetValue(category, out ci))
		{
			return 0;
		}
		return ci.Value;
	}


	/// <summary>
	/// Signal about user's open a screen and "see" new items
	/// </summary>
	/// <param name="category">
	/// A <see cref="Category"/>
	/// </param>
	public static void IComeIn(Category category)
	{
		CategoryItem ci;
		if(!list.TryGetValue(category, out ci))
		{
			return;
		}
		ci.IComeIn();
	}

	public static void ForcedUpdate()
	{
		list[ Category.NoSet].ForcedUpdate();
		list[ Category.Bikes].ForcedUpdate();
		list[ Category.MoreGames].ForcedUpdate();
		list[ Category.PVPInventory].ForcedUpdate();
		list[ Category.Tricks].ForcedUpdate();
		list[ Category.Upgrades].ForcedUpdate();
	}

	public class CategoryItem
	{
		private Category category = Category.NoSet;
		private string fileName = string.Empty;
		private int? observedValue;
		private int updatePeriodStep;
		private int? previousValue;	// last value of the visible objects number retrieved from a corresponding Screen

		public CategoryItem(Category cat)
		{
			category = cat;
			// PlayerPrefs key of the stored seen count, e.g. "BadgeNewCount_Bikes".
			fileName = "BadgeNewCount_" + cat.ToString();
			observedValue = null;
			updatePeriodStep = UPDATE_PERIOD;
		}


		public int Value
		{
			get
			{
				if (observedValue == null)
				{
					// Loaded lazily on first read; with no stored key every available item counts
					// as new.
					observedValue = PlayerPrefs.HasKey(fileName) ? PlayerPrefs.GetInt(fileName) : 0;
				}

				int val = GetCurrentAvailValue();

				int newVal = val - observedValue.Value;
				// If fewer items are available than were seen, the stored value is lowered to the
				// current count, so items added later are counted again. Example: seen 5, now 3,
				// so store 3 and show 0; later 4 shows 1.
				if (newVal < 0)
				{
					this.Value = val;
					newVal = 0;
				}

				return newVal;
			}
			private set
			{
				observedValue = value;
				// Saved on every write so the seen count survives restarts.
				PlayerPrefs.SetInt(fileName, observedValue.Value);
				PlayerPrefs.Save();
			}
		}

		private int GetCurrentAvailValue()
		{
			// getting an available objects from a screen with too much frequency may gives a bad impact for a performance
			this.updatePeriodStep--;
			// Returns the cached count for UPDATE_PERIOD - 1 calls out of every UPDATE_PERIOD; the
			// first call always queries because nothing is cached yet.
			if ((0 < this.updatePeriodStep) && (this.previousValue != null))
			{
				return previousValue.Value;
			}
			updatePeriodStep = BadgeNewCountController.UPDATE_PERIOD;


			int result = 0;
			switch (category)
			{
			case Category.Bikes:
				result = BikeShopScreen.GetAvailVehicles();
				break;

			case Category.MoreGames:
				result = PlayHavenInterface.GetBadgeNumber();
				break;

			case Category.PVPInventory:
				result = PVPConsumablesScreen.GetAvailInventoryItemsCount();
				break;

			case Category.Tricks:
				result = SkillShopScreen.GetAvailTricks();
				break;

			case Category.Upgrades:
				result = 0;
				break;

			default:
				result = 0;
				break;

			}

			this.previousValue = result;
			return result;
		}

		/// <summary>
		/// Forces a check for expire items of a screen happened (changed available objects number from a corresponding screen)
		/// </summary>
		public void ForcedUpdate()
		{
			// Zero makes the next GetCurrentAvailValue decrement below one and query the screen at
			// once.
			this.updatePeriodStep = 0;
		}

		/// <summary>
		/// Signal about user's open a screen and will "see" new items
		/// </summary>
		public void IComeIn()
		{
			if (category == Category.MoreGames)
			{
				// "MoreGames" screen shows new games immediately, no need for reset. After the screen will be closed the badge will be turned off.
				return;
			}

			// Marks every currently available item as seen, so the badge count drops to zero.
			this.Value = this.GetCurrentAvailValue();
		}
	}
}
