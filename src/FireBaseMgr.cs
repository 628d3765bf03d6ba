/*
 * Registers the device for Firebase Cloud Messaging push notifications and forwards incoming
 * notification bodies through MessageNotifyEvent. OnInitializeFireBaseMessenger checks Firebase
 * dependencies and, if they are available, subscribes to token and message events. A coroutine
 * waits until SetupInfo has supplied the game info and player id and a token has arrived, then
 * POSTs the token, bundle id, country and player id to the game's API once. SetupInfo and the
 * initializer can be called in either order, and each acts only on its first call.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Networking;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using Firebase;
using Firebase.Messaging;
using Logger = CyreVex.Logger;

public class FireBaseMgr : SingletonPersistent<FireBaseMgr> {

    public StringEvent MessageNotifyEvent;

    GameInfo gameInfo;
    //urls

    const string PUSH_REGISTER_API = "player/push/registration";

    /// <summary>
    /// Latest registration token. Only the value present when the registration coroutine stops
    /// waiting is sent; later refreshes just overwrite the field.
    /// </summary>
    string token;
    string gjuid;

    bool isSetUp = false;
    bool isInitCall = false;

    private const string TAG = "[FIREBASE]";

    public void SetupInfo(GameInfo gameInfo, string GJUID) {
        if (isSetUp) {
            return;
        }

        this.gameInfo = gameInfo;
        gjuid = GJUID;

        isSetUp = true;
        Logger.Info("Setting Up done", TAG);
    }

    public void OnInitializeFireBaseMessenger() {

        if (isInitCall == true) {
            return;
        }

        isInitCall = true;
        Logger.Info("[OnInitializeFireBaseMessenger]", TAG);

        // The dependency check completes asynchronously. If it fails, no handlers are subscribed,
        // no token arrives, and StartRegisterPN keeps waiting every frame.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available) {
                Logger.Info("Firebase is ready to use by your app", TAG);

                InitFirebaseDelegate();
            }
            else {
                Logger.Error(string.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus), TAG);
                // Firebase Unity SDK is not safe to use here.
            }
        });
        // Started right away rather than after the check, since the coroutine polls for its own
        // preconditions.
        StartCoroutine(StartRegisterPN());
    }

    void InitFirebaseDelegate() {
        #region
        Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
        #endregion
    }

    IEnumerator StartRegisterPN() {
        Logger.Info("StartRegisterPN", TAG);
        // Waits until SetupInfo has run and a token has arrived
        while (isSetUp == false || string.IsNullOrEmpty(token)) {
            yield return null;
        }

        Logger.Info("StartRegisterPN-----", TAG);

        // The base URL is kept Base64-encoded in GameInfo and decoded here before the endpoint
        // path is appended.
        string url = Utils.DecodeBase64(gameInfo.apiURL) + PUSH_REGISTER_API;
        byte[] body = Utils.GetBodyRawFromSerializeClass(new PushRegisterParams {
            token = token,
            bundleId = Application.identifier,
            country = Singleton<DeviceInfo>.Instance.Country,
            gjUid = gjuid,
            platform = "FCM"
        });

        UnityWebRequest request = Utils.GetRequest(url, "POST", gameInfo.cyrevexToken, body, 5);
        yield return request.SendWebRequest();

        // Failures and non-200 codes are only logged; nothing retries the registration.
        if (request.isNetworkError || request.isHttpError) {
            Logger.Info("Requesting failed: " + request.error, TAG);
        }
        else {
            if (request.responseCode == 200) {
                Logger.Info("Register Successful", TAG);
            }
            else {
                Logger.Info("Response code: " + request.responseCode, TAG);
            }
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs e) {
        Logger.Info("Received Registration Token: " + e.Token, TAG);
        token = e.Token;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
        try {
            Logger.Info("Received a new message from: " + e.Message.From, TAG);
            Logger.Info("Title: " + e.Message.Notification.Title, TAG);
            Logger.Info("Body: " + e.Message.Notification.Body, TAG);
            // Any null along Message.Notification throws inside the try, so such a message is
            // logged and raises no event.
            MessageNotifyEvent.Raise(e.Message.Notification.Body);
        }
        catch (Exception ex) {
            Logger.Error(ex.Message, "[OnMessageReceived]");
        }
    }

    [Serializable]
    public class PushRegisterParams {
        public string token;
        public string gjUid;
        public string bundleId;
        public string country;
        /// <summary>
        /// Field names are the JSON keys sent to the server, so renaming one changes the request.
        /// </summary>
        public string platform = "FCM";
    }
}
