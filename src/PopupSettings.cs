/*
 * Settings popup that, on each enable, shows the current language's sprite at native size. It
 * shows the disconnect button only while Facebook holds an access token. Its handlers send a
 * tracking event and open the Discord invite, hide the disconnect button after logout, and open
 * the language popup.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupSettings : PopupItem
{
    public Image CurrentLanguage;
    public GameObject DisconnectButton;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_SETTINGS;
    }

    private void OnEnable()
    {
        CurrentLanguage.sprite = SingletonPersistent<Localization>.Instance.CurrentLanguageInfo.sprite;
        CurrentLanguage.SetNativeSize();

        DisconnectButton.SetActive(SingletonPersistent<FBManager>.Instance.HasAccessToken());
    }

    // On Clicked Discord Button
    public void OnDiscordButtonPressed()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_CONNECT_DISCORD);
        Application.OpenURL("https://discord.gg/INVITE_CODE");
    }

    public void OnFacebookLogout()
    {
        // Only hides the button; no logout call is made in this method.
        DisconnectButton.SetActive(false);
    }

    // On Clicked Language Button
    public void OnLanguageButtonPressed()
    {
        SingletonPersistent<UIManager>.Instance.PushPopUp(MenuType.POPUP_LANGUAGE);
    }
}
