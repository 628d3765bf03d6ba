using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyreVex.Utilities;
using Logger = CyreVex.Logger;

/// <summary>
/// Shows the menus and the pop-ups. Both are kept as stacks of what is on screen, bottom first;
/// pop-ups always lie above the menus, and the current menu is the top pop-up, or the top menu
/// when no pop-up is open. Each <see cref="MenuItem"/> is loaded from Resources the first time it
/// is asked for and kept for the next time.
/// </summary>
public class UIManager : SingletonPersistent<UIManager> {

    [Tooltip("Every menu and pop-up that can be shown, with the path of its prefab under Resources.")]
    public List<MenuDef> menuDefs = new List<MenuDef>();

    /// <summary>
    /// Parents by <see cref="MenuPosition"/>: menus under the background, pop-ups under the
    /// foreground, and full-screen overlays (the intro) above both.
    /// </summary>
    [Header("Parents")]
    public Transform backgroundParent;
    public Transform foregroundParent;
    public Transform overlayParent;

    /// <summary>
    /// Handed to each menu, which raises them as its show and hide animations start. Pop-ups get
    /// their own pair, so listeners of the menus (e.g. the HUD) are not told of pop-ups.
    /// </summary>
    [Header("Events")]
    public MenuTypeEvent PushMenuEvent;
    public MenuTypeEvent PopMenuEvent;
    public MenuTypeEvent PushPopupEvent;
    public MenuTypeEvent PopPopupEvent;

    [Space]
    public Notification notification;

    private readonly Dictionary<MenuType, MenuItem> cachedMenus = new Dictionary<MenuType, MenuItem>();
    private readonly List<MenuItem> menuStack = new List<MenuItem>();
    private readonly List<MenuItem> popupStack = new List<MenuItem>();

    /// <summary>
    /// The item last given focus; it is defocused as soon as anything covers or removes it.
    /// </summary>
    private MenuItem focusedItem;
    private int runningTransitions;

    #region Menus
    /// <summary>
    /// Shows the menu of type. With isStack the menus on screen are hidden and the new one takes
    /// their place; without it the new one is shown over the current menu, which stays on screen
    /// (e.g. the loading menu over the menu it loads for) until a later stacking push or pop
    /// removes it. With playAnimation false the switch is made at once, without the menus' show
    /// and hide animations, for callers that already cover the screen with a transition. callback
    /// runs once the new menu is shown and has focus.
    /// </summary>
    public void PushMenu(MenuType type, Action callback = null, bool isStack = true, bool playAnimation = true) {
        var menu = GetMenu(type, GetParent(MenuPosition.BACKGROUND));
        if (menu == null) {
            return;
        }

        var hidden = new List<MenuItem>();
        if (isStack) {
            hidden.AddRange(menuStack);
            menuStack.Clear();
        }
        // A menu already on screen is moved to the top and shown again, never hidden.
        hidden.Remove(menu);
        menuStack.Remove(menu);
        menuStack.Add(menu);

        menu.SetPushMenuEvent(PushMenuEvent);
        menu.SetPopMenuEvent(PopMenuEvent);

        DefocusIfCovered();
        StartCoroutine(Transiting(menu, hidden, playAnimation, callback));
    }

    /// <summary>
    /// Hides the top menu, or every menu with popAll; the one below, already on screen, gets focus
    /// again when no pop-up is open. callback runs once the hiding has ended, also when there was
    /// no menu to pop.
    /// </summary>
    public void PopMenu(bool popAll, Action callback = null) {
        StartCoroutine(Transiting(null, TakeFromTop(menuStack, popAll), true, callback));
    }
    #endregion

    #region Popups
    /// <summary>
    /// Shows the pop-up of type over everything on screen. callback runs once it is shown.
    /// </summary>
    public void PushPopUp(MenuType type, Action callback = null) {
        PushPopUp(type, callback, true);
    }

    /// <summary>
    /// Hides the top pop-up, or every pop-up with popAll, and gives focus back to what is then on
    /// top. callback runs once the hiding has ended.
    /// </summary>
    public void PopPopup(bool popAll, Action callback = null) {
        StartCoroutine(Transiting(null, TakeFromTop(popupStack, popAll), true, callback));
    }

    private void PushPopUp(MenuType type, Action callback, bool playAnimation) {
        var popup = GetMenu(type, GetParent(MenuPosition.FOREGROUND));
        if (popup == null) {
            return;
        }

        popupStack.Remove(popup);
        popupStack.Add(popup);

        popup.SetPushMenuEvent(PushPopupEvent);
        popup.SetPopMenuEvent(PopPopupEvent);

        DefocusIfCovered();
        StartCoroutine(Transiting(popup, new List<MenuItem>(), playAnimation, callback));
    }

    /// <summary>
    /// An error or information pop-up with the given texts.
    /// </summary>
    public void ShowPopupNotification(string title, string description) {
        // The texts are set before the pop-up is shown, so its show animation already has them.
        var popup = (PopupNotification)GetMenu(MenuType.POPUP_NOTIFICATION, GetParent(MenuPosition.FOREGROUND));
        popup.SetInfo(title, description);
        PushPopUp(MenuType.POPUP_NOTIFICATION);
    }
    #endregion

    #region State
    /// <summary>
    /// The top pop-up, else the top menu, else null.
    /// </summary>
    public MenuItem GetCurrentMenu() {
        if (popupStack.Count > 0) {
            return popupStack[popupStack.Count - 1];
        }
        if (menuStack.Count > 0) {
            return menuStack[menuStack.Count - 1];
        }
        return null;
    }

    /// <summary>
    /// True while a menu or pop-up is on screen, i.e. while GetCurrentMenu is not null.
    /// </summary>
    public bool HasMenuOnScreen() {
        return menuStack.Count > 0 || popupStack.Count > 0;
    }

    /// <summary>
    /// True from a push or pop until its animations have ended and its callback has run.
    /// </summary>
    public bool IsMenuInTransition() {
        return runningTransitions > 0;
    }

    /// <summary>
    /// The parent for full-screen overlays (<see cref="MenuPosition.OVERLAY"/>), above every menu
    /// and pop-up.
    /// </summary>
    public Transform GetOverlayTransform() {
        return GetParent(MenuPosition.OVERLAY);
    }
    #endregion

    #region Notifications & Episodes
    /// <summary>
    /// A short text shown over the game for a moment, e.g. "No internet connection".
    /// </summary>
    public void Notify(string content) {
        notification.ShowNotification(content);
    }

    /// <summary>
    /// Makes sure the bundles of episode are loaded before callback runs. When they are, callback
    /// runs at once; otherwise the loading menu is shown over the current menu, downloads them and
    /// then runs callback with the loading menu still on top, for the caller to pop or replace.
    /// </summary>
    public void StartCheckingEpisode(int episode, Action callback) {
        if (SingletonPersistent<AssetBundleMgr>.Instance.IsAssetBundleReady(episode)) {
            callback?.Invoke();
            return;
        }

        PushMenu(MenuType.MENU_LOADING, () => {
            var loading = GetMenu(MenuType.MENU_LOADING, GetParent(MenuPosition.BACKGROUND)) as MenuLoading;
            loading.StartLoadingProcess(episode, callback);
        }, isStack: false);
    }

    /// <summary>
    /// Drops every loaded menu and pop-up and shows the ones that were on screen again, freshly
    /// loaded and without animation, e.g. so that their texts follow a new language. callback runs
    /// once they are all shown.
    /// </summary>
    public void ResetAllUI(Action callback) {
        var menuTypes = new List<MenuType>();
        var popupTypes = new List<MenuType>();
        menuStack.ForEach(item => menuTypes.Add(item.GetMenuType()));
        popupStack.ForEach(item => popupTypes.Add(item.GetMenuType()));

        DropFocus();
        menuStack.Clear();
        popupStack.Clear();
        foreach (var item in cachedMenus.Values) {
            if (item != null) {
                Destroy(item.gameObject);
            }
        }
        cachedMenus.Clear();

        if (menuTypes.Count + popupTypes.Count == 0) {
            callback?.Invoke();
            return;
        }

        // Pushed bottom first; only the last push calls back, and pushes finish in order since
        // none of them animates.
        for (int i = 0; i < menuTypes.Count; i++) {
            bool isLast = i == menuTypes.Count - 1 && popupTypes.Count == 0;
            PushMenu(menuTypes[i], isLast ? callback : null, false, false);
        }
        for (int i = 0; i < popupTypes.Count; i++) {
            PushPopUp(popupTypes[i], i == popupTypes.Count - 1 ? callback : null, false);
        }
    }
    #endregion

    #region Internal
    /// <summary>
    /// The cached item of type, loaded and instantiated under parent the first time (and again
    /// after it was destroyed). Null, with an error logged, for a type without a usable MenuDef.
    /// </summary>
    private MenuItem GetMenu(MenuType type, Transform parent) {
        MenuItem menu;
        if (cachedMenus.TryGetValue(type, out menu) && menu != null) {
            return menu;
        }

        var def = menuDefs.Find(d => d != null && d.type == type);
        if (def == null) {
            Logger.Error("No MenuDef for " + type, "[UIManager]");
            return null;
        }

        var prefab = Resources.Load<GameObject>(def.resourcePath);
        if (prefab == null) {
            Logger.Error("No prefab for " + type + " at Resources/" + def.resourcePath, "[UIManager]");
            return null;
        }

        var instance = Instantiate(prefab);
        instance.transform.SetParent(parent, false);
        menu = instance.GetComponent<MenuItem>();
        if (menu == null) {
            Logger.Error("The prefab of " + type + " has no MenuItem", "[UIManager]");
            Destroy(instance);
            return null;
        }

        cachedMenus[type] = menu;
        return menu;
    }

    private Transform GetParent(MenuPosition position) {
        switch (position) {
            case MenuPosition.BACKGROUND:
                return backgroundParent;
            case MenuPosition.FOREGROUND:
                return foregroundParent;
            default:
                return overlayParent;
        }
    }

    /// <summary>
    /// Removes the top item, or all with all, from stack, and returns them top first.
    /// </summary>
    private List<MenuItem> TakeFromTop(List<MenuItem> stack, bool all) {
        var taken = new List<MenuItem>();
        while (stack.Count > 0) {
            taken.Add(stack[stack.Count - 1]);
            stack.RemoveAt(stack.Count - 1);
            if (!all) {
                break;
            }
        }
        DefocusIfCovered();
        return taken;
    }

    /// <summary>
    /// Hides the items of hidden and shows shown (when not null) together, waits for their
    /// animations, turns off the hidden ones that are no longer on screen, gives focus to the
    /// current menu and runs callback.
    /// </summary>
    private IEnumerator Transiting(MenuItem shown, List<MenuItem> hidden, bool playAnimation, Action callback) {
        runningTransitions++;

        foreach (var item in hidden) {
            if (item == null || !item.gameObject.activeSelf) {
                continue;
            }
            if (playAnimation) {
                item.PlayHideAnimation();
            }
            else {
                item.OnStartPlayingAnimHide();
                item.OnEndPlayingAnimHide();
            }
        }

        if (shown != null) {
            shown.gameObject.SetActive(true);
            shown.transform.SetAsLastSibling();
            if (playAnimation) {
                shown.PlayShowAnimation();
            }
            else {
                shown.OnStartPlayingAnimShow();
                shown.OnEndPlayingAnimShow();
            }
        }

        while ((shown != null && shown.IsInAnimation()) || hidden.Exists(item => item != null && item.IsInAnimation())) {
            yield return null;
        }

        foreach (var item in hidden) {
            // An item pushed again while it was hiding stays on.
            if (item != null && !menuStack.Contains(item) && !popupStack.Contains(item)) {
                item.gameObject.SetActive(false);
            }
        }

        runningTransitions--;
        RefreshFocus();
        callback?.Invoke();
    }

    /// <summary>
    /// Defocuses the focused item once it is no longer the current menu.
    /// </summary>
    private void DefocusIfCovered() {
        if (focusedItem != null && focusedItem != GetCurrentMenu()) {
            DropFocus();
        }
    }

    private void DropFocus() {
        if (focusedItem != null) {
            focusedItem.OnMenuDefocus();
        }
        focusedItem = null;
    }

    /// <summary>
    /// Gives focus to the current menu unless it has it or is still animating (its own transition
    /// focuses it when done), and raises the focus event with its type.
    /// </summary>
    private void RefreshFocus() {
        var current = GetCurrentMenu();
        if (current == focusedItem) {
            return;
        }
        DropFocus();
        if (current == null || current.IsInAnimation()) {
            return;
        }

        focusedItem = current;
        current.OnMenuFocus();

        var holder = SingletonPersistent<SOHolder>.Instance;
        if (holder != null && holder.MenuFocus != null) {
            holder.MenuFocus.Raise(current.GetMenuType());
        }
    }
    #endregion
}
