using System;
using System.Collections;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using Logger = CyreVex.Logger;

/// <summary>
/// Boot class for starting the Game.
/// Check <see cref="RoundInfo"/>, <see cref="FBManager"/>, <see cref="ISMediation"/>, <see cref="DeviceInfo"/>, <see cref="RemoteConfig"/>, <see cref="CyreVexSDK"/>, <see cref="TrackingManager"/>, <see cref="Localization"/>, <see cref="AssetBundleMgr"/>
/// </summary>
public class Boot : SingletonPersistent<Boot> {

    /// <summary>
    /// Holds the game info specific for each game. This settings should be set prior to the first game uploaded to Google Play or Apple Store.
    /// </summary>
    public GameInfo gameInfo;

    /// <summary>
    /// Holds the default parameters for saving and loading data in the device. 
    /// </summary>
    public SaveGameData gameData;

    /// <summary>
    /// Raises event when we need to init Firebase after boot. Set <see cref="BasicEvent"/> in inspector.
    /// </summary>
    public BasicEvent InitFireBaseEvent;

    /// <summary>
    /// Raises event when there is an update for the app. Set <see cref="BasicEvent"/> in inspector.
    /// </summary>
    public BasicEvent UpdateGameEvent;

    /// <summary>
    /// Holds current round information about level, points and ad timer
    /// </summary>
    public RoundInfo roundInfo;

    public bool IsInternetConnected {
        get;
        private set;
    }

    /// <summary>
    /// Check if Boot settings was done properly
    /// </summary>
    public bool IsBootLoaded {
        get { return isBootLoaded; }
    }


    /// <summary>
    /// In cases where our boot process failes due to internet connection,
    /// we use offline data and turn this on in order to test our setup. Use it with caution.
    /// </summary>
    public bool ForceTestOfflineData;

    bool isBootLoaded;

    /// <summary>
    /// On <see cref="Awake"/> method we initialize the following classes 
    /// <see cref="CyrevexTenjin"/>
    /// <see cref="TrackingManager"/>
    /// The `Boot` prefab needs to be added to the first scene only. The destroyed on load prefabs will check for the existence of this prefabs before initializing.
    /// </summary>
    public override void Awake() {
        base.Awake();
        
        Application.targetFrameRate = 60;
        
        IsInternetConnected = false;

        // Checked before any SDK init, since the tracking setup below and the boot read gameInfo.
        if (gameInfo == null) {
            throw new Exception("Please add your GameInfo object to run the game");
        }

        CyrevexTenjin.Instance.Init();

        // Initialized in Awake so the events sent from Start and the boot coroutine come after it.
        TrackingManager.Instance.Initialize(gameInfo);
    }

    private void Start() {
        FBManager.Instance.FBAppActive(() => { TrackingManager.Instance.SendEvent(EventsDef.OPEN, null); });
        // Check if player is premium
        // (before the hearts are refilled, since their cap reads it)
        SubscriptionMgr.Instance.Initialize();
        // Must load before the boot coroutine starts, because the coroutine reads
        // gameData.LevelsUnlock to pick the episode.
        gameData.LoadLocal();
        StartCoroutine(StartLoadingGame());
        // Runs alongside the boot, so the update event can be raised before or after the menus
        // open.
        StartCoroutine(NewVersionCheckerMgr.GetLatestBuildVersion(OnBuildVersionCallback));

    }

    /// <summary>
    /// Loads the intro screen in the first scene and starts downloading the necessary steps in the background.
    /// <list type="list">
    /// <item><description>We load the UI and any other "DontDestroyOnLoad prefabs"</description></item> 
    /// <item><description>Check if intro was shown</description></item> 
    /// <item><description>Check the internet connection</description></item> 
    /// <item><description>Check if there is a new config to be downloaded.</description></item> 
    /// <item><description>Load the first episode .</description></item> 
    /// <item><description>Go to game screen.</description></item> 
    /// <item><description>Open the main Menu.</description></item> 
    /// </list>
    /// </summary>
    IEnumerator StartLoadingGame() {
        
        TrackingManager.Instance.SendEvent(EventsDef.LOADING_START, null);
        
        DateTime startLoadingTime = DateTime.Now;
        
        var isDeviceLoaded = false;

        UIManager.Instance.PushMenu(MenuType.LOGO_SCREEN);

        //Init the UI with device info
        DeviceInfo.Instance.Init(() => { isDeviceLoaded = true; });

        // Waits for the result so the online or offline branch below uses the right flag.
        yield return CyreVexSDK.CheckInternetConnected(gameInfo, isConnected => { 
            IsInternetConnected = isConnected;
        }, shouldLoop: false);

        if (SubscriptionMgr.Instance.IsVipMember)
            ISMediation.Instance.TurnOffAds();

        ISMediation.Instance.Initialize(gameInfo.IronSourceAndroidKey);
        IAPHelper.Instance.Initialize(gameInfo);

        while (UIManager.Instance.IsMenuInTransition() || !isDeviceLoaded) yield return null;

        Localization.Instance.Initialize();

        // Check if we have saved a flag to be updated later
        if (OfflineData.ContainsKey(SaveString.FIRST_INIT_FIREBASE)) InitFireBaseEvent.Raise();

        if (IsInternetConnected) {

            if (string.IsNullOrEmpty(DeviceInfo.Instance.GJUID)) {
                yield return DeviceInfo.Instance.RequestingGJUID(gameInfo, TrackingManager.Instance.SetGJUID);
            } else {
                TrackingManager.Instance.SetGJUID(DeviceInfo.Instance.GJUID);
            }

            FireBaseMgr.Instance.SetupInfo(gameInfo, DeviceInfo.Instance.GJUID);
            
            if (ForceTestOfflineData) {
                // The last argument is true when the saved BUILD_NUMBER differs from this build.
                yield return RemoteConfig.Instance.LoadOfflineConfig(OnGameConfigResponse, !OfflineData.GetString(SaveString.BUILD_NUMBER, "").Equals(gameInfo.buildNumber));
            } else {
                yield return RemoteConfig.Instance.StartLoadingConfig(gameInfo, OnGameConfigResponse);
            }
        } else {
            yield return RemoteConfig.Instance.LoadOfflineConfig(OnGameConfigResponse, !OfflineData.GetString(SaveString.BUILD_NUMBER, "").Equals(gameInfo.buildNumber));
        }
      

        /**
         * 
         * Here we ensure to download only the first inital set
         * The next episode will be downloaded on game finish event
         * 
         */
        int levelIndex = gameData.LevelsUnlock; // Validation to make sure the level does exist
        // Clamps to the last known level, e.g. 30 levels and 35 unlocked gives index 29.
        // GameSettings.Levels must already be filled by the config callback.
        if (levelIndex >= GameSettings.Levels.Count) levelIndex = GameSettings.Levels.Count - 1;

        // Get Episode
        int episode = Mathf.FloorToInt(levelIndex / Episode.MAX_LEVEL) + 1;
        // Integer division puts indices 0 to 19 in episode 1 and 20 to 39 in episode 2, so index
        // 45 gives episode 3.
        bool isEpisodeReady = false;
        UIManager.Instance.StartCheckingEpisode(episode, () => { isEpisodeReady = true; });

        while (!isEpisodeReady) yield return null;
        // The loading menu is found by type: the update popup, raised alongside the boot, may be on top of it.
        yield return FindObjectOfType<MenuLoading>().StartDownloadingAllAssets();

        /**
         * 
         * All set so we move to the MenuMain
         * Switching the scene from boot to game
         * 
         */
        roundInfo.Initialize();

        //but before we setup the rest of the round
        roundInfo.SetLevel(levelIndex);
        // LoadLevel takes a 1-based number while SetLevel takes the 0-based index, so index 0
        // loads level 1.
        LevelSpawner.Instance.LoadLevel(levelIndex + 1);
        SceneManager.LoadScene("game", LoadSceneMode.Additive);

        // Show the intro on the first play
        if (!OfflineData.ContainsKey(SaveString.FIRST_PLAY)) {
            // Only the key's presence is checked, so the intro shows only while the key is absent,
            // whatever value is stored.
            OfflineData.SetBool(SaveString.FIRST_PLAY, false);

            ShowIntroScreen();

            UIManager.Instance.PopMenu(false);
        } else {
            // Only returning players see the banner, while new players get the intro overlay
            // instead.
            ISMediation.Instance.ShowBanner();
            UIManager.Instance.PushMenu(MenuType.MENU_MAIN);
        }

        isBootLoaded = true;

        // Saved last, so a boot that stops earlier still sees a build mismatch on the next launch.
        OfflineData.SetString(SaveString.BUILD_NUMBER, gameInfo.buildNumber);

        
        var secondsTook = (DateTime.Now - startLoadingTime).TotalSeconds;

        Logger.Info("-------------- Loading time : " +secondsTook +" seconds", "[Boot]");
        TrackingManager.Instance.SendEvent(EventsDef.LOADING_END, secondsTook.ToString());
    }

    /// <summary>
    /// Both numbers stay 0 when parsing fails, so an unparseable remote value never raises the
    /// update. A remote "105" over a local "104" does.
    /// </summary>
    public void OnBuildVersionCallback(string _data) {
        int local = 0;
        int.TryParse(gameInfo.buildNumber, out local);

        int remote = 0;
        int.TryParse(_data, out remote);

        if (remote > local) {
            UpdateGameEvent.Raise();
        }
    }

    /// <summary>
    /// If it's a new player, load the intro
    /// </summary>
    void ShowIntroScreen() {
        GameObject introPrefab = Resources.Load<GameObject>("Prefabs/Menus/Intro");
        GameObject introInstance = Instantiate<GameObject>(introPrefab);

        introInstance.transform.SetParent(UIManager.Instance.GetOverlayTransform(), false);
    }

    /// <summary>
    /// Callback used to setup tracker, ad frequency and catalogs and then start downloading bundles
    /// </summary>
    /// <param name="config">Config.</param>
    void OnGameConfigResponse(GameConfig config) {
        // Also passed to StartCheckingNewConfig on regained focus, so every setting here can be
        // overwritten mid-session.
        Logger.Info("[GameConfig]: " + JsonUtility.ToJson(config));

        TrackingManager.Instance.SetCFGID(config.cfgId);
        OfflineData.SetString(SaveString.CFGID, config.cfgId);
        ISMediation.Instance.SetAdsFrequency(config.adsFrequency);

        roundInfo.SetupCatalogs(config.catalogs);

        GameSettings.AdsLevel = config.AdsLevel;
        GameSettings.ExtraSeconds = config.ExtraDrawSeconds;
        GameSettings.Levels = config.LevelsInfo;
        GameSettings.InvitedReward = config.InvitedReward;
        GameSettings.MaxHearts = config.MaxHearts;
        GameSettings.BonusHeartTime = config.BonusHeartTime;
        GameSettings.TutorialRewarded = config.TutorialReward;

        AssetBundleMgr.Instance.Initialize(config.bundleConfig);
    }

    void OnApplicationPause(bool pauseStatus) {
        Logger.Info("OnApplicationPause: " + pauseStatus);
    }

    void OnApplicationFocus(bool focusStatus) {
        Logger.Info("ApplicationFocus: " + focusStatus);

        // Skipped until boot has finished, so it doesn't overlap the boot's own connection check
        // and config load.
        if (focusStatus && isBootLoaded) {
            StartCoroutine(CyreVexSDK.CheckInternetConnected(gameInfo, OnInternetConnectionResponse));
        }
    }
    void OnInternetConnectionResponse(bool isConnected) {
        Logger.Info("OnInternetConnectionResponse: " + isConnected);

        IsInternetConnected = isConnected;

        if (isConnected) {

            if (string.IsNullOrEmpty(DeviceInfo.Instance.GJUID)) {
                StartCoroutine(DeviceInfo.Instance.RequestingGJUID(gameInfo, gjUid => {
                    TrackingManager.Instance.SetGJUID(gjUid);
                    FireBaseMgr.Instance.SetupInfo(gameInfo, gjUid);
                }));
            } else {
                FireBaseMgr.Instance.SetupInfo(gameInfo, DeviceInfo.Instance.GJUID);
            }

            // When offline data is forced, no remote config is checked after boot either.
            if (!ForceTestOfflineData) {
                StartCoroutine(RemoteConfig.Instance.StartCheckingNewConfig(gameInfo, OnGameConfigResponse));
            }
        }
    }

}
