/*
 * Shows local and cloud save data side by side while SyncDataManager reports a conflict, labelled
 * with the guest text and the Facebook user name. With no conflict, it deactivates itself as soon
 * as it is enabled.
 */
using CyreVex.Utilities;
using UnityEngine;

public class PopupConflict : PopupItem
{
    [Space]
    public ConflictDataItem LocalData;
    public ConflictDataItem CloudData;
    public SaveGameData saveGameData;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_CONFLICT;
    }

    private void OnEnable()
    {
        if (!SingletonPersistent<SyncDataManager>.Instance.IsConflictData)
        {
            gameObject.SetActive(false);
            return;
        }

        LocalData.SetInfo(Localization.GetTextWithID("UI_GUEST"), saveGameData.LocalData);
        CloudData.SetInfo(SingletonPersistent<FBManager>.Instance.GetUserName(), SingletonPersistent<SyncDataManager>.Instance.OnlineData);
    }
}
