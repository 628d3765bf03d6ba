/*
 * Plays the story cinematic as a menu. Each time its show animation starts, it hides the skip
 * button and restarts a coroutine that reveals the button after DelayTimeForShowingSkip seconds.
 * When the hide animation ends, it stops that coroutine and marks the story watched unless skip
 * was pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuCinematic : MenuItem
{
    [Space]
    public float DelayTimeForShowingSkip = 3f;

    [Space]
    public SaveGameData gameData;

    [Space]
    public GameObject SkipButton;

    private bool isSkipCinematic = default;
    private Coroutine showSkipCoroutine = default;

    public override MenuType GetMenuType()
    {
        return MenuType.MENU_CINEMATIC;
    }

    public override void OnStartPlayingAnimShow()
    {
        base.OnStartPlayingAnimShow();

        SkipButton.SetActive(false);
        isSkipCinematic = false;

        // Stops a reveal left over from an earlier showing so that only one delay runs at a time.
        if (showSkipCoroutine != null)
        {
            StopCoroutine(showSkipCoroutine);
        }

        showSkipCoroutine = StartCoroutine(ShowSkipBtnWithDelay());
    }

    public override void OnEndPlayingAnimHide()
    {
        base.OnEndPlayingAnimHide();

        if (showSkipCoroutine != null)
        {
            StopCoroutine(showSkipCoroutine);
            showSkipCoroutine = null;
        }

        if (!isSkipCinematic)
        {
            gameData.FinishWatchStory();
        }
    }

    private IEnumerator ShowSkipBtnWithDelay()
    {
        yield return new WaitForSeconds(DelayTimeForShowingSkip);
        SkipButton.SetActive(true);
        // Clears its own handle so the hide path does not try to stop a coroutine that has already
        // finished.
        showSkipCoroutine = null;
    }

    public void OnSkipButtonPressed()
    {
        // Only records the skip, which keeps FinishWatchStory from running when the hide animation
        // ends.
        isSkipCinematic = true;
    }
}
