/*
 * Facebook connect popup. It shows the login reward as +N on each enable, raises FBLoginEvent when
 * login is pressed, and closes itself through OnLoginSuccess.
 */
using CyreVex;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;

public class PopupConnect : PopupItem
{
    [Space]
    public TextMeshProUGUI plusNumber;
    public GameObject NormalGroup;
    public GameObject PlusGroup;
    public BasicEvent FBLoginEvent;

    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_CONNECT;
    }

    private void OnEnable()
    {
        plusNumber.text = $"+{GameSettings.LoginReward}";
    }

    // On Clicked Facebook Login Button
    public void OnFacebookLoginPressed()
    {
        FBLoginEvent.Raise();
    }

    public void OnLoginSuccess()
    {
        OnCloseButton();
    }
}
