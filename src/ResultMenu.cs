/*
 * Drives the end-of-level result screen. On enable it sets up the drawing, random phrases, the
 * offer to save or share, and the VIP or normal look. When its show animation ends, it requests
 * other players' drawings, may show the rate prompt once, and raises LevelsUnlock. Next, Replay
 * and Home advance or restart play through UIManager, Transition and LevelSpawner callbacks. Next
 * and Replay cost a heart check and may show an interstitial first. isButtonPressed blocks
 * repeated taps until the flow either goes ahead or is refused.
 */
using UnityEngine;
using UnityEngine.UI;
using CyreVex.SDK;
using CyreVex.Utilities;
using Facebook.Unity;
using TMPro;

public class ResultMenu : MenuItem {
    public RoundInfo roundInfo;
    public SaveGameData gameData;
    public TextMeshProUGUI ResultPhrase;
    public RectTransform ResultDialog;
    public RawImage picture;
    public BasicEvent ShareEvent;
    public BasicEvent rateEvent;
    public GameObject objShare;
    public GameObject objSave;
    public BasicEvent fbLoginEvent;
    public GameObject objVip;
    public Color normalColor;
    public Color vipColor;
    public Image imgBg;
    public GameObject objMoney;
    public Image imgHead;
    public Sprite normalHead;
    public Sprite vipHead;
    public Image imgAvata;
    public Sprite normalAvatar;
    public Sprite vipAvatar;
    public StringEvent OtherDrawingEvent;

    public Animator WatchOtherAnimator;
    public ParticleSystem completedParticle;
    public BoolEvent ActiveCameraRenderTexture;
    public BasicEvent DeactiveDrawingModule;

    public TextMeshProUGUI OtherTitle_01, OtherTitle_02;

    /// <summary>
    /// Set on the first Next or Replay tap; reset in OnEnable, when hearts run out, or when no next
    /// level exists.
    /// </summary>
    bool isButtonPressed = false;

    private bool canMoveNext = true;
    /// <summary>
    /// False until the share popup has been shown once during this visit to the screen; after that,
    /// Share raises ShareEvent directly.
    /// </summary>
    private bool isShowPopupShare = false;

    // Limit the number of rate popups to users
    private int RATE_LEVEL_SHOWING = 9;
    private string SHOWING_RATE_ONE_TIME = "SHOWING_RATE_ONE_TIME";

    public override MenuType GetMenuType()
    {
        return MenuType.MENU_RESULT;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void OnStartPlayingAnimShow()
    {
        base.OnStartPlayingAnimShow();

        // Fire event to active CamRenderTexture.
        ActiveCameraRenderTexture.Raise(true);
    }

    public override void OnStartPlayingAnimHide()
    {
        base.OnStartPlayingAnimHide();

        // Fire event to deactive CamRenderTexture.
        ActiveCameraRenderTexture.Raise(false);
        // Fire event to deactive Drawing module.
        DeactiveDrawingModule.Raise();

        if (WatchOtherAnimator.GetCurrentAnimatorStateInfo(0).IsName("Show"))
        {
            WatchOtherAnimator.SetTrigger("hide");
        }
    }

    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();

        // Show Other Drawings
        OtherDrawingEvent.Raise(roundInfo.GetCurrentItemName());
        completedParticle.Play();

        // Rate
        if (roundInfo.CurrentLevel + 1 == RATE_LEVEL_SHOWING && !CyreVex.OfflineData.GetBool(SHOWING_RATE_ONE_TIME, false))
        {
            TrackingManager.Instance.SendEvent(EventsDef.RATE_SHOWING, roundInfo.CurrentLevel.ToString());
            rateEvent.Raise();
            CyreVex.OfflineData.SetBool(SHOWING_RATE_ONE_TIME, true);
        }

        // LevelsUnlock only grows: it becomes the count of levels cleared through this one, never
        // lower than before.
        if (roundInfo.CurrentLevel + 1 > gameData.LevelsUnlock)
        {
            gameData.LevelsUnlock = roundInfo.CurrentLevel + 1;
        }
    }

    void OnEnable()
    {
        isShowPopupShare = false;
        TrackingManager.Instance.SendEvent(EventsDef.REACH_RESULT_SCREEN, null);
        ResultDialog.gameObject.SetActive(true);
        picture.texture = roundInfo.ShareImage;
        isButtonPressed = false;
        UpdateEndingPhrases();
        UpdateDrawingTitle();

        objSave.SetActive(false);
        objShare.SetActive(true);
        // Offers save-by-login instead of share to logged-out players from level index 5 on, on
        // odd indices only: 5, 7, 9 and so on.
        if (!FB.IsLoggedIn && roundInfo.CurrentLevel >= 5 && roundInfo.CurrentLevel % 2 == 1)
        {
            objSave.SetActive(true);
            objShare.SetActive(false);
            TrackingManager.Instance.SendEvent(EventsDef.SAVE_DATA_OFFER, null);
        }

        if (SubscriptionMgr.Instance.IsVipMember)
        {
            imgBg.color = vipColor;
            imgHead.sprite = vipHead;
            objMoney.SetActive(true);
            imgAvata.sprite = vipAvatar;
            objVip.SetActive(true);
        }
        else
        {
            imgBg.color = normalColor;
            imgHead.sprite = normalHead;
            objMoney.SetActive(false);
            imgAvata.sprite = normalAvatar;
            objVip.SetActive(false);
        }
    }

    public void OnSaveProcess()
    {
        TrackingManager.Instance.SendEvent(EventsDef.SAVE_DATA_CLICK, null);
        fbLoginEvent.Raise();
    }

    public void OnLoginFBSucess()
    {
        objSave.SetActive(false);
        objShare.SetActive(true);
    }

    void UpdateDrawingTitle()
    {
        // Both titles get the same text: the localized template with "\\n" turned into real line
        // breaks, filled with a random FAKE_USER_01 to FAKE_USER_17 entry.
        OtherTitle_01.text = OtherTitle_02.text = string.Format(Localization.GetTextWithID("UI_OTHER_DRAWING").Replace("\\n", "\n"), Localization.GetTextWithID(string.Format("FAKE_USER_{0:00}", Random.Range(1, 18))));
    }

    void UpdateEndingPhrases()
    {
        ResultPhrase.text = Localization.GetTextWithID(string.Format("ENDING_PHRASE_{0:00}", Random.Range(1, GameSettings.MAX_ENDING_PHRASE)));
    }

    void OnDisable()
    {
        ResultDialog.gameObject.SetActive(false);
    }

    public void OnWatchNowButtonPressed()
    {
        var fbMgr = SingletonPersistent<FBManager>.Instance;
        // Without an access token the drawings cannot be shown, so the connect popup opens
        // instead.
        if (fbMgr.HasAccessToken())
        {
            TrackingManager.Instance.SendEvent(EventsDef.PRESS_OTHER_DRAWING, null);
            WatchOtherAnimator.SetTrigger("show");
        }
        else
        {
            UIManager.Instance.PushPopUp(MenuType.POPUP_CONNECT);
        }
    }

    public void OnHomeButtonPressed()
    {
        // The home button also advances to the next level when one exists, so the main menu opens
        // on it.
        bool nextLevelAvailable = roundInfo.CurrentLevel + 1 < GameSettings.Levels.Count;

        TrackingManager.Instance.SendEvent(EventsDef.PRESS_HOME_BUTTON, null);

        if (nextLevelAvailable)
        {
            roundInfo.SetLevel(roundInfo.CurrentLevel + 1);
            // Episodes are one-based; with a MAX_LEVEL of 10, level index 23 gives episode 3.
            int episode = Mathf.FloorToInt(roundInfo.CurrentLevel / Episode.MAX_LEVEL) + 1;

            UIManager.Instance.StartCheckingEpisode(episode, delegate
            {
                Transition.Instance.TriggerTransitionIn(delegate
                {
                    // CurrentLevel already holds the new index here, and the spawner is passed
                    // that index plus one.
                    LevelSpawner.Instance.LoadLevel(roundInfo.CurrentLevel + 1);

                    UIManager.Instance.PushMenu(MenuType.MENU_MAIN, delegate
                    {
                        Transition.Instance.TriggerTransitionOut(null);
                    });
                });
            });
        }
        else
        {
            UIManager.Instance.PushMenu(MenuType.MENU_MAIN);
        }
    }

    public void OnNextButtonPressed()
    {
        if (isButtonPressed)
        {
            return;
        }
        isButtonPressed = true;

        if (gameData.Hearts > 0)
        {
            TrackingManager.Instance.SendEvent(EventsDef.PRESS_NEXT_BUTTON, null);
            // Interstitials show only once LevelsUnlock passes AdsLevel, and the level loads in
            // the ad's callback.
            if (gameData.LevelsUnlock > GameSettings.AdsLevel)
            {
                ISMediation.Instance.ShowInterstitial(delegate
                {
                    LoadLevel();
                });
            }
            else
            {
                LoadLevel();
            }
        }
        else
        {
            // Reset so the player can press again after getting hearts from the popup.
            isButtonPressed = false;
            UIManager.Instance.PushPopUp(MenuType.POPUP_HEARTS);
        }
    }

    public void OnReplayButtonPressed()
    {
        if (isButtonPressed)
        {
            return;
        }
        isButtonPressed = true;

        if (gameData.Hearts > 0)
        {
            // The same heart and ad gate as Next, but it reopens the in-game menu for the current
            // level.
            TrackingManager.Instance.SendEvent("press_replay_button", null);
            if (gameData.LevelsUnlock > GameSettings.AdsLevel)
            {
                ISMediation.Instance.ShowInterstitial(delegate
                {
                    OnReplayLevel();
                });
            }
            else
            {
                OnReplayLevel();
            }
        }
        else
        {
            isButtonPressed = false;
            UIManager.Instance.PushPopUp(MenuType.POPUP_HEARTS);
        }
    }

    void OnReplayLevel()
    {
        UIManager.Instance.PushMenu(MenuType.MENU_INGAME);
    }

    public void OnShareButtonPressed()
    {
        TrackingManager.Instance.SendEvent(EventsDef.PRESS_SHARE_BUTTON, roundInfo.ShareItemName);

        if (!isShowPopupShare)
        {
            // The flag is set only in the push callback, so taps made before the popup appears
            // open it again.
            UIManager.Instance.PushPopUp(MenuType.POPUP_SHARE, delegate
            {
                isShowPopupShare = true;
            });
        }
        else
        {
            ShareEvent.Raise();
        }
    }

    /// <summary>
    /// Advances to the next level and, inside the episode check and transition-in callbacks, loads
    /// and preloads it. With an entrance animation, it pops two menus, plays the animation, then
    /// transitions out. Otherwise it pushes the in-game menu before transitioning out.
    /// </summary>
    void LoadLevel()
    {
        if (roundInfo.CurrentLevel + 1 < GameSettings.Levels.Count)
        {
            roundInfo.SetLevel(roundInfo.CurrentLevel + 1);
            int episode = Mathf.FloorToInt(roundInfo.CurrentLevel / Episode.MAX_LEVEL) + 1;

            UIManager.Instance.StartCheckingEpisode(episode, delegate
            {
                Transition.Instance.TriggerTransitionIn(delegate
                {
                    LevelSpawner.Instance.LoadLevel(roundInfo.CurrentLevel + 1);
                    LevelSpawner.Instance.PreloadScene();

                    if (roundInfo.HasEntranceAnimation())
                    {
                        UIManager.Instance.PopMenu(false, delegate
                        {
                            UIManager.Instance.PopMenu(false, delegate {
                                LevelSpawner.Instance.TriggerEntranceAnimation(delegate
                                {
                                    Transition.Instance.TriggerTransitionOut(null);
                                });
                            });
                        });
                        
                    }
                    else
                    {
                        UIManager.Instance.PushMenu(MenuType.MENU_INGAME, delegate
                        {
                            Transition.Instance.TriggerTransitionOut(null);
                        });
                    }
                });
            });
        }
        else
        {
            // At the last level it only shows a notice and releases the tap guard; the level does
            // not change.
            UIManager.Instance.Notify(Localization.GetTextWithID("UI_LEVEL_COMING_SOON"));
            isButtonPressed = false;
        }
    }
}
