/*
 * Items popup that refreshes its colour item group each time it gains focus.
 */
using CyreVex.SDK;
using UnityEngine;

public class PopupItems : PopupItem
{
    [Space]
    public ColorItemsGroup colorItemsGroup;
    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_ITEMS;
    }

    public override void OnMenuFocus()
    {
        colorItemsGroup.Refresh();
    }
}
