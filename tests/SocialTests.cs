// Facebook login/logout, invites, cloud save, gifts, subscription, ads and push messages, played through the layout.
using System;
using System.Linq;
using CyreVex;
using CyreVex.SDK;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the social features of a booted Game through its popups and checks the state left in the
/// game server, the Facebook login, the save data and the ads agent. Open pushes a popup on
/// UIManager and waits until it is on top; Tap finds a button by object name under a given root;
/// LogIn goes through the connect popup and waits until the server logs one more data fetch. The
/// gift, invite and sync tests log in first, and the server data they read or set is keyed by the
/// Me id. Waits go through Until, which fails with a message naming what did not happen.
/// </summary>
public class SocialTests
{
    /// <summary>
    /// The default login ends with FBUID equal to Me; VipSku is the subscription product whose
    /// price and purchases the subscription test controls.
    /// </summary>
    const string Me = "100004271983645", Noah = "100002846501379", VipSku = "com.cyrevex.draw.story.vipsub";

    static void Tap(Component root, string name)
    {
        Transform part = Game.Named(root.transform, name);
        // Asserting here makes a missing name fail with a message naming the root, rather than
        // with a null reference on GetComponent.
        Assert.True(part != null, name + " not found under " + root.name);
        Game.Tap(part.GetComponent<Button>());
    }

    static MenuItem Open(MenuType type)
    {
        // The popup is pushed, not opened by a tap, and Game.Current is returned once it is on
        // top, so callers tap inside it.
        UIManager.Instance.PushPopUp(type);
        Game.WaitFor(type);
        return Game.Current;
    }

    static string Text(Component root, string name) => Game.Named(root.transform, name).GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>
    /// Every wait is capped at 10 seconds, and the message says what did not happen.
    /// </summary>
    static void Until(Func<bool> done, string what) => Assert.True(Engine.RunUntil(done, 10f), what);

    /// <summary>Logs in through the connect popup and waits for the sync request it leads to.</summary>
    static void LogIn(Game game)
    {
        // Counting the fetches before the tap lets the wait see a new one even when an earlier
        // login in the same test has already fetched.
        int fetches = game.Server.RequestLog.Count(r => r == "POST player/data/fetch");
        Tap(Open(MenuType.POPUP_CONNECT), "FacebookLoginButton");
        Until(() => game.Server.RequestLog.Count(r => r == "POST player/data/fetch") > fetches, "no data fetch after login");
        // Half a second more lets the fetched data be handled before the caller goes on.
        Engine.Run(0.5f);
    }

    // ---- the player's paths ---------------------------------------------------------------------------------------

    [Fact]
    public void LoginGivesHeartsNameAndSyncLogoutSavesAndForgetsACancelChangesNothing()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            int hearts = data.Hearts;
            MenuItem connect = Open(MenuType.POPUP_CONNECT);
            // The next login is cancelled, and hearts, the stored id and the open popup must all
            // stay as they were.
            FB.CancelNextLogin = true;
            Tap(connect, "FacebookLoginButton");
            Engine.Run(1f);
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(hearts, data.Hearts);
            Assert.Equal("", OfflineData.GetString("FBUID", ""));
            Assert.Equal(MenuType.POPUP_CONNECT, Game.Current.GetMenuType());

            Tap(connect, "FacebookLoginButton");
            Until(() => game.Server.RequestLog.Contains("POST player/data/fetch"), "no data sync asked");
            Game.WaitFor(MenuType.MENU_MAIN);
            // A successful first login adds LoginReward hearts.
            Assert.Equal(hearts + GameSettings.LoginReward, data.Hearts);
            Assert.Equal("Mia Carter", FBManager.Instance.GetUserName());
            Assert.Equal(Me, OfflineData.GetString("FBUID", ""));

            MenuItem settings = Open(MenuType.POPUP_SETTINGS);
            Tap(settings, "DisconnectButton");
            // Logging out uploads the local save until the server copy equals data.GetJSON().
            Until(() => game.Server.GetPlayerData(Me) == data.GetJSON(), "data not saved on logout");
            Assert.False(FB.IsLoggedIn);
            // The "?" default tells a stored empty id apart from a missing key: the id must be set
            // to empty.
            Assert.Equal("", OfflineData.GetString("FBUID", "?"));
            Assert.False(Game.Named(settings.transform, "DisconnectButton").gameObject.activeSelf);
            Until(() => game.Server.EventNames.Contains("fb_logout"), "logout not tracked");

            FB.DataFile = System.IO.Path.Combine(game.DataDir, "other.json");   // another account signs in on this device
            // The new account has its own id and no friends; the stored id and shown name must
            // follow it.
            System.IO.File.WriteAllText(FB.DataFile, "{\"player\": {\"id\": \"100009999999999\", \"name\": \"Ada Lowe\", \"picture\": \"fb/avatar/" + Noah + ".png\"}, \"friends\": []}");
            LogIn(game);
            Assert.Equal("Ada Lowe", FBManager.Instance.GetUserName());
            Assert.Equal("100009999999999", OfflineData.GetString("FBUID", ""));
        }
    }

    [Fact]
    public void InvitedFriendsAreRewardedOnceEachAndCountTowardsInviteColours()
    {
        using (var game = new Game().Boot())
        {
            LogIn(game);
            SaveGameData data = Assets.SaveGameData;
            int hearts = data.Hearts;
            MenuItem popup = Open(MenuType.POPUP_HEARTS);
            Tap(popup, "InviteButton");
            // The invite answer names three friends, and each is counted once.
            Until(() => data.LocalData.FriendsInvitedCount == 3, "invites not counted");
            // Each invited friend adds InvitedReward hearts, so a reward of 2 would give 6 more
            // hearts.
            Assert.Equal(hearts + 3 * GameSettings.InvitedReward, data.Hearts);
            Assert.Equal(3, data.GetTargetProgress(TargetGroup.INVITE_FRIEND));
            // Three invites also put the Yellow colour into the picker.
            Assert.Contains(Assets.ShopData.colorItems.First(c => c.name == "Yellow").ID, Assets.ShopData.pickerItems);

            // A second invite of the same friends changes neither the count nor the hearts.
            Tap(popup, "InviteButton");
            Engine.Run(1f);
            Assert.Equal(3, data.LocalData.FriendsInvitedCount);
            Assert.Equal(hearts + 3 * GameSettings.InvitedReward, data.Hearts);
        }
    }

    [Fact]
    public void AConflictShowsBothSidesChoosingTheServerReplacesLocalAndFocusLossSaves()
    {
        using (var game = new Game().Boot())
        {
            // Server data with 2 hearts and 7 unlocked levels differs from a new local save, which
            // leads to the conflict popup.
            game.Server.SetPlayerData(Me, JsonUtility.ToJson(new SyncGameData { Hearts = 2, LevelsUnlocked = 7 }));
            LogIn(game);
            Game.WaitFor(MenuType.POPUP_CONFLICT);
            MenuItem conflict = Game.Current;
            // Levels are shown one above the unlocked count: the local save's 0 gives LEVEL 1 and
            // the server's 7 gives LEVEL 8.
            Assert.Equal("LEVEL 1", Text(Game.Named(conflict.transform, "LocalData"), "Levels"));
            Assert.Equal("Mia Carter", Text(Game.Named(conflict.transform, "CloudData"), "PlayerName"));
            Assert.Equal("LEVEL 8", Text(Game.Named(conflict.transform, "CloudData"), "Levels"));

            // Choosing the cloud side copies its levels and hearts into the save and writes them
            // to SAVE_GAME_DATA.
            Tap(Game.Named(conflict.transform, "CloudData"), "ChooseButton");
            SaveGameData data = Assets.SaveGameData;
            Assert.Equal(7, data.LevelsUnlock);
            Assert.Equal(2, data.Hearts);
            Assert.Contains("\"LevelsUnlocked\":7", OfflineData.GetString("SAVE_GAME_DATA", ""));

            data.AddHearts(1);
            // Losing focus uploads the changed save.
            Engine.SendApplicationFocus(false);
            Until(() => game.Server.GetPlayerData(Me) == data.GetJSON(), "data not saved on focus loss");

            Tap(Open(MenuType.POPUP_SETTINGS), "DisconnectButton");              // a login whose fetch fails still saves later
            Engine.Run(1f);
            // With the server offline the login's fetch fails, while the login itself still
            // succeeds.
            game.Server.Online = false;
            Tap(Open(MenuType.POPUP_CONNECT), "FacebookLoginButton");
            Until(() => FB.IsLoggedIn, "no login");
            Engine.Run(2f);
            // Back online, a later focus loss still uploads, so a failed fetch does not stop
            // saving.
            game.Server.Online = true;
            data.AddHearts(1);
            Engine.SendApplicationFocus(false);
            Until(() => game.Server.GetPlayerData(Me) == data.GetJSON(), "data not saved after a failed fetch");
        }
    }

    [Fact]
    public void HeartsGoToFriendsOnceADayAndACollectedGiftAddsAHeart()
    {
        using (var game = new Game().Boot())
        {
            LogIn(game);
            SaveGameData data = Assets.SaveGameData;
            MenuItem popup = Open(MenuType.POPUP_GIFT);
            Transform gifts = Game.Named(popup.transform, "GiftContent");
            // The logged-in account has three friends, one row each.
            Until(() => Game.Named(gifts, "Content").childCount == 3, "friends not listed");
            RawImage picture = Game.Named(Game.Named(gifts, "Content").GetChild(0), "Avatar").GetComponent<RawImage>();
            Until(() => picture.texture != null, "no picture from the game server");
            // The avatar is loaded from the game server at 50 pixels wide.
            Assert.Equal(50, picture.texture.width);
            Tap(Game.Named(gifts, "Content").GetChild(0), "Button");
            // Sending to the first row and then to all gives three messages, not four, so a friend
            // already sent to is skipped.
            Tap(gifts, "SendAllButton");
            Until(() => game.Server.Messages.Count(m => m.FromFacebookId == Me) == 3, "hearts not sent");
            Assert.Equal(3, data.LocalData.GiftsSent);
            // After sending, no row keeps its send button.
            Assert.All(Game.Named(gifts, "Content").Cast<Transform>(), row => Assert.False(Game.Named(row, "Button").gameObject.activeSelf));

            // AddMessage returns the id used below to check that the gift is marked read.
            string id = game.Server.AddMessage(Noah, Me, "a heart for you");
            Tap(popup, "InboxTab");
            Transform inbox = Game.Named(popup.transform, "InboxContent");
            Until(() => Game.Named(inbox, "Content").childCount == 1, "gift not listed");
            Transform row = Game.Named(inbox, "Content").GetChild(0);
            Assert.Equal("Noah Bennett", Text(row, "MainText"));
            // The badge counts the one unread gift.
            Assert.Equal("1", Text(Game.Named(popup.transform, "Badge"), "Number"));
            int hearts = data.Hearts;
            Tap(row, "Button");
            // Collecting a gift adds one heart at once; the server's read flag follows later.
            Assert.Equal(hearts + 1, data.Hearts);
            Until(() => game.Server.Messages.Single(m => m.MessageId == id).Read, "gift not marked read");
            Assert.Equal(0, Messenger.Instance.GiftCount);
            // With no gifts left, the count drops to 0 and the notify mark hides.
            Assert.False(Game.Named(popup.transform, "Notify").gameObject.activeSelf);
        }
    }

    [Fact]
    public void SubscriptionShowsTheStorePriceAnUnpaidStartFailsAndAVipGetsTheCapAndNoAds()
    {
        using (var game = new Game())
        {
            // The price is set before boot, so the popup shows the store's price for VipSku.
            BillingStandIn.Prices[VipSku] = 2.49f;
            game.Boot();
            Tap(Game.Current, "VIPButton");
            Game.WaitFor(MenuType.POPUP_SUBSCRIPTION);
            MenuItem popup = Game.Current;
            Until(() => Text(popup, "PricePerWeek").Contains("$2.49"), "price not from the store");

            // The first Start attempt fails payment: the attempt is recorded and tracked, and no
            // VIP is granted.
            Tap(popup, "StartButton");
            Until(() => game.Server.EventNames.Contains("iap_failed_payment"), "failure not tracked");
            Assert.Equal(new[] { VipSku }, BillingStandIn.PurchaseAttempts);
            Assert.False(SubscriptionMgr.Instance.IsVipMember);

            BillingStandIn.CompletePurchaseForTest(VipSku);
            Until(() => SubscriptionMgr.Instance.IsVipMember, "purchase did not make a VIP");
            Tap(popup, "CloseButton");
            Game.WaitFor(MenuType.MENU_MAIN);
            // A new VIP gets hearts up to MaxHearts plus MaxVIPHearts.
            Assert.Equal(GameSettings.MaxHearts + GameSettings.MaxVIPHearts, Assets.SaveGameData.Hearts);

            // closed with 3 hearts, back when all are due: the launch refills up to the VIP cap
            Assets.SaveGameData.LocalData.Hearts = 3;
            // A countdown start 20 bonus periods back means every pending heart is due by the next
            // boot.
            Assets.SaveGameData.LocalData.CountDownTime = DateTime.Now.AddSeconds(-20 * GameSettings.BonusHeartTime).ToString();
            Assets.SaveGameData.SaveLocal();
            game.Boot();
            Assert.True(SubscriptionMgr.Instance.IsVipMember);
            Assert.Equal(GameSettings.MaxHearts + GameSettings.MaxVIPHearts, Assets.SaveGameData.Hearts);
            // A VIP sees no banner.
            Assert.False(IronSource.Agent.BannerVisible);
        }
    }

    [Fact]
    public void BannerShowsAfterBootTheRewardedButtonAddsAHeartAndTheHintFollowsTheVideo()
    {
        using (var game = new Game().Boot())
        {
            Until(() => IronSource.Agent.BannerVisible, "no banner after boot");
            MenuItem sub = Open(MenuType.POPUP_SUBSCRIPTION);
            // The banner hides while the subscription popup is open and shows again once it
            // closes.
            Assert.False(IronSource.Agent.BannerVisible);
            Tap(sub, "CloseButton");
            Until(() => IronSource.Agent.BannerVisible, "banner not back");

            SaveGameData data = Assets.SaveGameData;
            // Two hearts fewer leaves room below the cap for the video's heart.
            data.AddHearts(-2);
            int hearts = data.Hearts;
            MenuItem popup = Open(MenuType.POPUP_HEARTS);
            Button video = Game.Named(popup.transform, "RewardedVideoButton").GetComponent<Button>();
            Assert.True(video.interactable);
            Action once = null;                                                  // a listener that leaves when called
            once = () => ISMediation.Instance.UnRegisterRewardedLoadedCallback(once);
            int loaded = 0;
            // The self-removing listener comes first, so the counter shows that removing a
            // listener during the callback does not skip the next one.
            ISMediation.Instance.RegisterRewardedLoadedCallback(once);
            ISMediation.Instance.RegisterRewardedLoadedCallback(() => loaded++);
            Game.Tap(video);
            Until(() => data.Hearts == hearts + 1, "no heart for the video");
            Until(() => loaded == 1, "the next video's listeners not all told");
            // One tap shows exactly one rewarded video.
            Assert.Single(IronSource.Agent.ShownRewardedVideos);

            Tap(popup, "CloseButton");
            UIManager.Instance.PushMenu(MenuType.MENU_DRAW);
            Game.WaitFor(MenuType.MENU_DRAW);
            // After the video the draw menu's hint button is enabled.
            Assert.True(Game.Named(Game.Current.transform, "HintButton").GetComponent<CustomizeButton>().Enabled);
        }
    }

    [Fact]
    public void ThePushTokenIsRegisteredAndAMessageShowsInTheNotifier()
    {
        using (var game = new Game().Boot())
        {
            Open(MenuType.POPUP_HEARTS);
            string gjuid = DeviceInfo.Instance.GJUID;
            // The push token is registered under the device's GJUID and must equal the token the
            // messaging service gave.
            Until(() => game.Server.PushTokens.ContainsKey(gjuid), "token not registered");
            Assert.Equal(Firebase.Messaging.FirebaseMessaging.Token, game.Server.PushTokens[gjuid]);

            // A delivered message shows its body text in the notifier.
            Firebase.Messaging.FirebaseMessaging.Deliver("friend", "Draw Story", "Noah sent you a heart");
            UIMessageNotify notify = Game.Find<UIMessageNotify>();
            Until(() => notify.content.text == "Noah sent you a heart", "message not shown");
        }
    }

    // ---- the rules these rest on --------------------------------------------------------------------------------------

    [Fact]
    public void TheFirstLoginRewardAndEachInvitedFriendAreRewardedOnlyOnce()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            LogIn(game);
            // Hearts after the first login are the baseline, and a second login adds nothing to
            // them.
            int hearts = data.Hearts;
            Tap(Open(MenuType.POPUP_SETTINGS), "DisconnectButton");
            LogIn(game);
            Assert.Equal(hearts, data.Hearts);

            StringEvent invited = Assets.Get<StringEvent>("FriendsInvitedResponse");
            // The two answers share 502, so only 501, 502 and 503 count: three rewards, not four.
            invited.Raise("501,502");
            invited.Raise("502,503");
            Assert.Equal(hearts + 3 * GameSettings.InvitedReward, data.Hearts);
            Assert.Equal(3, data.LocalData.FriendsInvitedCount);
        }
    }

    [Fact]
    public void TheResultsSaveOfferLogsInAndGivesWayToShare()
    {
        using (var game = new Game().Boot())
        {
            // With 8 levels unlocked and level 5 played, the result shows the save offer to a
            // player who is not logged in.
            Assets.SaveGameData.LocalData.LevelsUnlocked = 8;
            Assets.RoundInfo.SetLevel(5);
            UIManager.Instance.PushMenu(MenuType.MENU_RESULT);
            Game.WaitFor(MenuType.MENU_RESULT);
            Assert.True(Game.Named(Game.Current.transform, "SaveOffer").gameObject.activeSelf);
            MenuItem result = Game.Current;
            Tap(result, "SaveButton");
            // Logging in from the offer hides it and leaves the share button in its place.
            Until(() => FB.IsLoggedIn && !Game.Named(result.transform, "SaveOffer").gameObject.activeSelf, "the offer stays after login");
            Assert.True(Game.Named(result.transform, "ShareButton").gameObject.activeSelf);
        }
    }

    [Fact]
    public void OnlyANonDefaultServerSaveWithOtherHeartsOrLevelsConflictsChoosingMineOrLosingFocusUploadsMine()
    {
        // The cases are a server save at MaxHearts with nothing unlocked, one with the same hearts
        // and levels but other gifts, and one with 4 hearts against the local 3; only the last
        // conflicts.
        foreach ((int hearts, int levels, int gifts, bool conflict) in new[] { (GameSettings.MaxHearts, 0, 0, false), (3, 2, 4, false), (4, 2, 0, true) })
            using (var game = new Game().Boot())
            {
                SaveGameData data = Assets.SaveGameData;
                data.LocalData.Hearts = 3;
                data.LocalData.LevelsUnlocked = 2;
                // The first login is marked as done, and the final assert expects the local 3
                // hearts to stay.
                OfflineData.SetBool("FIRST_LOGIN", false);
                var server = new SyncGameData { Hearts = hearts, LevelsUnlocked = levels, GiftsSent = gifts };
                game.Server.SetPlayerData(Me, JsonUtility.ToJson(server));
                LogIn(game);
                Assert.Equal(conflict, SyncDataManager.Instance.IsConflictData);
                Assert.Equal(conflict ? MenuType.POPUP_CONFLICT : MenuType.MENU_MAIN, Game.Current.GetMenuType());
                // Whether the conflict is resolved by choosing the local side or there is no
                // conflict and focus is lost, the local save must be uploaded.
                if (conflict) Tap(Game.Named(Game.Current.transform, "LocalData"), "ChooseButton");
                else Engine.SendApplicationFocus(false);
                Until(() => game.Server.GetPlayerData(Me) == data.GetJSON(), "my data not uploaded");
                Assert.Equal(3, data.Hearts);
            }
    }

    [Fact]
    public void AFailedGiftFetchKeepsTheKeptGiftsAndTheInboxShowsEmptyGiftsFromStrangersAndChatsAreLeftOut()
    {
        using (var game = new Game().Boot())
        {
            LogIn(game);
            game.Server.AddMessage(Noah, Me, "a heart");
            game.Server.AddMessage("999", Me, "a heart from a stranger");
            // This adds a friend's gift, a stranger's gift and a chat message; the chat is not a
            // gift.
            game.Server.AddMessage(Noah, Me, "hello", "text", "chat");
            MenuItem popup = Open(MenuType.POPUP_GIFT);
            Transform inbox = Game.Named(popup.transform, "InboxContent");
            Tap(popup, "InboxTab");
            // Both heart gifts are counted and the chat is not, but only the friend's gift gets a
            // row.
            Until(() => Messenger.Instance.GiftCount == 2, "gifts not fetched");
            Until(() => Game.Named(inbox, "Content").childCount == 1, "the friend's gift not listed");
            Assert.False(Game.Named(inbox, "Empty").gameObject.activeSelf);

            game.Server.Online = false;
            // Switching tabs while offline fetches again and fails; the inbox shows as empty while
            // the two gifts already kept stay counted.
            Tap(popup, "GiftTab");
            Tap(popup, "InboxTab");
            Until(() => Game.Named(inbox, "Empty").gameObject.activeSelf, "a failed fetch shows no empty inbox");
            Assert.Equal(2, Messenger.Instance.GiftCount);
        }
    }

    [Fact]
    public void FriendsGiftedTodayCannotBeGiftedAgainUntilADayHasPassed()
    {
        foreach (int daysAgo in new[] { 0, 1 })
            using (var game = new Game().Boot())
            {
                // These ids are marked as already sent, and GIFT_TODAY sets when they were sent.
                OfflineData.SetString("GIFT_SENT_IDS", "100002846501379,100006519237480,100001937264058");
                // a full moment, not the date alone the game writes: today's date would turn a day old at midnight mid-test
                OfflineData.SetString("GIFT_TODAY", DateTime.Now.AddDays(-daysAgo).ToString());
                LogIn(game);
                Transform gifts = Game.Named(Open(MenuType.POPUP_GIFT).transform, "GiftContent");
                Until(() => Game.Named(gifts, "Content").childCount == 3, "friends not listed");
                // One more frame lets the rows settle after listing before their buttons are
                // checked.
                Engine.Step();
                // Sent today, every send button hides and Waiting shows; a day ago, the buttons
                // are back.
                Assert.All(Game.Named(gifts, "Content").Cast<Transform>(), row => Assert.Equal(daysAgo == 1, Game.Named(row, "Button").gameObject.activeSelf));
                Assert.Equal(daysAgo == 0, Game.Named(gifts, "Waiting").gameObject.activeSelf);
            }
    }

    [Fact]
    public void InterstitialsShowOnlyPastAdsLevelOnceTheirGapHasPassedAndNotRightAfterAVideo()
    {
        using (var game = new Game())
        {
            // Dropping the interstitial gap to zero in the server config leaves only the level
            // rule and the video rule.
            game.Server.ConfigJson = game.Server.ConfigJson.Replace("\"Interstitial\": 90", "\"Interstitial\": 0");
            game.Boot();
            Assert.True(Engine.RunUntil(IronSource.Agent.isInterstitialReady, 100f), "no interstitial loaded");
            SaveGameData data = Assets.SaveGameData;
            // Replaying from the result at AdsLevel and at AdsLevel + 1 shows one interstitial in
            // total.
            foreach (int unlocked in new[] { GameSettings.AdsLevel, GameSettings.AdsLevel + 1 })
            {
                data.LocalData.LevelsUnlocked = unlocked;
                UIManager.Instance.PushMenu(MenuType.MENU_RESULT);
                Game.WaitFor(MenuType.MENU_RESULT);
                Tap(Game.Current, "ReplayButton");
                Game.WaitFor(MenuType.MENU_INGAME);
            }
            Assert.Single(IronSource.Agent.ShownInterstitials);

            Until(() => IronSource.Agent.isInterstitialReady(), "no interstitial reloaded");
            // With a 600-second gap the ad is skipped, but the close callback is still called at
            // once.
            ISMediation.Instance.SetAdsFrequency(new AdsFrequency { Interstitial = 600 });
            bool closed = false;
            ISMediation.Instance.ShowInterstitial(() => closed = true);
            Assert.True(closed);
            ISMediation.Instance.SetAdsFrequency(new AdsFrequency { Interstitial = 0 });
            // Right after a rewarded video the next interstitial is skipped even with no gap; the
            // call after that shows one, for two in all.
            ISMediation.Instance.ShowRewardedVideo();
            Engine.Run(0.5f);
            ISMediation.Instance.ShowInterstitial();
            Assert.Single(IronSource.Agent.ShownInterstitials);
            ISMediation.Instance.ShowInterstitial();
            Assert.Equal(2, IronSource.Agent.ShownInterstitials.Count);
        }
    }
}
