// The boot online and offline, the player id, analytics, config refresh and update check, the leaderboard, and the rules they rest on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test gets its own Game, with its own server and data folder, while the game's statics and
/// engine are shared by the process; the harness turns off test parallelization and each launch
/// puts that static state back, so no test sees another's singletons.
/// </summary>
public class BootTests
{
    /// <summary>A launch without waiting for the boot to end.</summary>
    static void Start(Game game, bool returning = true)
    {
        // Launch points persistent data at this device's folder and clears the engine, so the
        // FIRST_PLAY flag written next lands in that folder and outlives the launch.
        game.Launch();
        if (returning) OfflineData.SetBool("FIRST_PLAY", false);
        SceneManager.LoadScene("boot");
        // One frame loads the boot scene; nothing waits for BootEnded, so callers can catch
        // screens the boot passes through, such as the episode error popup.
        Engine.Step();
    }

    /// <summary>The button of that name in the menu on top.</summary>
    static Button Button(string name) => Game.Named(Game.Current.transform, name).GetComponent<Button>();

    /// <summary>
    /// Reads a non-public instance field of the TrackingManager singleton by reflection; a misspelt
    /// name makes GetField return null, and the GetValue call then throws.
    /// </summary>
    static object Private(string field) => typeof(TrackingManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(TrackingManager.Instance);

    /// <summary>
    /// The tracked player id; the focus test expects null here after a boot that could not reach
    /// the server.
    /// </summary>
    static string TrackedGjuid() => (string)Private("gjUID");

    /// <summary>
    /// Polls the server's received event names each frame and returns RunUntil's result, so callers
    /// wrap it in Assert.True.
    /// </summary>
    static bool Arrived(Game game, string eventName, float seconds = 30f) => Engine.RunUntil(() => game.Server.EventNames.Contains(eventName), seconds);

    /// <summary>Runs a coroutine of the game's on Boot and steps until it calls back.</summary>
    static string Call(Func<Action<string>, IEnumerator> request)
    {
        // The callback may legitimately pass null (the leaderboard answers null offline or for a
        // guest), so the done flag, not the answer, tells that it was called.
        string answer = "unanswered"; bool done = false;
        // The coroutine runs on Boot.Instance, so the game must already be booted.
        Boot.Instance.StartCoroutine(request(a => { answer = a; done = true; }));
        Assert.True(Engine.RunUntil(() => done, 30f));
        return answer;
    }

    // ---- the player's paths --------------------------------------------------------------------------------------

    [Fact]
    public void FirstPlayEndsOnTheIntroAndALaterPlayOnTheBannerAndMainMenu()
    {
        using (var game = new Game())
        {
            Start(game, returning: false);
            // Every menu type on top and every loading text seen on any frame is collected; Subset
            // then checks the logo, the loading menu and 100% were each passed through, in any
            // order.
            var seen = new HashSet<string>();
            Assert.True(Engine.RunUntil(() =>
            {
                if (Game.Current != null) seen.Add(Game.Current.GetMenuType().ToString());
                MenuLoading loading = Game.Find<MenuLoading>();
                if (loading != null) seen.Add(loading.progression.text);
                return Layout.BootEnded();
            }, 120f));
            Assert.Equal("INTRO", Layout.CurrentScreen());
            Assert.Subset(seen, new HashSet<string> { "LOGO_SCREEN", "MENU_LOADING", "100%" });
            Assert.Equal(SystemInfo.deviceModel, DeviceInfo.Instance.DeviceModel);
            Assert.Contains("GET " + Server.GameServer.TrackingConnectApi, game.Server.RequestLog);
            Assert.Contains("GET " + new Uri(game.Server.ConfigUrl).AbsolutePath.Trim('/'), game.Server.RequestLog);
            Assert.Equal("episode1-v1", OfflineData.GetString("CFGID", ""));
            Assert.NotEqual("UI_EPISODE_ERROR", Localization.GetTextWithID("UI_EPISODE_ERROR"));
            Assert.True(AssetBundleMgr.Instance.IsAssetBundleReady(1));
            Assert.True(Arrived(game, "loading_end"));
            // Intersect keeps the server's order and drops repeats, so this asserts the three
            // events first arrived as loading_start, then open, then loading_end.
            Assert.Equal(new[] { "loading_start", "open", "loading_end" }, game.Server.EventNames.Intersect(new[] { "open", "loading_start", "loading_end" }));

            // FIRST_PLAY is not set by the test here, so ending on MENU_MAIN rests on what the
            // first launch stored in the kept data folder.
            game.Boot(returning: false);
            Assert.Equal("MENU_MAIN", Layout.CurrentScreen());
            Assert.True(IronSource.Agent.BannerVisible);
        }
    }

    [Fact]
    public void OfflineBootReadsDataBinAndRetriesTheEpisodeAfterTheErrorIsClosed()
    {
        // online false never starts the server, so every request fails from the first launch.
        using (var game = new Game(online: false))
        {
            Start(game);
            Game.WaitFor(MenuType.POPUP_NOTIFICATION, 60f);
            Assert.Equal(string.Format(Localization.GetTextWithID("UI_EPISODE_ERROR"), 1), ((PopupNotification)Game.Current).Title.text);
            Assert.Equal("episode1-v1", OfflineData.GetString("CFGID", ""));
            Assert.Equal(string.Empty, OfflineData.GetString("ConfigURL", "unset"));   // data.bin's path clears it

            // Counts log lines of the download attempt for episode1; one after the boot, two after
            // the retry.
            Func<int> tries = () => Debug.Logs.Count(l => l.Contains("Downloading Episode episode1"));
            Assert.Equal(1, tries());
            Game.Tap(Button("OKButton"));
            Assert.True(Engine.RunUntil(() => tries() == 2, 10f), "not retried");
            // The server is still down, so the retry fails and the popup must come back.
            Game.WaitFor(MenuType.POPUP_NOTIFICATION, 60f);   // still down: failed again
        }
    }

    [Fact]
    public void ThePlayerIdIsStoredAtBootAndOnRegainedFocusAfterAnOfflineBootWithTheConfigAskedAgain()
    {
        using (var game = new Game().Boot())
        {
            // Single also asserts the server handed out exactly one id during the first boot.
            string id = game.Server.Gjuids.Values.Single();
            Assert.Equal(id, OfflineData.GetString("GJUID", ""));
            Assert.Equal(id, TrackedGjuid());

            // a boot while the server is down (its saved config names this server): no id, the episode fails
            OfflineData.SetString("GJUID", "");
            game.Server.Online = false;
            Start(game);
            Game.WaitFor(MenuType.POPUP_NOTIFICATION, 60f);
            game.Server.Online = true;
            Game.Tap(Button("OKButton"));                   // the retry finds it back and the boot ends
            Assert.True(Engine.RunUntil(Layout.BootEnded, 60f), "the retry did not end the boot");
            Assert.Equal(string.Empty, OfflineData.GetString("GJUID", ""));
            Assert.Null(TrackedGjuid());
            // The count before the focus event, so a later increase proves the config was
            // requested again.
            int configAsked = Count(game, "POST rc/config");

            Engine.SendApplicationFocus(true);
            Assert.True(Engine.RunUntil(() => TrackedGjuid() != null, 30f));
            Assert.Equal(id, OfflineData.GetString("GJUID", ""));
            Assert.Equal(id, TrackedGjuid());
            Assert.True(Engine.RunUntil(() => Count(game, "POST rc/config") > configAsked, 10f), "the config was not asked again");
        }
    }

    [Fact]
    public void EventsReachTheServerInOrderAndAQueueSavedOnPauseIsSentAfterTheNextStart()
    {
        using (var game = new Game().Boot())
        {
            Assert.True(Arrived(game, "loading_end"));
            List<System.Text.Json.JsonElement> events = game.Server.Events;
            // The first event's id is the session id; every event of the launch must carry the
            // same one.
            string session = events[0].GetProperty("id").GetString();
            Assert.False(string.IsNullOrEmpty(session));
            Assert.All(events, e => Assert.Equal(session, e.GetProperty("id").GetString()));
            Assert.Equal("episode1-v1", events.Last().GetProperty("cfgId").GetString());
            Assert.Contains(Facebook.Unity.FB.AppEvents, e => e.Name == "loading_end" && e.ValueToSum.HasValue);

            game.Server.Online = false;
            TrackingManager.Instance.SendEvent("while_offline", "7");
            Engine.Run(1f);
            Engine.SendApplicationPause(true);
            // Pausing while the server is down must write the unsent queue to tracking.bin in the
            // device's data folder.
            Assert.True(File.Exists(Path.Combine(game.DataDir, "tracking.bin")));

            game.Server.Online = true;
            // Events received from here on belong to the next launch; Skip(before) isolates them.
            int before = game.Server.Events.Count;
            game.Boot();
            // Arrived alone may already be true from the earlier launch, so the second wait looks
            // for loading_end among the new events only.
            Assert.True(Arrived(game, "loading_end", 30f) && Engine.RunUntil(() => game.Server.EventNames.Skip(before).Contains("loading_end"), 30f));
            List<string> next = game.Server.EventNames.Skip(before).ToList();
            // The saved event must be sent before the new launch's loading_start.
            Assert.True(next.IndexOf("while_offline") >= 0 && next.IndexOf("while_offline") < next.IndexOf("loading_start"), string.Join(",", next));
        }
    }

    [Fact]
    public void ANewerServerBuildShowsTheUpdatePopupAndUpdateOpensTheStore()
    {
        using (var game = new Game())
        {
            // Build 2 is what the test serves as newer than the running app's build.
            game.Server.LatestBuildNumber = 2;
            Start(game);
            Assert.True(Engine.RunUntil(() => Boot.Instance.IsBootLoaded, 60f), "the boot did not end");
            Game.WaitFor(MenuType.POPUP_UPDATE);
            Game.Tap(Button("UpdateButton"));
            // The store link is built from the app identifier; Application.openedURLs records what
            // was opened.
            Assert.Contains("market://details?id=" + Application.identifier, Application.openedURLs);
        }
    }

    [Fact]
    public void LeaderboardSavesAndListsScoresAndAnswersNullOfflineOrOnError()
    {
        using (var game = new Game().Boot())
        {
            // Before the Facebook login the player is a guest and saving a score answers null.
            Assert.Null(Call(cb => LeaderboardHelper.SetScoreToLeaderboard(42, LEADERBOARDTYPE.WEEKLY, 1, cb)));   // a guest: refused

            Assets.Get<BasicEvent>("FBLogin").Raise();
            Assert.True(Engine.RunUntil(() => FBManager.Instance.GetUserName() != string.Empty, 10f));
            Assert.NotNull(Call(cb => LeaderboardHelper.SetScoreToLeaderboard(42, LEADERBOARDTYPE.WEEKLY, 1, cb)));
            Assert.Equal(42, game.Server.Scores.Single(s => s.FacebookId == FBManager.Instance.GetUserID()).Score);
            // Spaces are removed so the match does not depend on how the JSON is formatted.
            Assert.Contains("\"score\":42", Call(cb => LeaderboardHelper.GetLeaderboardData(LEADERBOARDTYPE.WEEKLY, "w", cb)).Replace(" ", ""));

            game.Server.Online = false;
            Assert.Null(Call(cb => LeaderboardHelper.GetLeaderboardData(LEADERBOARDTYPE.WEEKLY, "w", cb)));
        }
    }

    // ---- the rules these rest on --------------------------------------------------------------------------------

    static int Count(Game game, string request) => game.Server.RequestLog.Count(r => r == request);

    [Fact]
    public void RemoteConfigReusesTheSavedConfigForTheSameUrlAndFallsBackToDataBinOnlyAfterABuildChange()
    {
        using (var game = new Game())
        {
            game.Boot();
            // The request line the server logs for the config file, as "GET" plus its path without
            // slashes.
            string v1 = "GET " + new Uri(game.Server.ConfigUrl).AbsolutePath.Trim('/');
            game.Boot();
            // The second boot with the same URL reads the saved file, so the download count stays
            // at one.
            Assert.Equal(1, Count(game, v1));                        // the same URL: the saved file, no download
            int asked = Count(game, "POST rc/config");
            Engine.SendApplicationFocus(true);
            Engine.Run(2f);
            Assert.Equal(asked, Count(game, "POST rc/config"));      // counted as loaded: focus asks no more

            // Changing the id in the served JSON yields a new config URL, so the next boot
            // downloads it once and stores episode1-v2.
            game.Server.ConfigJson = game.Server.ConfigJson.Replace("episode1-v1", "episode1-v2");
            game.Boot();
            Assert.Equal(1, Count(game, "GET " + new Uri(game.Server.ConfigUrl).AbsolutePath.Trim('/')));
            Assert.Equal("episode1-v2", OfflineData.GetString("CFGID", ""));

            game.Server.Online = false;
            Start(game);
            Game.WaitFor(MenuType.POPUP_NOTIFICATION, 60f);
            Assert.Equal("episode1-v2", OfflineData.GetString("CFGID", ""));   // offline, same build: the saved config

            OfflineData.SetString("BUILD_NUMBER", "0");                          // last run by an older build
            Start(game);
            Game.WaitFor(MenuType.POPUP_NOTIFICATION, 60f);
            Assert.Equal("episode1-v1", OfflineData.GetString("CFGID", ""));   // data.bin
        }
    }

    [Fact]
    public void EventsQueuedWhileTheServerIsDownKeepTheNewestHundredAndGoOutInOrderOnceItIsBack()
    {
        using (var game = new Game().Boot())
        {
            // Waits until the tracking queue is empty so that every queued event below comes from
            // this loop; polling every quarter second.
            Assert.True(Engine.RunUntil(() => ((ICollection)Private("queue")).Count == 0, 60f, 0.25f));
            game.Server.Online = false;
            // 105 events while the server is down, then "back": with the queue capped at the
            // newest hundred, e0 to e5 are dropped, leaving e6 to e104 (99 events) plus "back",
            // exactly the list asserted below.
            for (int i = 0; i < 105; i++) TrackingManager.Instance.SendEvent("e" + i);
            Engine.Run(2f);
            game.Server.Online = true;
            TrackingManager.Instance.SendEvent("back");
            // The queue drains one event at a time, hence the long 400 second limit.
            Assert.True(Engine.RunUntil(() => game.Server.EventNames.Contains("back"), 400f, 0.25f));
            List<string> sent = game.Server.EventNames.Where(n => n.StartsWith("e") || n == "back").ToList();
            Assert.Equal(Enumerable.Range(6, 99).Select(i => "e" + i).Append("back"), sent);
        }
    }
}
