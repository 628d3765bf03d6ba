/*
 * Name-entry popup that keeps the input field's text. On OK, it stores that text as the player's
 * name and pops the popup with true.
 */
using UnityEngine;
using CyreVex.Utilities;
using CyreVex;
using CyreVex.SDK;

public class PopupName : PopupItem
{
    private string playerName = string.Empty;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_NAME;
    }

    public void OnOKButtonPressed()
    {
        // Null or empty input only logs a warning and keeps the popup open; whitespace-only text
        // is accepted.
        if (string.IsNullOrEmpty(playerName))
        {
            CyreVex.Logger.Warning("Show Error Notify: Input your Name, Bro", "[CyreVex]");
            return;
        }

        OfflineData.SetString(SaveString.PLAYER_NAME, playerName);
        SingletonPersistent<UIManager>.Instance.PopPopup(true);
    }

    public void OnInputValueChanged(string input)
    {
        playerName = input;
    }
}
