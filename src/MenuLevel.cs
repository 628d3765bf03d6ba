/*
 * Builds the level-select screen once, in Awake, by creating one Episode per banner-backed
 * episode. Each episode gets its banner, round info, save data and index, is stretched to the
 * canvas width and is parented under EpisodeParent. Every enable sends a tracking event, and every
 * show repositions the episode scroller.
 */
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;

public class MenuLevel : MenuItem
{
    [Space]
    public RoundInfo roundInfo;
    public EpisodesScroller epsSroller;
    public SaveGameData saveGameData;

    [Space]
    public GameObject EpisodePrefab;
    public Transform EpisodeParent;
    public Sprite[] episodeBanner;

    /// <summary>
    /// Guards Initialize so the episodes are built only once per component.
    /// </summary>
    private bool isInitialized;

    public override MenuType GetMenuType()
    {
        return MenuType.MENU_LEVEL_SELECT;
    }

    public override void Awake()
    {
        base.Awake();

        Initialize();
    }

    private void Initialize()
    {
        if (!isInitialized)
        {
            // Requires a GameObject named Canvas that has a RectTransform; its width sizes every
            // episode.
            var canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
            // Each episode holds up to 20 levels, a last partial one included, and the count is
            // capped by the banner array so every episode index has a banner.
            int episodeCount = Mathf.Min(Mathf.CeilToInt(GameSettings.Levels.Count / (float)Episode.MAX_LEVEL), episodeBanner.Length);
            Episode episode;
            RectTransform episodeRect;
            for (int i = 0; i < episodeCount; i++)
            {
                episode = Instantiate(EpisodePrefab).GetComponent<Episode>();
                episode.SetBanner(episodeBanner[i]);
                episode.SetRoundInfo(roundInfo);
                episode.SetSaveGameData(saveGameData);
                episode.Initialize(i);

                episodeRect = episode.GetComponent<RectTransform>();
                // Only the width changes; each episode keeps the prefab's height.
                episodeRect.sizeDelta = new Vector2(canvasRect.sizeDelta.x, episodeRect.sizeDelta.y);
                episode.transform.SetParent(EpisodeParent);
            }

            isInitialized = true;
        }
    }

    private void OnEnable()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.REACH_MENU_SELECT_SCREEN);
    }

    public override void OnStartPlayingAnimShow()
    {
        base.OnStartPlayingAnimShow();

        epsSroller.UpdatePosition(true);
    }
}
