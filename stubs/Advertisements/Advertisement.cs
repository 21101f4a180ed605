// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad is ever ready unless a test makes one ready.
using System;
using System.Collections.Generic;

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

    /// <summary>
    /// The ads service. An ad of a placement is ready only after Initialize and a test's SetReadyForTest; showing it
    /// consumes it. The default placement is "video".
    /// </summary>
    public static class Advertisement
    {
        private static readonly Dictionary<string, ShowResult> pendingResults = new Dictionary<string, ShowResult>();

        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return IsReady("video");
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && pendingResults.ContainsKey(placementId);
        }

        /// <summary>Shows the ready ad: hands its result to options.resultCallback at once. Does nothing when not ready.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                return;
            }
            ShowResult result = pendingResults[placementId];
            pendingResults.Remove(placementId);
            options?.resultCallback?.Invoke(result);
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            if (!isInitialized)
            {
                return PlacementState.NotAvailable;
            }
            return IsReady(placementId) ? PlacementState.Ready : PlacementState.Waiting;
        }

        /// <summary>Test-only, not Unity API: makes one ad of the placement ready (once initialized); showing it yields result.</summary>
        public static void SetReadyForTest(string placementId, ShowResult result)
        {
            pendingResults[placementId] = result;
        }

        /// <summary>Back to the uninitialized state with no ad ready; called by EngineHost.Reset.</summary>
        internal static void Reset()
        {
            pendingResults.Clear();
            isInitialized = false;
        }
    }
}
