/*
 * Update prompt popup whose button logs a tracking event and opens the store page for this app's
 * own identifier.
 */
using UnityEngine;
using CyreVex.SDK;
using CyreVex.Utilities;

public class PopupUpdate : PopupItem {
    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_UPDATE;
    }

    public void OnClickUpdate()
    {
        TrackingManager.Instance.SendEvent(EventsDef.PRESS_UPDATEGAME_BUTTON, null);
        Application.OpenURL("market://details?id=" + Application.identifier);
    }
}
