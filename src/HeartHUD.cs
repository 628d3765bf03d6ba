/*
 * Shows the player's heart count against the heart cap and, while a refill countdown is pending, a
 * "next heart" timer that updates once a second. Refresh runs on enable and on app resume: it lets
 * the save data update hearts, redraws the count, then restarts the ticker from the stored
 * countdown time. Pausing or disabling stops the ticker.
 */
using System;
using System.Collections;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;

public class HeartHUD: MonoBehaviour
{
    public SaveGameData gameData;
    public TextMeshProUGUI HeartInfo;
    public GameObject DescriptionGroup;
    public TextMeshProUGUI Description;
    
    private Coroutine tickerCoroutine;
    private double remainSeconds;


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
        UpdateHeartInfo();
        CheckTickerCoroutine();
    }

    void UpdateHeartInfo()
    {
        // The cap is MaxHearts, plus MaxVIPHearts for VIP subscribers; with 5 and 3, a VIP holding
        // 2 hearts sees "2/8".
        HeartInfo.text = string.Format("{0}/{1}", GetHeartColorString(gameData.Hearts), GameSettings.MaxHearts + (SubscriptionMgr.Instance.IsVipMember ? GameSettings.MaxVIPHearts:0));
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

    /// <summary>
    /// Zero hearts is drawn red, a count above the cap green and anything else black, wrapped in a
    /// TextMeshPro color tag.
    /// </summary>
    public static string GetHeartColorString(int heart)
    {
        var hexString = "#000000";
        if(heart ==0)
        {
            hexString = "#FF7A7A";
        }else if(heart > (GameSettings.MaxHearts + (SubscriptionMgr.Instance.IsVipMember ? GameSettings.MaxVIPHearts:0)))
        {
            hexString = "#1FB315";
        }
        return string.Format("<color={0}>{1}</color>", hexString, heart);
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
        // Stopping the previous ticker first keeps a single coroutine counting at a time.
        ClearCoroutine();

        CalculateRemainTime();

        if (remainSeconds > 0.0)
        {
            tickerCoroutine = StartCoroutine(StartTicker());
        }
        else
        {
            DescriptionGroup.SetActive(false);
        }
    }

    private void CalculateRemainTime()
    {
        if (!string.IsNullOrWhiteSpace(gameData.CountDownTime))
        {
            // Remaining seconds are the stored countdown moment minus local now, so a moment in
            // the past gives zero or less and no ticker starts.
            remainSeconds = (DateTime.Parse(gameData.CountDownTime) - DateTime.Now).TotalSeconds;
        }
        else
        {
            remainSeconds = 0;
        }
    }

    private IEnumerator StartTicker()
    {
        DescriptionGroup.SetActive(true);
        WaitForSeconds wait1Second = new WaitForSeconds(1f);

        while (remainSeconds > 0.0)
        {
           
            // The post-decrement shows the current value and then lowers it by one, so 3.5 shows
            // 3.5, 2.5, 1.5 and 0.5, then the loop stops at the next check.
            Description.text = string.Format(Localization.GetTextWithID("NEXT_HEART"), Utils.GetTimeString(remainSeconds--));
            yield return wait1Second;
        }

        // When the countdown runs out, the timer group hides and the save data is asked to refresh
        // hearts.
        DescriptionGroup.SetActive(false);
        tickerCoroutine = null;
        gameData.RefreshHeart();
    }
}
