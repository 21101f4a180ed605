// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad is ever ready unless a test makes one ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Waiting
    }

    /// <summary>Options for Show; resultCallback receives how the ad ended.</summary>
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>The ads service. An ad is ready only after Initialize and a test's SetReadyForTest; showing it consumes it.</summary>
    public static class Advertisement
    {
        private static ShowResult? pendingResult;

        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return IsReady(null);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && pendingResult.HasValue;
        }

        /// <summary>Shows the ready ad: hands its result to options.resultCallback at once. Does nothing when not ready.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                return;
            }
            ShowResult result = pendingResult.Value;
            pendingResult = null;
            options?.resultCallback?.Invoke(result);
        }

        public static PlacementState GetPlacementState()
        {
            return GetPlacementState(null);
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            if (!isInitialized)
            {
                return PlacementState.NotAvailable;
            }
            return pendingResult.HasValue ? PlacementState.Ready : PlacementState.Waiting;
        }

        /// <summary>Test-only, not Unity API: makes one ad ready (once initialized); showing it yields result.</summary>
        public static void SetReadyForTest(ShowResult result)
        {
            pendingResult = result;
        }

        /// <summary>Back to the uninitialized state with no ad ready; called by EngineHost.Reset.</summary>
        internal static void Reset()
        {
            pendingResult = null;
            isInitialized = false;
        }
    }
}
