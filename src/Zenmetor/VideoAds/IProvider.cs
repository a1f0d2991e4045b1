using UnityEngine;

namespace Zenmetor.VideoAds
{
    /// <summary>
    /// The interface describes a provider for the ad engine
    /// </summary>
    public interface IProvider
    {
        /// <summary>
        /// Initializes a provider
        /// </summary>
        /// <returns>The configured provider or null if it is not ready to be used</returns>
        Providers.IProviderImpl Init();
    }
}
