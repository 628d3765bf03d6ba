using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using Logger = CyreVex.Logger;

/// <summary>
/// Messages between players through the game's server; the game sends hearts to friends as gifts
/// and collects the ones it received. The unread gifts of the last fetch are kept here.
/// </summary>
public class Messenger : SingletonPersistent<Messenger> {
    public GameInfo gameInfo;
    /// <summary>
    /// Raised whenever the kept gifts change (after a fetch and when one is marked read), e.g. for
    /// the gift badge.
    /// </summary>
    public BasicEvent GiftsChangedEvent;

    private const string SEND_API = "player/message/send";
    private const string FETCH_API = "player/message/fetch";
    private const string READ_API = "player/message/read";
    private const string GIFT_CATEGORY = "gift";
    private const string TAG = "[Messenger]";

    private readonly List<MessageInfo> gifts = new List<MessageInfo>();

    public int GiftCount {
        get { return gifts.Count; }
    }

    /// <summary>
    /// Sends one message from fromFacebookId to every id of toIds, a comma-separated list such as
    /// "101,102".
    /// </summary>
    public void SendMessage(string fromFacebookId, string toIds, string message, string type, string category) {
        StartCoroutine(SendingMessage(new SendInfo(Singleton<DeviceInfo>.Instance.GJUID, Application.identifier,
            fromFacebookId, toIds.Split(','), message, type, category)));
    }

    /// <summary>
    /// Asks the server for the unread gifts sent to facebookId. On success they replace the kept
    /// gifts and callback gets true; on any failure the kept gifts stay as they were and callback
    /// gets false.
    /// </summary>
    public void FetchGifts(string facebookId, Action<bool> callback) {
        StartCoroutine(FetchingGifts(facebookId, callback));
    }

    /// <summary>
    /// Calls action for each kept gift, oldest first.
    /// </summary>
    public void ForEachGift(Action<MessageInfo> action) {
        gifts.ForEach(action);
    }

    /// <summary>
    /// The gift is dropped from the kept ones at once, and the server is told so it is not fetched
    /// again.
    /// </summary>
    public void MarkRead(string messageId) {
        if (gifts.RemoveAll(gift => gift.messageId == messageId) > 0) {
            GiftsChangedEvent.Raise();
        }

        StartCoroutine(MarkingRead(new ReadInfo(Singleton<DeviceInfo>.Instance.GJUID, Application.identifier, messageId)));
    }

    #region
    IEnumerator SendingMessage(SendInfo info) {
        string url = Utils.DecodeBase64(gameInfo.apiURL) + SEND_API;
        UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, Utils.GetBodyRawFromSerializeClass(info), 5);

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError) {
            Logger.Error("SendMessage Error: " + request.error, TAG);
        }
        else if (request.responseCode == 200) {
            Logger.Info("SendMessage info: " + request.downloadHandler.text, TAG);
        }
        else {
            Logger.Error("SendMessage Error: " + request.error + "  - with response code: " + request.responseCode, TAG);
        }
    }

    IEnumerator FetchingGifts(string facebookId, Action<bool> callback) {
        bool result = false;
        string url = Utils.DecodeBase64(gameInfo.apiURL) + FETCH_API;
        byte[] body = Utils.GetBodyRawFromSerializeClass(new FetchInfo(Singleton<DeviceInfo>.Instance.GJUID,
            Application.identifier, facebookId, GIFT_CATEGORY));

        UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, body, 5);

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError) {
            Logger.Error("FetchGifts Error: " + request.error, TAG);
        }
        else if (request.responseCode == 200) {
            Logger.Info("FetchGifts info: " + request.downloadHandler.text, TAG);
            FetchResponse response = JsonUtility.FromJson<FetchResponse>(request.downloadHandler.text);
            gifts.Clear();
            if (response != null && response.data != null) {
                gifts.AddRange(response.data);
            }
            result = true;
            GiftsChangedEvent.Raise();
        }
        else {
            Logger.Error("FetchGifts Error: " + request.error + "  - with response code: " + request.responseCode, TAG);
        }

        callback?.Invoke(result);
    }

    IEnumerator MarkingRead(ReadInfo info) {
        string url = Utils.DecodeBase64(gameInfo.apiURL) + READ_API;
        UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, Utils.GetBodyRawFromSerializeClass(info), 5);

        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError) {
            Logger.Error("MarkRead Error: " + request.error, TAG);
        }
        else if (request.responseCode != 200) {
            Logger.Error("MarkRead Error: " + request.error + "  - with response code: " + request.responseCode, TAG);
        }
    }

    [Serializable]
    class SendInfo {
        public string gjUid;
        public string bundleId;
        public string fromFacebookId;
        public string[] toFacebookIds;
        public string message;
        public string type;
        public string category;

        public SendInfo(string gjuid, string bundleId, string from, string[] to, string message, string type, string category) {
            this.gjUid = gjuid;
            this.bundleId = bundleId;
            this.fromFacebookId = from;
            this.toFacebookIds = to;
            this.message = message;
            this.type = type;
            this.category = category;
        }
    }

    [Serializable]
    class FetchInfo {
        public string gjUid;
        public string bundleId;
        public string facebookId;
        public string category;

        public FetchInfo(string gjuid, string bundleId, string fbid, string category) {
            this.gjUid = gjuid;
            this.bundleId = bundleId;
            this.facebookId = fbid;
            this.category = category;
        }
    }

    [Serializable]
    class ReadInfo {
        public string gjUid;
        public string bundleId;
        public string messageId;

        public ReadInfo(string gjuid, string bundleId, string messageId) {
            this.gjUid = gjuid;
            this.bundleId = bundleId;
            this.messageId = messageId;
        }
    }

    [Serializable]
    class FetchResponse {
        public List<MessageInfo> data;
    }

    #endregion
}
