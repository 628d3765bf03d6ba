/*
 * Subscription offer popup that hides the ad banner while open and shows the weekly price once the
 * store has finished loading products. While prices are still loading, a coroutine shows a loading
 * text and polls each frame. On close, that coroutine is stopped. A non-member then gets the
 * banner back, and a member gets hearts topped up to the combined normal and VIP cap. The buttons
 * open the legal pages or raise the buy event with the subscription product ID.
 */
using TMPro;
using UnityEngine;
using CyreVex.SDK;
using CyreVex.Utilities;
using System.Collections;

public class PopupSubscription : PopupItem {
    public SaveGameData gameData;
    public StringEvent BuyItemPressed;
    public BasicEvent HeartChangedEvent;
    public TextMeshProUGUI PricePerWeek;
    /// <summary>
    /// Kept so OnDisable can stop the polling if the popup closes before prices arrive.
    /// </summary>
    Coroutine waitingCoroutine;
    public override MenuType GetMenuType()
    {
        return MenuType.POPUP_SUBSCRIPTION;
    }

    void OnEnable()
    {
        ISMediation.Instance.HideBanner();
        if (IAPHelper.Instance.IsFinishGetProducts)
        {
            PricePerWeek.text = string.Format(Localization.GetTextWithID("UI_SUBSCRIPTION_TRAIL"),
                                              IAPHelper.Instance.GetPackagePrice("com.cyrevex.draw.story.vipsub"));
        }
        else
        {
            waitingCoroutine = StartCoroutine(StartWaitingPrice());
        }
    }

    IEnumerator StartWaitingPrice()
    {
        PricePerWeek.text = Localization.GetTextWithID("UI_LOADING");
        // Polls once per frame until the store reports that products are loaded, then fills the
        // price in the localized trial text.
        while(!IAPHelper.Instance.IsFinishGetProducts)
        {
            yield return null;
        }
        PricePerWeek.text = string.Format(Localization.GetTextWithID("UI_SUBSCRIPTION_TRAIL"),
                                              IAPHelper.Instance.GetPackagePrice("com.cyrevex.draw.story.vipsub"));
        // Cleared so that OnDisable does not try to stop a coroutine that has already finished.
        waitingCoroutine = null;
    }

    void OnDisable()
    {
        if(waitingCoroutine != null)
        {
            StopCoroutine(waitingCoroutine);
            waitingCoroutine = null;
        }
        
        if (!SubscriptionMgr.Instance.IsVipMember)
        {
            ISMediation.Instance.ShowBanner();
        }
        else
        {
            // Tops the member up to MaxHearts plus MaxVIPHearts: with a cap of 10 and 4 hearts
            // held, 6 are added.
            int addHeart = GameSettings.MaxHearts + GameSettings.MaxVIPHearts - gameData.Hearts;
            if (addHeart > 0)
            {
                gameData.AddHearts(addHeart);
            }
            else
            {
                // At or above the cap no hearts are added, but the heart display is still told to
                // update.
                HeartChangedEvent.Raise();
            }
        }
    }

    public void OnPrivacyPolicy()
    {
        Application.OpenURL("http://www.cyrevex.example?open=privacy-policy");
    }

    public void OnTermsUse()
    {
        Application.OpenURL("http://www.cyrevex.example?open=terms-and-conditions");
    }

    public void OnStartSubscription()
    {
        BuyItemPressed.Raise("com.cyrevex.draw.story.vipsub");
    }

    public void OnCompleteSubscription()
    {
    }

    public void OnRestorePurchase()
    {
    }
}
