/*
 * Badge that shows the shop's new-item count, hidden when the count is zero; it updates on enable,
 * and others can call UpdateNotify to refresh it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopNotify : MonoBehaviour {
    public ShopData shopData;
    [Space]
    public GameObject Notification;
    public TextMeshProUGUI Number;

    void OnEnable()
    {
        UpdateNotify();
    }

    public void UpdateNotify()
    {
        int newItemCount = shopData.NewItemsCount;

        Notification.SetActive(newItemCount > 0);
        // The text is set even while the badge is hidden, so it is current when the badge next
        // shows.
        Number.text = newItemCount.ToString();
    }
}
