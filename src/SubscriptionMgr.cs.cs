/*
 * Tracks whether the player is a VIP subscriber and persists the flag under "VIP_MEMBER" so it
 * survives restarts; SaveGameData reads it to raise the heart cap.
 */
using UnityEngine;
using CyreVex;
using CyreVex.Utilities;

public class SubscriptionMgr : SingletonMonoBehavior<SubscriptionMgr>
{
    public SaveGameData gameData;
    private bool isVIPMember;
    public bool IsVipMember { get { return isVIPMember; } }

    public void Initialize()
    {
        // Until Initialize runs the flag reads false, so it must be called before heart caps are
        // checked.
        isVIPMember = OfflineData.GetBool("VIP_MEMBER", false);
    }

    /// <summary>
    /// Subscription Successful Event
    /// </summary>
    /// <param name="name">The subscription name</param>
    public void OnSubscriptionSuccessful(string name)
    {
        isVIPMember = true;
        OfflineData.SetBool("VIP_MEMBER", isVIPMember);
        CyreVex.Logger.Info("OnSubscriptionSuccessful: " + name);
    }

    /// <summary>
    /// Subscription Expired Event
    /// </summary>
    /// <param name="name">The subscription name</param>
    public void OnSubscriptionExpired(string name)
    {
        isVIPMember = false;
        OfflineData.SetBool("VIP_MEMBER", isVIPMember);
        CyreVex.Logger.Info("OnSubscriptionExpired: " + name);
    }
    
    public void OnSubscriptionError()
    {
        // An error is treated like expiry: VIP status is dropped and saved.
        isVIPMember = false;
        OfflineData.SetBool("VIP_MEMBER", isVIPMember);
        CyreVex.Logger.Info("OnSubscriptionError");
    }
}
