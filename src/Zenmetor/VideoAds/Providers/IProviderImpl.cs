using System;
using UnityEngine;

namespace Zenmetor.VideoAds.Providers
{
    /// <summary>
    /// Rewards are unsigned, so a negative amount cannot be expressed. GetExpectedReward is only an
    /// estimate, and the amount passed to onReward may differ from it. Check isAvailable before
    /// calling Show.
    /// </summary>
    public interface IProviderImpl
    {
        /// <summary>
        /// Occurs when a video ad starts
        /// </summary>
        event Action onStarted;

        /// <summary>
        /// Occurs when a video ad finishes
        /// </summary>
        event Action onFinished;

        /// <summary>
        /// Occurs when a video ad was watched and reward must be issued
        /// </summary>
        event Action<uint> onReward;

        /// <summary>
        /// Activates a provider
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates a provider
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Shows an ad
        /// </summary>
        void Show();

        /// <summary>
        /// Gets a value indicating whether an ad is available to show or not
        /// </summary>
        bool isAvailable { get; }

        /// <summary>
        /// Gets the estimated reward
        /// </summary>
        /// <returns>An estimated reward</returns>
        uint GetExpectedReward();
    }
}
