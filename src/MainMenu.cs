/*
 * Runs the main menu. After its show animation finishes, it checks a stored noon deadline and
 * advances the save data's day once that deadline has passed. On focus it hides the VIP button.
 * Play starts the game only while hearts remain; otherwise it opens the hearts popup.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using System;
using UnityEngine;

public class MainMenu : MenuItem
{
    [Space]
    public SaveGameData saveGameData;
    public GameObject VIPButton;
    public override MenuType GetMenuType()
    {
        return MenuType.MENU_MAIN;
    }

    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();

        UpdateRetentionDay();
    }

    public override void OnMenuFocus()
    {
        base.OnMenuFocus();

        VIPButton.SetActive(false);
    }

    private void UpdateRetentionDay()
    {
        var now = DateTime.Now;
        if (OfflineData.ContainsKey(SaveString.RETENTION_DAY))
        {
            var existDay = DateTime.Parse(OfflineData.GetString(SaveString.RETENTION_DAY, string.Empty));
            // A difference of zero or less means the stored deadline has passed, so the day
            // advances; before the deadline nothing changes.
            if (Mathf.FloorToInt((float)(existDay - now).TotalSeconds) <= 0)
            {
                // The next deadline is tomorrow at 12:00:00. At 21:35:10 the steps are one day
                // ahead, then 12 - 21 = -9 hours, -35 minutes and -10 seconds, which lands on the
                // next day's noon.
                var newDay = now.AddDays(1).AddHours(12 - now.Hour).AddMinutes(-now.Minute).AddSeconds(-now.Second);
                OfflineData.SetString(SaveString.RETENTION_DAY, newDay.ToString());
                saveGameData.NextDay();
            }
        }
        else
        {
            // With no stored deadline, the first visit counts as a new day and sets the first
            // deadline.
            var newDay = now.AddDays(1).AddHours(12 - now.Hour).AddMinutes(-now.Minute).AddSeconds(-now.Second);
            OfflineData.SetString(SaveString.RETENTION_DAY, newDay.ToString());
            saveGameData.NextDay();
        }
    }

    // On Clicked Play Button
    public void OnPlayButton()
    {
        // Presses made while a show or hide animation is running are ignored.
        if (isInMenuTransision)
        {
            return;
        }

        if (saveGameData.Hearts > 0)
        {
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_PLAY_BUTTON);

            SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_INGAME);
            SingletonMonoBehavior<LevelSpawner>.Instance.PreloadScene();
        }
        else
        {
            SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_HEARTS);
        }
    }
}
