/*
 * Hearts popup that, the first time its show animation finishes, writes the FIRST_INIT_FIREBASE
 * key and raises InitFirebaseEvent.
 */
using CyreVex;
using CyreVex.SDK;
using UnityEngine;

public class PopupHeart : PopupItem
{
    [Space]
    public BasicEvent InitFirebaseEvent;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_HEARTS;
    }

    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();

        if (!OfflineData.ContainsKey(SaveString.FIRST_INIT_FIREBASE))
        {
            // Only the key's presence is checked, so storing false still prevents later raises.
            OfflineData.SetBool(SaveString.FIRST_INIT_FIREBASE, false);
            InitFirebaseEvent.Raise();
        }
    }
}
