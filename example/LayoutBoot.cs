// The host's part standing in for the engine's scenes: the ScriptableObject assets, the scene registry and the boot scene.
using System;
using System.Collections.Generic;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Assets
{
    /// <summary>
    /// Create fills these fields, and the scene and menu builders read them when they run, so they
    /// hold whatever the last Create set.
    /// </summary>
    public static GameInfo GameInfo;
    public static SaveGameData SaveGameData;
    public static ShopData ShopData;
    public static RoundInfo RoundInfo;
    public static LanguageData LanguageData;
    public static LocalNotificationGJ DailyRewardPN, FullHeartsPN;

    /// <summary>The project's assets as the inspector set them (event assets come from Get on first ask).</summary>
    public static void Create(string apiBaseUrl)
    {
        // Clear comes before the first Get, and every field below is then assigned afresh by this
        // method.
        Clear();
        GameInfo = Get<GameInfo>("GameInfo");
        // Each pair is written into GameInfo by field name, so these strings must match GameInfo's
        // field names exactly. apiURL is stored as the Base64 of the URL's UTF-8 bytes: "abc"
        // becomes "YWJj".
        foreach ((string f, object v) in new (string, object)[] {
            ("apiURL", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(apiBaseUrl))),
            ("buildNumber", "1"), ("buildVersion", "1.0.0"), ("cyrevexToken", "local-token"),
            ("IronSourceAndroidKey", "local-ironsource-key"), ("ggpPublicKey", "local-ggp-key"),
            ("playerAuthAPI", Server.GameServer.PlayerAuthApi), ("remoteConfigAPI", Server.GameServer.RemoteConfigApi),
            ("trackingConnectAPI", Server.GameServer.TrackingConnectApi), ("trackingEventAPI", Server.GameServer.TrackingEventApi) })
            L.Set(GameInfo, f, v);

        // Both lists are replaced, so pickerItems starts empty and colorItems holds only the rows
        // added below.
        ShopData = Get<ShopData>("ShopData");
        ShopData.pickerItems = new List<int>();
        ShopData.colorItems = new List<ColorItem>();
        // name, colour, unlock target: the first colours free, then one per target group; exactly five VIP colours.
        foreach ((string name, string hex, TargetGroup group, int amount) in new[] {
            ("Black", "#222222", TargetGroup.NONE, 0),            ("Red", "#E53935", TargetGroup.FINISH_LEVEL, 3),
            ("Blue", "#1E88E5", TargetGroup.FINISH_LEVEL, 6),     ("Green", "#43A047", TargetGroup.FINISH_LEVEL, 10),
            ("Orange", "#FB8C00", TargetGroup.FINISH_LEVEL, 15),  ("Purple", "#8E24AA", TargetGroup.ENTER_DAILY, 2),
            ("Brown", "#6D4C41", TargetGroup.ENTER_DAILY, 5),     ("Pink", "#EC407A", TargetGroup.WATCH_STORY, 1),
            ("Teal", "#00897B", TargetGroup.WATCH_STORY, 3),      ("Yellow", "#FDD835", TargetGroup.INVITE_FRIEND, 1),
            ("Cyan", "#00ACC1", TargetGroup.INVITE_FRIEND, 3),    ("Lime", "#C0CA33", TargetGroup.SEND_GIFT, 1),
            ("Indigo", "#3949AB", TargetGroup.SEND_GIFT, 5),      ("Grey", "#757575", TargetGroup.HAVE_FRIENDS, 1),
            ("Gold", "#FFB300", TargetGroup.VIP_MEMBER, 1),       ("Silver", "#B0BEC5", TargetGroup.VIP_MEMBER, 1),
            ("Ruby", "#C2185B", TargetGroup.VIP_MEMBER, 1),       ("Emerald", "#2E7D32", TargetGroup.VIP_MEMBER, 1),
            ("Sapphire", "#1565C0", TargetGroup.VIP_MEMBER, 1) })
        {
            // Every colour here is a #RRGGBB string, which TryParseHtmlString reads with alpha 1.
            Color c; ColorUtility.TryParseHtmlString(hex, out c);
            // ID is the count taken before the add, so it equals the list index: Black is 0, Gold
            // 14 and Sapphire 18. Reordering the table renumbers every colour after the moved row.
            ShopData.colorItems.Add(new ColorItem { name = name, ID = ShopData.colorItems.Count, color = c, targetGroup = group, targetAmount = amount });
        }

        SaveGameData = Get<SaveGameData>("SaveGameData");
        // SaveGameData holds the same ShopData instance built above, not a second one.
        SaveGameData.shopData = ShopData;
        // These are the save data's four events. RewardListener in the boot scene listens on the
        // same assets by name, and so do HeartHUD and LifeInfo for HeartChanged.
        SaveGameData.HeartChangedEvent = Get<BasicEvent>("HeartChanged");
        SaveGameData.SynchronizeLevelEvent = Get<BasicEvent>("SynchronizeLevel");
        SaveGameData.HeartAddedAnimEvent = Get<IntEvent>("HeartAddedAnim");
        SaveGameData.UnlockedItemEvent = Get<IntEvent>("UnlockedItem");

        RoundInfo = Get<RoundInfo>("RoundInfo");

        LanguageData = Get<LanguageData>("LanguageData");
        LanguageData.fallbackFont = Get<TMP_FontAsset>("FallbackFont");
        // the codes Localization maps the device language to; JP, ZH and KO load their font from a streaming-assets bundle
        LanguageData.infos = new List<LanguageInfo> { Language("EN"), Language("VN"), Language("KO", true), Language("FR"),
            Language("ZH", true), Language("JP", true), Language("SP") };

        DailyRewardPN = Get<LocalNotificationGJ>("DailyRewardPN");
        DailyRewardPN.AlertTitleID = "PN_DAILY_REWARD_TITLE"; DailyRewardPN.AlertDescriptionID = "PN_DAILY_REWARD_TEXT";
        FullHeartsPN = Get<LocalNotificationGJ>("FullHeartsPN");
        FullHeartsPN.AlertTitleID = "PN_FULL_HEARTS_TITLE"; FullHeartsPN.AlertDescriptionID = "PN_FULL_HEARTS_TEXT";
    }

    /// <summary>A language's entry; with fontBundle its font asset and outline material come from StreamingAssets/Fonts/&lt;code&gt;.</summary>
    static LanguageInfo Language(string code, bool fontBundle = false) => new LanguageInfo {
        Name = code, bundlePath = fontBundle ? "Fonts/" + code.ToLower() : "",
        fontPath = fontBundle ? FontPath(code) + ".asset" : "", outlineMaterialPath = fontBundle ? FontPath(code) + " Outline.mat" : "",
        VeryLargeFontSize = 90, LargeFontSize = 70, MediumFontSize = 56, MediumSmallFontSize = 48,
        SmallFontSize = 40, VerySmallFontSize = 32, sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)) };

    /// <summary>
    /// For "JP" this gives "Assets/Fonts/JP/JP SDF". Language then sets fontPath
    /// "Assets/Fonts/JP/JP SDF.asset", outlineMaterialPath "Assets/Fonts/JP/JP SDF Outline.mat" and
    /// the lower-case bundlePath "Fonts/jp".
    /// </summary>
    static string FontPath(string code) => "Assets/Fonts/" + code + "/" + code + " SDF";
}

public static partial class Layout
{
    /// <summary>The engine's project in code. Engine.Reset() must have been called before; then LoadScene("boot") and step.</summary>
    public static void Install(string apiBaseUrl)
    {
        // The reset runs first, and everything after it in Install is set up anew.
        L.ResetState();
        Assets.Create(apiBaseUrl);
        Facebook.Unity.FB.PictureBaseUrl = apiBaseUrl;              // the players' pictures are on the game server
        // Registration stores a builder only. BuildBoot and BuildGame run when their scene loads,
        // and they read Assets as it is at that moment.
        SceneManager.Register("boot", () => L.Scene(BuildBoot));
        SceneManager.Register("game", () => L.Scene(BuildGame));
        // This registers "episode1" through "episode20", matching the 20 episode banners MenuLevel
        // gets. Each one loads as an empty scene.
        for (int episode = 1; episode <= 20; episode++)
            SceneManager.Register("episode" + episode, () => { });   // the cinematic backdrops: blank
        // This must come after Assets.Create, because the menu builders read Assets.SaveGameData,
        // RoundInfo, ShopData and LanguageData while they build.
        Menus.Register();
    }

    /// <summary>The boot has ended: Boot says it is loaded and the main menu (later plays) or the intro (first play) is up.</summary>
    public static bool BootEnded()
    {
        // Both conditions must hold: Boot reports it has loaded, and CurrentScreen names the intro
        // or the main menu. Before the boot scene has a Boot, this returns false.
        Boot boot = Object.FindObjectOfType<Boot>();
        if (boot == null || !boot.IsBootLoaded) return false;
        return CurrentScreen() != null;
    }

    /// <summary>"MENU_MAIN", "INTRO" (the intro over the logo screen), or null while neither is up.</summary>
    public static string CurrentScreen()
    {
        // The intro is checked first because it sits over the logo screen. While the intro exists,
        // the menu stack is not consulted.
        if (Object.FindObjectOfType<IntroScreen>() != null) return "INTRO";
        UIManager ui = Object.FindObjectOfType<UIManager>();
        // A menu still animating in or out does not count, so the main menu is reported only once
        // its transition has finished.
        if (ui == null || !ui.HasMenuOnScreen() || ui.IsMenuInTransition()) return null;
        MenuItem menu = ui.GetCurrentMenu();
        // Any menu type other than MENU_MAIN on top gives null as well.
        return menu != null && menu.GetMenuType() == MenuType.MENU_MAIN ? "MENU_MAIN" : null;
    }

    /// <summary>Every menu and popup UIManager may push, loaded from Resources "Prefabs/Menus/&lt;TYPE&gt;".</summary>
    public static List<MenuDef> MenuDefs()
    {
        var defs = new List<MenuDef>();
        // There is one def per MenuType except MENU_DEFAULT. POPUP_RATE, for instance, maps to
        // "Prefabs/Menus/POPUP_RATE", the path Menus.Reg registers it under.
        foreach (MenuType t in Enum.GetValues(typeof(MenuType)))
            if (t != MenuType.MENU_DEFAULT)
                defs.Add(new MenuDef { type = t, resourcePath = "Prefabs/Menus/" + t });
        return defs;
    }

    static T E<T>(string name) where T : ScriptableObject => Assets.Get<T>(name);

    /// <summary>The first scene: Boot, the persistent managers and the UI canvas.</summary>
    static void BuildBoot()
    {
        // These three assets are read once here, and every component below gets these same
        // instances.
        GameInfo info = Assets.GameInfo; SaveGameData data = Assets.SaveGameData; RoundInfo round = Assets.RoundInfo;

        // --- SO holder and the persistent managers (each its own root, kept across loads by its singleton) ---
        L.Add<SOHolder>(L.Obj("SOHolder"), ("roundInfo", round), ("MenuFocus", E<MenuTypeEvent>("MenuFocus")),
            ("CinematicEvent", E<StringEvent>("Cinematic")), ("SwitchCamera", E<BasicEvent>("SwitchCamera")),
            ("SkipCinematic", E<BasicEvent>("SkipCinematic")), ("EndAnimationSequencesEvent", E<BasicEvent>("EndAnimationSequences")),
            ("EndEntranceAnimationEvent", E<BasicEvent>("EndEntranceAnimation")));
        L.Add<AssetBundleMgr>(L.Obj("AssetBundleMgr"));
        var fb = L.Add<FBManager>(L.Obj("FBManager"), ("LoginSuccessEvent", E<BasicEvent>("LoginSuccess")),
            ("LogoutSuccessEvent", E<BasicEvent>("LogoutSuccess")), ("SynchronizeDataEvent", E<BasicEvent>("SynchronizeData")),
            ("FriendsInvitedResponseEvent", E<StringEvent>("FriendsInvitedResponse")));
        // FBLogin is the event the result menu and the connect popup hold; each raise reaches this
        // one login handler.
        L.Listen<BasicEventListener>(fb.gameObject, E<BasicEvent>("FBLogin"), fb, nameof(FBManager.onFacebookLoginRequest));
        L.Add<ISMediation>(L.Obj("ISMediation"));
        var firebase = L.Add<FireBaseMgr>(L.Obj("FireBaseMgr"), ("MessageNotifyEvent", E<StringEvent>("MessageNotify")));
        // Boot, the hearts popup and both gift tabs hold the InitFireBase event, and all of their
        // raises reach this one handler.
        L.Listen<BasicEventListener>(firebase.gameObject, E<BasicEvent>("InitFireBase"), firebase, nameof(FireBaseMgr.OnInitializeFireBaseMessenger));
        var iap = L.Add<IAPHelper>(L.Obj("IAPHelper"), ("ProductsLoadedEvent", E<BasicEvent>("ProductsLoaded")), ("ProductObtainedEvent", E<StringEvent>("ProductObtained")),
            ("ShowLoadingEvent", E<BoolEvent>("ShowLoading")), ("ProductIds", new List<string> { "com.cyrevex.draw.story.vipsub" }));
        L.Listen<StringEventListener>(iap.gameObject, E<StringEvent>("BuyItemPressed"), iap, nameof(IAPHelper.OnBuyItem));
        // SyncDataManager raises DataConflict, which UIManager below turns into POPUP_CONFLICT. It
        // reacts to FBManager's LoginSuccess and SynchronizeData.
        var sync = L.Add<SyncDataManager>(L.Obj("SyncDataManager"), ("saveGameData", data), ("gameInfo", info), ("DataConflictEvent", E<BasicEvent>("DataConflict")));
        L.Listen<BasicEventListener>(sync.gameObject, E<BasicEvent>("LoginSuccess"), sync, nameof(SyncDataManager.OnFacebookLogin));
        L.Listen<BasicEventListener>(sync.gameObject, E<BasicEvent>("SynchronizeData"), sync, nameof(SyncDataManager.OnSynchronizationData));
        L.Add<Messenger>(L.Obj("Messenger"), ("gameInfo", info), ("GiftsChangedEvent", E<BasicEvent>("GiftsChanged")));
        GameObject sound = L.Obj("SoundSystem");
        // SFXPlayer is built with L.Prefab rather than L.Obj, and it gets its AudioSource before
        // SoundSystem takes it as SFXPlayerPref.
        GameObject sfx = L.Prefab("SFXPlayer"); L.Add<AudioSource>(sfx);
        L.Add<SoundSystem>(sound, ("Mixer", new AudioMixer()),
            ("MusicPlayer", L.Child<AudioSource>(sound, "Music")), ("SFXPlayerPref", sfx));
        L.Add<Localization>(L.Obj("Localization"), ("languageData", Assets.LanguageData));
        L.Add<LineRenderersPool>(L.Obj("LineRenderersPool"));

        // --- UI: the canvas UIManager puts menus, popups and the overlay under ---
        GameObject canvas = L.Obj("Canvas");                                    // MenuLevel finds the canvas by this name
        // This is a 1080 x 1920 reference size, the same size the in-game canvas uses.
        L.Add<RectTransform>(canvas, ("sizeDelta", new Vector2(1080, 1920)));
        Transform menus = L.Child<RectTransform>(canvas, "Menus");
        Transform popups = L.Child<RectTransform>(canvas, "Popups");
        Transform overlay = L.Child<RectTransform>(canvas, "Overlay");
        GameObject notification = L.Obj("Notification", canvas);
        notification.AddComponent<Animator>();
        L.Add<Notification>(notification, ("notificationText", L.Child<TextMeshProUGUI>(notification, "Text")));
        GameObject message = L.Obj("MessageNotify", canvas);
        message.AddComponent<Animator>();
        var messageNotify = L.Add<UIMessageNotify>(message, ("content", L.Child<TextMeshProUGUI>(message, "Text")));
        L.Listen<StringEventListener>(message, E<StringEvent>("MessageNotify"), messageNotify, nameof(UIMessageNotify.OnMessageNotify));
        GameObject loading = L.Obj("LoadingOverlay", canvas);
        // ShowLoading's bool goes straight to SetActive: true shows the overlay and false hides
        // it. The listener sits on the canvas rather than on the overlay it switches, so switching
        // the overlay off does not take the listener with it.
        L.Listen<BoolEventListener>(canvas, E<BoolEvent>("ShowLoading"), loading, nameof(GameObject.SetActive));
        // The overlay starts hidden until ShowLoading raises true.
        L.Off(loading);
        GameObject fade = L.Obj("Transition", canvas);
        // This is a half-second fade over a black full-screen image.
        L.Add<Transition>(fade, ("fadeTime", 0.5f), ("Screen", L.Child<Image>(fade, "Screen", ("color", Color.black))));

        // Menus go under Menus, popups under Popups and the overlay under Overlay. MenuDefs
        // supplies the Resources path for each type.
        var ui = L.Add<UIManager>(L.Obj("UIManager"), ("menuDefs", MenuDefs()),
            ("backgroundParent", menus), ("foregroundParent", popups), ("overlayParent", overlay), ("notification", notification.GetComponent<Notification>()),
            ("PushMenuEvent", E<MenuTypeEvent>("PushMenu")), ("PopMenuEvent", E<MenuTypeEvent>("PopMenu")),
            ("PushPopupEvent", E<MenuTypeEvent>("PushPopup")), ("PopPopupEvent", E<MenuTypeEvent>("PopPopup")));
        // screens the scene pushes when told to
        L.Listen<BasicEventListener>(ui.gameObject, E<BasicEvent>("UpdateGame"), ui, nameof(UIManager.PushPopUp), MenuType.POPUP_UPDATE);
        // DataConflict comes from SyncDataManager above. The conflict popup's buttons then call
        // its ChooseMyData or ChooseServerData through MenuCalls.
        L.Listen<BasicEventListener>(ui.gameObject, E<BasicEvent>("DataConflict"), ui, nameof(UIManager.PushPopUp), MenuType.POPUP_CONFLICT);
        // Rate is the result menu's rateEvent.
        L.Listen<BasicEventListener>(ui.gameObject, E<BasicEvent>("Rate"), ui, nameof(UIManager.PushPopUp), MenuType.POPUP_RATE);

        // --- scene singletons of the boot scene ---
        var sub = L.Add<SubscriptionMgr>(L.Obj("SubscriptionMgr"));
        // IAPHelper holds ProductObtained, and every raise of it reaches this handler as well.
        L.Listen<StringEventListener>(sub.gameObject, E<StringEvent>("ProductObtained"), sub, nameof(SubscriptionMgr.OnSubscriptionSuccessful));
        L.Add<LocalPNMgr>(L.Obj("LocalPNMgr"), ("gameData", data), ("DailyRewardPN", Assets.DailyRewardPN), ("FullHeartsPN", Assets.FullHeartsPN));
        L.Add<LevelSpawner>(L.Obj("LevelSpawner"), ("CinematicEvent", E<StringEvent>("Cinematic")), ("roundInfo", round));
        L.Add<DrawingData>(L.Obj("DrawingData"), ("StorageException", E<BasicEvent>("StorageException")));
        GameObject rewards = L.Obj("RewardListener");
        // This object carries all five of RewardListener's listeners: the save data's
        // HeartAddedAnim, UnlockedItem and SynchronizeLevel, plus FBManager's LoginSuccess and
        // FriendsInvitedResponse.
        var reward = L.Add<RewardListener>(rewards, ("saveGameData", data), ("roundInfo", round));
        L.Listen<BasicEventListener>(rewards, E<BasicEvent>("LoginSuccess"), reward, nameof(RewardListener.OnLoginSuccess));
        L.Listen<StringEventListener>(rewards, E<StringEvent>("FriendsInvitedResponse"), reward, nameof(RewardListener.OnFriendsInvitedResponse));
        L.Listen<IntEventListener>(rewards, E<IntEvent>("HeartAddedAnim"), reward, nameof(RewardListener.OnHeartAddedEvent));
        L.Listen<IntEventListener>(rewards, E<IntEvent>("UnlockedItem"), reward, nameof(RewardListener.OnUnlockedItem));
        L.Listen<BasicEventListener>(rewards, E<BasicEvent>("SynchronizeLevel"), reward, nameof(RewardListener.OnSynchronizeLevel));
        L.Add<GJHelperCallback>(L.Obj("GJHelperCallback"), ("ApplePencilTap", E<BasicEvent>("ApplePencilTap")));

        // --- Boot last: its Awake reads GameInfo, its Start drives the rest ---
        L.Add<Boot>(L.Obj("Boot"), ("gameInfo", info), ("gameData", data), ("roundInfo", round),
            ("InitFireBaseEvent", E<BasicEvent>("InitFireBase")), ("UpdateGameEvent", E<BasicEvent>("UpdateGame")));
    }
}
