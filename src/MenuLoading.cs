/*
 * Shows a loading screen that downloads asset bundles through AssetBundleMgr and retries until a
 * download succeeds. Each attempt first waits while a notification popup is the current menu, then
 * runs the manager's download coroutine. On failure it shows a notification popup, so the next
 * attempt waits until the player dismisses it. Update mirrors the manager's progress in the bar
 * and label every frame.
 */
using CyreVex;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class MenuLoading : MenuItem
{
    [Space]
    public float MIN_LOADING_TIME = 1f;
    public ProgressBar progressBar;
    public TextMeshProUGUI progression;
    public TextMeshProUGUI DownloadStatus;
    /// <summary>
    /// Episode last passed to StartLoadingProcess. It stays -1 if the download coroutines are
    /// started directly, and that value then appears in error titles.
    /// </summary>
    private int currentEpisode = -1;

    public override MenuType GetMenuType()
    {
        return MenuType.MENU_LOADING;
    }

    public override void Awake()
    {
        base.Awake();
        progressBar.SetProgress(0);
        progression.text = "0%";
        DownloadStatus.text = string.Empty;
    }

    public void StartLoadingProcess(int episode, Action callbackDone)
    {
        currentEpisode = episode;
        StartCoroutine(StartDownloadEpisode(episode, callbackDone));
    }

    public IEnumerator StartDownloadEpisode(int episode, Action callbackDone = null)
    {
        DownloadStatus.text = string.Format(Localization.GetTextWithID("UI_LOADING_EPISODE"), episode);
        var loadingDone = false;
        var endOfFrame = new WaitForEndOfFrame();
        var startTime = DateTime.Now;

        // Loops until the manager reports success; a failed attempt leaves loadingDone false and
        // tries again.
        while (!loadingDone)
        {
            // Holds off the retry while the error popup from the previous attempt is on screen.
            while (CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.GetCurrentMenu().GetMenuType() == MenuType.POPUP_NOTIFICATION)
            {
                yield return endOfFrame;
            }

            yield return CyreVex.Utilities.SingletonPersistent<AssetBundleMgr>.Instance.StartDownloadEpisode(episode, (result, error) =>
            {
                if (result)
                {
                    loadingDone = true;
                }
                else
                {
                    // An error of "networking" gets the network message; any other error gets the
                    // storage message.
                    if (error.Equals("networking"))
                    {
                        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.ShowPopupNotification(string.Format(Localization.GetTextWithID("UI_EPISODE_ERROR"), episode), Localization.GetTextWithID("UI_EPISODE_ERROR_DES"));
                    }
                    else
                    {
                        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.ShowPopupNotification(string.Format(Localization.GetTextWithID("UI_EPISODE_ERROR"), currentEpisode), Localization.GetTextWithID("UI_EPISODE_STORAGE_ERR_DES"));
                    }
                }
            });

            yield return endOfFrame;
        }

        // Pads fast loads up to MIN_LOADING_TIME, measured from the first attempt. A 0.3 s load
        // with the default 1 s waits another 0.7 s before the callback; a load at or over the
        // minimum calls back at once.
        var loadingTime = (float)(DateTime.Now - startTime).TotalSeconds;
        var remainTime = MIN_LOADING_TIME - loadingTime;
        if (remainTime > 0)
        {
            yield return new WaitForSeconds(remainTime);
        }
        callbackDone?.Invoke();
    }

    /// <summary>
    /// Same retry loop for the remaining assets, with no minimum time and no completion callback;
    /// the caller sees completion when this coroutine finishes.
    /// </summary>
    public IEnumerator StartDownloadingAllAssets()
    {
        var loadingDone = false;
        var endOfFrame = new WaitForEndOfFrame();

        while (!loadingDone)
        {
            while (CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.GetCurrentMenu().GetMenuType() == MenuType.POPUP_NOTIFICATION)
            {
                yield return endOfFrame;
            }

            yield return CyreVex.Utilities.SingletonPersistent<AssetBundleMgr>.Instance.StartDownloadingAllOtherAssets((result, error) =>
            {
                loadingDone = result;
                if (!loadingDone)
                {
                    if (error.Equals("networking"))
                    {
                        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.ShowPopupNotification(string.Format(Localization.GetTextWithID("UI_EPISODE_ERROR"), currentEpisode), Localization.GetTextWithID("UI_EPISODE_ERROR_DES"));
                    }
                    else
                    {
                        CyreVex.Utilities.SingletonPersistent<UIManager>.Instance.ShowPopupNotification(string.Format(Localization.GetTextWithID("UI_EPISODE_ERROR"), currentEpisode), Localization.GetTextWithID("UI_EPISODE_STORAGE_ERR_DES"));
                    }
                }
            });

            yield return endOfFrame;
        }
    }

    private void Update()
    {
        // Progression is treated as a fraction and floored for the label, so 0.457 shows as 45%.
        var percentage = CyreVex.Utilities.SingletonPersistent<AssetBundleMgr>.Instance.Progression;
        progressBar.SetProgress(percentage);
        progression.text = $"{Mathf.FloorToInt(percentage * 100)}%";
    }
}
