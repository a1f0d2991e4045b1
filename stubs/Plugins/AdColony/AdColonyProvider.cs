// Stand-in for the AdColony video-ad provider (Zenmetor.VideoAds.Providers.AdColonyProvider): never ready, so it offers no video.
namespace Zenmetor.VideoAds.Providers
{
	public class AdColonyProvider : Zenmetor.VideoAds.IProvider
	{
		public AdColonyProvider(string version, string appId, string zoneId)
		{
		}

		/// <summary>Null, which IProvider defines as "not ready to be used": there is no ad network.</summary>
		public IProviderImpl Init()
		{
			return null;
		}
	}
}
