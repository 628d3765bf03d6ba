/*
 * Wraps IronSource mediation for banners, interstitials and rewarded videos and reports each ad
 * event to TrackingManager. Initialize starts the SDK and then runs the three Setup methods, which
 * subscribe to IronSourceEvents; their flags make sure a repeated Initialize does not subscribe
 * twice. Some state is shared across ad kinds. isAdsTurnedOff gates banners and interstitials but
 * not rewarded videos. AdsFrequency sets both the retry delays and the interstitial cooldown. A
 * rewarded video that opens makes the next interstitial request be skipped. Caller callbacks are
 * kept in single slots, run once and then cleared.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = CyreVex.Logger;

/// <summary>
/// Every value is in seconds. Interstitial is both the minimum gap since the last interstitial
/// closed and the delay before each interstitial load request. Banner is only the wait before
/// another banner load after a failed one.
/// </summary>
[Serializable]
public class AdsFrequency
{
    /// <summary>
    /// Time between each interstitial (seconds)
    /// </summary>
    public int Interstitial = 90;
    /// <summary>
    /// Time between each banner request (seconds)
    /// </summary>
    public int Banner = 90;
}
public class ISMediation : SingletonPersistent<ISMediation>
{
    private AdsFrequency AdsFrequency = new AdsFrequency();

    #region Init & Config
    /// <summary>
    /// When true, ShowBanner and ShowInterstitial do nothing but run the caller's callback, and
    /// SetupBanner skips its first load. Rewarded videos ignore it.
    /// </summary>
    bool isAdsTurnedOff;
    /// <summary>
    /// Set when a rewarded video opens and cleared by the next ShowInterstitial call, which then
    /// skips its interstitial.
    /// </summary>
    bool isShowVideoRewarded = false;

    /// <summary>
    /// Client-side callbacks are configured before init, and the Setup methods run after it, so the
    /// event handlers are in place before any load request is made.
    /// </summary>
    public void Initialize(string key)
    {
        IronSourceConfig.Instance.setClientSideCallbacks(true);
        string id = IronSource.Agent.getAdvertiserId();
        Logger.Important("unity-script: IronSource.Agent.getAdvertiserId : " + id);
        Logger.Important("unity-script: IronSource.Agent.validateIntegration");

        Logger.Important("unity-script: unity version" + IronSource.unityVersion());

        // SDK init
        Logger.Important("unity-script: IronSource.Agent.init");
        IronSource.Agent.init(key);
        IronSource.Agent.shouldTrackNetworkState(true);
        SetupBanner();
        SetupInterstitial();
        SetupRewardedVideo();
    }
    /// <summary>
    /// Only hides the banner. isBannerLoaded stays true, so a later TurnOnAds shows the same banner
    /// again without reloading it.
    /// </summary>
    public void TurnOffAds()
    {
        IronSource.Agent.hideBanner();
        isAdsTurnedOff = true;
    }
    /// <summary>
    /// If no banner has loaded yet, a load is requested. BannerLoadedCallback then keeps it hidden
    /// unless ShowBanner was called while it loaded.
    /// </summary>
    public void TurnOnAds()
    {
        isAdsTurnedOff = false;
        if (!isBannerLoaded) LoadBanner();
        else ShowBanner();
    }

    /// <summary>
    /// The whole object is replaced. New values apply to the next cooldown check and to delays
    /// started afterwards; a wait already running keeps the value it read when it began.
    /// </summary>
    public void SetAdsFrequency(AdsFrequency def)
    {
        this.AdsFrequency = def;
    }
    #endregion
    /// <summary>
    /// Forwards the pause state to the SDK, as IronSource expects on mobile.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    #region Banner
    bool isBannerLoaded;
    bool isBannerSetup;
    /// <summary>
    /// Subscribes once. The lambda for clicks can't be unsubscribed, which is why the isBannerSetup
    /// guard matters.
    /// </summary>
    void SetupBanner()
    {
        if (isBannerSetup) return;
        isBannerSetup = true;
        IronSourceEvents.onBannerAdLoadedEvent += BannerLoadedCallback;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerLoadedFailedCallback;
        IronSourceEvents.onBannerAdClickedEvent += () =>
        {
            Logger.Important("Banner Clicked", "[IronSource Mediation]");
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.CLICKED_BANNER);
        };
        if (!isAdsTurnedOff) LoadBanner();
    }
    public void LoadBanner()
    {
        IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
    }
    /// <summary>
    /// Retries after AdsFrequency.Banner seconds (90 by default), and keeps doing so for as long as
    /// loads keep failing.
    /// </summary>
    void BannerLoadedFailedCallback(IronSourceError error)
    {
        Logger.Error(error.getDescription(), "[IronSource Mediation Banner]");
        StartCoroutine(ReloadBannerWithDelay());
    }
    IEnumerator ReloadBannerWithDelay()
    {
        yield return new WaitForSeconds(AdsFrequency.Banner);
        LoadBanner();
    }
    /// <summary>
    /// A loaded banner is shown only if ShowBanner asked for it while it loaded; otherwise it is
    /// hidden at once until ShowBanner runs. The pending request is then cleared.
    /// </summary>
    private void BannerLoadedCallback()
    {
        Logger.Important("Banner Load", "[IronSource Mediation]");
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.LOADED_BANNER);

        isBannerLoaded = true;
        if (showBannerAfterLoaded) ShowBanner();
        else IronSource.Agent.hideBanner();
        showBannerAfterLoaded = false;
    }
    bool showBannerAfterLoaded;
    /// <summary>
    /// Before the first load finishes, this only records the request, and BannerLoadedCallback
    /// shows the banner later.
    /// </summary>
    public void ShowBanner()
    {
        if (isAdsTurnedOff) return;
        if (isBannerLoaded) IronSource.Agent.displayBanner();
        else showBannerAfterLoaded = true;
    }
    /// <summary>
    /// Clearing the pending request keeps a load that finishes later from showing the banner.
    /// </summary>
    public void HideBanner()
    {
        showBannerAfterLoaded = false;
        IronSource.Agent.hideBanner();
    }
    #endregion

    #region Interstitial
    /// <summary>
    /// Holds one callback at a time. Each shown interstitial overwrites it, and closing or a failed
    /// show runs it once and nulls it.
    /// </summary>
    Action InterstitialClosedCallback;
    /// <summary>
    /// Local time of setup or of the last close; the cooldown is measured from here.
    /// </summary>
    DateTime InterSeenTime;
    bool isInterstitialSetup;

    /// <summary>
    /// Sets the seen time to now and schedules the first load one interval later. With the default
    /// 90, no interstitial can appear within 90 seconds of setup.
    /// </summary>
    void SetupInterstitial()
    {
        if (isInterstitialSetup) return;
        isInterstitialSetup = true;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailed;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadedFailed;
        IronSourceEvents.onInterstitialAdClickedEvent += () =>
        {
            Logger.Important("Interstitial Clicked", "[IronSource Mediation]");
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.CLICKED_INTERSTITAL);
        };
        IronSourceEvents.onInterstitialAdReadyEvent += () =>
        {
            Logger.Important("Interstitial Loaded and Ready", "[IronSource Mediation]");
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.LOADED_INTERSTITAL);
        };
        IronSourceEvents.onInterstitialAdOpenedEvent += () =>
        {
            Logger.Important("onInterstitialAdOpenedEvent", "[IronSource Mediation]");
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.IMPRESSION_INTERSTITIAL);
        };
        UpdateInterSeenTime();
        StartCoroutine(ReloadInterstitialWithDelay());
    }

    /// <summary>
    /// True only when more than AdsFrequency.Interstitial seconds have passed. With 90, 100 seconds
    /// gives 90 - 100 = -10, so true; 60 seconds gives 30, false; exactly 90 gives 0, also false.
    /// </summary>
    bool IsInterstitialReachFrequency()
    {
        var frequency = AdsFrequency.Interstitial - (float)(DateTime.Now - InterSeenTime).TotalSeconds;
        return frequency < 0f;
    }

    void UpdateInterSeenTime()
    {
        InterSeenTime = DateTime.Now;
    }

    void LoadInterstitial()
    {
        Debug.Log("[IronSource Mediation]Request Load Interstitial");
        IronSource.Agent.loadInterstitial();
    }
    /// <summary>
    /// Runs the stored callback once, then restarts the cooldown and schedules the next load one
    /// interval later.
    /// </summary>
    void InterstitialAdClosed()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.CLOSED_INTERSTITIAL);

        Debug.Log("[IronSource Mediation]InterstitialAdClosed");
        if (InterstitialClosedCallback != null)
        {
            InterstitialClosedCallback();
            InterstitialClosedCallback = null;
        }
        UpdateInterSeenTime();
        StartCoroutine(ReloadInterstitialWithDelay());
    }
    /// <summary>
    /// The caller's callback still runs so that flow continues after a failed show.
    /// </summary>
    void InterstitialAdShowFailed(IronSourceError error)
    {
        Logger.Error(error.getDescription(), "[IronSource Mediation Interstitial]");
        if (InterstitialClosedCallback != null)
        {
            InterstitialClosedCallback();
            InterstitialClosedCallback = null;
        }
    }
    /// <summary>
    /// WaitForSeconds reads the interval when the coroutine starts, since StartCoroutine runs it up
    /// to the first yield at once.
    /// </summary>
    IEnumerator ReloadInterstitialWithDelay()
    {
        yield return new WaitForSeconds(AdsFrequency.Interstitial);
        LoadInterstitial();
    }
    /// <summary>
    /// A failed load is retried after the same interval used between interstitials.
    /// </summary>
    void InterstitialAdLoadedFailed(IronSourceError error)
    {
        Logger.Error(error.getDescription(), "[IronSource Mediation Interstitial]");
        StartCoroutine(ReloadInterstitialWithDelay());
    }
    /// <summary>
    /// When no ad is shown, callbackClosed runs right away. When an ad is shown, it is stored and
    /// later run by InterstitialAdClosed or InterstitialAdShowFailed.
    /// </summary>
    public void ShowInterstitial(Action callbackClosed = null)
    {
        if (isAdsTurnedOff)
        {
            if (callbackClosed != null)
                callbackClosed();
            return;
        }
        // The flag is used up here even when an interstitial would not have been ready, so only
        // one request after a rewarded video is skipped.
        if (isShowVideoRewarded)
        {
            isShowVideoRewarded = false;
            if (callbackClosed != null)
                callbackClosed();
            return;
        }
        // The ad must be loaded and the cooldown must have passed; otherwise the request is
        // dropped with no load or wait queued.
        if (IronSource.Agent.isInterstitialReady() && IsInterstitialReachFrequency())
        {
            InterstitialClosedCallback = callbackClosed;
            IronSource.Agent.showInterstitial();
        }
        else
        {
            if (callbackClosed != null)
                callbackClosed();
        }
    }
    #endregion

    #region Rewarded Video
    /// <summary>
    /// Guards against subscribing twice, as in the banner and interstitial setup.
    /// </summary>
    bool isRewardedVideoSetup;
    void SetupRewardedVideo()
    {
        if (isRewardedVideoSetup) return;
        isRewardedVideoSetup = true;

        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosed;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdClickedEvent += (IronSourcePlacement ads) =>
         {
             Logger.Important("Rewarded Video Clicked", "[IronSource Mediation]");
             SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.CLICKED_REWARDED_VIDEO);
         };
        // Raising isShowVideoRewarded here is what makes ShowInterstitial skip its next
        // interstitial.
        IronSourceEvents.onRewardedVideoAdOpenedEvent += () =>
        {
            isShowVideoRewarded = true;
            Logger.Important("Rewarded Video Showed", "[IronSource Mediation]");
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.IMPRESSION_REWARDED);
        };
    }

    /// <summary>
    /// Runs the close callback given to ShowRewardedVideo once and clears it.
    /// </summary>
    void RewardedVideoAdClosed()
    {
        Logger.Important("RewardedVideoAdClosed", "[IronSource Mediation]");
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.CLOSED_REWARDED_VIDEO);
        if (rewardedVideoClosedCallback != null)
        {
            rewardedVideoClosedCallback();
            rewardedVideoClosedCallback = null;
        }
    }

    /// <summary>
    /// The reward callback receives the placement's amount and name, then is cleared, so it runs at
    /// most once per show.
    /// </summary>
    void RewardedVideoAdRewarded(IronSourcePlacement placement)
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.REWARD_RECEIVED);

        if (rewardedVideoCallback != null)
        {
            Logger.Important($"Rewarded : {placement.getRewardName()}x{placement.getRewardAmount()}", "[IronSource Mediation]");
            rewardedVideoCallback(placement.getRewardAmount(), placement.getRewardName());
            rewardedVideoCallback = null;
        }
    }

    /// <summary>
    /// Only a change to available notifies the registered listeners; a change to unavailable is
    /// just logged and tracked.
    /// </summary>
    void RewardedVideoAvailabilityChanged(bool available)
    {
        Logger.Important("RewardedVideoAvailabilityChanged : " + available, "[IronSource Mediation]");
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.REWARDED_AVAILABILITY, $"{available}");

        if (available)
        {
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.LOADED_REWARDED_VIDEO);
            TriggerRewardedLoadedCallback();
        }
    }

    /// <summary>
    /// Listeners for rewarded availability. Contains uses delegate equality, so the same method on
    /// the same target is stored only once.
    /// </summary>
    List<Action> rewardedVideoLoadedCallback = new List<Action>();
    public void RegisterRewardedLoadedCallback(Action callback)
    {
        if (!rewardedVideoLoadedCallback.Contains(callback))
            rewardedVideoLoadedCallback.Add(callback);
    }
    public void UnRegisterRewardedLoadedCallback(Action callback)
    {
        if (rewardedVideoLoadedCallback.Contains(callback))
            rewardedVideoLoadedCallback.Remove(callback);
    }
    private void TriggerRewardedLoadedCallback()
    {
        Logger.Important(message: "TriggerRewardedLoadedCallback", tag: "[IronSource Mediation]");
        // A copy is walked, so listeners added or removed during this loop do not change it;
        // added ones are called from the next availability event.
        var callbacks = new List<Action>(rewardedVideoLoadedCallback);
        for (int i = 0, j = callbacks.Count; i < j; i++)
        {
            Logger.Important(message: "TriggerRewardedLoadedCallback At : " + i, tag: "[IronSource Mediation]");
            callbacks[i]();
        }
    }
    /// <summary>
    /// Asks the SDK each time; nothing is cached here.
    /// </summary>
    public bool IsRewardedVideoReady()
    {
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    /// <summary>
    /// Single slots that each ShowRewardedVideo call overwrites.
    /// </summary>
    Action<int, string> rewardedVideoCallback;
    Action rewardedVideoClosedCallback;
    /// <summary>
    /// If no video is ready, only closedCallback runs and the reward callback is never called.
    /// </summary>
    public void ShowRewardedVideo(Action<int, string> rewardedCallback = null, Action closedCallback = null)
    {
        if (IsRewardedVideoReady())
        {
            rewardedVideoCallback = rewardedCallback;
            rewardedVideoClosedCallback = closedCallback;
            IronSource.Agent.showRewardedVideo();
        }
        else
        {
            if (closedCallback != null)
                closedCallback();
        }
    }
    #endregion
}
