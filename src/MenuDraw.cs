/*
 * Drives the drawing screen. When the show animation starts, it registers for rewarded-video
 * loads, enables the hint button only if a video is ready, hides the save button and writes the
 * level number. When the show animation ends, it raises ActiveDrawModule and reveals the back,
 * erase and hint buttons. When the hide animation starts, it raises DeactiveDrawModule. The button
 * handlers forward to tracking, events or the UI manager.
 */
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using TMPro;
using UnityEngine;

public class MenuDraw : MenuItem
{
    [Space]
    public BasicEvent ActiveDrawModule;
    public BasicEvent DeactiveDrawModule;
    public BasicEvent EraseButtonEvent;

    [Space]
    public TextMeshProUGUI LevelInfo;
    public TextMeshProUGUI InfoContent;
    public RoundInfo roundInfo;

    [Space]
    public CustomizeButton HintButton;
    public GameObject BackButton;
    public GameObject EraseButton;
    public GameObject SaveButton;

    public override MenuType GetMenuType()
    {
        return MenuType.MENU_DRAW;
    }
  
    public override void OnEndPlayingAnimShow()
    {
        base.OnEndPlayingAnimShow();

        ActiveDrawModule.Raise();
        BackButton.SetActive(true);
        EraseButton.SetActive(true);
        HintButton.gameObject.SetActive(true);
    }
    
    public void OnHintButtonPressed()
    {
        SingletonPersistentAutoCreate<TrackingManager>.Instance.SendEvent(EventsDef.PRESS_HINT_BUTTON, roundInfo.GetCurrentItemName());
    }

    public void UpdateContent()
    {
        // UI_DRAW is a format string whose {0} receives the current item name with its prefix,
        // wrapped in a colour tag.
        InfoContent.text = string.Format(Localization.GetTextWithID("UI_DRAW"), string.Format("<color=#FF7A7A>{0}</color>", roundInfo.GetCurrentItemNameWithPrefix()));
    }

    public override void OnStartPlayingAnimShow()
    {
        base.OnStartPlayingAnimShow();

        SingletonPersistent<ISMediation>.Instance.RegisterRewardedLoadedCallback(OnRewardVideoLoaded);
        // The button stays disabled until a rewarded video is ready; OnRewardVideoLoaded enables
        // it once one loads.
        HintButton.SetEnable(SingletonPersistent<ISMediation>.Instance.IsRewardedVideoReady());
        SaveButton.SetActive(false);
        // CurrentLevel is zero-based here, so index 0 is shown as level 1.
        LevelInfo.text = $"{Localization.GetTextWithID("UI_LEVEL")} {roundInfo.CurrentLevel + 1}";
    }

    public override void OnStartPlayingAnimHide()
    {
        base.OnStartPlayingAnimHide();

        DeactiveDrawModule.Raise();
    }

    private void OnRewardVideoLoaded()
    {
        HintButton.SetEnable(true);
    }

    // On Clicked Erase Button
    public void OnEraseButtonPressed()
    {
        EraseButtonEvent.Raise();
    }

    // On Clicked Back Button
    public void OnBackButton()
    {
        SingletonPersistent<UIManager>.Instance.PushMenu(MenuType.MENU_INGAME);
    }

    private void Update()
    {
        
    }
}
