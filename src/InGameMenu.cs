/*
 * Menu item for the in-game screen: every activation spends one heart, and the draw button pushes
 * the draw menu.
 */
using UnityEngine;
using CyreVex.Utilities;

public class InGameMenu: MenuItem
{
    public SaveGameData gameData;
    public override MenuType GetMenuType()
    {
        return MenuType.MENU_INGAME;
    }

    private void OnEnable() {
        gameData.AddHearts(-1);
    }

    public void OnDrawButtonPressed()
    {
        UIManager.Instance.PushMenu(MenuType.MENU_DRAW);
    }
}
