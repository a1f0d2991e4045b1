/*
 * Contract for updatable content driven by an A/B resolution. Callers start an update or check for
 * one, then read Progress, IsInProgress, Result and Error.
 */
using Zenmetor.ABTesting;
using System;

namespace Zenmetor.DynamicContentPipeline
{
    public interface ICustomDynamicContent
    {
        void StartContentUpdate(ABTestingResolution resolution);

        void CheckForUpdates(ABTestingResolution resolution);

        float Progress { get; }

        bool IsInProgress { get; }

        bool Result { get; }

        Exception Error { get; }

        long LastUpdateSize { get; }

        void InvalidateLastCheckReport();
    }
}
