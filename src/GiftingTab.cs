/*
 * The tab for sending hearts to friends, with a limit of one gift per friend per calendar day. The
 * ids of friends already sent to today are kept as a comma-joined string in offline storage, and
 * that string is cleared once the stored date is a day or more old. Friend rows come from a pool
 * that RefreshList refills. Sending marks ids in the string, and once no friend is left to send
 * to, Update shows a countdown to the next day.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using System;

public class GiftingTab : MonoBehaviour
{
    public SaveGameData gameData;

    [Space]
    public GameObject ItemPrefab;
    public Transform Content;
    public BoolEvent ShowLoadingEvent;
    public BasicEvent InitFireBaseEvent;

    public GameObject objWaiting;
    public TextMeshProUGUI lbTime;

    private List<GiftItem> poolItems;

    private bool isStarted;
    /// <summary>
    /// A comma-joined list of friend ids that have already received a gift today. It is saved under
    /// GIFT_SENT_IDS.
    /// </summary>
    private string SentIds;
    /// <summary>
    /// The number of listed friends who can still receive a gift today.
    /// </summary>
    private int totalAvailableGift;
    /// <summary>
    /// True once nothing is left to send. OnCheckTime then shows the countdown and watches for the
    /// day to change.
    /// </summary>
    private bool isWait;

    private void Awake()
    {
        objWaiting.SetActive(false);
        poolItems = new List<GiftItem>();
        SentIds = CyreVex.OfflineData.GetString(SaveString.GIFT_SENT_IDS, string.Empty);

        if (CyreVex.OfflineData.ContainsKey(SaveString.GIFT_TODAY))
        {
            // The stored value is a short date, so it parses to that day's midnight. ts.Days
            // becomes 1 or more on any later calendar day.
            DateTime dt = DateTime.Parse(CyreVex.OfflineData.GetString(SaveString.GIFT_TODAY, ""));
            TimeSpan ts = DateTime.Now - dt;
            if (ts.Days > 0)
            {
                SentIds = string.Empty;
                OfflineData.SetString(SaveString.GIFT_SENT_IDS, SentIds);
                OfflineData.SetString(SaveString.GIFT_TODAY, DateTime.Now.ToShortDateString());
                objWaiting.SetActive(false);
                isWait = false;
                RefreshList();
            }
        }
        else
        {
            OfflineData.SetString(SaveString.GIFT_TODAY, DateTime.Now.ToShortDateString());
        }
    }

    private void Start()
    {
        isStarted = true;
        // The first enable happens before Start and is skipped by the isStarted check, so Start
        // repeats it.
        OnEnable();
    }

    private void OnEnable()
    {
        if (!isStarted) { return; }

        if (SingletonPersistent<FBManager>.Instance.HasAccessToken())
        {
            RefreshList();
        }
    }

    private void Update()
    {
        if (!isStarted || !SingletonPersistent<FBManager>.Instance.HasAccessToken()) { return; }

        OnCheckTime();
    }

    private void OnCheckTime()
    {
        if (!isWait)
            return;

        if (CyreVex.OfflineData.ContainsKey(SaveString.GIFT_TODAY))
        {
            DateTime dt = DateTime.Parse(CyreVex.OfflineData.GetString(SaveString.GIFT_TODAY, ""));
            TimeSpan ts = DateTime.Now - dt;
            if (ts.Days > 0)
            {
                SentIds = string.Empty;
                OfflineData.SetString(SaveString.GIFT_SENT_IDS, SentIds);
                OfflineData.SetString(SaveString.GIFT_TODAY, DateTime.Now.ToShortDateString());
                objWaiting.SetActive(false);
                isWait = false;
                RefreshList();
            }
            else
            {
                if (totalAvailableGift <= 0)
                {
                    // The seconds left until the next midnight. For example, at 18:00
                    // ts.TotalSeconds is 64800, so 21600 seconds, or six hours, remain.
                    double total = 24 * 60 * 60 - ts.TotalSeconds;
                    objWaiting.SetActive(true);
                    if (total > 0)
                    {
                        lbTime.text = Utils.GetTimeString(total);
                    }
                    else
                    {
                        lbTime.text = "";
                    }
                }
                else
                {
                    objWaiting.SetActive(false);
                }
            }
        }
        else
        {
            OfflineData.SetString(SaveString.GIFT_TODAY, DateTime.Now.ToShortDateString());
            objWaiting.SetActive(false);
            isWait = false;
        }
    }

    public void RefreshList()
    {
        // All pooled rows are hidden first. Rows for friends that are no longer returned therefore
        // stay hidden.
        ResetFriendItems();
        ShowLoadingEvent.Raise(true);

        CyreVex.Logger.Info("Start Requesting Friends");
        SingletonPersistent<FBManager>.Instance.RequestFriendList((Dictionary<string, UserProfile> friendsList) =>
        {
            CyreVex.Logger.Info("Requesting Friends Response");
            totalAvailableGift = 0;
            int index = 0;
            foreach (var key in friendsList.Keys)
            {
                var friend = friendsList[key];
                var item = GetItem();
                item.MainText.text = friend.Name;
                item.ItemID = friend.Id;
                item.ButtonCallback = OnSendGiftPressed;
                item.ButtonText.text = Localization.GetTextWithID("UI_SEND");
                bool isSent = IsSentToday(friend.Id);
                // Friends who were already sent a gift today stay listed, with their send button
                // hidden.
                item.button.gameObject.SetActive(!isSent);
                // Alternates the row backgrounds by position in the returned list.
                item.SetEven(index++ % 2 == 0);
                friend.RequestAvatar((Texture2D tex) =>
                {
                    item.Avatar.texture = tex;
                });
                item.gameObject.SetActive(true);

                if (!isSent)
                {
                    totalAvailableGift++;
                }
            }

            ShowLoadingEvent.Raise(false);
            // If no friend is left to send to, the countdown starts on the next Update.
            if (totalAvailableGift > 0)
            {
                isWait = false;
            }
            else
            {
                isWait = true;
            }
        });
    }

    /// <summary>
    /// Matching is on whole IDs of the comma-joined string.
    /// </summary>
    private bool IsSentToday(string id)
    {
        // The commas around both sides stop partial matches. For example, ",123,456," does not
        // contain ",12,".
        return ("," + SentIds + ",").Contains("," + id + ",");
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

    private void OnSendGiftPressed(GiftItem item)
    {
        if (!SingletonPersistent<Boot>.Instance.IsInternetConnected)
        {
            SingletonPersistent<UIManager>.Instance.Notify(Localization.GetTextWithID("UI_NO_INTERNET_CONNECTED"));
            return;
        }
        // The button is hidden before sending, so a second tap on the same row cannot send again.
        item.button.gameObject.SetActive(false);
        SingletonPersistent<Messenger>.Instance.SendMessage(SingletonPersistent<FBManager>.Instance.GetUserID(), item.ItemID, string.Format(Localization.GetTextWithID("PN_SEND_GIFT"), SingletonPersistent<FBManager>.Instance.GetUserName()), "heart", "gift");

        // The first id is stored without a leading comma, and each later id is added after one.
        SentIds += string.IsNullOrEmpty(SentIds) ? item.ItemID : string.Format(",{0}", item.ItemID);
        CyreVex.OfflineData.SetString(SaveString.GIFT_SENT_IDS, SentIds);

        // The FIRST_INIT_FIREBASE key is written on the first gift sent, so the event is raised
        // only once across sessions.
        if (!OfflineData.ContainsKey(SaveString.FIRST_INIT_FIREBASE))
        {
            OfflineData.SetBool(SaveString.FIRST_INIT_FIREBASE, false);
            InitFireBaseEvent.Raise();
        }
        totalAvailableGift--;
        if (totalAvailableGift <= 0)
        {
            isWait = true;
        }
        gameData.AddGiftsSent(1);
    }

    /// <summary>
    /// Sends one message that carries every eligible id joined by commas, and records all those ids
    /// as sent today.
    /// </summary>
    public void SendAllFriends()
    {
        if (!SingletonPersistent<Boot>.Instance.IsInternetConnected)
        {
            SingletonPersistent<UIManager>.Instance.Notify(Localization.GetTextWithID("UI_NO_INTERNET_CONNECTED"));
            return;
        }

        string ids = string.Empty;
        int sentCount = 0;
        for (int i = 0, count = poolItems.Count; i < count; i++)
        {
            // Only visible rows are considered, so hidden pool entries from earlier lists are
            // ignored.
            if (poolItems[i].gameObject.activeSelf)
            {
                if (!IsSentToday(poolItems[i].ItemID))
                {
                    ids += string.IsNullOrEmpty(ids) ? poolItems[i].ItemID : string.Format(",{0}", poolItems[i].ItemID);
                    poolItems[i].button.gameObject.SetActive(false);
                    sentCount++;
                }
            }
        }

        if (!string.IsNullOrEmpty(ids))
        {
            SingletonPersistent<Messenger>.Instance.SendMessage(SingletonPersistent<FBManager>.Instance.GetUserID(), ids, string.Format(Localization.GetTextWithID("PN_SEND_GIFT"), SingletonPersistent<FBManager>.Instance.GetUserName()), "heart", "gift");

            SentIds += string.IsNullOrEmpty(SentIds) ? ids : string.Format(",{0}", ids);
            CyreVex.OfflineData.SetString(SaveString.GIFT_SENT_IDS, SentIds);
            gameData.AddGiftsSent(sentCount);

            if (!OfflineData.ContainsKey(SaveString.FIRST_INIT_FIREBASE))
            {
                OfflineData.SetBool(SaveString.FIRST_INIT_FIREBASE, false);
                InitFireBaseEvent.Raise();
            }
        }
        // Every listed friend has now been sent a gift, so the tab goes straight to waiting.
        totalAvailableGift = 0;
        isWait = true;
    }

    /// <summary>
    /// Reuses the first hidden pooled row, and creates a new row only when every row is in use.
    /// </summary>
    private GiftItem GetItem()
    {
        for (int i = 0, count = poolItems.Count; i < count; i++)
        {
            if (!poolItems[i].gameObject.activeSelf)
            {
                return poolItems[i];
            }
        }

        GiftItem item = GameObject.Instantiate(ItemPrefab).GetComponent<GiftItem>();
        item.ButtonText.text = Localization.GetTextWithID("UI_SEND");
        item.SubText.gameObject.SetActive(false);
        // Passing false keeps the prefab's local layout under the scroll content.
        item.transform.SetParent(Content, false);
        poolItems.Add(item);

        return item;
    }
}
