/*
 * Replay popup for the current level's item. Each enable turns on the render-texture camera; when
 * the item differs from the last one shown, it also records the share image and name on roundInfo
 * and reloads the item's saved stroke points from disk. Once the show animation ends, those points
 * are raised for auto-drawing, and disabling turns the camera and draw module off. Replay requires
 * hearts, checks the episode and loads the level under a transition. Share opens the share popup
 * first and raises ShareEvent afterwards.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using System;
using System.IO;
using TMPro;
using UnityEngine;

public class PopupReplay : PopupItem
{
    [Space]
    public TextMeshProUGUI levelText;

    [Space]
    public BoolEvent ActiveCameraRenderTexture;
    public PointsInfoEvent AutoDrawingEvent;
    public BasicEvent DeactiveDrawModule;

    [Space]
    public RoundInfo roundInfo;
    public SaveGameData gameData;
    public BasicEvent ShareEvent;

    /// <summary>
    /// Name of the item whose data is cached; OnReplay clears it so the next enable reloads.
    /// </summary>
    private string itemName = string.Empty;
    private PointsInfo pointsInfo;

    /// <summary>
    /// Set once the share popup has opened; reset on each enable.
    /// </summary>
    private bool isShowPopupShare;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_REPLAY;
    }

    private void OnEnable()
    {
        isShowPopupShare = false;
        ActiveCameraRenderTexture.Raise(true);

        levelText.text = (roundInfo.CurrentLevel + 1).ToString();
        // Skips reloading the texture and points when the same item is shown again.
        if (!itemName.Equals(roundInfo.GetCurrentItemName()))
        {
            itemName = roundInfo.GetCurrentItemName();
            roundInfo.ShareImage = SingletonMonoBehavior<DrawingData>.Instance.GetTexture(itemName);
            roundInfo.ShareItemName = roundInfo.GetCurrentItemNameWithPrefix();

            LoadPointsInfo();
        }
    }

    private void OnDisable()
    {
        ActiveCameraRenderTexture.Raise(false);
        DeactiveDrawModule.Raise();
    }

    private void LoadPointsInfo()
    {
        // The file name is the item name lower-cased, trimmed and with spaces turned into
        // underscores, so "Red Apple" becomes red_apple.points under persistentDataPath.
        string filePath = Path.Combine(Application.persistentDataPath, $"{itemName.ToLower().Trim().Replace(" ", "_")}.points");
        // An item without a points file replays nothing, not the last item's strokes.
        pointsInfo = null;
        if (File.Exists(filePath))
        {
            try
            {
                // A parse failure is only logged and leaves nothing to replay.
                pointsInfo = JsonUtility.FromJson<PointsInfo>(File.ReadAllText(filePath));
            }
            catch (Exception ex)
            {
                CyreVex.Logger.Error(ex.Message, "[LoadPointsInfo]");
            }
        }
    }

    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();

        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.SHOW_REPLAY_POPUP, itemName);
        if (pointsInfo != null)
        {
            AutoDrawingEvent.Raise(pointsInfo);
        }
    }

    // On Clicked Replay Button
    public void OnReplay()
    {
        if (gameData.Hearts > 0)
        {
            SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_REDRAW_BUTTON, itemName);

            OnCloseButton();
            // Makes the next enable reload the data even if the item is the same.
            itemName = string.Empty;

            // Episodes are one-based. If MAX_LEVEL is 20, zero-based level 25 gives 25 / 20 = 1,
            // plus 1, which is episode 2.
            int episode = Mathf.FloorToInt(roundInfo.CurrentLevel / Episode.MAX_LEVEL) + 1;

            SingletonPersistent<UIManager>.Instance.StartCheckingEpisode(episode, () =>
            {
                SingletonMonoBehavior<Transition>.Instance.TriggerTransitionIn(() => {
                    // The level is loaded before the in-game menu is pushed, and the transition is
                    // revealed only after the push completes.
                    SingletonMonoBehavior<LevelSpawner>.Instance.LoadLevel(roundInfo.CurrentLevel + 1);
                    SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_INGAME, () =>
                    {    
                        SingletonMonoBehavior<LevelSpawner>.Instance.PreloadScene();
                        SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                    }, true, false);
                });
            });
        }
        else
        {
            SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_HEARTS);
        }
    }

    public void OnShareButtonPressed()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_SHARE_BUTTON_AT_REPLAY, itemName);

        // The first press opens the share popup, and the flag is set only when that push
        // completes; later presses share directly until the next enable.
        if (!isShowPopupShare)
        {
            SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_SHARE, () =>
            {
                isShowPopupShare = true;
            });
        }
        else
        {
            ShareEvent.Raise();
        }
    }
}
