/*
 * Pause popup whose menu-select button closes it and, under a screen transition, pushes the main
 * menu. Once that push completes, it pushes level select without stacking, and the screen is
 * revealed only after both pushes.
 */
using CyreVex.Utilities;
using UnityEngine;

public class PopupPause : PopupItem
{
    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_PAUSE;
    }

    // On Clicked Menu Select Button
    public void OnMenuSelectButtonPressed()
    {
        SingletonPersistent<UIManager>.Instance.PopPopup(false);
        SingletonMonoBehavior<Transition>.Instance.TriggerTransitionIn(() => {
            SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_MAIN, () =>
            {
                SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_LEVEL_SELECT, () => {
                    SingletonMonoBehavior<Transition>.Instance.TriggerTransitionOut();
                }, isStack: false);
            });
        });
    }
}
