/*
 * Five resource source options for localization config, None among them.
 */
namespace Zenmetor.Localization.Config
{
	public enum ResourceSource
	{
		None,
		Resources,
		AssetBundle,
		StreamingAssets,
		AssetBundles
	}
}
