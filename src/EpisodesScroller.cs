/*
 * Drives the horizontal level-select scroll as snapping pages, one page per episode, with a row of
 * dots that marks the current page. UpdatePosition jumps or eases to the page of the current
 * level. A drag moves at most one page: OnValueChanged picks a neighbour once the view passes a
 * small threshold, and a touch-up in Update commits it and starts the FixedPosition ease. A
 * touch-down stops a running ease. While an ease runs, OnValueChanged ignores scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(ScrollRect))]
public class EpisodesScroller : MonoBehaviour
{
    public RoundInfo roundInfo;
    public SaveGameData gameData;
    public Transform dotGroup;
    public GameObject dotItemPrefab;
    public float speed = 0.5f;

    private const int maxLevelsPerEpisode = Episode.MAX_LEVEL;
    private ScrollRect scrollRect;
    /// <summary>
    /// itemIndex is the committed page. nextIndex is the page a drag in progress would settle on.
    /// </summary>
    private int itemIndex;
    private int nextIndex;
    private float spaceBetween;
    private float halfSpaceBetween;
    private int maxItems;
    private List<DotItem> dots;
    /// <summary>
    /// Non-null only while an ease is running. FixedPosition clears it when the ease finishes.
    /// </summary>
    private Coroutine fixedPositionCoroutine;
    private bool isStarted;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        // A last, partial episode gets its own page. For example, 45 levels gives 3 pages.
        maxItems = Mathf.CeilToInt(GameSettings.Levels.Count / (float)maxLevelsPerEpisode);
        // Normalized scroll distance between neighbouring pages. With 5 pages it is 0.25. A single
        // page counts as one step, so its position stays 0.
        spaceBetween = 1f / Mathf.Max(maxItems - 1, 1);
        halfSpaceBetween = spaceBetween / 2;
        InitializeDots();
    }

    private void Start()
    {
        CyreVex.Logger.Warning("Start call");
    }

    private void InitializeDots()
    {
        dots = new List<DotItem>();

        for (int i = 0; i < maxItems; i++)
        {
            DotItem item = GameObject.Instantiate(dotItemPrefab).GetComponent<DotItem>();
            item.SetActive(false);
            item.transform.SetParent(dotGroup);
            dots.Add(item);
        }
    }
    private void ActiveDot(int index)
    {
        for(int i=0, count = dots.Count; i < count; ++i)
        {
            dots[i].SetActive(index == i);
        }
    }
    public void UpdatePosition(bool force = false)
    {
        // Integer division maps a level to its page. For example, level 45 maps to page 2.
        itemIndex = roundInfo.CurrentLevel / maxLevelsPerEpisode;
        nextIndex = itemIndex;
        ActiveDot(itemIndex);

        if (force)
        {
            // A forced update jumps straight to the page. The clamp keeps the last page at no more
            // than 1.
            scrollRect.horizontalNormalizedPosition = Mathf.Min((itemIndex * spaceBetween), 1f);
        }
        else
        {
            fixedPositionCoroutine = StartCoroutine(FixedPosition(itemIndex * spaceBetween));
        }
    }

    private void Update()
    {
        if(InputWrapper.GetTouchDown(0) && fixedPositionCoroutine != null)
        {
            StopCoroutine(fixedPositionCoroutine);
            fixedPositionCoroutine = null;
        }
        if (InputWrapper.GetTouchUp(0))
        {
            if (nextIndex != itemIndex)
            {
                itemIndex = nextIndex;
            }
            // Snaps back to the committed page whenever the view has been left off it, including
            // after a drag that stayed under the threshold.
            if(scrollRect.horizontalNormalizedPosition != (itemIndex * spaceBetween)){
                fixedPositionCoroutine = StartCoroutine(FixedPosition(itemIndex * spaceBetween));
            }
        }
    }

    public void OnValueChanged(Vector2 changed)
    {
        if(fixedPositionCoroutine != null)
        {   
            return;
        }
        // The 0.005 margin stops tiny movements from switching pages. The target is capped at one
        // page from itemIndex, whatever the drag distance.
        if (scrollRect.horizontalNormalizedPosition > (itemIndex * spaceBetween) + 0.005f)
        {
            int tempIndex = Mathf.Min(itemIndex + 1, maxItems - 1);
            if(tempIndex != nextIndex)
            {
                nextIndex = tempIndex;
                ActiveDot(nextIndex);
            }
        }else
         if (scrollRect.horizontalNormalizedPosition < (itemIndex * spaceBetween) - 0.005f)
        {
            int tempIndex = Mathf.Max(itemIndex - 1, 0);
            if(tempIndex != nextIndex)
            {
                nextIndex = tempIndex;
                ActiveDot(nextIndex);
            }
        }else
        {
            nextIndex = itemIndex;
            ActiveDot(nextIndex);
        }
        // Allows an overscroll of half a page on each side. For example, with 5 pages the position
        // stays within −0.125 and 1.125.
        scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, -halfSpaceBetween, 1+halfSpaceBetween);

    }

    /// <summary>
    /// Eases from the current position to dest over speed seconds with an ease-out cubic curve.
    /// </summary>
    private IEnumerator FixedPosition(float dest)
    {
        var startValue = scrollRect.horizontalNormalizedPosition;
        var ticker = 0f;

        while(ticker < speed)
        {
            ticker += Time.deltaTime;
            scrollRect.horizontalNormalizedPosition = EasingFunction.EaseOutCubic(startValue, dest, ticker / speed);
            yield return new WaitForEndOfFrame();
        }

        fixedPositionCoroutine = null;
    }
}
