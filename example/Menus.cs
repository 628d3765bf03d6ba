// The host's part standing in for the engine's menu prefabs: every menu and popup UIManager loads
// ("Prefabs/Menus/<MenuType>") and the intro overlay ("Prefabs/Menus/Intro"), each with its MenuItem, its Show/Hide
// clips, the objects its fields read, the item templates it instantiates and the inspector's button/event wiring.
//
// Shared assets: Assets.SaveGameData/RoundInfo/ShopData/LanguageData; events by the names the scenes use (LayoutBoot/LayoutGame):
//   listened here: LoginSuccess, LogoutSuccess, HeartChanged; raised here: ActiveDrawModule, DeactiveDrawModule (also
//   ResultMenu.DeactiveDrawingModule), EraseButton, ActiveCameraRenderTexture, AutoDrawing, OtherDrawing, FBLogin, BuyItemPressed,
//   InitFireBase, ShowLoading, StorageException, HeartChanged, Rate (the boot scene pushes POPUP_RATE), SkipCinematic,
//   EndAnimationSequences, Share (nothing listens on this build); RateStar lives inside the rate popup.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CyreVex.Utilities;
using Object = UnityEngine.Object;

public static class Menus
{
    /// <summary>
    /// Save, Round and Shop are expression-bodied, so each use reads Assets again instead of
    /// keeping a reference; every field set below gets whatever Assets returns at the moment
    /// Register runs.
    /// </summary>
    static SaveGameData Save => Assets.SaveGameData;
    static RoundInfo Round => Assets.RoundInfo;
    static ShopData Shop => Assets.ShopData;
    /// <summary>
    /// Ev looks a BasicEvent up by the name the scenes use; the typed events (StringEvent,
    /// BoolEvent, PointsInfoEvent, IntEvent) are fetched with Assets.Get directly where they are
    /// needed.
    /// </summary>
    static BasicEvent Ev(string name) => Assets.Get<BasicEvent>(name);

    /// <summary>
    /// Grey is an opaque 0.6 grey, used as the inactive tint for level cells and rate stars and as
    /// the second entry of OnOff.
    /// </summary>
    static readonly Color White = Color.white, Grey = new Color(0.6f, 0.6f, 0.6f, 1f);
    /// <summary>
    /// OnOff holds white at index 0 and grey at index 1; the same array is handed as the two-entry
    /// colour list to CustomizeButton, DotItem, TabButton and GiftItem.
    /// </summary>
    static readonly Color[] OnOff = { Color.white, Grey };

    // ---- small builders -------------------------------------------------------------------------------------------
    static GameObject Go(GameObject parent, string name) => L.Obj(name, parent);
    /// <summary>
    /// Ui differs from Go only by the RectTransform it adds, which layout children need; Go is used
    /// for plain groups such as Locked/Unlocked or listener holders.
    /// </summary>
    static GameObject Ui(GameObject parent, string name) { GameObject g = L.Obj(name, parent); L.Add<RectTransform>(g); return g; }
    /// <summary>
    /// The default size is 100x40; Bar and the result dialog pass their own widths and heights.
    /// </summary>
    static RectTransform Rt(GameObject parent, string name, float w = 100f, float h = 40f)
        => L.Child<RectTransform>(parent, name, ("sizeDelta", new Vector2(w, h)));
    static TextMeshProUGUI Tmp(GameObject parent, string name) => L.Child<TextMeshProUGUI>(parent, name);
    static Image Img(GameObject parent, string name) => L.Child<Image>(parent, name);
    static RawImage Raw(GameObject parent, string name) => L.Child<RawImage>(parent, name);
    static Sprite Spr(string name)
    {
        // Each call makes its own 8x8 texture and a full-rect sprite with a centred pivot, so no
        // two sprites share a texture; the name set next is what tells them apart.
        Sprite s = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }
    /// <summary>
    /// Names are the prefix plus the index, e.g. Sprs("hint", 2) gives "hint0" and "hint1"; n sets
    /// the array length, so it must match the number of states the receiving component indexes.
    /// </summary>
    static Sprite[] Sprs(string name, int n) { var a = new Sprite[n]; for (int i = 0; i < n; i++) a[i] = Spr(name + i); return a; }

    /// <summary>A button child whose onClick calls target.method (more calls with L.Click on the result).</summary>
    static Button Btn(GameObject parent, string name, Object target, string method, object arg = null)
    {
        // The Button is returned rather than its GameObject so callers can add further listeners
        // to the same onClick, as the skip button and the conflict choices do.
        Button b = L.Child<Button>(parent, name);
        L.Click(b, target, method, arg);
        return b;
    }

    /// <summary>A held menu prefab root carrying T and an Animator with the Show/Hide clips.</summary>
    static T Menu<T>(string name, params (string, object)[] fields) where T : Component
    {
        // The root gets its RectTransform and Animator first; T is added last, together with the
        // name/value pairs, so the component is created on a root that already carries both.
        GameObject root = L.Prefab(name);
        L.Add<RectTransform>(root);
        L.Clips(L.Add<Animator>(root));
        return L.Add<T>(root, fields);
    }

    static void Reg(Component menu, params string[] types)
    {
        // Every listed name maps to the same root under "Prefabs/Menus/", so one prefab can answer
        // to several menu types, as the shop popup does.
        foreach (string t in types) Resources.Register("Prefabs/Menus/" + t, menu.gameObject);
    }

    /// <summary>A template prefab the menus instantiate (held, apart from the menu, like a prefab asset).</summary>
    static GameObject Template(string name) { GameObject g = L.Prefab(name); L.Add<RectTransform>(g); return g; }

    /// <summary>
    /// Each builder makes and registers its own prefab, and none reads another's objects; the menus
    /// can be loaded by path only after this has run.
    /// </summary>
    public static void Register()
    {
        Logo(); MainScreen(); InGame(); Draw(); Result(); Cinematic(); LevelSelect(); Loading();
        PopName(); PopPause(); PopSettings(); PopShop(); PopShare(); PopHearts(); PopConflict(); PopGift(); PopConnect();
        PopUnlocked(); PopLanguage(); PopSubscription(); PopReplay(); PopUpdate(); PopNotification(); PopRate();
        Intro();
    }

    // ---- screens ----------------------------------------------------------------------------------------------
    static void Logo()
    {
        // The logo screen is not built through Menu<T>, so it has no Animator or Show/Hide clips,
        // only the background Image and the Logo child.
        GameObject root = L.Prefab("LOGO_SCREEN");
        L.Add<RectTransform>(root);
        L.Add<Image>(root);                                                    // background faded out by FadingOut
        LogoScreen m = L.Add<LogoScreen>(root, ("logo", Img(root, "Logo")));
        Reg(m, "LOGO_SCREEN");
    }

    static void MainScreen()
    {
        MainMenu m = Menu<MainMenu>("MENU_MAIN", ("saveGameData", Save));
        GameObject g = m.gameObject;
        Btn(g, "PlayButton", m, "OnPlayButton");
        // The VIP click goes to the MenuCalls on this root, which forwards POPUP_SUBSCRIPTION to
        // UIManager.PushPopUp; the button's GameObject is then stored in the menu's VIPButton
        // field.
        Button vip = Btn(g, "VIPButton", Calls(g), "PushPopUp", MenuType.POPUP_SUBSCRIPTION);
        L.Set(m, "VIPButton", vip.gameObject);
        Reg(m, "MENU_MAIN");
    }

    static void InGame()
    {
        InGameMenu m = Menu<InGameMenu>("MENU_INGAME", ("gameData", Save));
        Btn(m.gameObject, "DrawButton", m, "OnDrawButtonPressed");
        Reg(m, "MENU_INGAME");
    }

    static void Draw()
    {
        // The draw menu gets both the activate and deactivate draw-module events plus the erase
        // event; the same DeactiveDrawModule event is also given to the result menu and the replay
        // popup.
        MenuDraw m = Menu<MenuDraw>("MENU_DRAW", ("ActiveDrawModule", Ev("ActiveDrawModule")), ("DeactiveDrawModule", Ev("DeactiveDrawModule")),
            ("EraseButtonEvent", Ev("EraseButton")), ("roundInfo", Round));
        GameObject g = m.gameObject;
        L.Set(m, "LevelInfo", Tmp(g, "LevelInfo"));
        L.Set(m, "InfoContent", Tmp(g, "InfoContent"));
        Button hint = Btn(g, "HintButton", m, "OnHintButtonPressed");
        // The CustomizeButton sits on the hint button itself: its Image is added to that object,
        // the icon is an Icon child, and both statusIcon and statusColor have two entries.
        L.Set(m, "HintButton", L.Add<CustomizeButton>(hint.gameObject, ("CustomButton", L.Add<Image>(hint.gameObject)),
            ("ButtonIcon", Img(hint.gameObject, "Icon")), ("statusIcon", Sprs("hint", 2)), ("statusColor", OnOff)));
        // Back, Erase and Save each pass through L.Off before their GameObject is stored, and the
        // hint button does too once its CustomizeButton is set up.
        L.Set(m, "BackButton", L.Off(Btn(g, "BackButton", m, "OnBackButton").gameObject));
        L.Set(m, "EraseButton", L.Off(Btn(g, "EraseButton", m, "OnEraseButtonPressed").gameObject));
        L.Set(m, "SaveButton", L.Off(L.Child<Button>(g, "SaveButton").gameObject));   // its drawing save is empty on this build
        L.Off(hint.gameObject);

        // The colour picker of the draw screen: a toggle button and MAX_PICKER_COLORS slots.
        GameObject pg = Ui(g, "ColorPicker");
        // The picker panel has its own Animator, separate from the menu's; it is the one handed to
        // the ColorPicker through its animator field.
        GameObject panel = Ui(pg, "Panel");
        Animator pa = L.Add<Animator>(panel);
        pa.AddClip("Show", "Show", 0.2f); pa.AddClip("Hide", "Hide", 0.2f);
        // The slot count comes from ShopData.MAX_PICKER_COLORS, so changing that constant changes
        // how many Color slots are built; the array is filled in the loop and only then assigned
        // to the picker.
        var items = new ColorPickerItem[Shop.MAX_PICKER_COLORS];
        ColorPicker picker = L.Add<ColorPicker>(pg, ("shopData", Shop), ("gameData", Save), ("animator", pa),
            ("SelectedColor", Raw(pg, "SelectedColor")), ("NewItem", Go(pg, "NewItem")));
        // The Button on the picker root (not on the panel) sends clicks to OnButtonClicked.
        L.Click(L.Add<Button>(pg), picker, "OnButtonClicked");
        for (int i = 0; i < items.Length; i++)
        {
            // Slots are named Color0, Color1 and so on, each with Unlocked, Locked, Selected and
            // New groups plus a RawImage for its colour, and each with its own Button wired to its
            // item.
            GameObject s = Ui(panel, "Color" + i);
            items[i] = L.Add<ColorPickerItem>(s, ("UnlockedGroup", Go(s, "Unlocked")), ("LockedGroup", Go(s, "Locked")),
                ("SelectedBG", Go(s, "Selected")), ("NewItem", Go(s, "New")), ("ColorItem", Raw(s, "Color")));
            L.Click(L.Add<Button>(s), items[i], "OnButtonPressed");
        }
        // items is assigned after the loop, so the picker receives the array with every slot
        // already built.
        L.Set(picker, "items", items);
        Reg(m, "MENU_DRAW");
    }

    static void Result()
    {
        // The VIP colour (1, 0.85, 0.3) is the same gold PopupShare uses; the head and avatar
        // sprites come in normal/VIP pairs to match normalColor/vipColor.
        ResultMenu m = Menu<ResultMenu>("MENU_RESULT", ("roundInfo", Round), ("gameData", Save), ("ShareEvent", Ev("Share")),
            ("rateEvent", Ev("Rate")), ("fbLoginEvent", Ev("FBLogin")), ("OtherDrawingEvent", Assets.Get<StringEvent>("OtherDrawing")),
            ("ActiveCameraRenderTexture", Assets.Get<BoolEvent>("ActiveCameraRenderTexture")), ("DeactiveDrawingModule", Ev("DeactiveDrawModule")),
            ("normalColor", White), ("vipColor", new Color(1f, 0.85f, 0.3f, 1f)),
            ("normalHead", Spr("normalHead")), ("vipHead", Spr("vipHead")), ("normalAvatar", Spr("normalAvatar")), ("vipAvatar", Spr("vipAvatar")));
        GameObject g = m.gameObject;
        L.Set(m, "imgBg", Img(g, "Background"));
        L.Set(m, "imgHead", Img(g, "Head"));
        L.Set(m, "imgAvata", Img(g, "Avatar"));
        L.Set(m, "objVip", Go(g, "Vip"));
        L.Set(m, "objMoney", Go(g, "Money"));
        // The 900x900 dialog parents the result phrase and the picture; the other result fields
        // hang directly off the menu root.
        RectTransform dialog = Rt(g, "ResultDialog", 900, 900);
        L.Set(m, "ResultDialog", dialog);
        L.Set(m, "ResultPhrase", Tmp(dialog.gameObject, "ResultPhrase"));
        L.Set(m, "picture", Raw(dialog.gameObject, "Picture"));
        L.Set(m, "completedParticle", L.Child<ParticleSystem>(g, "CompletedParticle"));

        // The panel's Animator is separate from the menu's own and reaches the menu only through
        // WatchOtherAnimator; the WatchNow button sits on the root, outside the panel.
        GameObject other = Ui(g, "WatchOther");                                // the other players' drawings panel
        Animator oa = L.Add<Animator>(other);
        oa.AddClip("show", "Show", 0.25f); oa.AddClip("hide", "Hide", 0.25f);
        L.Set(m, "WatchOtherAnimator", oa);
        L.Set(m, "OtherTitle_01", Tmp(other, "OtherTitle_01"));
        L.Set(m, "OtherTitle_02", Tmp(other, "OtherTitle_02"));
        Btn(g, "WatchNowButton", m, "OnWatchNowButtonPressed");

        Btn(g, "NextButton", m, "OnNextButtonPressed");
        Btn(g, "ReplayButton", m, "OnReplayButtonPressed");
        Btn(g, "HomeButton", m, "OnHomeButtonPressed");
        L.Set(m, "objShare", Btn(g, "ShareButton", m, "OnShareButtonPressed").gameObject);
        // Both save buttons call the same OnSaveProcess; SaveButtonOffer holds the two buttons,
        // while the menu's objSave field gets the whole SaveOffer group rather than either button.
        GameObject save = Ui(g, "SaveOffer");
        L.Add<SaveButtonOffer>(save, ("objSave", Btn(save, "SaveButton", m, "OnSaveProcess").gameObject),
            ("objSavePlus", Btn(save, "SavePlusButton", m, "OnSaveProcess").gameObject));
        L.Set(m, "objSave", save);

        // A listener on its own child sends LoginSuccess to the result menu's OnLoginFBSucess,
        // spelt as the menu declares it.
        L.Listen<BasicEventListener>(Go(g, "OnLoginSuccess"), Ev("LoginSuccess"), m, "OnLoginFBSucess");
        Reg(m, "MENU_RESULT");
    }

    static void Cinematic()
    {
        MenuCinematic m = Menu<MenuCinematic>("MENU_CINEMATIC", ("gameData", Save));
        // Skip: the menu's flag, the controller's stop (SkipCinematic), and the end of the sequence so the result follows.
        Button skip = Btn(m.gameObject, "SkipButton", m, "OnSkipButtonPressed");
        // Each dispatcher needs its own child because each holds a single RaiseEvent; the skip
        // button's listeners run in the order added: the menu's handler, then SkipCinematic, then
        // EndAnimationSequences.
        L.Click(skip, L.Add<BasicEventDispatcher>(Go(skip.gameObject, "RaiseSkip"), ("RaiseEvent", Ev("SkipCinematic"))), "OnTriggerEvent");
        L.Click(skip, L.Add<BasicEventDispatcher>(Go(skip.gameObject, "RaiseEnd"), ("RaiseEvent", Ev("EndAnimationSequences"))), "OnTriggerEvent");
        L.Set(m, "SkipButton", L.Off(skip.gameObject));
        Reg(m, "MENU_CINEMATIC");
    }

    static void LevelSelect()
    {
        // Templates: a level cell, an episode page (title, banner, 20 cells) and a page dot.
        GameObject cell = Template("LevelItem");
        // The level cell carries the lock mask, the level number, the drawing RawImage and a Top
        // image, tinted white when active and grey when not.
        LevelItem li = L.Add<LevelItem>(cell, ("LockMask", Go(cell, "LockMask")), ("Level", Tmp(cell, "Level")), ("imgDraw", Raw(cell, "Drawing")),
            ("activeColor", White), ("inactiveColor", Grey), ("topImg", Img(cell, "Top")));
        L.Click(L.Add<Button>(cell), li, "OnButtonPressed");

        GameObject ep = Template("Episode");
        // The episode page is 1080x1500; its Item field holds the cell template, which Episode
        // uses to fill its Content child.
        L.Set(ep.GetComponent<RectTransform>(), "sizeDelta", new Vector2(1080, 1500));
        L.Add<Episode>(ep, ("Title", Tmp(ep, "Title")), ("Banner", Img(ep, "Banner")), ("Content", Ui(ep, "Content").transform), ("Item", cell));

        GameObject dot = Template("DotItem");
        L.Add<DotItem>(dot, ("statusColors", OnOff));

        // episodeBanner holds 20 sprites, named episodeBanner0 through episodeBanner19.
        MenuLevel m = Menu<MenuLevel>("MENU_LEVEL_SELECT", ("roundInfo", Round), ("saveGameData", Save), ("EpisodePrefab", ep),
            ("episodeBanner", Sprs("episodeBanner", 20)));
        GameObject g = m.gameObject;
        GameObject scroll = Ui(g, "Scroll");
        GameObject content = Ui(scroll, "Content");
        // The scroller sits on Scroll while episodes go under Scroll/Content; the dot group is a
        // sibling of Scroll on the menu root, and its dots come from the DotItem template.
        EpisodesScroller es = L.Add<EpisodesScroller>(scroll, ("roundInfo", Round), ("dotGroup", Ui(g, "Dots").transform),
            ("dotItemPrefab", dot));
        L.Set(m, "epsSroller", es);
        L.Set(m, "EpisodeParent", content.transform);
        Reg(m, "MENU_LEVEL_SELECT");
    }

    static void Loading()
    {
        MenuLoading m = Menu<MenuLoading>("MENU_LOADING");
        GameObject g = m.gameObject;
        // The loading bar is 600 wide.
        L.Set(m, "progressBar", Bar(g, "ProgressBar", 600));
        L.Set(m, "progression", Tmp(g, "Progression"));
        L.Set(m, "DownloadStatus", Tmp(g, "DownloadStatus"));
        Reg(m, "MENU_LOADING");
    }

    /// <summary>A progress bar: container, mask and fill rects.</summary>
    static ProgressBar Bar(GameObject parent, string name, float width)
    {
        // The container is width x 40, the Mask starts at zero width and the Fill inside it spans
        // the full width, with MaxWidth equal to width; e.g. Bar(g, "ProgressBar", 600) gives a
        // 600 box, a 0 mask, a 600 fill and MaxWidth 600.
        RectTransform box = Rt(parent, name, width, 40);
        RectTransform mask = Rt(box.gameObject, "Mask", 0, 40);
        return L.Add<ProgressBar>(box.gameObject, ("ContaintTransform", box), ("Mask", mask), ("progressTransform", Rt(mask.gameObject, "Fill", width, 40)),
            ("MaxWidth", width));
    }

    // ---- popups -----------------------------------------------------------------------------------------------
    static T Popup<T>(string name, params (string, object)[] fields) where T : PopupItem
    {
        // Every popup built here gets a CloseButton wired to OnCloseButton; POPUP_UNLOCKED is
        // built with Menu<T> instead, so it has none.
        T p = Menu<T>(name, fields);
        Btn(p.gameObject, "CloseButton", p, "OnCloseButton");
        return p;
    }

    static void PopName()
    {
        PopupName p = Popup<PopupName>("POPUP_NAME");
        Btn(p.gameObject, "OKButton", p, "OnOKButtonPressed");                // the name field (OnInputValueChanged) has no stand-in input
        Reg(p, "POPUP_NAME");
    }

    static void PopPause()
    {
        PopupPause p = Popup<PopupPause>("POPUP_PAUSE");
        Btn(p.gameObject, "MenuSelectButton", p, "OnMenuSelectButtonPressed");
        // Resume reuses OnCloseButton, so the pause popup has two buttons that close it.
        Btn(p.gameObject, "ResumeButton", p, "OnCloseButton");
        Reg(p, "POPUP_PAUSE");
    }

    static void PopSettings()
    {
        PopupSettings p = Popup<PopupSettings>("POPUP_SETTINGS");
        GameObject g = p.gameObject;
        Button lang = Btn(g, "LanguageButton", p, "OnLanguageButtonPressed");
        // The CurrentLanguage image is a child of the language button, not of the popup root.
        L.Set(p, "CurrentLanguage", Img(lang.gameObject, "CurrentLanguage"));
        Btn(g, "DiscordButton", p, "OnDiscordButtonPressed");
        // Disconnect only forwards a logout request to FBManager through MenuCalls; the popup's
        // own OnFacebookLogout runs later, when LogoutSuccess arrives at the listener below.
        L.Set(p, "DisconnectButton", Btn(g, "DisconnectButton", Calls(g), "FacebookLogout").gameObject);
        L.Listen<BasicEventListener>(Go(g, "OnLogout"), Ev("LogoutSuccess"), p, "OnFacebookLogout");
        Reg(p, "POPUP_SETTINGS");
    }

    static void PopShop()
    {
        // The shop cell template is built before the popup so it can be handed to ColorItemsGroup
        // as shopItemPrefab.
        GameObject cell = Template("ShopItem");
        ShopItem si = L.Add<ShopItem>(cell, ("SelectedBG", Go(cell, "Selected")), ("LockedIcon", Go(cell, "Locked")), ("ChosenIcon", Go(cell, "Chosen")),
            ("NewItem", Go(cell, "New")), ("VIP", Go(cell, "VIP")), ("ColorItem", Raw(cell, "Color")));
        L.Click(L.Add<Button>(cell), si, "OnButtonClicked");

        PopupItems p = Popup<PopupItems>("POPUP_SHOP");
        GameObject g = Ui(p.gameObject, "ColorItems");
        GameObject unlocked = Ui(g, "UnlockedInfo"), locked = Ui(g, "LockedInfo");
        // The 715-wide bar sits inside LockedInfo; the group's rectTransform field gets this bar's
        // container RectTransform rather than the group's own.
        ProgressBar bar = Bar(locked, "Progress", 715);
        // Calls(p.gameObject) finds or adds the one MenuCalls on the popup root, so the invite,
        // send-gift and VIP buttons all forward through that same component.
        GameObject invite = Btn(locked, "InviteButton", Calls(p.gameObject), "InviteFriends").gameObject;
        L.Add<InviteFriendButton>(invite, ("RewardedGroup", Go(invite, "Rewarded")), ("RewardNumber", Tmp(invite, "RewardNumber")));
        ColorItemsGroup cg = L.Add<ColorItemsGroup>(g, ("shopData", Shop), ("gameData", Save), ("shopItemPrefab", cell), ("Content", Ui(g, "Content").transform),
            ("LockedGroup", locked), ("UnlockedGroup", unlocked), ("progressDescription", Tmp(locked, "Description")), ("progressBar", bar),
            ("progressText", Tmp(locked, "ProgressText")), ("objInvite", invite),
            ("objSend", Btn(locked, "SendGiftButton", Calls(p.gameObject), "PushPopUp", MenuType.POPUP_GIFT).gameObject),
            ("objVip", Btn(locked, "VipButton", Calls(p.gameObject), "PushPopUp", MenuType.POPUP_SUBSCRIPTION).gameObject),
            ("rectTransform", bar.GetComponent<RectTransform>()));
        L.Set(p, "colorItemsGroup", cg);
        Reg(p, "POPUP_SHOP", "POPUP_ITEMS");                                   // HUD's plus button pushes POPUP_SHOP; the class says POPUP_ITEMS
    }

    static void PopShare()
    {
        // The normal and VIP colours match the result menu's; NormalObject and VipObject are the
        // two groups the popup switches between.
        PopupShare p = Popup<PopupShare>("POPUP_SHARE", ("roundInfo", Round), ("ShareEvent", Ev("Share")), ("StorageExceptionEvent", Ev("StorageException")),
            ("NormalColor", White), ("VipColor", new Color(1f, 0.85f, 0.3f, 1f)));
        GameObject g = p.gameObject;
        L.Set(p, "bgColor", Img(g, "Background"));
        L.Set(p, "ItemName", Tmp(g, "ItemName"));
        L.Set(p, "picture", Raw(g, "Picture"));
        L.Set(p, "EndGamePhrase", Tmp(g, "EndGamePhrase"));
        L.Set(p, "NormalObject", Go(g, "Normal"));
        L.Set(p, "VipObject", Go(g, "Vip"));
        Reg(p, "POPUP_SHARE");
    }

    static void PopHearts()
    {
        PopupHeart p = Popup<PopupHeart>("POPUP_HEARTS", ("InitFirebaseEvent", Ev("InitFireBase")));
        GameObject g = p.gameObject;
        GameObject life = Ui(g, "LifeInfo");
        GameObject hearts = Ui(life, "Hearts");
        // The rewarded-video button is created as a child of LifeInfo and handed to it as
        // rewardedButton.
        RewardedVideoButton rv = L.Child<RewardedVideoButton>(life, "RewardedVideoButton");   // wires its own onClick in Awake
        // HeartPref is the single Heart image inside Hearts, and HeartsContainer is that same
        // Hearts transform, so the template starts inside the container it fills.
        LifeInfo info = L.Add<LifeInfo>(life, ("HeartPref", Img(hearts, "Heart").gameObject), ("HeartsContainer", hearts.transform),
            ("HeartSprites", Sprs("heart", 2)), ("Description", Tmp(life, "Description")), ("rewardedButton", rv), ("gameData", Save));
        // LifeInfo.Refresh runs on every HeartChanged; the subscription popup raises that event
        // too.
        L.Listen<BasicEventListener>(Go(life, "OnHeartChanged"), Ev("HeartChanged"), info, "Refresh");
        GameObject invite = Btn(g, "InviteButton", Calls(g), "InviteFriends").gameObject;
        L.Add<InviteFriendButton>(invite, ("RewardedGroup", Go(invite, "Rewarded")), ("RewardNumber", Tmp(invite, "RewardNumber")));
        Reg(p, "POPUP_HEARTS");
    }

    static void PopConflict()
    {
        PopupConflict p = Popup<PopupConflict>("POPUP_CONFLICT", ("saveGameData", Save));
        GameObject g = p.gameObject;
        // The two sides differ only in their object name and the MenuCalls method their button
        // calls.
        L.Set(p, "LocalData", Side(g, "LocalData", "ChooseMyData", p));
        L.Set(p, "CloudData", Side(g, "CloudData", "ChooseServerData", p));
        Reg(p, "POPUP_CONFLICT");
    }

    /// <summary>One side of the conflict: its numbers and the button choosing it (then the popup closes).</summary>
    static ConflictDataItem Side(GameObject parent, string name, string choice, PopupItem popup)
    {
        GameObject s = Ui(parent, name);
        // The choice is forwarded to SyncDataManager before the close call is added, so on click
        // the chosen data is handled first and the popup closes after.
        Button b = Btn(s, "ChooseButton", Calls(popup.gameObject), choice);
        L.Click(b, popup, "OnCloseButton");
        return L.Add<ConflictDataItem>(s, ("PlayerName", Tmp(s, "PlayerName")), ("Levels", Tmp(s, "Levels")), ("Hearts", Tmp(s, "Hearts")));
    }

    static void PopGift()
    {
        // Both row templates are built before the popup so the gifting and inbox tabs can receive
        // them as their item prefabs.
        GameObject sendRow = GiftRow("GiftItem"), inboxRow = GiftRow("InboxItem");
        PopupGift p = Popup<PopupGift>("POPUP_GIFT");
        GameObject g = p.gameObject;
        L.Set(p, "lbTitle", Tmp(g, "Title"));

        GameObject gift = Ui(g, "GiftContent");
        GiftingTab gt = L.Add<GiftingTab>(gift, ("gameData", Save), ("ItemPrefab", sendRow), ("Content", Ui(gift, "Content").transform),
            ("ShowLoadingEvent", Assets.Get<BoolEvent>("ShowLoading")), ("InitFireBaseEvent", Ev("InitFireBase")));
        GameObject waiting = Ui(gift, "Waiting");
        // objWaiting and lbTime are set after the tab is added because their objects are children
        // created under the tab's own GameObject.
        L.Set(gt, "objWaiting", waiting);
        L.Set(gt, "lbTime", Tmp(waiting, "Time"));
        Btn(gift, "SendAllButton", gt, "SendAllFriends");

        GameObject inbox = Ui(g, "InboxContent");
        L.Add<GiftsInboxTab>(inbox, ("gameData", Save), ("InitFireBaseEvent", Ev("InitFireBase")), ("InboxItemPref", inboxRow),
            ("Content", Ui(inbox, "Content").transform), ("EmptyObject", Go(inbox, "Empty")), ("ShowLoadingEvent", Assets.Get<BoolEvent>("ShowLoading")));
        L.Set(p, "GiftContent", gift);
        L.Set(p, "InboxContent", inbox);

        TabButton giftTab = Tab(g, "GiftTab"), inboxTab = Tab(g, "InboxTab");
        L.Set(p, "GiftTabButton", giftTab);
        L.Set(p, "InboxTabButton", inboxTab);
        GameObject badge = Ui(inboxTab.gameObject, "Badge");
        GiftNotify notify = L.Add<GiftNotify>(badge, ("number", Tmp(badge, "Number")), ("Notify", Go(badge, "Notify")));
        // A tab shows its content, hides the other's, and sets the title.
        Button gb = giftTab.GetComponent<Button>(), ib = inboxTab.GetComponent<Button>();
        // The gift tab's click marks giftTab on and inboxTab off, activates GiftContent,
        // deactivates InboxContent, then calls OnSendHeart; the inbox tab below mirrors this and
        // ends with OnGetHeart.
        L.Click(gb, giftTab, "SetActive", true); L.Click(gb, inboxTab, "SetActive", false);
        L.Click(gb, gift, "SetActive", true); L.Click(gb, inbox, "SetActive", false); L.Click(gb, p, "OnSendHeart");
        L.Click(ib, inboxTab, "SetActive", true); L.Click(ib, giftTab, "SetActive", false);
        L.Click(ib, inbox, "SetActive", true); L.Click(ib, gift, "SetActive", false); L.Click(ib, p, "OnGetHeart");
        L.Listen<BasicEventListener>(Go(badge, "OnGiftsChanged"), Ev("GiftsChanged"), notify, "UpdateGiftNotification");   // the badge follows the kept gifts
        Reg(p, "POPUP_GIFT");
    }

    static TabButton Tab(GameObject parent, string name)
    {
        GameObject t = Ui(parent, name);
        // Sprs(name, 2) names the sprites after the tab, e.g. GiftTab0 and GiftTab1; the label
        // text is the tab's Content.
        return L.Add<TabButton>(t, ("ButtonBG", Img(t, "Background")), ("Content", Tmp(t, "Label")), ("StatusSprites", Sprs(name, 2)), ("StatusTextColors", OnOff));
    }

    /// <summary>A friend row template (avatar, name, sub text, a button with its label).</summary>
    static GameObject GiftRow(string name)
    {
        GameObject row = Template(name);
        Button b = L.Child<Button>(row, "Button");
        // The row's Background Image is added on the row root, and ButtonText is the Label child
        // of the row's button.
        GiftItem gi = L.Add<GiftItem>(row, ("Avatar", Raw(row, "Avatar")), ("MainText", Tmp(row, "MainText")), ("SubText", Tmp(row, "SubText")),
            ("ButtonText", Tmp(b.gameObject, "Label")), ("Background", L.Add<Image>(row)), ("button", b), ("HierachyColors", OnOff));
        L.Click(b, gi, "OnButtonPressed");
        return row;
    }

    static void PopConnect()
    {
        PopupConnect p = Popup<PopupConnect>("POPUP_CONNECT", ("FBLoginEvent", Ev("FBLogin")));
        GameObject g = p.gameObject;
        L.Set(p, "plusNumber", Tmp(g, "PlusNumber"));                           // NormalGroup/PlusGroup: read by nothing
        Btn(g, "FacebookLoginButton", p, "OnFacebookLoginPressed");
        // LoginSuccess reaches this popup through its own listener child, separate from the result
        // menu's.
        L.Listen<BasicEventListener>(Go(g, "OnLoginSuccess"), Ev("LoginSuccess"), p, "OnLoginSuccess");
        Reg(p, "POPUP_CONNECT");
    }

    static void PopUnlocked()
    {
        // Built with Menu<T>, not Popup<T>, so there is no close button and Collect is the only
        // way out.
        PopupUnlocked p = Menu<PopupUnlocked>("POPUP_UNLOCKED", ("shopData", Shop), ("gameData", Save));
        GameObject g = p.gameObject;
        GameObject hearts = Ui(g, "HeartGroup"), color = Ui(g, "ColorGroup");
        L.Set(p, "Title", Tmp(g, "Title"));
        L.Set(p, "HeartGroup", hearts);
        L.Set(p, "plusHearts", Tmp(hearts, "PlusHearts"));
        L.Set(p, "ColorGroup", color);
        L.Set(p, "ColorItem", Raw(color, "ColorItem"));
        Btn(g, "CollectButton", p, "OnCollectButtonPressed");
        Reg(p, "POPUP_UNLOCKED");
    }

    static void PopLanguage()
    {
        GameObject lb = Template("LanguageButton");
        // The language button template carries a CustomizeButton with its Image on the root, a
        // Flag child and the two OnOff colours, and no status sprites.
        CustomizeButton cb = L.Add<CustomizeButton>(lb, ("CustomButton", L.Add<Image>(lb)), ("ButtonIcon", Img(lb, "Flag")), ("statusColor", OnOff));
        L.Click(lb.GetComponent<Button>(), cb, "OnButtonPressed");

        PopupLanguages p = Popup<PopupLanguages>("POPUP_LANGUAGE", ("languageData", Assets.LanguageData), ("LanguagePref", lb));
        L.Set(p, "Content", Ui(p.gameObject, "Content").transform);
        Reg(p, "POPUP_LANGUAGE");
    }

    static void PopSubscription()
    {
        // The subscription popup raises BuyItemPressed as a StringEvent and HeartChanged as a
        // BasicEvent.
        PopupSubscription p = Popup<PopupSubscription>("POPUP_SUBSCRIPTION", ("gameData", Save), ("BuyItemPressed", Assets.Get<StringEvent>("BuyItemPressed")),
            ("HeartChangedEvent", Ev("HeartChanged")));
        GameObject g = p.gameObject;
        L.Set(p, "PricePerWeek", Tmp(g, "PricePerWeek"));
        Btn(g, "StartButton", p, "OnStartSubscription");
        Btn(g, "PrivacyButton", p, "OnPrivacyPolicy");
        Btn(g, "TermsButton", p, "OnTermsUse");
        Btn(g, "RestoreButton", p, "OnRestorePurchase");
        Reg(p, "POPUP_SUBSCRIPTION");
    }

    static void PopReplay()
    {
        PopupReplay p = Popup<PopupReplay>("POPUP_REPLAY", ("ActiveCameraRenderTexture", Assets.Get<BoolEvent>("ActiveCameraRenderTexture")),
            ("AutoDrawingEvent", Assets.Get<PointsInfoEvent>("AutoDrawing")), ("DeactiveDrawModule", Ev("DeactiveDrawModule")),
            ("roundInfo", Round), ("gameData", Save), ("ShareEvent", Ev("Share")));
        GameObject g = p.gameObject;
        L.Set(p, "levelText", Tmp(g, "Level"));
        Btn(g, "RedrawButton", p, "OnReplay");
        Btn(g, "ShareButton", p, "OnShareButtonPressed");
        Reg(p, "POPUP_REPLAY");
    }

    static void PopUpdate()
    {
        PopupUpdate p = Popup<PopupUpdate>("POPUP_UPDATE");
        Btn(p.gameObject, "UpdateButton", p, "OnClickUpdate");
        Reg(p, "POPUP_UPDATE");
    }

    static void PopNotification()
    {
        PopupNotification p = Popup<PopupNotification>("POPUP_NOTIFICATION");
        L.Set(p, "Title", Tmp(p.gameObject, "Title"));
        L.Set(p, "Description", Tmp(p.gameObject, "Description"));
        // OK reuses OnCloseButton, so it does the same as the close button.
        Btn(p.gameObject, "OKButton", p, "OnCloseButton");
        Reg(p, "POPUP_NOTIFICATION");
    }

    static void PopRate()
    {
        // One IntEvent is shared by the popup's listener and all five stars.
        IntEvent rate = Assets.Get<IntEvent>("RateStar");
        PopupRate p = Popup<PopupRate>("POPUP_RATE");
        GameObject g = p.gameObject;
        GameObject stars = Ui(g, "Rate");
        L.Set(p, "objRate", stars);
        L.Set(p, "objThankyou", Go(g, "Thankyou"));
        L.Listen<IntEventListener>(Go(g, "OnRate"), rate, p, "OnRateStart");
        // Stars are built with pos 0 to 4 but named Star1 to Star5; e.g. i = 2 gives pos 2 and the
        // object Star3.
        for (int i = 0; i < 5; i++)
        {
            GameObject s = Ui(stars, "Star" + (i + 1));
            RateStar star = L.Add<RateStar>(s, ("pos", i), ("rateStarEvent", rate), ("activeColor", new Color(1f, 0.8f, 0f, 1f)), ("inActiveColor", Grey),
                ("img", L.Add<Image>(s)));
            L.Click(L.Add<Button>(s), star, "OnClickMe");
            // Each star also listens on the event it raises, so whatever one star raises on
            // rateStarEvent reaches the popup's OnRateStart and every star's OnAnotherRate.
            L.Listen<IntEventListener>(Go(s, "OnRate"), rate, star, "OnAnotherRate");
        }
        Reg(p, "POPUP_RATE");
    }

    // ---- intro overlay ----------------------------------------------------------------------------------------
    static void Intro()
    {
        // The intro root is built without Menu<T>; its Animator sits on the IntroScreen child, not
        // on the root.
        GameObject root = L.Prefab("Intro");
        L.Add<RectTransform>(root);
        GameObject screen = Ui(root, "IntroScreen");                          // IntroScreen destroys its parent, this root
        Animator a = L.Add<Animator>(screen);
        // The Intro clip lasts 3 seconds and calls OnIntroFinish at its 3-second mark;
        // AnimatorOnEnable is given "Intro" as its triggerValue.
        a.AddClip("Intro", "Intro", 3f, (3f, "OnIntroFinish"));
        L.Add<AnimatorOnEnable>(screen, ("triggerValue", "Intro"));
        TextMeshProUGUI touch = Tmp(screen, "TouchToContinue");                // shown when the intro's clip ends
        L.Off(touch.gameObject);
        L.Add<IntroScreen>(screen, ("touchToContinue", touch));
        // Registered directly under its own path because it has no menu component to pass to Reg.
        Resources.Register("Prefabs/Menus/Intro", root);
    }

    // ---- calls from a prefab into the boot scene's managers ---------------------------------------------------
    static MenuCalls Calls(GameObject menuPart)
    {
        // The loop climbs to the topmost ancestor so every part of one prefab shares one
        // MenuCalls; given the root itself, as Side does with popup.gameObject, the loop does not
        // move.
        Transform t = menuPart.transform;
        while (t.parent != null) t = t.parent;
        MenuCalls c = t.GetComponent<MenuCalls>();
        // The first call for a prefab adds the component and later calls reuse it, so there is
        // never more than one MenuCalls per root.
        return c != null ? c : L.Add<MenuCalls>(t.gameObject);
    }
}

/// <summary>
/// Stands in for the inspector calls a menu prefab makes into the persistent managers (which a prefab cannot hold as
/// objects): each forwards to the manager's own handler.
/// </summary>
public class MenuCalls : MonoBehaviour
{
    /// <summary>
    /// Each forwarder reads the manager's Instance only when clicked, so the manager needs to exist
    /// at click time rather than when the menus are registered.
    /// </summary>
    public void PushPopUp(MenuType type) { SingletonPersistent<UIManager>.Instance.PushPopUp(type); }
    public void FacebookLogout() { SingletonPersistent<FBManager>.Instance.onFacebookLogoutRequest(); }
    public void InviteFriends() { SingletonPersistent<FBManager>.Instance.OnInviteFriends(); }
    public void ChooseMyData() { SingletonPersistent<SyncDataManager>.Instance.OnChooseMyData(); }
    public void ChooseServerData() { SingletonPersistent<SyncDataManager>.Instance.OnChooseServerData(); }
}
