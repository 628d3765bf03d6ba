/*
 * Base popup whose close button pops the top popup through UIManager, passing false.
 */
using UnityEngine;
using CyreVex.Utilities;

public class PopupItem : MenuItem
{
    public virtual void OnCloseButton()
    {
        SingletonPersistent<UIManager>.Instance.PopPopup(false);
    }
}
