using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Big picture of the upgrade category chosen on the upgrades screen. The pictures are prefabs in
/// Resources, one per category; PreloadAssets loads them when the screen opens, Show puts a copy of
/// the category's picture under the given offset (replacing the previous one), and HideIcon removes
/// it and lets the prefabs go, so Resources.UnloadUnusedAssets can free them.
/// </summary>
public static class UpgradeIcon
{
    private const string ICONS_PATH = "Prefabs/Plates/UpgradeIcons/";

    private static readonly UpgradesScreen.UpgradeType[] Types = new UpgradesScreen.UpgradeType[]
    {
        UpgradesScreen.UpgradeType.Engine,
        UpgradesScreen.UpgradeType.Body,
        UpgradesScreen.UpgradeType.Suspension,
        UpgradesScreen.UpgradeType.Intake,
        UpgradesScreen.UpgradeType.Wheels,
        UpgradesScreen.UpgradeType.Breaks,
    };

    /// <summary>
    /// Loaded prefabs by category; a category whose prefab is missing holds null, so it is looked
    /// up only once.
    /// </summary>
    private static readonly Dictionary<UpgradesScreen.UpgradeType, GameObject> _prefabs = new Dictionary<UpgradesScreen.UpgradeType, GameObject>();

    private static GameObject _shownIcon;
    private static UpgradesScreen.UpgradeType _shownType = UpgradesScreen.UpgradeType.NoSet;

    /// <summary>
    /// Resources path of a category's picture, e.g. Prefabs/Plates/UpgradeIcons/UpgradeIcon_Engine.
    /// </summary>
    private static string GetPrefabPath(UpgradesScreen.UpgradeType upType)
    {
        return ICONS_PATH + "UpgradeIcon_" + upType.ToString();
    }

    public static void PreloadAssets()
    {
        for (int i = 0; i < Types.Length; i++)
        {
            GetPrefab(Types[i]);
        }
    }

    private static GameObject GetPrefab(UpgradesScreen.UpgradeType upType)
    {
        GameObject prefab;
        if (!_prefabs.TryGetValue(upType, out prefab))
        {
            prefab = Resources.Load(GetPrefabPath(upType)) as GameObject;
            _prefabs[upType] = prefab;
        }
        return prefab;
    }

    /// <summary>
    /// Shows the category's picture under parent; showing the shown one again under the same
    /// parent keeps it. NoSet, or a category without a picture, only removes the old one.
    /// </summary>
    public static void Show(UpgradesScreen.UpgradeType upType, Transform parent)
    {
        if (null != _shownIcon && _shownType == upType && _shownIcon.transform.parent == parent)
            return;

        RemoveShown();

        if (UpgradesScreen.UpgradeType.NoSet == upType || null == parent)
            return;

        GameObject prefab = GetPrefab(upType);
        if (null == prefab)
            return;

        _shownIcon = UIUtils.InstantiatePrefab(prefab, parent);
        UIUtils.ChangeObjectsIerarchyLayer(_shownIcon, parent.gameObject.layer);
        _shownType = upType;
    }

    public static void HideIcon()
    {
        RemoveShown();
        _prefabs.Clear();
    }

    private static void RemoveShown()
    {
        if (null != _shownIcon)
            Object.Destroy(_shownIcon);
        _shownIcon = null;
        _shownType = UpgradesScreen.UpgradeType.NoSet;
    }
}
