// Stand-in for the IronSource ads SDK's IronSource agent: loads succeed, shows complete; events are posted to the game thread and what was shown is recorded.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();

    public static string unityVersion()
    {
        return "7.2.1";
    }

    // Host: state tests read.
    public bool BannerVisible { get; private set; }
    public readonly List<string> ShownInterstitials = new List<string>();
    public readonly List<string> ShownRewardedVideos = new List<string>();

    bool bannerLoaded;
    bool interstitialReady;
    bool rewardedVideoAvailable;

    // Host: a fresh agent and no event subscribers (a fresh app start).
    public static void Reset()
    {
        Agent = new IronSource();
        IronSourceEvents.Reset();
    }

    /// <summary>
    /// Rewarded video becomes available on the next frame, and the app key is ignored, while the
    /// real SDK uses the key to start its ad networks.
    /// </summary>
    public void init(string appKey)
    {
        Engine.Post(() => SetRewardedVideoAvailable(true));
    }

    public string getAdvertiserId()
    {
        // Derives a fixed GUID from the device id here, whereas the real SDK returns the
        // platform's advertising identifier.
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes("advertiser:" + SystemInfo.deviceUniqueIdentifier));
        return new Guid(hash).ToString();
    }

    /// <summary>
    /// Empty here; the real SDK tracks network state changes when asked to.
    /// </summary>
    public void shouldTrackNetworkState(bool track) { }

    /// <summary>
    /// Empty here, while the real SDK passes the pause state on to its native side.
    /// </summary>
    public void onApplicationPause(bool paused) { }

    // A loaded banner shows itself until hidden. The position enum is the game's own (src/Enums.cs).
    public void loadBanner(IronSourceBannerSize size, Enum position)
    {
        Engine.Post(() =>
        {
            bannerLoaded = true;
            BannerVisible = true;
            IronSourceEvents.BannerLoaded();
        });
    }

    public void displayBanner()
    {
        BannerVisible = bannerLoaded;
    }

    public void hideBanner()
    {
        BannerVisible = false;
    }

    public void loadInterstitial()
    {
        Engine.Post(() =>
        {
            interstitialReady = true;
            IronSourceEvents.InterstitialReady();
        });
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    // Opened and closed on successive frames; another load is needed before the next show.
    public void showInterstitial(string placementName = "DefaultInterstitial")
    {
        if (!interstitialReady)
        {
            Engine.Post(() => IronSourceEvents.InterstitialShowFailed(new IronSourceError("Show Fail - No ads to show")));
            return;
        }
        interstitialReady = false;
        ShownInterstitials.Add(placementName);
        Chain(() => IronSourceEvents.InterstitialOpened(),
            () => IronSourceEvents.InterstitialClosed());
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    // Opened, rewarded with a heart, closed, then the next video is available again.
    public void showRewardedVideo(string placementName = "DefaultRewardedVideo")
    {
        if (!rewardedVideoAvailable) return;
        IronSourcePlacement placement = new IronSourcePlacement("Heart", 1);
        ShownRewardedVideos.Add(placementName);
        rewardedVideoAvailable = false;
        Chain(() => IronSourceEvents.RewardedVideoOpened(),
            () => IronSourceEvents.RewardedVideoAvailabilityChanged(false),
            () => IronSourceEvents.RewardedVideoRewarded(placement),
            () => IronSourceEvents.RewardedVideoClosed(),
            () => SetRewardedVideoAvailable(true));
    }

    void SetRewardedVideoAvailable(bool available)
    {
        rewardedVideoAvailable = available;
        IronSourceEvents.RewardedVideoAvailabilityChanged(available);
    }

    // Runs the steps one per frame.
    static void Chain(params Action[] steps)
    {
        Step(steps, 0);
    }

    static void Step(Action[] steps, int index)
    {
        if (index == steps.Length) return;
        Engine.Post(() =>
        {
            steps[index]();
            Step(steps, index + 1);
        });
    }
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool status) { }
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public class IronSourceError
{
    readonly string description;

    public IronSourceError(string description)
    {
        this.description = description;
    }

    public string getDescription() { return description; }
}

public class IronSourcePlacement
{
    readonly string rewardName;
    readonly int rewardAmount;

    public IronSourcePlacement(string rewardName, int rewardAmount)
    {
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getRewardName() { return rewardName; }
    public int getRewardAmount() { return rewardAmount; }
}
