/// <summary>
/// Application-wide settings.
/// </summary>
public static class ApplicationGlobals
{
    /// <summary>
    /// Seconds to wait for a rewarded ad to be ready.
    /// </summary>
    public const float Ads_RewardWaitTimeOut = 10f;

    /// <summary>
    /// Seconds to wait for an interstitial ad to be ready.
    /// </summary>
    public const float Ads_InterstitialWaitTimeOut = 5f;

    /// <summary>
    /// Game scene views before an interstitial is shown.
    /// </summary>
    public const int Ads_InterstitialSceneViewCount = 3;
}
