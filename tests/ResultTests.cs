// The end of a round and what hangs off it: result screen, cinematics, level select, replay popup,
// share, rate; then ResultMenu's level branches, the level cells' locked states, the skip and the
// rate popup's star counts.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ResultTests
{
    // ---- helpers ----------------------------------------------------------------------------------------------
    /// <summary>A returning player whose saved progress has LevelsUnlocked = level (the boot starts that level).</summary>
    static Game BootAt(int level, Action<Game> before = null)
    {
        var game = new Game();
        game.Launch();
        // The saved progress is written between Launch and Boot so that Boot reads it; the before
        // callback runs in the same gap, where a test can change the server config.
        CyreVex.OfflineData.SetString("SAVE_GAME_DATA", JsonUtility.ToJson(new SyncGameData { LevelsUnlocked = level }));
        before?.Invoke(game);
        return game.Boot();
    }

    /// <summary>
    /// Searches only under the menu that is currently on top.
    /// </summary>
    static GameObject Part(string name) => Game.Named(Game.Current.transform, name).gameObject;
    static void Tap(string button) => Game.Tap(Part(button).GetComponent<Button>());

    /// <summary>
    /// Waits up to 15 s of engine time for both the menu transition and the screen Transition to
    /// end.
    /// </summary>
    static void Settle() => Engine.RunUntil(() => !UIManager.Instance.IsMenuInTransition() && !Transition.Instance.IsInTransition, 15f);

    /// <summary>Steps until type is on top and still; a colour/heart reward popup on the way is collected, as a player does.</summary>
    static void Reach(MenuType type)
    {
        // At most four rounds: each one stops when type or an unlock popup is on top and still,
        // and an unlock popup is collected before the wait starts again.
        for (int i = 0; i < 4; i++)
        {
            Engine.RunUntil(() => Game.Current != null && !UIManager.Instance.IsMenuInTransition() && !Transition.Instance.IsInTransition
                && (Game.Current.GetMenuType() == type || Game.Current is PopupUnlocked), 15f);
            if (!(Game.Current is PopupUnlocked)) break;
            Tap("CollectButton");
        }
        Game.WaitFor(type);
    }

    /// <summary>Play from the main menu, close the dialog, draw a box, then the round's result as the Ticker raises it.</summary>
    static void PlayRound()
    {
        Tap("PlayButton");
        DrawRound();
    }

    static void DrawRound()
    {
        ToDrawMenu();
        // A closed square path from (300, 700) back to its start; the replay test expects the
        // replayed first point at that same screen position.
        Game.Stroke(new Vector2(300, 700), new Vector2(702, 700), new Vector2(702, 1100), new Vector2(300, 1100), new Vector2(300, 700));   // an odd-width capture
        // The Result BoolEvent is raised directly with true, as for a passed round.
        Assets.Get<BoolEvent>("Result").Raise(true);
    }

    /// <summary>From the level's start: the dialog typed out, a tap, the draw menu up.</summary>
    static void ToDrawMenu()
    {
        Reach(MenuType.MENU_INGAME);
        // Three seconds for the dialog to type out, then a single-point stroke acts as the tap.
        Engine.Run(3f);
        Game.Stroke(new Vector2(540, 900));
        Game.WaitFor(MenuType.MENU_DRAW);
    }

    static ResultMenu ResultAt(int level)
    {
        PlayRound();
        Reach(MenuType.MENU_RESULT);
        // Fails here if the round that was played is not the expected level.
        Assert.Equal(level, Assets.RoundInfo.CurrentLevel);
        return (ResultMenu)Game.Current;
    }

    /// <summary>How often a BasicEvent asset is raised from now on.</summary>
    static Func<int> Count(string eventName)
    {
        // The listener and the returned function both capture n, so each call of the function
        // reads the count so far.
        int n = 0;
        var go = new GameObject("Count" + eventName);
        // AddComponent on an inactive object delays OnEnable until SetActive(true), which comes
        // after Event and Response are set.
        go.SetActive(false);
        var l = go.AddComponent<BasicEventListener>();
        l.Event = Assets.Get<BasicEvent>(eventName);
        l.Response = new UnityEvent();
        l.Response.AddListener(() => n++);
        go.SetActive(true);
        return () => n;
    }

    static void OpenLevelSelect()
    {
        // The pause popup is pushed directly, and its MenuSelectButton leads to the level select.
        UIManager.Instance.PushPopUp(MenuType.POPUP_PAUSE);
        Game.WaitFor(MenuType.POPUP_PAUSE);
        Tap("MenuSelectButton");
        Reach(MenuType.MENU_LEVEL_SELECT);
    }

    /// <summary>
    /// Cell labels show the level plus one, so Cell(0) is the one labelled 1; exactly one cell must
    /// match.
    /// </summary>
    static LevelItem Cell(int level) => UnityEngine.Object.FindObjectsOfType<LevelItem>().Single(c => c.Level.text == (level + 1).ToString());

    static bool Lit(RateStar s) => s.img.color == s.activeColor;

    // ---- the player's paths -----------------------------------------------------------------------------------
    [Fact]
    public void TheResultShowsTheDrawingAPhraseUnlocksTheNextLevelAndNextStartsIt()
    {
        using (var game = new Game().Boot())
        {
            ResultMenu result = ResultAt(0);
            // The result shows the same texture as the share image, and book.img is written to the
            // data directory.
            Assert.Same(Assets.RoundInfo.ShareImage, result.picture.texture);
            Assert.True(File.Exists(Path.Combine(game.DataDir, "book.img")));
            // More than one pixel wide, so the texture holds a real capture, and the phrase is
            // filled in rather than left as its text id.
            Assert.True(result.picture.texture.width > 1);
            Assert.False(string.IsNullOrWhiteSpace(result.ResultPhrase.text) || result.ResultPhrase.text.StartsWith("ENDING_PHRASE"));
            // Finishing level 0 sets LevelsUnlock to 1.
            Assert.Equal(1, Assets.SaveGameData.LevelsUnlock);

            string sample = null;                                                // an item the sample bundle lacks answers empty
            // The callback still has to come within 10 s, even for an item the bundle does not
            // hold.
            AssetBundleMgr.Instance.GetDrawingData("no_such_item", text => sample = text);
            Assert.True(Engine.RunUntil(() => sample != null, 10f), "no answer for a missing sample drawing");
            Assert.Equal("", sample);

            Tap("NextButton");
            Reach(MenuType.MENU_INGAME);
            Assert.Equal(1, Assets.RoundInfo.CurrentLevel);
        }
    }

    [Fact]
    public void ALevelWithACinematicPlaysItThenTheResultAndCountsTheStory()
    {
        using (var game = BootAt(2))                                             // level 3, "apple"
        {
            PlayRound();
            Reach(MenuType.MENU_CINEMATIC);
            var cinematic = Game.Find<CinematicController>();
            // The cinematic camera is on and the main camera object is inactive, since
            // GameObject.Find skips inactive objects.
            Assert.True(cinematic.cinematicCamera.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Main Camera"));
            // The animator plays the state named after the level's item.
            Assert.True(cinematic.animator.GetCurrentAnimatorStateInfo(0).IsName("apple"));

            Reach(MenuType.MENU_RESULT);
            Assert.False(cinematic.cinematicCamera.gameObject.activeSelf);
            // Watching the cinematic through to its end counts one story.
            Assert.Equal(1, Assets.SaveGameData.LocalData.WatchStoryCount);
        }
    }

    [Fact]
    public void LevelSelectShowsLocksAndDrawingsAndADrawnLevelOpensTheReplayElseTheLevelStarts()
    {
        using (var game = BootAt(4))
        {
            // Finishing level 4 opens level 5 (labelled 6) and leaves level 6 locked and not
            // tappable.
            ResultAt(4);
            Tap("HomeButton");
            Reach(MenuType.MENU_MAIN);
            OpenLevelSelect();

            // Twenty cells, one for each configured level.
            Assert.Equal(20, UnityEngine.Object.FindObjectsOfType<LevelItem>().Length);
            Assert.False(Cell(5).LockMask.activeSelf);
            Assert.True(Cell(6).LockMask.activeSelf);
            Assert.False(Cell(6).GetComponent<Button>().interactable);
            // Level 4 has a drawing from this round; level 3 has none.
            Assert.NotNull(Cell(4).imgDraw.texture);
            Assert.Null(Cell(3).imgDraw.texture);

            // A drawn level opens the replay popup instead of starting a round.
            Game.Tap(Cell(4).GetComponent<Button>());
            Reach(MenuType.POPUP_REPLAY);
            Assert.IsType<PopupReplay>(Game.Current);
            Tap("CloseButton");
            Reach(MenuType.MENU_LEVEL_SELECT);

            // An undrawn open level starts at once.
            Game.Tap(Cell(2).GetComponent<Button>());
            Reach(MenuType.MENU_INGAME);
            Assert.Equal(2, Assets.RoundInfo.CurrentLevel);
        }
    }

    [Fact]
    public void TheReplayPopupShowsTheSavedDrawingRedrawsItsStrokesAndRedrawStartsTheLevel()
    {
        using (var game = new Game().Boot())
        {
            // The camera is offset so the check below shows that replayed strokes still land where
            // they were drawn.
            Game.Find<DrawingModule>().cameraOffset = new Vector2(0.5f, 0.25f);
            Texture drawing = ResultAt(0).picture.texture;
            Tap("HomeButton");
            Reach(MenuType.MENU_MAIN);
            OpenLevelSelect();

            Game.Tap(Cell(0).GetComponent<Button>());
            Reach(MenuType.POPUP_REPLAY);
            var replay = (PopupReplay)Game.Current;
            Assert.Equal("1", replay.levelText.text);
            // For the popup, the share image is loaded from the saved drawing.
            Assert.True(Assets.RoundInfo.ShareImage.width > 1);
            Engine.Run(1f);                                                      // one point a frame
            LineRenderer[] drawn = UnityEngine.Object.FindObjectsOfType<LineRenderer>().Where(l => l.gameObject.activeSelf).ToArray();
            Assert.Single(drawn);
            // book.points holds the saved strokes; the point count of the first stroke must equal
            // that of the replayed line.
            PointsInfo saved = JsonUtility.FromJson<PointsInfo>(File.ReadAllText(Path.Combine(game.DataDir, "book.points")));
            Assert.Equal(saved.data[0].points.Count, drawn[0].positionCount);
            var replayed = new Vector3[drawn[0].positionCount];
            drawn[0].GetPositions(replayed);
            // The first replayed point is taken back to screen space through the main camera and
            // rounded.
            Vector3 start = Camera.main.WorldToScreenPoint(replayed[0]);
            Assert.Equal((300f, 700f), ((float)Math.Round(start.x), (float)Math.Round(start.y)));   // where the stroke began, offset or not

            // Redraw costs one heart and starts level 0 again.
            int hearts = Assets.SaveGameData.Hearts;
            Tap("RedrawButton");
            Reach(MenuType.MENU_INGAME);
            Assert.Equal(0, Assets.RoundInfo.CurrentLevel);
            Assert.Equal(hearts - 1, Assets.SaveGameData.Hearts);
            ToDrawMenu();
            Assert.Equal(0, LineRenderersPool.Instance.CountActive);                // the replayed strokes are gone

            // the next launch reads the drawing back from book.img at its saved size, in the cell and in the popup
            File.Copy(Path.Combine(game.DataDir, "book.img"), Path.Combine(game.DataDir, "clock.img"));   // a drawing without its points
            // The reboot makes the cell and the popup read their drawings from disk instead of
            // from this session's capture.
            game.Boot();
            OpenLevelSelect();
            // The cell texture has the size of the first capture.
            Assert.Equal((drawing.width, drawing.height), (Cell(0).imgDraw.texture.width, Cell(0).imgDraw.texture.height));
            Game.Tap(Cell(0).GetComponent<Button>());
            Reach(MenuType.POPUP_REPLAY);
            Assert.Equal((drawing.width, drawing.height), (Assets.RoundInfo.ShareImage.width, Assets.RoundInfo.ShareImage.height));

            Tap("CloseButton");
            Reach(MenuType.MENU_LEVEL_SELECT);
            // Cell 1 opens the replay because an image file exists for it.
            Game.Tap(Cell(1).GetComponent<Button>());
            Reach(MenuType.POPUP_REPLAY);
            Engine.Run(1f);
            Assert.Equal(0, LineRenderersPool.Instance.CountActive);            // not the book's strokes
        }
    }

    [Fact]
    public void ShareOnTheResultOpensTheShareCardWritesTheImageAndRaisesShare()
    {
        using (var game = new Game().Boot())
        {
            ResultAt(0);
            // Counting starts after the result is up, so only raises from the taps below are
            // counted.
            Func<int> shared = Count("Share");
            Tap("ShareButton");
            Game.WaitFor(MenuType.POPUP_SHARE);
            var card = (PopupShare)Game.Current;
            // The item name with its prefix, compared without regard to case.
            Assert.Equal("a Book", card.ItemName.text, ignoreCase: true);
            Assert.Same(Assets.RoundInfo.ShareImage, card.picture.texture);

            // The card closes back to the result without a tap; by then the image file exists and
            // Share has been raised once.
            Reach(MenuType.MENU_RESULT);
            Assert.True(File.Exists(Path.Combine(game.DataDir, "shareImage.png")));
            Assert.Equal(1, shared());
            Tap("ShareButton");                                                    // once the card has shown, Share shares at once
            Assert.Equal(2, shared());
            Assert.IsType<ResultMenu>(Game.Current);
        }
    }

    [Fact]
    public void TheRatePopupAtLevelNineLightsTheStarsAndFiveStarsOpenTheStore()
    {
        // Level index 8, the ninth level, where the rate popup follows the round.
        using (var game = BootAt(8))
        {
            PlayRound();
            Reach(MenuType.POPUP_RATE);
            RateStar[] stars = UnityEngine.Object.FindObjectsOfType<RateStar>().OrderBy(s => s.pos).ToArray();
            // Tapping the third star lights it and the two before it.
            Game.Tap(stars[2].GetComponent<Button>());
            Assert.Equal(new[] { true, true, true, false, false }, stars.Select(Lit));
            // Five stars light every star, open the store page for this app and show the thanks.
            Game.Tap(stars[4].GetComponent<Button>());
            Assert.All(stars, s => Assert.True(Lit(s)));
            Assert.Equal(new[] { "market://details?id=" + Application.identifier }, Application.openedURLs);
            Assert.True(Part("Thankyou").activeSelf);
        }
    }

    // ---- the rules these rest on ------------------------------------------------------------------------------
    [Fact]
    public void NextAtTheLastLevelSaysComingSoonAndWithoutHeartsOpensTheHeartsPopup()
    {
        using (var game = BootAt(19))
        {
            // Index 19 is the last of the twenty configured levels.
            ResultAt(19);
            Engine.Run(91f);                                                     // the ad is loaded after the frequency gap
            // The time of the last interstitial is a private field, so reflection backdates it to
            // ten minutes ago.
            typeof(ISMediation).GetField("InterSeenTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(ISMediation.Instance, DateTime.Now.AddMinutes(-10));     // and that gap is on the wall clock
            Tap("NextButton");
            Engine.Run(1f);
            // A notice shows instead of a new round, and the level stays at 19.
            Assert.Equal(Localization.GetTextWithID("UI_LEVEL_COMING_SOON"), Game.Find<Notification>().notificationText.text);
            Assert.IsType<ResultMenu>(Game.Current);
            Assert.Equal(19, Assets.RoundInfo.CurrentLevel);
            Assert.Single(IronSource.Agent.ShownInterstitials);                 // LevelsUnlock 20 is past AdsLevel 10

            // With all hearts spent, Next and Replay each open the hearts popup instead of a
            // round.
            Assets.SaveGameData.AddHearts(-Assets.SaveGameData.Hearts);
            Tap("NextButton");                                                   // the button is free again after the notice
            Reach(MenuType.POPUP_HEARTS);
            Tap("CloseButton");
            Reach(MenuType.MENU_RESULT);
            Tap("ReplayButton");
            Reach(MenuType.POPUP_HEARTS);
        }
    }

    [Fact]
    public void NextIntoANewEpisodeDownloadsItAndPlaysTheEntranceBeforeTheLevel()
    {
        using (var game = BootAt(19, g =>
        {
            // The config is changed before Boot: a twenty-first level and an episode2 bundle that
            // copies the first bundle's info.
            JsonNode config = JsonNode.Parse(g.Server.ConfigJson);
            config["LevelsInfo"].AsArray().Add(JsonNode.Parse("{\"ItemName\":\"clock\",\"Prefab\":\"level02\",\"Cinematic\":\"\",\"Prefix\":\"a\"}"));
            JsonNode bundles = config["bundleConfig"];
            bundles["assetsNames"].AsArray().Add("episode2");
            bundles["bundleInfos"].AsArray().Add(bundles["bundleInfos"][0].DeepClone());
            g.Server.ConfigJson = config.ToJsonString();
        }))
        {
            ResultAt(19);
            Tap("NextButton");
            Reach(MenuType.MENU_INGAME);
            Assert.Equal(20, Assets.RoundInfo.CurrentLevel);
            // Entering the new episode fires the entrance trigger and loads the episode2 scene
            // before the level starts.
            Assert.Contains("entrance", Game.Find<CinematicController>().animator.firedTriggers);
            Assert.True(SceneLoaded("episode2"));
        }
    }

    static bool SceneLoaded(string name) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded;

    [Fact]
    public void TheRatePopupShowsOnceAndTheSaveOfferReplacesShareOnOddLevelsFromFive()
    {
        using (var game = BootAt(8))
        {
            PlayRound();
            Reach(MenuType.POPUP_RATE);
            // Closing the rate popup goes back to the result.
            Tap("CloseButton");
            Reach(MenuType.MENU_RESULT);
            Assert.True(Part("ShareButton").activeSelf);                         // level 9: even index, share
            Assert.False(Part("SaveOffer").activeSelf);

            // A replay of the same level; the result comes back without the rate popup.
            Tap("ReplayButton");
            DrawRound();
            Reach(MenuType.MENU_RESULT);
            Engine.Run(1f);
            Assert.IsType<ResultMenu>(Game.Current);                             // no second rate popup

            // Next leads to index 9, which is odd and at least five, so the save offer shows and
            // share is hidden.
            Tap("NextButton");
            DrawRound();                                                         // level 10 plays its cinematic
            Reach(MenuType.MENU_RESULT);
            Assert.Equal(9, Assets.RoundInfo.CurrentLevel);
            Assert.False(Part("ShareButton").activeSelf);
            Assert.True(Part("SaveOffer").activeSelf);
        }
    }

    [Fact]
    public void SkippingAfterTheDelayEndsTheCinematicToTheResultWithoutCountingTheStory()
    {
        using (var game = BootAt(2))
        {
            PlayRound();
            Reach(MenuType.MENU_CINEMATIC);
            // The skip button starts hidden and has to appear within 4 s.
            GameObject skip = Part("SkipButton");
            Assert.False(skip.activeSelf);
            Assert.True(Engine.RunUntil(() => skip.activeSelf, 4f));
            Game.Tap(skip.GetComponent<Button>());
            Reach(MenuType.MENU_RESULT);
            // Skipping counts no story and switches the cinematic camera off.
            Assert.Equal(0, Assets.SaveGameData.LocalData.WatchStoryCount);
            Assert.False(Game.Find<CinematicController>().cinematicCamera.gameObject.activeSelf);
            // After four more seconds the result is still on top; nothing from the cinematic comes
            // back.
            Engine.Run(4f);
            Assert.IsType<ResultMenu>(Game.Current);
        }
    }

    [Fact]
    public void APartialLastEpisodeGetsItsPageAndOnlyItsLevels()
    {
        using (var game = new Game())
        {
            JsonNode config = JsonNode.Parse(game.Server.ConfigJson);
            JsonArray levels = config["LevelsInfo"].AsArray();
            // Twenty-five copies of the first twenty levels make 45 levels in all.
            for (int i = 20; i < 45; i++) levels.Add(levels[i % 20].DeepClone());
            game.Server.ConfigJson = config.ToJsonString();
            game.Boot();
            OpenLevelSelect();
            // The 45 levels fill three episode pages, the last one partial, with one dot per page.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<Episode>().Length);
            Assert.Equal(45, UnityEngine.Object.FindObjectsOfType<LevelItem>().Length);
            Assert.Equal(3, Game.Named(Game.Current.transform, "Dots").childCount);
        }
    }

    [Fact]
    public void LevelCellsFollowLevelsUnlockOnReopeningAndAnUndrawnLevelWithoutHeartsOpensTheHeartsPopup()
    {
        using (var game = BootAt(4))
        {
            // Before playing, level 4 is open and level 5 locked.
            OpenLevelSelect();
            Assert.True(Cell(5).LockMask.activeSelf);
            Assert.False(Cell(4).LockMask.activeSelf);
            // Playing and finishing level 4 from its cell opens level 5 once the list is built
            // again.
            Game.Tap(Cell(4).GetComponent<Button>());
            DrawRound();
            Reach(MenuType.MENU_RESULT);
            Tap("HomeButton");
            Reach(MenuType.MENU_MAIN);
            OpenLevelSelect();
            Assert.False(Cell(5).LockMask.activeSelf);
            Assert.True(Cell(5).GetComponent<Button>().interactable);
            Assert.True(Cell(6).LockMask.activeSelf);
            Assert.NotNull(Cell(4).imgDraw.texture);

            // With no hearts, an undrawn level opens the hearts popup.
            Assets.SaveGameData.AddHearts(-Assets.SaveGameData.Hearts);
            Game.Tap(Cell(5).GetComponent<Button>());
            Reach(MenuType.POPUP_HEARTS);
            Tap("CloseButton");
            Reach(MenuType.MENU_LEVEL_SELECT);
            Game.Tap(Cell(4).GetComponent<Button>());                            // a drawn level costs no heart
            Reach(MenuType.POPUP_REPLAY);
            Assert.IsType<PopupReplay>(Game.Current);
        }
    }

    [Fact]
    public void RateStarsThankAtOnceForOneStarOnTheSecondTapForMiddleStarsAndAfreshOnReopening()
    {
        using (var game = new Game().Boot())
        {
            // Raising the Rate event opens the popup without finishing a level.
            Assets.Get<BasicEvent>("Rate").Raise();
            Reach(MenuType.POPUP_RATE);
            RateStar[] stars = UnityEngine.Object.FindObjectsOfType<RateStar>().OrderBy(s => s.pos).ToArray();
            GameObject thanks = Part("Thankyou");
            // A middle star on the first tap only lights the stars, with no thanks yet.
            Game.Tap(stars[1].GetComponent<Button>());
            Assert.False(thanks.activeSelf);
            // The next tap thanks and lights up to the fourth star; below five stars no store page
            // opens.
            Game.Tap(stars[3].GetComponent<Button>());
            Assert.True(thanks.activeSelf);
            Assert.Equal(new[] { true, true, true, true, false }, stars.Select(Lit));
            Assert.Empty(Application.openedURLs);

            Tap("CloseButton");
            Reach(MenuType.MENU_MAIN);
            Assets.Get<BasicEvent>("Rate").Raise();
            Reach(MenuType.POPUP_RATE);
            // On reopening the thanks is hidden and all five stars are lit again.
            Assert.False(thanks.activeSelf);
            Assert.All(stars, s => Assert.True(Lit(s)));
            Game.Tap(stars[2].GetComponent<Button>());
            Assert.False(thanks.activeSelf);
            // After the middle-star tap, one star thanks and leaves only the first star lit.
            Game.Tap(stars[0].GetComponent<Button>());
            Assert.True(thanks.activeSelf);
            Assert.Equal(new[] { true, false, false, false, false }, stars.Select(Lit));
        }
    }

    [Fact]
    public void AShareImageThatCannotBeWrittenRaisesStorageExceptionInsteadOfShare()
    {
        using (var game = new Game().Boot())
        {
            ResultAt(0);
            // A directory at the image's path makes the file write fail.
            Directory.CreateDirectory(Path.Combine(game.DataDir, "shareImage.png"));
            Func<int> shared = Count("Share"), failed = Count("StorageException");
            Tap("ShareButton");
            Reach(MenuType.MENU_RESULT);
            Assert.Equal(0, shared());
            // The failure raises StorageException once and does not raise Share.
            Assert.Equal(1, failed());
        }
    }
}
