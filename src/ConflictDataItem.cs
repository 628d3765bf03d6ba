/*
 * Fills one row that shows a player's synced progress: a name, the level, and hearts out of the
 * allowed maximum.
 */
using UnityEngine;
using TMPro;

public class ConflictDataItem : MonoBehaviour
{
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI Levels;
    public TextMeshProUGUI Hearts;

    public void SetInfo(string playerName, SyncGameData data)
    {
        PlayerName.text = playerName;
        // LevelsUnlocked is zero-based, so a value of 4 is shown as "LEVEL 5".
        Levels.text = string.Format("LEVEL {0}", data.LevelsUnlocked + 1);
        // The maximum is the base heart count plus the VIP extra, and the extra counts only while
        // the current user is a VIP member.
        Hearts.text = string.Format("{0}/{1}", HeartHUD.GetHeartColorString(data.Hearts),
            GameSettings.MaxHearts + (CyreVex.Utilities.SingletonMonoBehavior<SubscriptionMgr>.Instance.IsVipMember ? GameSettings.MaxVIPHearts : 0));
    }
}
