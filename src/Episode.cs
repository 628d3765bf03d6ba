/*
 * One episode page of the level-select screen. It creates a button for each level in its range and
 * handles level presses. When a level is pressed, it opens a replay popup, starts the level
 * through a transition, or asks for hearts.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;

public class Episode : MonoBehaviour
{
    /// <summary>
    /// Levels per episode.
    /// </summary>
    public const int MAX_LEVEL = 20;
    public TextMeshProUGUI Title;
    public Image Banner;
    public Transform Content;
    public GameObject Item;

    /// <summary>
    /// Both roundInfo and gameData must be set through their setters before Initialize or a button
    /// press, because both methods read them.
    /// </summary>
    private RoundInfo roundInfo;
    private SaveGameData gameData;
    private int episodeIndex = -1;
    private bool isInitialized = false;

    /// <summary>
    /// Runs only once. Later calls return early, so the level buttons are never duplicated.
    /// </summary>
    public void Initialize(int episodeIndex)
    {
        if(isInitialized) { return; }

        this.episodeIndex = episodeIndex;

        Title.text = string.Format("{0} {1}", Localization.GetTextWithID("UI_EPISODE"), (episodeIndex + 1));
       
        int currentLevelUnlock = gameData.LevelsUnlock;

        // A last, partial episode gets only the levels it holds.
        for (int i = 0; i < MAX_LEVEL && (episodeIndex * MAX_LEVEL) + i < GameSettings.Levels.Count; i++)
        {
            int levelIndex = (episodeIndex * MAX_LEVEL) + i;
            LevelItem item = GameObject.Instantiate(Item).GetComponent<LevelItem>();
            item.SetLevel(levelIndex);
            // A level is unlocked when its index is at most the highest unlocked index. For
            // example, if LevelsUnlock is 22, the third episode unlocks levels 40 to 42 only.
            item.SetUnlock(levelIndex <= currentLevelUnlock);
            item.SetGameData(gameData);
            item.transform.SetParent(Content);
            item.ButtonPressedAction = OnLevelButtonPressed;
        }

        isInitialized = true;
    }

    public void SetSaveGameData(SaveGameData saveGameData)
    {
        gameData = saveGameData;
    }
    public void SetBanner(Sprite bannerSprite)
    {
        Banner.sprite = bannerSprite;
    }

    /// <summary>
    /// Rewrites the title each time the page is enabled, so it picks up the current localized text.
    /// </summary>
    private void OnEnable()
    {
        Title.text = string.Format("{0} {1}", Localization.GetTextWithID("UI_EPISODE"), (episodeIndex + 1));
    }

    public void SetRoundInfo(RoundInfo info)
    {
        roundInfo = info;
    }

    public void OnLevelButtonPressed(int levelId)
    {
        // Presses are ignored while a scene or menu transition is running.
        if (CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.IsInTransition ||
            CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.IsMenuInTransition()) { return; }

        // A level whose drawing item is already stored opens the replay popup. Playing it through
        // this path needs no heart check.
        if(CyreVex.Utilities.SingletonMonoBehavior<DrawingData>.Instance.ContainDrawingItem(GameSettings.Levels[levelId].ItemName))
        {
            roundInfo.SetLevel(levelId);

            CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_REPLAY);
        }
        else if (gameData.Hearts > 0)
        {
            roundInfo.SetLevel(levelId);

            // Gives the one-based episode number. For example, levelId 45 gives 45 / 20 = 2, and
            // adding 1 gives episode 3.
            int episode = Mathf.FloorToInt(levelId / MAX_LEVEL) + 1;

            CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.StartCheckingEpisode(episode, () =>
            {
                CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.TriggerTransitionIn(() =>
                {
                    // LoadLevel takes a one-based number, so levelId is shifted by one.
                    CyreVex.Utilities.SingletonMonoBehavior<LevelSpawner>.Instance.LoadLevel(levelId + 1);
                    CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_INGAME, () =>
                    {
                        CyreVex.Utilities.SingletonMonoBehavior<LevelSpawner>.Instance.PreloadScene();
                        CyreVex.Utilities.SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                    }, true, false);
                });
            });
        }
        else
        {
            CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_HEARTS);
        
         
        }
    }

}
