/*
 * A button that plays a rewarded video through ISMediation on click. It becomes interactable if a
 * video is ready when enabled, or when a ready notice arrives while enabled. OnEnable registers
 * for those notices and OnDisable removes the registration. Callbacks set through
 * RegisterCallbacks are passed to ShowRewardedVideo at click time, so the latest registration
 * wins.
 */
using UnityEngine;
using UnityEngine.UI;
using CyreVex.Utilities;
using System;

[RequireComponent(typeof(Button))]
public class RewardedVideoButton : MonoBehaviour
{
    Button button;
    private void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);
    }

    Action<int, string> rewardedCallback;
    Action closeCallback;

    /// <summary>
    /// Checks readiness on each enable, because ready notices are not received while the button is
    /// disabled.
    /// </summary>
    private void OnEnable()
    {
        button.interactable = ISMediation.Instance.IsRewardedVideoReady();
        ISMediation.Instance.RegisterRewardedLoadedCallback(OnRewardedReady);
    }
    private void OnDisable()
    {
        ISMediation.Instance.UnRegisterRewardedLoadedCallback(OnRewardedReady);
    }
    void OnRewardedReady()
    {
        button.interactable = true;
    }

    void OnButtonClick()
    {
        ISMediation.Instance.ShowRewardedVideo(rewardedCallback, closeCallback);
    }

    /// <summary>
    /// Replaces both stored callbacks; a later call overwrites earlier ones.
    /// </summary>
    public void RegisterCallbacks(Action<int, string> rewardedCallback, Action closeCallback = null)
    {
        this.rewardedCallback = rewardedCallback;
        this.closeCallback = closeCallback;
    }
}
