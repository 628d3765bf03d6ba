/*
 * Popup that shows a title and description set through SetInfo; MenuLoading's download retries
 * wait while it is the current menu.
 */
using TMPro;
using UnityEngine;

public class PopupNotification : PopupItem
{
    [Space]
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_NOTIFICATION;
    }

    public void SetInfo(string title, string description)
    {
        Title.text = title;
        Description.text = description;
    }
}
