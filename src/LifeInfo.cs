/*
 * Draws one icon per heart slot, filled for hearts the player owns and empty for the rest, plus a
 * refill countdown text that updates once a second. Refresh runs on enable, on resume and after a
 * rewarded video; it updates hearts in the save data, redraws the icons and restarts the
 * countdown. A rewarded video grants one heart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LifeInfo: MonoBehaviour
{
    public GameObject HeartPref;
    public Transform HeartsContainer;
    public Sprite[] HeartSprites;
    public TextMeshProUGUI Description;

    public RewardedVideoButton rewardedButton;
    public SaveGameData gameData;

    /// <summary>
    /// Indices into HeartSprites: the full sprite is first, the empty sprite second.
    /// </summary>
    private const int EMPTY = 1, FILL = 0;
    private List<Image> hearts = new List<Image>();
    private Coroutine tickerCoroutine;
    private double remainSeconds;


    private void Awake()
    {
        rewardedButton.RegisterCallbacks(OnRewardedCallback);
        InitHeartPools();
    }

    /// <summary>
    /// Called only from Awake, so the list starts empty. The HeartPref image itself becomes slot 0
    /// and clones under HeartsContainer fill the rest, for example 5 slots are the prefab plus 4
    /// clones. The slot count, including VIP extras, is fixed at that point.
    /// </summary>
    private void InitHeartPools()
    {
        if(hearts.Count<GameSettings.MaxHearts + (SubscriptionMgr.Instance.IsVipMember ? GameSettings.MaxVIPHearts:0))
        {
            if(hearts.Count == 0)
            {
                hearts.Add(HeartPref.GetComponent<Image>());
            }
            for(int index = 1; index < GameSettings.MaxHearts + (SubscriptionMgr.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0); ++ index)
            {
                var heart = GameObject.Instantiate(HeartPref).GetComponent<Image>();
                heart.transform.SetParent(HeartsContainer, false);
                hearts.Add(heart);
            }

        }
    }

    private void RefreshHearts()
    {
        for (int i = 0, iLen = hearts.Count; i < iLen; ++i)
        {
            // Slots below the heart count are filled, so 3 hearts in 5 slots shows three full
            // icons and two empty ones.
            hearts[i].sprite = i < gameData.Hearts ? HeartSprites[FILL] : HeartSprites[EMPTY];
            hearts[i].SetNativeSize();
        }
    }

    private void OnRewardedCallback(int amount, string itemName)
    {
        TrackingManager.Instance.SendEvent(EventsDef.HEART_REWARDED);
        gameData.AddHearts(1);
        Refresh();
    }

    private void OnEnable()
    {
        Refresh();
    }

    private void OnDisable()
    {
        ClearCoroutine();
    }

    public void Refresh()
    {
        gameData.RefreshHeart();
        RefreshHearts();
        CheckTickerCoroutine();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            ClearCoroutine();
        }
        else
        {
            Refresh();
        }
    }

    private void ClearCoroutine()
    {
        if (tickerCoroutine != null)
        {
            StopCoroutine(tickerCoroutine);
            tickerCoroutine = null;
        }
    }

    private void CheckTickerCoroutine()
    {
        // Stopping any running ticker first keeps two coroutines from writing the text.
        ClearCoroutine();

        CalculateRemainTime();

        if (remainSeconds > 0.0)
        {
            tickerCoroutine = StartCoroutine(StartTicker());
        }
        else
        {
            Description.text = string.Empty;
        }
    }

    private void CalculateRemainTime()
    {
        if (!string.IsNullOrWhiteSpace(gameData.CountDownTime))
        {
            CyreVex.Logger.Info("CountDownTime: " + gameData.CountDownTime);

            // A countdown moment in the past gives zero or less, which clears the text instead of
            // ticking.
            remainSeconds = (DateTime.Parse(gameData.CountDownTime) - DateTime.Now).TotalSeconds;
        }
        else
        {
            remainSeconds = 0;
        }
    }

    private IEnumerator StartTicker()
    {
        WaitForSeconds wait1Second = new WaitForSeconds(1f);

        while (remainSeconds > 0.0)
        {
           
            // Shows the current value and then drops it by one each second; the loop ends once it
            // reaches zero or below.
            Description.text = string.Format(Localization.GetTextWithID("NEXT_HEART"), Utils.GetTimeString(remainSeconds--));
            yield return wait1Second;
        }

        Description.text = string.Empty;
        tickerCoroutine = null;
        // On expiry only the save data is refreshed; the icons redraw on the next Refresh.
        gameData.RefreshHeart();
    }

}
