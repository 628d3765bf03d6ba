/*
 * Toggles the main HUD and in-game HUD roots as menus are pushed, and hides the in-game HUD when a
 * round result is raised. It also sends the settings, shop and pause buttons to UIManager as
 * popups. The two ShouldShow helpers decide visibility for each pushed menu type.
 */
using CyreVex;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;

public class HUD : MonoBehaviour {
    
    public GameObject MainHUD;
    public GameObject InGameHUD;
    
	public void OnPushMenuEvent(MenuType type)
	{
        // Menu types ordered at or after POPUP_SHOP in the enum leave both HUDs as they are, so
        // opening one of them over a menu does not hide that menu's HUD.
        if(type >= MenuType.POPUP_SHOP)
        {
            return;
        }
        MainHUD.SetActive(ShouldShowMainHUD(type));
        InGameHUD.SetActive(ShouldShowInGameHUD(type));
	}

    public void OnResultRaise(bool result)
    {
        InGameHUD.SetActive(false);
    }

    public void OnSettingButtonPressed()
    {
        UIManager.Instance.PushPopUp(MenuType.POPUP_SETTINGS);
    }

    public void OnPlusButtonPressed()
    {
        UIManager.Instance.PushPopUp(MenuType.POPUP_SHOP);
    }

    public void OnPauseButtonPressed()
    {
        UIManager.Instance.PushPopUp(MenuType.POPUP_PAUSE);
    }

    /// <summary>
    /// Only the main, result and level-select menus show the main HUD.
    /// </summary>
    bool ShouldShowMainHUD(MenuType type)
    {
        switch(type)
        {
            case MenuType.MENU_MAIN:
            case MenuType.MENU_RESULT:
            case MenuType.MENU_LEVEL_SELECT:
                return true;
            default:
                return false;
        }
    }

    bool ShouldShowInGameHUD(MenuType type)
    {
        return false;
    }
}
