// Stand-in for the IronSource ads SDK's IronSourceEvents: the banner, interstitial and rewarded-video events the game subscribes to.
using System;

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;

    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    /// <summary>
    /// The SDK raises these events from native callbacks; here only these internal methods raise
    /// them, and the load-failure and click events have none, so they never fire.
    /// </summary>
    internal static void BannerLoaded() { if (onBannerAdLoadedEvent != null) onBannerAdLoadedEvent(); }
    internal static void InterstitialReady() { if (onInterstitialAdReadyEvent != null) onInterstitialAdReadyEvent(); }
    internal static void InterstitialOpened() { if (onInterstitialAdOpenedEvent != null) onInterstitialAdOpenedEvent(); }
    internal static void InterstitialShowFailed(IronSourceError error) { if (onInterstitialAdShowFailedEvent != null) onInterstitialAdShowFailedEvent(error); }
    internal static void InterstitialClosed() { if (onInterstitialAdClosedEvent != null) onInterstitialAdClosedEvent(); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { if (onRewardedVideoAvailabilityChangedEvent != null) onRewardedVideoAvailabilityChangedEvent(available); }
    internal static void RewardedVideoOpened() { if (onRewardedVideoAdOpenedEvent != null) onRewardedVideoAdOpenedEvent(); }
    internal static void RewardedVideoRewarded(IronSourcePlacement placement) { if (onRewardedVideoAdRewardedEvent != null) onRewardedVideoAdRewardedEvent(placement); }
    internal static void RewardedVideoClosed() { if (onRewardedVideoAdClosedEvent != null) onRewardedVideoAdClosedEvent(); }

    /// <summary>
    /// The SDK has no such reset; here it drops every subscriber of every event.
    /// </summary>
    internal static void Reset()
    {
        onBannerAdLoadedEvent = null;
        onBannerAdLoadFailedEvent = null;
        onBannerAdClickedEvent = null;
        onInterstitialAdReadyEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdOpenedEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClickedEvent = null;
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClickedEvent = null;
        onRewardedVideoAdClosedEvent = null;
    }
}
