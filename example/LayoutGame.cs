// The host's part standing in for the engine's `game` scene: camera, drawing, recognition, round flow, in-game UI.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Layout
{
    /// <summary>Seconds of the in-game overlay clips ("Correct", "Show") and of the cinematics.</summary>
    public const float OverlayClip = 1.5f, CinematicClip = 3f, EntranceClip = 2f;

    /// <summary>
    /// Components here reach one another through named event assets, so both ends of each link must
    /// be wired with the same event name.
    /// </summary>
    static void BuildGame()
    {
        SaveGameData data = Assets.SaveGameData; RoundInfo round = Assets.RoundInfo; ShopData shop = Assets.ShopData;

        // --- cameras ---
        GameObject cam = L.Obj("Main Camera");
        // Camera.main finds the camera by the MainCamera tag.
        cam.tag = "MainCamera";
        // At z = -10 the camera sits in front of the content at z = 0.
        cam.transform.position = new Vector3(0, 0, -10);
        // An orthographicSize of 5 shows 10 world units vertically. At 1080 x 1920 that makes the
        // view 5.625 units across.
        L.Add<Camera>(cam, ("orthographicSize", 5f));
        L.Add<CameraScale>(cam);
        GameObject camRender = L.Off(L.Obj("CamRenderTexture"));     // shows the drawing on the result and replay screens

        // --- drawing and recognition (the module is switched on by the draw menu) ---
        GameObject drawing = L.Obj("DrawingModule");
        // The module starts disabled, and the draw menu's ActiveDrawModule turns it on.
        var module = L.Add<DrawingModule>(drawing, ("shopData", shop), ("gameData", data), ("roundInfo", round),
            ("StorageException", E<BasicEvent>("StorageException")), ("lineWidth", 0.1f), ("tolerantLine", 0.01f),
            ("CaptureImageEvent", E<RectEvent>("CaptureImage")), ("enabled", false));
        L.Listen<BasicEventListener>(drawing, E<BasicEvent>("ActiveDrawModule"), module, "set_enabled", true);
        // Switching off clears the board (OnDisable: ResetAll) also when the module is already off: the result and the
        // replay popup draw on it after the draw menu's hide switched it off, and switch it off again when they hide.
        var off = L.Listen<BasicEventListener>(drawing, E<BasicEvent>("DeactiveDrawModule"), module, "set_enabled", true);
        // Response runs set_enabled(true) before set_enabled(false). If the two calls were
        // swapped, the module would be left on.
        L.On(off, "Response", module, "set_enabled", false);
        L.Listen<BasicEventListener>(drawing, E<BasicEvent>("EraseButton"), module, nameof(DrawingModule.EraseButtonPressed));
        L.Listen<PointsInfoListener>(drawing, E<PointsInfoEvent>("AutoDrawing"), module, nameof(DrawingModule.OnAutoDrawEventRaise));
        L.Listen<StringEventListener>(drawing, E<StringEvent>("OtherDrawing"), module, nameof(DrawingModule.OnOtherDrawEventRaise));
        // Result is the Ticker's ResultEvent. ImageCapturing, the ticker object,
        // InGameCanvasHandler and HUD all hear it too.
        L.Listen<BoolEventListener>(drawing, E<BoolEvent>("Result"), module, nameof(DrawingModule.OnEndResult));
        L.Listen<BoolEventListener>(drawing, E<BoolEvent>("ActiveCameraRenderTexture"), camRender, nameof(GameObject.SetActive));

        // This is the recognition chain. DrawingModule raises CaptureImage, ImageCapturing raises
        // PredictTexture, and TensorModel.PredictClass answers with Predict for the prediction
        // dialog and PredictCorrect to start the ticker.
        GameObject capture = L.Obj("ImageCapturing");
        var capturing = L.Add<ImageCapturing>(capture, ("roundInfo", round), ("PredictTextureEvent", E<TextureEvent>("PredictTexture")));
        L.Listen<RectEventListener>(capture, E<RectEvent>("CaptureImage"), capturing, nameof(ImageCapturing.OnImageCaptureRequest));
        L.Listen<BoolEventListener>(capture, E<BoolEvent>("Result"), capturing, nameof(ImageCapturing.OnEndSession));

        GameObject tensor = L.Obj("TensorModel");
        var model = L.Add<TensorModel>(tensor, ("roundInfo", round), ("PredictEvent", E<StringEvent>("Predict")), ("PredictCorrect", E<BasicEvent>("PredictCorrect")));
        L.Listen<TextureEventListener>(tensor, E<TextureEvent>("PredictTexture"), model, nameof(TensorModel.PredictClass));

        // --- round flow ---
        GameObject handler = L.Obj("GameHandler");
        var game = L.Add<GameHandler>(handler, ("SwitchCamera", E<BasicEvent>("SwitchCamera")));
        L.Listen<BasicEventListener>(handler, E<BasicEvent>("EndAnimationSequences"), game, nameof(GameHandler.OnEndAnimationSequence));

        GameObject cinematics = L.Obj("Cinematics");
        var cineAnimator = L.Add<Animator>(cinematics);
        L.Add<CinematicAnimations>(cinematics);
        // The entrance clip calls OnEndEntranceAnimation at its last moment, 2 s in.
        cineAnimator.AddClip("entrance", "entrance", EntranceClip, (EntranceClip, nameof(CinematicAnimations.OnEndEntranceAnimation)));
        var cinematicValues = new HashSet<string>();
        // There is one 3 s clip per distinct, non-blank Cinematic name, each ending in
        // OnEndAnimationSequence. The set stops two levels that share a cinematic from adding its
        // clip twice. With no Levels, only the entrance clip exists.
        if (GameSettings.Levels != null)
            foreach (LevelInfoParams level in GameSettings.Levels)
                if (!string.IsNullOrWhiteSpace(level.Cinematic) && cinematicValues.Add(level.Cinematic))
                    cineAnimator.AddClip(level.Cinematic, level.Cinematic, CinematicClip, (CinematicClip, nameof(CinematicAnimations.OnEndAnimationSequence)));
        L.Add<CinematicController>(L.Obj("CinematicController"), ("animator", cineAnimator), ("cinematicCamera", L.Child<Camera>(cinematics, "CinematicCamera")));

        GameObject character = L.Obj("Character");
        // y = 2.5 lies halfway between the centre and the top edge of a view that reaches 5 units
        // above the centre.
        character.transform.position = new Vector3(0, 2.5f, 0);
        L.Add<Animator>(character);
        L.Add<Character>(character, ("autoTriggerDialog", true));

        GameObject board = L.Obj("WhiteBoard");
        // Show and Hide run 0.25 s each, and WhiteBoard follows PushMenu and PopMenu.
        L.Add<Animator>(board).AddClip("Show", "Show", 0.25f); board.GetComponent<Animator>().AddClip("Hide", "Hide", 0.25f);
        var whiteBoard = L.Add<WhiteBoard>(board);
        L.Listen<MenuTypeEventListener>(board, E<MenuTypeEvent>("PushMenu"), whiteBoard, nameof(WhiteBoard.OnPushMenu));
        L.Listen<MenuTypeEventListener>(board, E<MenuTypeEvent>("PopMenu"), whiteBoard, nameof(WhiteBoard.OnPopMenu));

        // --- in-game canvas ---
        GameObject canvas = L.Obj("InGameCanvas");
        var canvasRect = L.Add<RectTransform>(canvas, ("sizeDelta", new Vector2(1080, 1920)));

        GameObject ticker = L.Obj("Ticker", canvas);                  // the countdown after a correct guess
        // The Tick clip lasts 1 s with its event at 0 s, so the haptic fires at the start of each
        // tick.
        L.Add<Animator>(ticker).AddClip("Tick", "Tick", 1f, (0f, nameof(Ticker.OnCountDownHaptic)));
        L.Add<TextMeshProUGUI>(ticker);
        L.Add<Ticker>(ticker, ("ResultEvent", E<BoolEvent>("Result")));
        // The ticker switches on with PredictCorrect and off with Result. Both listeners sit on
        // the canvas, so they keep working while the ticker object is off.
        L.Listen<BasicEventListener>(canvas, E<BasicEvent>("PredictCorrect"), ticker, nameof(GameObject.SetActive), true);
        L.Listen<BoolEventListener>(canvas, E<BoolEvent>("Result"), ticker, nameof(GameObject.SetActive), false);
        // The ticker starts off, so PredictCorrect is what first shows it.
        L.Off(ticker);

        GameObject prediction = L.Obj("PredictionDialog", canvas);
        L.Add<RectTransform>(prediction);
        var predictionDialog = L.Add<PredictionDialog>(prediction, ("predictionText", L.Child<TextMeshProUGUI>(prediction, "Text")), ("roundInfo", round));
        L.Listen<StringEventListener>(prediction, E<StringEvent>("Predict"), predictionDialog, nameof(PredictionDialog.OnPredictionNameResponse));

        GameObject dialog = L.Obj("Dialog", canvas);
        GameObject bubble = L.Obj("ContentDialog", dialog);
        L.Add<Dialog>(dialog, ("OnTextWaiting", E<BasicEvent>("TextWaiting")), ("ContentDialog", bubble), ("CanvasRectTransform", canvasRect),
            ("DialogRectTransfrom", L.Child<RectTransform>(bubble, "Bubble")), ("TailRectTransfrom", L.Child<RectTransform>(bubble, "Tail")),
            ("Content", L.Child<TextMeshProUGUI>(bubble, "Content")), ("waitingIcon", L.Off(L.Obj("WaitingIcon", bubble))), ("timeSpeed", 0.05f));

        GameObject tutorialTouch = L.Prefab("TutorialTouch");
        L.Add<TutorialTouch>(tutorialTouch);
        GameObject tutorialObj = L.Obj("Tutorial", canvas);
        var tutorial = L.Add<Tutorial>(tutorialObj, ("roundInfo", round), ("TutorialPrefabs", new GameObject[] { tutorialTouch, null }));
        L.Listen<MenuTypeEventListener>(tutorialObj, E<MenuTypeEvent>("MenuFocus"), tutorial, nameof(Tutorial.OnMenuFocus));
        // the dialog waiting for its tap starts the tutorial's first step (the tap hint); the draw menu's focus the next
        L.Listen<BasicEventListener>(tutorialObj, E<BasicEvent>("TextWaiting"), tutorial, nameof(Tutorial.OnStartNextStep));

        GameObject inGame = L.Obj("InGameCanvasHandler", canvas);
        GameObject canvasIG = L.Obj("CanvasIG", inGame);
        GameObject igAnim = L.Obj("IGAnimator", canvasIG);
        var igAnimator = L.Add<Animator>(igAnim);
        L.Add<AnimationEventDelegate>(igAnim);
        // Both overlay clips call OnEndAnimationCall at their end, OverlayClip = 1.5 s.
        igAnimator.AddClip("Correct", "Correct", OverlayClip, (OverlayClip, nameof(AnimationEventDelegate.OnEndAnimationCall)));
        igAnimator.AddClip("Show", "Show", OverlayClip, (OverlayClip, nameof(AnimationEventDelegate.OnEndAnimationCall)));
        // EndProgressEvent is the EndAnimationSequences asset GameHandler listens on above. The
        // cinematic menu's skip button raises it too.
        var igHandler = L.Add<InGameCanvasHandler>(inGame, ("CanvasIG", canvasIG), ("IGAnimator", igAnimator), ("CinematicEvent", E<StringEvent>("Cinematic")),
            ("SwitchCamera", E<BasicEvent>("SwitchCamera")), ("EndProgressEvent", E<BasicEvent>("EndAnimationSequences")),
            ("finalItem", L.Child<Image>(canvasIG, "FinalItem")), ("roundInfo", round));
        L.Listen<BoolEventListener>(inGame, E<BoolEvent>("Result"), igHandler, nameof(InGameCanvasHandler.OnResultRaise));
        L.Listen<BasicEventListener>(inGame, E<BasicEvent>("EndEntranceAnimation"), igHandler, nameof(InGameCanvasHandler.OnEndEntranceAnimation));

        // --- HUD: hearts and settings over the main screens, pause in game ---
        GameObject hudObj = L.Obj("HUD", canvas);
        GameObject mainHud = L.Obj("MainHUD", hudObj);
        // The in-game HUD starts off, and HUD swaps the two groups on PushMenu and on Result.
        GameObject inGameHud = L.Off(L.Obj("InGameHUD", hudObj));
        var hud = L.Add<HUD>(hudObj, ("MainHUD", mainHud), ("InGameHUD", inGameHud));
        L.Listen<MenuTypeEventListener>(hudObj, E<MenuTypeEvent>("PushMenu"), hud, nameof(HUD.OnPushMenuEvent));
        L.Listen<BoolEventListener>(hudObj, E<BoolEvent>("Result"), hud, nameof(HUD.OnResultRaise));
        GameObject hearts = L.Obj("HeartHUD", mainHud);
        var heartHud = L.Add<HeartHUD>(hearts, ("gameData", data), ("HeartInfo", L.Child<TextMeshProUGUI>(hearts, "HeartInfo")),
            ("DescriptionGroup", L.Obj("DescriptionGroup", hearts)), ("Description", L.Child<TextMeshProUGUI>(hearts, "Description")));
        L.Listen<BasicEventListener>(hearts, E<BasicEvent>("HeartChanged"), heartHud, nameof(HeartHUD.Refresh));
        L.Click(L.Child<Button>(mainHud, "SettingsButton"), hud, nameof(HUD.OnSettingButtonPressed));
        L.Click(L.Child<Button>(mainHud, "PlusButton"), hud, nameof(HUD.OnPlusButtonPressed));
        L.Click(L.Child<Button>(inGameHud, "PauseButton"), hud, nameof(HUD.OnPauseButtonPressed));
    }
}
