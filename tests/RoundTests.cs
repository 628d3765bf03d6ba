// Playing a round: Play, the character's dialog and tutorial, drawing and recognition, erase and colour, the
// end of a round; then the rules they rest on: the captured square, DrawingModule's bounds after an erase, the last
// catalog class, the prediction dialog's texts and the Ticker.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyreVex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Plays rounds of the drawing game on a booted Game and checks what the player sees, what is
/// raised and what is saved. The helpers build the input and the observers: Sample turns an item's
/// stored drawing into screen strokes through the game camera, and Draw feeds those strokes one by
/// one. On and Count attach the test's own listeners to event assets by name, so a test can see
/// each capture, guess or result as it is raised. StartRound and ToDrawMenu walk the menus up to
/// the draw menu, which most tests need before drawing. Each test boots its own Game inside a using
/// block.
/// </summary>
public class RoundTests
{
    // ---- helpers ----------------------------------------------------------------------------------------------------

    /// <summary>The button of that object name under the menu on top.</summary>
    static Button Btn(string name) => Game.Named(Game.Current.transform, name).GetComponent<Button>();

    /// <summary>A finger down and up at one point.</summary>
    static void Touch() => Game.Stroke(new Vector2(540, 300));

    /// <summary>The sample drawing of an item from the server's bundle data, as screen points through the game camera.</summary>
    static List<Vector2[]> Sample(string item)
    {
        // Item names map to file names with spaces turned into underscores, so "light bulb" is
        // read from "light_bulb".
        string path = Path.Combine(AppContext.BaseDirectory, "Server", "data", "bundles", "drawings1", item.Replace(" ", "_"));
        PointsInfo info = JsonUtility.FromJson<PointsInfo>(File.ReadAllText(path));
        // Each stored point is shifted by the module's cameraOffset before it is projected, so the
        // sample lands where DrawingModule draws in world space rather than off by that offset.
        Vector2 offset = Game.Find<DrawingModule>().cameraOffset;
        // The result holds one array per stored stroke, in stored order, so Sample(item).Count is
        // the number of strokes the tests expect on the board; the cast to Vector2 drops the
        // depth.
        return info.data.Select(s => s.points.Select(p => (Vector2)Camera.main.WorldToScreenPoint(p + offset)).ToArray()).ToList();
    }

    /// <summary>
    /// Each stroke is a separate finger down, move and up, so the game captures and guesses once
    /// per stroke, as the PredictTexture test counts.
    /// </summary>
    static void Draw(string item) { foreach (Vector2[] stroke in Sample(item)) Game.Stroke(stroke); }

    /// <summary>A listener of the test's own on the game's event asset of that name (TL: the game's listener class).</summary>
    static void On<TL, T>(string eventName, UnityAction<T> act) where TL : MonoBehaviour
    {
        var go = new GameObject("test listener");
        // Keeping the object inactive delays any OnEnable of the listener until both Event and
        // Response are set at the end; activating it earlier would run that code with them unset.
        go.SetActive(false);
        TL l = go.AddComponent<TL>();
        // The fields are found by name through reflection because TL is only known as a
        // MonoBehaviour; a listener class without a field named Event or Response gives a null
        // FieldInfo and fails at SetValue.
        var ev = typeof(TL).GetField("Event");
        var resp = typeof(TL).GetField("Response");
        // Assets.Get is closed over the Event field's declared type, so a TextureEventListener
        // receives the texture event asset of that name.
        ev.SetValue(l, typeof(Assets).GetMethod("Get").MakeGenericMethod(ev.FieldType).Invoke(null, new object[] { eventName }));
        // Response is created as the field's concrete type and cast to UnityEvent<T> so that act
        // can be added to it.
        var r = (UnityEvent<T>)Activator.CreateInstance(resp.FieldType);
        r.AddListener(act);
        resp.SetValue(l, r);
        go.SetActive(true);
    }

    static int[] Count(string eventName)
    {
        // A one-element array lets the lambda raise a count that the caller reads later; the
        // returned array stays live, so correct[0] counts every raise after this call.
        var n = new int[1];
        var go = new GameObject("test listener");
        go.SetActive(false);
        // This uses the same inactive-then-active order as On, here for the parameterless
        // BasicEvent.
        var l = go.AddComponent<BasicEventListener>();
        l.Event = Assets.Get<BasicEvent>(eventName);
        l.Response = new UnityEvent();
        l.Response.AddListener(() => n[0]++);
        go.SetActive(true);
        return n;
    }

    /// <summary>From the main menu: Play, the dialog typed out, a tap, the draw menu up.</summary>
    static void StartRound()
    {
        Game.WaitFor(MenuType.MENU_MAIN);
        // Play needs a heart: with none it opens POPUP_HEARTS instead, and the following waits
        // fail.
        Game.Tap(Btn("PlayButton"));
        ToDrawMenu();
    }

    /// <summary>From the level's start: the dialog typed out, a tap, the draw menu up.</summary>
    static void ToDrawMenu()
    {
        Game.WaitFor(MenuType.MENU_INGAME);
        Dialog dialog = Game.Find<Dialog>();
        // the tap hint of an earlier level stays up until this level's text starts typing
        Assert.True(Engine.RunUntil(() => !dialog.waitingIcon.activeSelf, 20f) && Engine.RunUntil(() => dialog.waitingIcon.activeSelf, 20f),
            "the dialog did not finish typing");
        // The tap comes only once the waiting icon shows, so it closes the fully typed dialog
        // rather than landing on the typing.
        Touch();
        Game.WaitFor(MenuType.MENU_DRAW);
    }

    /// <summary>
    /// This reads the live text, so a value kept in a local before a delay can be compared with the
    /// text afterwards.
    /// </summary>
    static string Prediction => Game.Find<PredictionDialog>().predictionText.text;
    static string Text(string id) => Localization.GetTextWithID(id);

    // ---- the player's paths -----------------------------------------------------------------------------------------

    [Fact]
    public void PlaySpendsAHeartAndStartsTheLevelOrAsksForHearts()
    {
        using (var game = new Game().Boot())
        {
            Game.WaitFor(MenuType.MENU_MAIN);
            SaveGameData data = Assets.SaveGameData;
            int hearts = data.Hearts;
            // Adding minus the current count empties the hearts; for example, 5 hearts plus -5
            // leaves 0.
            data.AddHearts(-hearts);
            Game.Tap(Btn("PlayButton"));
            Game.WaitFor(MenuType.POPUP_HEARTS);
            // Closing the hearts popup returns to the main menu; the tracking event must not be
            // sent when Play was refused.
            UIManager.Instance.PopPopup(false);
            Game.WaitFor(MenuType.MENU_MAIN);
            Assert.DoesNotContain("press_play_button", game.Server.EventNames);

            // With the count restored, Play spends exactly one heart, e.g. 5 becomes 4.
            data.AddHearts(hearts);
            Game.Tap(Btn("PlayButton"));
            Game.WaitFor(MenuType.MENU_INGAME);
            Assert.Equal(hearts - 1, data.Hearts);
            // Server events arrive asynchronously, so this waits for them; then press_play_button
            // must come before level_attempts_1.
            Assert.True(Engine.RunUntil(() => game.Server.EventNames.Contains("level_attempts_1"), 10f));
            List<string> names = game.Server.EventNames;
            Assert.True(names.IndexOf("press_play_button") >= 0 && names.IndexOf("press_play_button") < names.IndexOf("level_attempts_1"));
        }
    }

    [Fact]
    public void TheDialogTypesOutATapOpensTheDrawMenuAndLevelOnesTutorialIsSaved()
    {
        using (var game = new Game().Boot())
        {
            Game.WaitFor(MenuType.MENU_MAIN);
            Game.Tap(Btn("PlayButton"));
            Game.WaitFor(MenuType.MENU_INGAME);
            Dialog dialog = Game.Find<Dialog>();
            string full = "I want to read tonight.\nCan you draw a <color=#FF7A7A>book</color>?";
            Assert.True(Engine.RunUntil(() => dialog.Content.text.Length > 0, 5f));
            // The arguments are swapped on purpose, so the text typed so far must be a beginning
            // of full, and the next assert shows it is not yet all of it.
            Assert.StartsWith(dialog.Content.text, full);
            Assert.NotEqual(full, dialog.Content.text);
            Assert.True(Engine.RunUntil(() => dialog.waitingIcon.activeSelf, 20f));
            Assert.Equal(full, dialog.Content.text);
            Assert.NotNull(Game.Find<TutorialTouch>());      // the tap hint while the dialog waits

            Touch();
            Game.WaitFor(MenuType.MENU_DRAW);
            Assert.False(dialog.ContentDialog.activeSelf);
            Assert.Null(Game.Find<TutorialTouch>());
            Assert.Equal("Draw <color=#FF7A7A>a book</color>", Game.Current.GetComponent<MenuDraw>().InfoContent.text);
            // The first tap through the dialog stores the tutorial flag.
            Assert.True(OfflineData.GetBool("BASIC_TUTORIAL", false));
        }
    }

    [Fact]
    public void StrokesAreLinesAndTheLevelsItemIsRecognisedWhereAnotherIsNot()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            // The counter starts after StartRound, so it sees only the guesses of this round.
            int[] correct = Count("PredictCorrect");
            string prompt = Prediction;
            Assert.Equal("Draw <color=#FF7A7A>a book</color>", prompt);

            Draw("clock");
            Assert.Equal(Sample("clock").Count, LineRenderersPool.Instance.CountActive);
            Assert.Equal(0, correct[0]);
            // A wrong guess fills the guessed name into one of the eighteen texts AI_TEXT_01 to
            // AI_TEXT_18; "00" pads the number, so 3 gives AI_TEXT_03.
            Assert.Contains(Prediction, Enumerable.Range(1, 18).Select(i => string.Format(Text($"AI_TEXT_{i:00}"), "clock")));
            // 5.2 seconds passes the five-second fall-back, after which the prompt shows again.
            Engine.Run(5.2f);
            Assert.Equal(prompt, Prediction);

            // The active count is read once, before the loop starts, so there is one Erase tap per
            // stroke on the board.
            for (int i = LineRenderersPool.Instance.CountActive; i > 0; i--) Game.Tap(Btn("EraseButton"));
            Draw("book");
            Assert.True(correct[0] > 0);
            // A right guess shows one of the two BINGO texts with the item's name.
            Assert.Contains(Prediction, new[] { 1, 2 }.Select(i => string.Format(Text($"AI_TEXT_BINGO_{i:00}"), "book")));
        }
    }

    [Fact]
    public void EraseTakesTheLastStrokeAndAPickedColourDrawsTheNext()
    {
        using (var game = new Game().Boot())
        {
            ShopData shop = Assets.ShopData;
            // Limiting the picker to colour items 0 and 2 makes the second button, Color1, pick
            // item 2, as the ColorIndex assert confirms.
            shop.pickerItems = new List<int> { 0, 2 };
            StartRound();
            Game.Stroke(new Vector2(200, 800), new Vector2(300, 800));
            Game.Stroke(new Vector2(200, 900), new Vector2(300, 1000));
            Game.Tap(Btn("EraseButton"));
            // After erasing, the first pooled renderer still holds the first stroke.
            LineRenderer first = LineRenderersPool.Instance.Pools[0];
            Assert.Equal(1, LineRenderersPool.Instance.CountActive);
            // A depth of 10 gives the world point; its y matches the first stroke's end at screen
            // y 800, not the erased stroke's 1000, to 3 decimals.
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(300, 800, 10)).y, first.GetPosition(1).y, 3);

            Game.Tap(Btn("ColorPicker"));
            Game.Tap(Btn("Color1"));
            Assert.Equal(2, Assets.SaveGameData.ColorIndex);
            Game.Stroke(new Vector2(600, 900), new Vector2(700, 1000));
            LineRenderer next = LineRenderersPool.Instance.Pools[1];
            Assert.Equal(2, LineRenderersPool.Instance.CountActive);
            // A picked colour applies only to strokes drawn afterwards; the first stroke keeps
            // colour item 0.
            Assert.Equal(shop.colorItems[2].color, next.startColor);
            Assert.Equal(shop.colorItems[0].color, first.startColor);
        }
    }

    [Fact]
    public void AfterTheGuessTheTickerWaitsForTheFingerThenSavesTheDrawingAndShowsTheResult()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            Draw("book");
            Assert.True(Game.Find<Ticker>() != null);
            string img = Path.Combine(game.DataDir, "book.img"), points = Path.Combine(game.DataDir, "book.points");

            // A stationary touch held down stands for a finger resting on the screen.
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = new Vector2(540, 300), phase = TouchPhase.Stationary });
            // Twice the extra time plus 2 seconds (for example 12 seconds if ExtraSeconds were 5)
            // runs out while the finger is down, yet nothing is saved and the menu stays.
            Engine.Run(2 * GameSettings.ExtraSeconds + 2);
            Assert.False(File.Exists(img));
            Assert.Equal(MenuType.MENU_DRAW, Game.Current.GetMenuType());

            // With no touches the finger is lifted, and the countdown may then finish.
            Input.SetTouches();
            Assert.True(Engine.RunUntil(() => File.Exists(img), GameSettings.ExtraSeconds + 2));
            Assert.True(Game.Find<InGameCanvasHandler>().IGAnimator.GetCurrentAnimatorStateInfo(0).IsName("Correct"));
            // The saved points file holds the book sample's two strokes.
            Assert.Equal(2, JsonUtility.FromJson<PointsInfo>(File.ReadAllText(points)).data.Count);
            Game.WaitFor(MenuType.MENU_RESULT);
            Assert.Null(Game.Find<Ticker>());
        }
    }

    // ---- the rules they rest on -------------------------------------------------------------------------------------

    [Fact]
    public void TheNextRoundAfterTheResultStartsOnACleanBoardAndCapturesAndSavesOnlyItsOwnStrokes()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            Draw("book");
            Game.WaitFor(MenuType.MENU_RESULT, 30f);
            Engine.Run(5f);                                        // the result draws another player's book
            // The result menu's replayed drawing leaves strokes on the board, which the Next path
            // must clear.
            Assert.NotEqual(0, LineRenderersPool.Instance.CountActive);
            Game.Tap(Btn("NextButton"));
            ToDrawMenu();
            Assert.Equal(0, LineRenderersPool.Instance.CountActive);

            var captured = new List<int>();                         // strokes on the board at each capture
            // The listener is added after the new round starts, so it records only this round's
            // captures, noting the number of strokes on the board at each one.
            On<TextureEventListener, Texture2D>("PredictTexture", t => captured.Add(LineRenderersPool.Instance.CountActive));
            Draw("clock");
            // A clock of n strokes must give captures seeing 1, 2, … n strokes, so the new round
            // captures once per stroke and none of the result's strokes stay.
            Assert.Equal(Enumerable.Range(1, Sample("clock").Count), captured);
            string points = Path.Combine(game.DataDir, "clock.points");
            Assert.True(Engine.RunUntil(() => File.Exists(points), 30f));
            // The saved file has exactly the clock's stroke count, with nothing from the drawing
            // shown on the result.
            Assert.Equal(Sample("clock").Count, JsonUtility.FromJson<PointsInfo>(File.ReadAllText(points)).data.Count);
        }
    }

    [Fact]
    public void TheCapturedSquareIs64PixelsWithInkOnTheStrokesAndWhiteElsewhere()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            var textures = new List<Texture2D>();
            On<TextureEventListener, Texture2D>("PredictTexture", textures.Add);
            Draw("book");      // a frame and a line down its middle
            Assert.Equal(Sample("book").Count, textures.Count);
            Texture2D t = textures[textures.Count - 1];
            Assert.Equal((64, 64), (t.width, t.height));
            // The book's frame reaches both x 1 and x 62, so the capture is fitted to the
            // drawing's bounds, and the blank pixels inside and above or below it must stay white.
            Assert.NotEqual(Color.white, t.GetPixel(32, 32));   // middle line
            Assert.NotEqual(Color.white, t.GetPixel(1, 32));    // left edge
            Assert.NotEqual(Color.white, t.GetPixel(62, 32));   // right edge
            Assert.Equal(Color.white, t.GetPixel(16, 32));      // inside the frame
            Assert.Equal(Color.white, t.GetPixel(48, 32));
            Assert.Equal(Color.white, t.GetPixel(32, 1));       // above and below it
            Assert.Equal(Color.white, t.GetPixel(32, 62));
        }
    }

    [Fact]
    public void AnErasedStrokeLeavesTheCaptureBoundsAndErasingNothingIsHarmless()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            var rects = new List<Rect>();
            // CaptureImage is raised with the drawing's bounds after each stroke.
            On<RectEventListener, Rect>("CaptureImage", rects.Add);
            // Erasing an empty board must not throw and must leave the next stroke working.
            Game.Tap(Btn("EraseButton"));                        // nothing drawn yet
            Game.Stroke(new Vector2(300, 800), new Vector2(600, 800), new Vector2(600, 1100));
            Rect alone = rects.Last();
            Game.Stroke(new Vector2(900, 1700), new Vector2(1000, 1800));   // far off
            // The far stroke reaches x 1000 where the first ended at 600, so the bounds must grow
            // by more than 300.
            Assert.True(rects.Last().width > alone.width + 300);
            Game.Tap(Btn("EraseButton"));
            Game.Stroke(new Vector2(400, 900), new Vector2(500, 1000));     // inside the first
            // Once the far stroke is erased, a stroke inside the first brings the bounds back to
            // the first stroke's alone, so erased strokes leave no trace in the bounds.
            Assert.Equal(alone, rects.Last());
            Assert.Equal(2, LineRenderersPool.Instance.CountActive);
            // The later stroke sorts above the earlier one.
            Assert.True(LineRenderersPool.Instance.Pools[1].sortingOrder > LineRenderersPool.Instance.Pools[0].sortingOrder);
        }
    }

    [Fact]
    public void EachStylusStrokeGetsAWidthCurveOfItsOwnPoints()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            StylusStroke(new Vector2(300, 800), new Vector2(400, 850), new Vector2(500, 900));
            StylusStroke(new Vector2(300, 1100), new Vector2(400, 1150), new Vector2(500, 1200), new Vector2(600, 1250));
            Assert.Equal(3, LineRenderersPool.Instance.Pools[0].widthCurve.length);
            Assert.Equal(4, LineRenderersPool.Instance.Pools[1].widthCurve.length);   // a key a point, none of the first stroke's
        }
    }

    static void StylusStroke(params Vector2[] points)
    {
        // The loop runs once more than there are points: the last pass repeats the final point as
        // Ended, so 3 points give Began, Moved, Moved and then Ended at the third.
        for (int i = 0; i <= points.Length; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : i == points.Length ? TouchPhase.Ended : TouchPhase.Moved;
            // Stylus type with half of the maximum pressure is what gives these strokes a width
            // curve.
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = points[Math.Min(i, points.Length - 1)], phase = phase,
                type = TouchType.Stylus, pressure = 0.5f, maximumPossiblePressure = 1f });
            Engine.Step();
        }
        // Clearing the touches and stepping ends the input, so the next stroke starts from no
        // touch.
        Input.SetTouches();
        Engine.Step();
    }

    [Fact]
    public void ATagClosingTheDialogsTextIsTypedWholeAndTheTapStillClosesIt()
    {
        using (var game = new Game().Boot())
        {
            Dialog dialog = Game.Find<Dialog>();
            int closed = 0;
            // The text ends right at a closing tag, and the callback counts how often the dialog
            // is closed.
            dialog.SetContent("Draw it <b>now</b>", () => closed++);
            dialog.Show(Vector3.zero);
            // The first wait sees typing start as the icon hides, and the second sees it finish as
            // the icon shows again.
            Assert.True(Engine.RunUntil(() => !dialog.waitingIcon.activeSelf, 5f) && Engine.RunUntil(() => dialog.waitingIcon.activeSelf, 20f),
                "the text stopped typing at the closing tag");
            Assert.Equal("Draw it <b>now</b>", dialog.Content.text);
            Touch();
            // One tap calls the close callback exactly once.
            Assert.Equal(1, closed);
        }
    }

    [Fact]
    public void TheLastCatalogItemIsRecognisedOnItsLevel()
    {
        using (var game = new Game().Boot())
        {
            Assert.Equal("feather", Assets.RoundInfo.GetCatalogs().Last());
            // Levels are indexed from zero, so Count - 1 is the last level, whose item is the last
            // catalog class.
            Assets.RoundInfo.SetLevel(GameSettings.Levels.Count - 1);
            StartRound();
            int[] correct = Count("PredictCorrect");
            Draw("feather");
            // On failure the message carries the guess that was shown.
            Assert.True(correct[0] > 0, "feather guessed as: " + Prediction);
        }
    }

    [Fact]
    public void ThePredictionDialogNamesTheGuessAndOnlyAWrongOneFallsBackAfterFiveSeconds()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            StringEvent predict = Assets.Get<StringEvent>("Predict");
            string prompt = Prediction;
            var guesses = new HashSet<string>();
            // Texts are picked at random, so this raises up to 2000 times until all eighteen have
            // been seen.
            for (int i = 0; i < 2000 && guesses.Count < 18; i++) { predict.Raise("light bulb"); guesses.Add(Prediction); }   // picked at random
            Assert.Equal(Enumerable.Range(1, 18).Select(i => string.Format(Text($"AI_TEXT_{i:00}"), "light bulb")).ToHashSet(), guesses);

            Engine.Run(3f);
            // Three seconds into a wrong guess, another wrong guess resets the timer: four more
            // seconds still show a guess, and 1.2 more (5.2 after the second guess) bring the
            // prompt back.
            predict.Raise("clock");              // a new guess starts the five seconds again
            Engine.Run(4f);
            Assert.NotEqual(prompt, Prediction);
            Engine.Run(1.2f);
            Assert.Equal(prompt, Prediction);

            predict.Raise("clock");
            // An upper-case BOOK still matches the level's book, and a matching guess never falls
            // back to the prompt, even after 6 seconds.
            predict.Raise("BOOK");               // the level's item, any case: no fall-back
            string[] bingo = { string.Format(Text("AI_TEXT_BINGO_01"), "book"), string.Format(Text("AI_TEXT_BINGO_02"), "book") };
            Assert.Contains(Prediction, bingo);
            Engine.Run(6f);
            Assert.Contains(Prediction, bingo);
        }
    }

    [Fact]
    public void TheTickerCountsDownASecondAStepAndATouchStartsItAgain()
    {
        using (var game = new Game().Boot())
        {
            StartRound();
            var results = new List<bool>();
            On<BoolEventListener, bool>("Result", results.Add);
            var shown = new List<string>();
            // Raising PredictCorrect directly starts the Ticker without any drawing.
            Assets.Get<BasicEvent>("PredictCorrect").Raise();
            var timer = Game.Find<Ticker>().GetComponent<TMPro.TextMeshProUGUI>();
            int n = GameSettings.ExtraSeconds;
            // This steps at 1/30 of a second and records each change of text until half a second
            // before the end, so n = 3 should show "3", "2", "1".
            for (float t = 0; t < n - 0.5f; t += 1f / 30) { if (shown.LastOrDefault() != timer.text) shown.Add(timer.text); Engine.Step(); }
            Assert.Equal(Enumerable.Range(0, n).Select(i => (n - i).ToString()), shown);
            Touch();                             // back to full: n more steps after the running one
            // Just short of n seconds after the touch no result has come yet; 1.4 more seconds
            // give exactly one true result.
            Engine.Run(n - 0.2f);
            Assert.Empty(results);
            Engine.Run(1.4f);
            Assert.Equal(new[] { true }, results);
        }
    }
}
