/*
 * Rating popup that shows the rate panel on each enable and reveals the thank-you panel based on
 * which position was tapped.
 */
using UnityEngine;
using TMPro;
using CyreVex.Utilities;
using UnityEngine.UI;
using CyreVex;

public class PopupRate : PopupItem
{
    [Space]
    public GameObject objRate;
    public GameObject objThankyou;

    /// <summary>
    /// Counts taps on positions other than 0 and 4 since the last enable.
    /// </summary>
    private int tapCount = 0;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_RATE;
    }

    private void OnEnable()
    {
        objRate.SetActive(true);
        objThankyou.SetActive(false);
        tapCount = 0;
    }

    /// <summary>
    /// Position 4 opens the store listing for Application.identifier and thanks at once, and
    /// position 0 also thanks at once. Any other position thanks on the second such tap, for
    /// example position 2 followed by position 1.
    /// </summary>
    public void OnRateStart(int pos)
    {
        if (pos == 4)
        {
            GoToVote();
            objThankyou.SetActive(true);
        }
        else
        {
            if (pos == 0)
                objThankyou.SetActive(true);
            else
            {
                tapCount++;
                if (tapCount > 1)
                    objThankyou.SetActive(true);
            }
        }
    }


    private void GoToVote()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
