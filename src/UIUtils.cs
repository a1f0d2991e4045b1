using System;
using System.Text;
using UnityEngine;
using Zenmetor.Localization;
using Game;

/// <summary>
/// Helpers shared by the screens and widgets: prefab placement, layers, and the texts and colours
/// made from numbers, times, tiers, rarities, prices and race modes.
/// </summary>
public static class UIUtils
{
	/// <summary>
	/// Tier colours from tier 1 up; tiers past the end take the last one.
	/// </summary>
	private static readonly Color[] TierColors = new Color[]
	{
		new Color32(120, 190, 60, 255),
		new Color32(60, 150, 230, 255),
		new Color32(160, 80, 220, 255),
		new Color32(240, 150, 30, 255),
		new Color32(230, 50, 50, 255),
	};

	/// <summary>
	/// Puts child under parent with local position, rotation and scale reset.
	/// </summary>
	public static void AddChild(Transform child, Transform parent)
	{
		child.parent = parent;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
		child.gameObject.layer = parent.gameObject.layer;
	}

	/// <summary>
	/// Makes a copy of prefab under parent (see AddChild).
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, Transform parent)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		AddChild(go.transform, parent);
		return go;
	}

	/// <summary>
	/// Loads a prefab with Resources.Load and makes a copy under parent; null when there is no such
	/// prefab.
	/// </summary>
	public static GameObject LoadPrefabFromResources(string path, Transform parent)
	{
		GameObject prefab = Resources.Load(path) as GameObject;
		if (null == prefab)
		{
			Debug.LogError("UIUtils: no prefab at Resources/" + path);
			return null;
		}
		return InstantiatePrefab(prefab, parent);
	}

	/// <summary>
	/// Puts go and everything under it on the given layer.
	/// </summary>
	public static void ChangeObjectsIerarchyLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			ChangeObjectsIerarchyLayer(child.gameObject, layer);
	}

	/// <summary>
	/// "1234567" gives "1,234,567"; a leading minus sign is kept.
	/// </summary>
	public static string AddCommasToCountStr(string count)
	{
		if (string.IsNullOrEmpty(count))
			return count;
		string sign = count[0] == '-' ? "-" : string.Empty;
		string digits = count.Substring(sign.Length);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < digits.Length; i++)
		{
			if (i > 0 && (digits.Length - i) % 3 == 0)
				sb.Append(',');
			sb.Append(digits[i]);
		}
		return sign + sb.ToString();
	}

	/// <summary>
	/// Wraps every run of digits in colorTag, going back to white after it.
	/// </summary>
	public static string ColorizeNumsInString(string text, string colorTag)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		StringBuilder sb = new StringBuilder();
		bool inNumber = false;
		foreach (char c in text)
		{
			bool digit = char.IsDigit(c);
			if (digit && !inNumber)
				sb.Append(colorTag);
			else if (!digit && inNumber)
				sb.Append("[FFFFFF]");
			inNumber = digit;
			sb.Append(c);
		}
		if (inNumber)
			sb.Append("[FFFFFF]");
		return sb.ToString();
	}

	/// <summary>
	/// Splits text at its first number: "Adds 25% boost" gives "Adds ", "25", "% boost". Without a
	/// number everything is in textBefore.
	/// </summary>
	public static void ExtractNumbers(string text, out string textBefore, out string number, out string textAfter)
	{
		textBefore = text ?? string.Empty;
		number = string.Empty;
		textAfter = string.Empty;
		int start = -1;
		for (int i = 0; i < textBefore.Length; i++)
		{
			if (char.IsDigit(textBefore[i]))
			{
				start = i;
				break;
			}
		}
		if (start < 0)
			return;
		int end = start;
		while (end < textBefore.Length && (char.IsDigit(textBefore[end]) || (textBefore[end] == '.' && end + 1 < textBefore.Length && char.IsDigit(textBefore[end + 1]))))
			end++;
		string all = textBefore;
		textBefore = all.Substring(0, start);
		number = all.Substring(start, end - start);
		textAfter = all.Substring(end);
	}

	public static string GetRandomNumsStr(int count)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < count; i++)
			sb.Append(UnityEngine.Random.Range(0, 10));
		return sb.ToString();
	}

	public static string DateTimeToStr(DateTime dateTime)
	{
		return dateTime.ToString("dd.MM.yyyy");
	}

	/// <summary>
	/// Hours (not wrapped at a day), minutes and seconds: 26:05:03, or 05:03 under an hour; a
	/// negative span gives 00:00.
	/// </summary>
	public static string TimeSpanToString(TimeSpan t)
	{
		if (t.TotalMilliseconds < 0.0)
			t = TimeSpan.Zero;
		int hours = (int)t.TotalHours;
		string value = hours != 0 ? hours.ToString() + ":" : string.Empty;
		return value + string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
	}

	/// <summary>
	/// The largest non-zero unit first: "2d 05h 10m 00s", "5h 10m 00s", "10m 00s" or "0s".
	/// </summary>
	public static string TimeSpanToDMHSString(TimeSpan t)
	{
		if (t.TotalMilliseconds < 0.0)
			t = TimeSpan.Zero;
		int days = (int)t.TotalDays;
		if (days > 0)
			return string.Format(Strings.GetParticularString("TimeFormat_dhms", "{0}d {1:00}h {2:00}m {3:00}s"), days, t.Hours, t.Minutes, t.Seconds);
		if (t.Hours > 0)
			return string.Format(Strings.GetParticularString("TimeFormat_dhms", "{0}h {1:00}m {2:00}s"), t.Hours, t.Minutes, t.Seconds);
		if (t.Minutes > 0)
			return string.Format(Strings.GetParticularString("TimeFormat_dhms", "{0}m {1:00}s"), t.Minutes, t.Seconds);
		return string.Format(Strings.GetParticularString("TimeFormat_dhms", "{0}s"), t.Seconds);
	}

	public static Color GetTierColor(int tier)
	{
		int index = Mathf.Clamp(tier - 1, 0, TierColors.Length - 1);
		return TierColors[index];
	}

	/// <summary>
	/// "TIER 3" in the long form, "T3" in the short one.
	/// </summary>
	public static string GetTierName(int tier, bool longName)
	{
		if (longName)
			return string.Format(Strings.GetParticularString("Tier name", "TIER {0}"), tier);
		return string.Format(Strings.GetParticularString("Tier name short", "T{0}"), tier);
	}

	public static string GetTierName(int tier)
	{
		return GetTierName(tier, false);
	}

	public static Color GetColorByRarity(ItemRarity rarity)
	{
		switch (rarity)
		{
			case ItemRarity.Uncommon: return new Color32(80, 200, 60, 255);
			case ItemRarity.Rare: return new Color32(40, 140, 255, 255);
			case ItemRarity.UltraRare: return new Color32(190, 70, 255, 255);
			default: return Color.white;
		}
	}

	/// <summary>
	/// The price the player pays now, a sale included, in hard or soft currency.
	/// </summary>
	public static int GetFinalItemPrice(PricedRef item, bool isHardCurrency)
	{
		return isHardCurrency ? item.get_price_HC() : item.get_price_SC();
	}

	public static int GetFinalItemPrice(PricedRef item)
	{
		return GetFinalItemPrice(item, false);
	}

	public static string GetRaceModeStr(RaceMode raceMode)
	{
		switch (raceMode)
		{
			case RaceMode.Motocross: return Strings.GetParticularString("Race mode", "MOTOCROSS");
			case RaceMode.SpeedAndStyle: return Strings.GetParticularString("Race mode", "SPEED & STYLE");
			case RaceMode.StepUp: return Strings.GetParticularString("Race mode", "STEP UP");
			case RaceMode.Freestyle: return Strings.GetParticularString("Race mode", "FREESTYLE");
		}
		return raceMode.ToString();
	}

	public static string GetVehiclePartName(VehiclePart part)
	{
		switch (part)
		{
			case VehiclePart.Body: return Strings.GetParticularString("Vehicle part", "BODY");
			case VehiclePart.Engine: return Strings.GetParticularString("Vehicle part", "ENGINE");
			case VehiclePart.Brakes: return Strings.GetParticularString("Vehicle part", "BRAKES");
			case VehiclePart.Intake: return Strings.GetParticularString("Vehicle part", "INTAKE");
			case VehiclePart.Suspension: return Strings.GetParticularString("Vehicle part", "SUSPENSION");
			case VehiclePart.Wheels: return Strings.GetParticularString("Vehicle part", "WHEELS");
		}
		return part.ToString();
	}

	public static string GetVehiclePartName(VehiclePartRef part)
	{
		return GetVehiclePartName(part.category);
	}
}
