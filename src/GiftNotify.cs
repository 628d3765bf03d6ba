/*
 * Shows the pending-gift count as a badge, capped at "99+", and hides the badge when there are no
 * gifts.
 */
using UnityEngine;
using TMPro;
using CyreVex.Utilities;
using CyreVex;

public class GiftNotify : MonoBehaviour
{
    public TextMeshProUGUI number;
    public GameObject Notify;
    private bool isStartCall;

    public void Start()
    {
        isStartCall = true;
        UpdateGiftNotification();
    }

    public void UpdateGiftNotification()
    {
        // Calls made before Start are ignored, and Start then performs the first update itself.
        if (!isStartCall) { return; }

        number.text = SingletonPersistent<Messenger>.Instance.GiftCount > 99 ? "99+" : SingletonPersistent<Messenger>.Instance.GiftCount.ToString();
        Notify.SetActive(SingletonPersistent<Messenger>.Instance.GiftCount > 0);
    }
}
