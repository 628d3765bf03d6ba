// Hearts, colours, daily return, settings/language/sound, local reminders, pause and name popups, played through the layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CyreVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Looks the name up anywhere below root through Game.Named and fails with the name and the
    /// root, instead of a null reference at the GetComponent call.
    /// </summary>
    static T Part<T>(Component root, string name) where T : Component
    {
        Transform t = Game.Named(root.transform, name);
        Assert.True(t != null, name + " not found under " + root.name);
        return t.GetComponent<T>();
    }

    /// <summary>
    /// Taps the Button that Part finds under root.
    /// </summary>
    static void Tap(Component root, string button) => Game.Tap(Part<Button>(root, button));

    /// <summary>
    /// A pause, then an unpause, then one engine step, so whatever the resume starts gets a frame
    /// to reach the HUD texts before the asserts read them.
    /// </summary>
    static void Resume()
    {
        Engine.SendApplicationPause(true);
        Engine.SendApplicationPause(false);
        Engine.Step();
    }

    // ---- the player's paths ----------------------------------------------------------------------------------

    [Fact]
    public void HeartsRefillWhileAwayCountDownAndTheRewardedVideoAddsOne()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            // The main menu's heart HUD, read after each change to check the shown count and the
            // countdown.
            HeartHUD hud = Game.Find<HeartHUD>();
            // away for one interval and 10 s past a deadline: two hearts, the next one two intervals after that deadline
            data.LocalData.Hearts = 1;
            // Worked out with T = BonusHeartTime: the old deadline is T + 10 s ago and the new one
            // is 2T after it, so T − 10 s from now; the shown countdown is checked against that.
            data.LocalData.CountDownTime = DateTime.Now.AddSeconds(-GameSettings.BonusHeartTime - 10).ToString();
            DateTime next = DateTime.Parse(data.LocalData.CountDownTime).AddSeconds(2 * GameSettings.BonusHeartTime);
            DateTime before = DateTime.Now;
            Resume();
            DateTime after = DateTime.Now;
            Assert.Equal(3, data.Hearts);
            // Below the cap the count is wrapped in a black colour tag, followed by a slash and
            // MaxHearts.
            Assert.Equal("<color=#000000>3</color>/" + GameSettings.MaxHearts, hud.HeartInfo.text);
            // At boot the countdown text is English and formatted as minutes, a colon and
            // two-digit seconds.
            Match shown = Regex.Match(hud.Description.text, @"^Next heart in (\d+):(\d\d)$");
            Assert.True(shown.Success, hud.Description.text);
            // Minutes and seconds are turned back into seconds; for example, 4:50 gives 4 * 60 +
            // 50 = 290.
            int left = int.Parse(shown.Groups[1].Value) * 60 + int.Parse(shown.Groups[2].Value);
            Assert.InRange(left, (int)(next - after).TotalSeconds, (int)(next - before).TotalSeconds);   // read between the two
            // After 3.5 s of engine time the text is expected exactly three whole seconds lower,
            // formatted the same way with zero-padded seconds.
            Engine.Run(3.5f);
            Assert.Equal($"Next heart in {(left - 3) / 60}:{(left - 3) % 60:00}", hud.Description.text);

            // The hearts popup is pushed straight through UIManager, without a tap in the HUD.
            UIManager.Instance.PushPopUp(MenuType.POPUP_HEARTS);
            Game.WaitFor(MenuType.POPUP_HEARTS);
            Tap(Game.Current, "RewardedVideoButton");
            // Half a second lets the video reward land: three hearts become four, and the HUD text
            // follows.
            Engine.Run(0.5f);
            Assert.Equal(4, data.Hearts);
            Assert.Equal("<color=#000000>4</color>/" + GameSettings.MaxHearts, hud.HeartInfo.text);
        }
    }

    [Fact]
    public void AReachedTargetUnlocksAColourTheListShowsProgressAndChoosingFillsThePicker()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            ShopData shop = Assets.ShopData;
            data.LevelsUnlock = 3;                                   // the third level finished: Red's target
            // Raising LevelsUnlock is what puts the unlock popup up; nothing is tapped first.
            Game.WaitFor(MenuType.POPUP_UNLOCKED);
            PopupUnlocked unlocked = (PopupUnlocked)Game.Current;
            Assert.Equal("New color unlocked!", unlocked.Title.text);
            // The popup shows colour index 1, and with room left in the picker that id ends up
            // after 0, not in front as in the full-picker case.
            Assert.Equal(shop.colorItems[1].color, unlocked.ColorItem.color);
            Assert.Equal(new List<int> { 0, 1 }, shop.pickerItems);
            // Collecting closes the popup and returns to the main menu.
            Tap(unlocked, "CollectButton");
            Game.WaitFor(MenuType.MENU_MAIN);

            Tap(Game.Find<HUD>(), "PlusButton");
            Game.WaitFor(MenuType.POPUP_ITEMS);
            ColorItemsGroup list = ((PopupItems)Game.Current).colorItemsGroup;
            // Cells are taken in the child order of the list content, so an index into cells is
            // the position on screen.
            List<ShopItem> cells = list.Content.Cast<Transform>().Select(t => t.GetComponent<ShopItem>()).ToList();
            // At three finished levels, colours 0 and 1 are open and 2 is still locked; the first
            // three cells carry ids 0, 1 and 2 in that order.
            Assert.Equal(new[] { false, false, true }, cells.Take(3).Select(c => c.IsLocked()));
            Assert.Equal(new[] { 0, 1, 2 }, cells.Take(3).Select(c => c.ID));

            cells[2].OnButtonClicked();                              // Blue: finish 6 levels
            Assert.True(list.LockedGroup.activeSelf);
            // Progress reads current over target: 3 finished levels against Blue's 6.
            Assert.Equal("3/6", list.progressText.text);
            Assert.Equal("Finish 6 levels", list.progressDescription.text);

            cells[1].OnButtonClicked();                              // Red, chosen: taken out of the picker
            Assert.Equal(new List<int> { 0 }, shop.pickerItems);
            // A second click adds Red back at the end of the picker and marks the cell chosen.
            cells[1].OnButtonClicked();
            Assert.Equal(new List<int> { 0, 1 }, shop.pickerItems);
            Assert.True(cells[1].IsChosen());
        }
    }

    [Fact]
    public void ANewDayMovesTheMarkToNextNoonCountsTheDayAndUnlocksTheDailyColour()
    {
        using (var game = new Game().Boot())
        {
            Assert.Equal(1, Assets.SaveGameData.RetentionDay);        // the first main menu counts as a day
            // The saved next-day mark is set a minute in the past, so the following launch finds
            // the new day already reached.
            OfflineData.SetString("RETENTION_DAY", DateTime.Now.AddMinutes(-1).ToString());
            DateTime before = DateTime.Now;
            game.Launch();                                           // the next day's launch ends on the unlock popup
            // Loading the boot scene runs start-up again; up to 60 s of engine time are allowed
            // for the UIManager and the unlock popup to appear.
            SceneManager.LoadScene("boot");
            Assert.True(Engine.RunUntil(() => Game.Find<UIManager>() != null && Game.Current is PopupUnlocked, 60f));
            Game.WaitFor(MenuType.POPUP_UNLOCKED);                   // Purple: play on 2 days
            // Index 5 is the colour unlocked by two days of play, and RetentionDay rises from 1 to
            // 2 with it.
            Assert.Equal(5, Assets.ShopData.unlockedItem.itemIndex);
            Assert.Equal(2, Assets.SaveGameData.RetentionDay);
            DateTime next = DateTime.Parse(OfflineData.GetString("RETENTION_DAY", ""));
            // The new mark is noon on the day after the game's date; both clock samples are
            // offered in case the launch runs across midnight.
            Assert.Contains(next, new[] { before, DateTime.Now }.Select(t => t.Date.AddDays(1).AddHours(12)));   // the day the game read

            game.Boot();                                             // the same day: nothing moves
            Assert.Equal(2, Assets.SaveGameData.RetentionDay);
        }
    }

    [Fact]
    public void ANewLanguageRebuildsTheUIDiscordOpensAndSoundSettingsReachTheMixerAndAreSaved()
    {
        using (var game = new Game().Boot())
        {
            // Kept so the main menu's destruction can be seen later: a destroyed Unity object
            // compares equal to null.
            MenuItem main = Game.Current;
            Tap(Game.Find<HUD>(), "SettingsButton");
            Game.WaitFor(MenuType.POPUP_SETTINGS);
            Tap(Game.Current, "DiscordButton");
            Assert.Contains(Application.openedURLs, u => u.StartsWith("https://discord.gg/"));

            Tap(Game.Current, "LanguageButton");
            Game.WaitFor(MenuType.POPUP_LANGUAGE);
            Transform content = ((PopupLanguages)Game.Current).Content;
            content.GetChild(1).GetComponent<CustomizeButton>().OnButtonPressed();   // VN
            Assert.True(Engine.RunUntil(() => main == null && Game.Current is PopupSettings, 10f));   // the menus dropped and made again
            // The choice is saved under LANGUAGE, and the texts switch at once.
            Assert.Equal("VN", OfflineData.GetString("LANGUAGE", ""));
            Assert.Equal("Tim tiếp theo sau {0}", Localization.GetTextWithID("NEXT_HEART"));
            Game.WaitFor(MenuType.POPUP_SETTINGS);
            // The settings popup shows the sprite of language entry 1, the same index as the
            // tapped child.
            Assert.Same(Assets.LanguageData.infos[1].sprite, ((PopupSettings)Game.Current).CurrentLanguage.sprite);

            // Music off and SFX at half reach the mixer as -80 and -40; only the pause before the
            // reboot saves them, since the muted-music test loses them without one.
            SoundSystem.Instance.OnEnableMusic(false);
            SoundSystem.Instance.OnSFXVolumeChange(0.5f);
            float value;
            SoundSystem.Instance.Mixer.GetFloat("MusicVolume", out value);
            Assert.Equal(-80f, value);
            Engine.SendApplicationPause(true);
            // The reboot reads the saved sound and language settings back in.
            game.Boot();
            SoundSystem.Instance.Mixer.GetFloat("MusicVolume", out value);
            Assert.Equal(-80f, value);
            SoundSystem.Instance.Mixer.GetFloat("SFXVolume", out value);
            Assert.Equal(-40f, value);
            Assert.Equal("Tim tiếp theo sau {0}", Localization.GetTextWithID("NEXT_HEART"));
        }
    }

    [Fact]
    public void APauseSchedulesTheFullHeartsAndDailyRemindersAndAResumeClearsThem()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            // Two of five hearts with the next one due in 100 s: heart three comes at that
            // deadline, and hearts four and five one and two intervals later.
            data.LocalData.Hearts = 2;
            DateTime next = DateTime.Now.AddSeconds(100);
            // The deadline is stored through ToString, which keeps whole seconds only, so the
            // expected time below is parsed from the same string.
            data.LocalData.CountDownTime = next.ToString();
            DateTime mark = new DateTime(2031, 5, 6, 12, 0, 0);
            // A fixed mark well away from now, so the daily reminder's time can be compared
            // exactly.
            OfflineData.SetString("RETENTION_DAY", mark.ToString());
            Engine.SendApplicationPause(true);

            var scheduled = Device.LocalNotifications.Scheduled;
            Assert.Equal(2, scheduled.Count);
            var full = scheduled.Single(n => n.Id == "PN_FULL_HEARTS_TITLE");
            Assert.Equal("Your hearts are full!", full.Title);
            Assert.Equal("Come back and draw something new.", full.Text);
            // Two intervals after the next deadline, plus a 30-minute offset.
            Assert.Equal(DateTime.Parse(next.ToString()).AddSeconds(2 * GameSettings.BonusHeartTime).AddMinutes(30), full.Time);
            var daily = scheduled.Single(n => n.Id == "PN_DAILY_REWARD_TITLE");
            Assert.Equal("A new day, a new color!", daily.Title);
            Assert.Equal(mark, daily.Time);                             // at the saved next-day mark

            Engine.SendApplicationPause(false);
            // scheduled is the live list, so it reads empty once the resume has cancelled both
            // reminders.
            Assert.Empty(scheduled);
        }
    }

    [Fact]
    public void PauseGoesToTheLevelSelectOverTheMainMenuAndTheNamePopupSavesOnlyAName()
    {
        using (var game = new Game().Boot())
        {
            Tap(Game.Current, "PlayButton");
            Game.WaitFor(MenuType.MENU_INGAME);
            Tap(Game.Find<HUD>(), "PauseButton");
            Game.WaitFor(MenuType.POPUP_PAUSE);
            // Leaving the pause through MenuSelectButton goes to the level select, not back into
            // the round.
            Tap(Game.Current, "MenuSelectButton");
            Game.WaitFor(MenuType.MENU_LEVEL_SELECT);
            Assert.True(Game.Find<MainMenu>().gameObject.activeSelf);        // shown under the level select

            UIManager.Instance.PushPopUp(MenuType.POPUP_NAME);
            Game.WaitFor(MenuType.POPUP_NAME);
            PopupName popup = (PopupName)Game.Current;
            // OK with nothing typed keeps the same popup on top and saves no name.
            Tap(popup, "OKButton");
            Assert.Same(popup, Game.Current);
            Assert.False(OfflineData.ContainsKey("PLAYER_NAME"));
            // The input handler is called directly with a name; after that, OK saves it and
            // returns to the level select.
            popup.OnInputValueChanged("Ann");
            Tap(popup, "OKButton");
            Game.WaitFor(MenuType.MENU_LEVEL_SELECT);
            Assert.Equal("Ann", OfflineData.GetString("PLAYER_NAME", ""));
        }
    }

    // ---- the rules these rest on ----------------------------------------------------------------------------------

    [Fact]
    public void HeartTextsAndIconsFollowTheCountTheCapAndVip()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            HeartHUD hud = Game.Find<HeartHUD>();
            data.AddHearts(-GameSettings.MaxHearts);                 // none left: red, the countdown starts
            Assert.Equal("<color=#FF7A7A>0</color>/5", hud.HeartInfo.text);
            // At zero hearts the countdown group is shown.
            Assert.True(hud.DescriptionGroup.activeSelf);

            UIManager.Instance.PushPopUp(MenuType.POPUP_HEARTS);
            Game.WaitFor(MenuType.POPUP_HEARTS);
            // LifeInfo is the hearts panel inside the popup, with its own icons and its own
            // countdown text.
            LifeInfo life = Part<LifeInfo>(Game.Current, "LifeInfo");
            Tap(life, "RewardedVideoButton");
            Engine.Run(0.5f);
            Image[] icons = life.HeartsContainer.Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
            // One heart after the reward gives one heart0 icon, then heart1 for each of the other
            // four slots up to the cap of 5.
            Assert.Equal(new[] { "heart0", "heart1", "heart1", "heart1", "heart1" }, icons.Select(i => i.sprite.name));
            // A countdown that has just started shows between 4:50 and 5:00.
            Assert.Matches("^Next heart in (4:5\\d|5:00)$", life.Description.text);

            // Subscribing raises the cap to 10, as the texts below show.
            Game.Find<SubscriptionMgr>().OnSubscriptionSuccessful("vip");
            data.AddHearts(8);                                       // 9 of the VIP cap of 10: still counting
            Assert.Equal("<color=#000000>9</color>/10", hud.HeartInfo.text);
            Assert.True(hud.DescriptionGroup.activeSelf);

            // With VIP gone the cap is 5 again, but the nine hearts stay; AddHearts(0) leaves the
            // count as it is.
            Game.Find<SubscriptionMgr>().OnSubscriptionExpired("vip");
            data.AddHearts(0);                                       // above the plain cap: green, no countdown
            Assert.Equal("<color=#1FB315>9</color>/5", hud.HeartInfo.text);
            Assert.False(hud.DescriptionGroup.activeSelf);
            // The popup's countdown text is emptied too, not left at its last value.
            Assert.Equal(string.Empty, life.Description.text);
        }
    }

    [Fact]
    public void TheTutorialRewardAtLevelFourShowsAndGivesHearts()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            // The saved value is set to 3 first, so the LevelsUnlock setter sees a step from 3 to
            // the tutorial level.
            data.LocalData.LevelsUnlocked = 3;
            data.LevelsUnlock = GameSettings.FinishTutorialLevel;
            Game.WaitFor(MenuType.POPUP_UNLOCKED);
            PopupUnlocked popup = (PopupUnlocked)Game.Current;
            Assert.Equal("Tutorial reward!", popup.Title.text);
            // The heart group replaces the colour group and shows '+' with the reward count.
            Assert.Equal("+" + GameSettings.TutorialRewarded, popup.plusHearts.text);
            Assert.True(popup.HeartGroup.activeSelf);
            Assert.False(popup.ColorGroup.activeSelf);
            Tap(popup, "CollectButton");
            Game.WaitFor(MenuType.MENU_MAIN);
            // Collecting adds the reward on top of full hearts, which takes the count past the
            // cap.
            Assert.Equal(GameSettings.MaxHearts + GameSettings.TutorialRewarded, data.Hearts);
        }
    }

    [Fact]
    public void TheColourListLeavesOutVipColoursShowsEachTargetAndKeepsThePickerWithinItsRules()
    {
        using (var game = new Game().Boot())
        {
            ShopData shop = Assets.ShopData;
            Assets.SaveGameData.LocalData.LevelsUnlocked = 15;       // Black and four level colours reached
            Tap(Game.Find<HUD>(), "PlusButton");
            Game.WaitFor(MenuType.POPUP_ITEMS);
            ColorItemsGroup list = ((PopupItems)Game.Current).colorItemsGroup;
            List<ShopItem> cells = list.Content.Cast<Transform>().Select(t => t.GetComponent<ShopItem>()).ToList();
            // Five colours are left out of the list; the second block shows these are the
            // VIP_MEMBER ones, and no listed cell shows the VIP badge.
            Assert.Equal(shop.colorItems.Count - 5, cells.Count);
            Assert.DoesNotContain(cells, c => c.VIP.activeSelf);
            Assert.Equal(5, cells.Count(c => !c.IsLocked()));

            ShopItem yellow = cells.Single(c => c.ID == 9), lime = cells.Single(c => c.ID == 11), purple = cells.Single(c => c.ID == 5);
            yellow.OnButtonClicked();                                // invite a friend: the invite button and a short bar
            Assert.True(list.objInvite.activeSelf);
            // An invite target gets the 420-wide bar next to the invite button; with no button
            // shown the bar is 715 wide.
            Assert.Equal(420f, list.rectTransform.sizeDelta.x);
            Assert.Equal("0/1", list.progressText.text);
            // Lime shows the send button in place of the invite button.
            lime.OnButtonClicked();
            Assert.True(list.objSend.activeSelf);
            Assert.False(list.objInvite.activeSelf);
            purple.OnButtonClicked();                                // play on 2 days: the long bar, no button
            Assert.False(list.objSend.activeSelf);
            Assert.Equal(715f, list.rectTransform.sizeDelta.x);
            Assert.Equal("Play on 2 days", list.progressDescription.text);
            // One day of two, counted from the boot's first main menu.
            Assert.Equal("1/2", list.progressText.text);

            cells[0].OnButtonClicked();                              // the only picked colour stays
            Assert.Equal(new List<int> { 0 }, shop.pickerItems);
            // Clicking 1 to 4 in turn adds 1, 2 and 3; at four entries the picker is full.
            foreach (int id in new[] { 1, 2, 3, 4 }) cells.Single(c => c.ID == id).OnButtonClicked();
            Assert.Equal(new List<int> { 0, 1, 2, 3 }, shop.pickerItems);   // full: Orange not taken
            Assert.False(cells.Single(c => c.ID == 4).IsChosen());
            // Clicking colour 0 now removes it, because others remain, which leaves 1, 2 and 3;
            // closing the list then makes 1 the drawing colour.
            cells[0].OnButtonClicked();
            Tap(Game.Current, "CloseButton");
            Game.WaitFor(MenuType.MENU_MAIN);
            Assert.Equal(1, Assets.SaveGameData.ColorIndex);         // the picker's first colour is drawn with
        }
        using (var game = new Game().Boot())
        {
            ShopData shop = Assets.ShopData;
            shop.colorItems.Last().targetGroup = TargetGroup.WATCH_STORY;   // four VIP colours
            Tap(Game.Find<HUD>(), "PlusButton");
            Game.WaitFor(MenuType.POPUP_ITEMS);
            List<ShopItem> cells = ((PopupItems)Game.Current).colorItemsGroup.Content.Cast<Transform>().Select(t => t.GetComponent<ShopItem>()).ToList();
            // Both sides are sorted by id, so the check holds whatever order the list uses.
            Assert.Equal(shop.colorItems.Where(c => c.targetGroup != TargetGroup.VIP_MEMBER).Select(c => c.ID), cells.Select(c => c.ID).OrderBy(id => id));
        }
    }

    [Fact]
    public void TheDeviceLanguageIsUsedUntilAChoiceIsSavedAndAnUnknownIdShowsItself()
    {
        // Not booted yet, so the device language can be set before start-up reads it.
        using (var game = new Game())
        {
            Application.systemLanguage = SystemLanguage.Vietnamese;
            game.Boot();
            Assert.Equal("VN", Localization.Instance.CurrentLanguage);
            Assert.Equal("Ngày mới, màu mới!", Localization.GetTextWithID("PN_DAILY_REWARD_TITLE"));
            // An id with no text comes back as the id itself.
            Assert.Equal("NO_SUCH_TEXT", Localization.GetTextWithID("NO_SUCH_TEXT"));
            // A saved LANGUAGE wins over the device language on the next boot.
            OfflineData.SetString("LANGUAGE", "EN");
            game.Boot();
            Assert.Equal("A new day, a new color!", Localization.GetTextWithID("PN_DAILY_REWARD_TITLE"));
        }
    }

    [Fact]
    public void AFrenchDeviceBootsInFrenchAndJapaneseLoadsItsFontBundleAndText()
    {
        using (var game = new Game())
        {
            Application.systemLanguage = SystemLanguage.French;
            // Launch, then load the boot scene directly with FIRST_PLAY already false.
            game.Launch();
            OfflineData.SetBool("FIRST_PLAY", false);
            SceneManager.LoadScene("boot");
            var shown = new HashSet<string>();
            // The loading status is gathered every frame because its French text shows only while
            // loading; the engine's log is attached if the boot has not ended within 120 s.
            Assert.True(Engine.RunUntil(() =>
            {
                MenuLoading loading = Game.Find<MenuLoading>();
                if (loading != null) shown.Add(loading.DownloadStatus.text);
                return Layout.BootEnded();
            }, 120f), "the boot did not end:\n" + string.Join("\n", Debug.Logs));
            Assert.Contains("Chargement de l'épisode 1...", shown);
            Assert.Equal("MENU_MAIN", Layout.CurrentScreen());

            MenuItem main = Game.Current;
            Tap(Game.Find<HUD>(), "SettingsButton");
            Game.WaitFor(MenuType.POPUP_SETTINGS);
            Tap(Game.Current, "LanguageButton");
            Game.WaitFor(MenuType.POPUP_LANGUAGE);
            Transform content = ((PopupLanguages)Game.Current).Content;
            // Seven languages are listed, and child 5 is Japanese.
            Assert.Equal(7, content.childCount);
            Game.Tap(content.GetChild(5).GetComponent<Button>());                  // JP
            Assert.True(Engine.RunUntil(() => main == null && Game.Current is PopupSettings, 10f));   // the menus dropped and made again
            // Switching to JP brings in its own font asset, with the shared fallback font and
            // distance-field materials.
            LanguageInfo jp = Localization.Instance.CurrentLanguageInfo;
            Assert.Equal("JP", jp.Name);
            Assert.Equal("jp sdf", jp.RegularFont.name);
            Assert.Contains(Assets.LanguageData.fallbackFont, jp.RegularFont.fallbackFontAssets);
            Assert.Equal("TextMeshPro/Distance Field", jp.OutlineMaterial.shader.name);
            Assert.Equal("TextMeshPro/Distance Field", jp.RegularMaterial.shader.name);
            Assert.Equal("次のハートまで{0}", Localization.GetTextWithID("NEXT_HEART"));
        }
    }

    [Fact]
    public void MutedMusicKeepsItsVolumeAndSoundSettingsNotSavedByAPauseAreLost()
    {
        using (var game = new Game().Boot())
        {
            SoundSystem sound = SoundSystem.Instance;
            float value;
            // Master volume starts at 0 on the mixer.
            sound.Mixer.GetFloat("MasterVolume", out value);
            Assert.Equal(0f, value);
            // Music set to 0.25, then muted and unmuted, comes back as -60, not at full volume;
            // the expected values (-80 muted, -60 at 0.25, -40 at 0.5, 0 by default) fit a
            // straight line from -80 at zero to 0 at one.
            sound.OnMusicVolumeChange(0.25f);
            sound.OnEnableMusic(false);
            sound.OnEnableMusic(true);
            sound.Mixer.GetFloat("MusicVolume", out value);
            Assert.Equal(-60f, value);
            // SFX is muted without a pause before the reboot.
            sound.OnEnableSFX(false);
            game.Boot();                                             // no pause: nothing was saved
            SoundSystem.Instance.Mixer.GetFloat("MusicVolume", out value);
            Assert.Equal(0f, value);
            // After the reboot both values are back at their defaults.
            SoundSystem.Instance.Mixer.GetFloat("SFXVolume", out value);
            Assert.Equal(0f, value);
        }
    }

    [Fact]
    public void RemindersFollowMissingHeartsVipAndTheDayCount()
    {
        using (var game = new Game().Boot())
        {
            SaveGameData data = Assets.SaveGameData;
            // The live list of scheduled reminders, read after each pause.
            var scheduled = Device.LocalNotifications.Scheduled;
            Engine.SendApplicationPause(true);                       // full hearts: the daily one only
            Assert.Equal(new[] { "PN_DAILY_REWARD_TITLE" }, scheduled.Select(n => n.Id));
            Engine.SendApplicationPause(false);

            Game.Find<SubscriptionMgr>().OnSubscriptionSuccessful("vip");
            data.LocalData.Hearts = 7;                               // three short of the VIP cap
            // Parsed from its own string, so it has the same whole-second precision the game reads
            // back.
            DateTime next = DateTime.Parse(DateTime.Now.AddSeconds(100).ToString());
            data.LocalData.CountDownTime = next.ToString();
            data.LocalData.RetentionDay = 8;                         // a week played: no daily reminder
            Engine.SendApplicationPause(true);
            // Seven of ten: heart 8 comes at the deadline, 9 and 10 one and two intervals later,
            // so the time is the same next + 2 intervals + 30 minutes as with two of five, and it
            // is the only reminder.
            Assert.Equal(new[] { next.AddSeconds(2 * GameSettings.BonusHeartTime).AddMinutes(30) }, scheduled.Select(n => n.Time));
            Engine.SendApplicationPause(false);
            Assert.Empty(scheduled);
        }
    }
}
