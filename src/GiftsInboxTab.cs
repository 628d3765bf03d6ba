/*
 * Lists the received gifts and lets the user collect each one for a heart. RefreshList fetches
 * gifts from the messenger and shows a pooled row for each gift whose sender is found among the
 * user's friends. Collecting a gift hides its row, marks the message read, and adds one heart to
 * the save data.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;

public class GiftsInboxTab : MonoBehaviour
{
    public SaveGameData gameData;
    public BasicEvent InitFireBaseEvent;

    public GameObject InboxItemPref;
    public Transform Content;
    private List<GiftItem> poolItems;
    public GameObject EmptyObject;
    public BoolEvent ShowLoadingEvent;

    private bool isStarted;

    private void Awake()
    {
        poolItems = new List<GiftItem>();
    }

    private void Start()
    {
        isStarted = true;
        OnEnable();
    }

    private void OnEnable()
    {
        if (!isStarted) { return; }

        // The list is fetched again every time the tab is enabled after Start.
        RefreshList();
    }

    public void RefreshList()
    {
        ResetFriendItems();
        ShowLoadingEvent.Raise(true);

        SingletonPersistent<Messenger>.Instance.FetchGifts(SingletonPersistent<FBManager>.Instance.GetUserID(), (bool result) =>
        {
            // EmptyObject is shown when the fetch fails or no gift is from a friend.
            if (result && SingletonPersistent<Messenger>.Instance.GiftCount > 0)
            {
                // Stays shown until a gift from a friend is listed.
                EmptyObject.SetActive(true);

                SingletonPersistent<Messenger>.Instance.ForEachGift((MessageInfo gift) =>
                {
                    var friend = SingletonPersistent<FBManager>.Instance.GetFriend(gift.fromFacebookId);
                    // Gifts from senders not found among the user's friends are skipped, with only
                    // a warning logged.
                    if (friend != null)
                    {
                        EmptyObject.SetActive(false);
                        GiftItem item = GetItem();
                        // The message id is stored here, so the collect handler can mark that
                        // exact message read.
                        item.ItemID = gift.messageId;
                        item.ButtonCallback = OnCollectGiftPressed;
                        friend.RequestAvatar((Texture2D avatar) => { item.Avatar.texture = avatar; });
                        item.MainText.text = friend.Name;
                        item.gameObject.SetActive(true);
                    }
                    else
                    {
                        CyreVex.Logger.Warning("Friend null");
                    }
                });
            }
            else
            {
                EmptyObject.SetActive(true);
            }

            ShowLoadingEvent.Raise(false);
        });
    }

    private void ResetFriendItems()
    {
        int count = poolItems.Count;
        for (int i = 0; i < count; i++)
        {
            if (poolItems[i].gameObject.activeSelf)
                poolItems[i].gameObject.SetActive(false);
        }
    }

    private void OnCollectGiftPressed(GiftItem item)
    {
        if (!SingletonPersistent<Boot>.Instance.IsInternetConnected)
        {
            SingletonPersistent<UIManager>.Instance.Notify(Localization.GetTextWithID("UI_NO_INTERNET_CONNECTED"));
            return;
        }
        // The row is hidden before the message is marked read, so it cannot be collected twice
        // from the same list.
        item.gameObject.SetActive(false);
        SingletonPersistent<Messenger>.Instance.MarkRead(item.ItemID);
        gameData.AddHearts(1);

        // Collecting a gift raises the one-time initialization event as well, through the same
        // saved flag as sending.
        if (!OfflineData.ContainsKey(SaveString.FIRST_INIT_FIREBASE))
        {
            OfflineData.SetBool(SaveString.FIRST_INIT_FIREBASE, false);
            InitFireBaseEvent.Raise();
        }
    }

    private GiftItem GetItem()
    {
        for (int i = 0, count = poolItems.Count; i < count; i++)
        {
            if (!poolItems[i].gameObject.activeSelf)
            {
                return poolItems[i];
            }
        }

        GiftItem item = GameObject.Instantiate(InboxItemPref).GetComponent<GiftItem>();
        // These texts are set once when a row is created. Reused rows keep them.
        item.SubText.text = "Sent you a gift";
        item.ButtonText.text = "+1";
        item.transform.SetParent(Content, false);
        poolItems.Add(item);

        return item;
    }
}
