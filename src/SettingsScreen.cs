/*
 * Settings screen whose back target is the safe house; each show clears the 3D background, sets
 * the plaid 2D background and reinitializes the settings plate.
 */
using UnityEngine;

public class SettingsScreen : GUIScreen
{
	public SettingsPlate settingsPlate;

	protected override void OnAwake()
	{
		DefBackwardScreen = UIManager.GUIManager.SafeHouseScreen;
	}

	protected override void BeforeFirstShow()
	{
	}

	protected override void OnShow()
	{
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
		settingsPlate.Reinit();
	}

	protected override void OnHide()
	{
	}
}
