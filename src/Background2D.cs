using UnityEngine;

/// <summary>
/// Flat backdrop behind the menu screens: one object per kind, of which SetBackground leaves only
/// the asked one on (None turns them all off).
/// </summary>
public class Background2D : MonoBehaviour
{
	public enum BackgroundType
	{
		None,
		Plaid,
		SafeHouse,
		Shadow,
		DeepShadow
	}

	public GameObject Plaid;
	public GameObject SafeHouse;
	public GameObject Shadow;
	public GameObject DeepShadow;

	public BackgroundType CurrentType { get; private set; }

	public void SetBackground(BackgroundType backgroundType)
	{
		CurrentType = backgroundType;
		Switch(Plaid, backgroundType == BackgroundType.Plaid);
		Switch(SafeHouse, backgroundType == BackgroundType.SafeHouse);
		Switch(Shadow, backgroundType == BackgroundType.Shadow);
		Switch(DeepShadow, backgroundType == BackgroundType.DeepShadow);
	}

	private static void Switch(GameObject go, bool on)
	{
		if (null != go && go.activeSelf != on)
			go.SetActive(on);
	}
}
