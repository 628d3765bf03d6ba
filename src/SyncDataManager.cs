/*
 * Keeps the player's save data in step with a server copy tied to the device's player id and the
 * Facebook user id. Uploads start when the app loses focus, on logout and on demand, and only
 * while a valid Facebook token exists. A fetch starts through OnSynchronizationData and compares
 * the server copy with the local one. Two flags coordinate this. isContactingServer allows one
 * request at a time unless an upload is forced. isWaitingForSyncData blocks uploads from the start
 * of a fetch until it ends without conflict or the player resolves a conflict with OnChooseMyData
 * or OnChooseServerData.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using Logger = CyreVex.Logger;

public class SyncDataManager : SingletonPersistent<SyncDataManager> {
    public SaveGameData saveGameData;
    public GameInfo gameInfo;
    public BasicEvent DataConflictEvent;
    
    /// <summary>
    /// Server copy from the last fetch. It is kept while a conflict awaits the player's choice and
    /// dropped once server data is chosen.
    /// </summary>
    private SyncGameData onlineSaveData;
    private const string FETCH_API = "player/data/fetch";
    private const string SYNC_API = "player/data/save";

    private bool isWaitingForSyncData;
    private bool isContactingServer;

    public bool IsConflictData {
        get;
        private set;
    }
    public SyncGameData OnlineData {
        get {
            return onlineSaveData;
        }
    }

    public override void Awake() {
        base.Awake();
        IsConflictData = false;
    }

    /// <summary>
    /// Acts only when no Facebook id is stored yet, as after a first login or a logout. It stores
    /// the current id and starts the GJUID request.
    /// </summary>
    public void OnFacebookLogin() {
        if (string.IsNullOrWhiteSpace(OfflineData.GetString(SaveString.FBUID, ""))) {
            //saved FB User Id
            OfflineData.SetString(SaveString.FBUID, FBManager.Instance.GetUserID());
            //Requesting
            StartCoroutine(DeviceInfo.Instance.RequestingGJUID(gameInfo, null));
        }
    }

    public void OnSynchronizationData() {
        Debug.Log("OnSynchronizationData");
        isWaitingForSyncData = true;
        StartCoroutine(FetchingData());
    }

    /// <summary>
    /// The wait flag is cleared first because ForceSynchronizeData refuses to run while it is set.
    /// The forced upload then replaces the server copy with local data.
    /// </summary>
    public void OnChooseMyData() {
        isWaitingForSyncData = false;
        ForceSynchronizeData(true);
    }

    public void OnChooseServerData() {
        // Applying is skipped when no server copy is held, but the wait is still released so
        // uploads resume.
        if (onlineSaveData != null) {
            saveGameData.SyncWithData(onlineSaveData);
        }
        isWaitingForSyncData = false;
        onlineSaveData = null;
    }

    public void ForceSynchronizeData(bool forceSync = false) {
        if (FBManager.Instance.HasAccessToken() && isWaitingForSyncData == false) {
            Logger.Info("Synchronize Call");
            StartCoroutine(SynchronizingData(forceSync));
        }
    }

    /// <summary>
    /// Losing focus triggers an unforced upload, which is dropped while another request is running.
    /// </summary>
    void OnApplicationFocus(bool focusStatus) {
        if (!focusStatus) {
            ForceSynchronizeData();
        }
    }

    #region
    IEnumerator FetchingData() {
        Logger.Info("FetchingData Call: "+isContactingServer.ToString());
        if (isContactingServer == false) {
            isContactingServer = true;
            string url = Utils.DecodeBase64(gameInfo.apiURL) + FETCH_API;
            byte[] body = Utils.GetBodyRawFromSerializeClass(new FetchInfo(Singleton<DeviceInfo>.Instance.GJUID,
                FBManager.Instance.GetUserID(), Application.identifier));

            UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, body, 5);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError) {
                isWaitingForSyncData = false;
                Logger.Error("FetchData Error: " + request.error);
            }
            else {
                if (request.responseCode == 200) {
                    Logger.Info("FetchData info: " + request.downloadHandler.text);
                    FetchResponse serializeData = JsonUtility.FromJson<FetchResponse>(request.downloadHandler.text);
                    // The response wraps the save as a JSON string in data. An empty string or
                    // "{}" counts as no server save and ends the wait.
                    if (serializeData != null && !string.IsNullOrEmpty(serializeData.data) && !serializeData.data.Equals("{}")) {
                        onlineSaveData = JsonUtility.FromJson<SyncGameData>(serializeData.data);
                        Logger.Info("online Save Data: " + JsonUtility.ToJson(onlineSaveData));
                        // On conflict, isWaitingForSyncData stays true, holding back uploads until
                        // the player chooses a side.
                        if (saveGameData.IsConflictWith(onlineSaveData)) {
                            IsConflictData = true;
                            DataConflictEvent.Raise();
                        }
                        else {
                            isWaitingForSyncData = false;
                        }
                    }
                    else {
                        isWaitingForSyncData = false;
                        Logger.Warning("Data empty on server");
                    }
                }
                else {
                    isWaitingForSyncData = false;
                    Logger.Error("FetchData Error: " + request.error + "  - with response code: " + request.responseCode);
                }
            }

            // Reset on every completed path, including errors, so the next request is not blocked.
            isContactingServer = false;
        }
    }

    IEnumerator SynchronizingData(bool forceSync) {
        // forceSync skips the in-flight check, so an upload can start while another request is
        // pending; whichever finishes first clears isContactingServer.
        if (isContactingServer == false || forceSync == true) {
            isContactingServer = true;
            Logger.Info("SynchronizingData start");
            string url = Utils.DecodeBase64(gameInfo.apiURL) + SYNC_API;
            // Uploads the whole local save as a JSON string inside the body. Errors are only
            // logged, and the upload is not retried.
            byte[] body = Utils.GetBodyRawFromSerializeClass(new SyncInfo(Singleton<DeviceInfo>.Instance.GJUID,
                FBManager.Instance.GetUserID(), Application.identifier, saveGameData.GetJSON()));

            UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, body, 5);

            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError) {
                Logger.Error("SynchronizingData Error: " + request.error);
            }
            else {
                if (request.responseCode == 200) {
                    Logger.Info("SynchronizingData info: " + request.downloadHandler.text);
                }
                else {
                    Logger.Error("SynchronizingData Error: " + request.error + "  - with response code: " + request.responseCode);
                }
            }

            isContactingServer = false;
        }
    }

    [Serializable]
    class FetchInfo {
        public string gjUid;
        public string facebookId;
        public string bundleId;

        public FetchInfo(string gjuid, string fbid, string bundleId) {
            this.gjUid = gjuid;
            this.facebookId = fbid;
            this.bundleId = bundleId;
        }
    }

    [Serializable]
    class SyncInfo {
        public string gjUid;
        public string facebookId;
        public string bundleId;
        public string data;

        public SyncInfo(string gjuid, string fbid, string bundleId, string data) {
            this.gjUid = gjuid;
            this.facebookId = fbid;
            this.bundleId = bundleId;
            this.data = data;
        }
    }

    [Serializable]
    class FetchResponse {
        public string data;
    }

    #endregion
}
