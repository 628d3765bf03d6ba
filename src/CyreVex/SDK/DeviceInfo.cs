/*
 * Singleton that collects device identity for the SDK: model, device id, country, OS, platform,
 * advertising id and the server-issued GJUID. Init fills the fields once and signals completion
 * through its callback, either from the advertising-id request or at once when that request is
 * unsupported. RequestingGJUID then posts these fields as an AuthenInfo to the auth endpoint and
 * stores the returned GJUID both in memory and in OfflineData. Tracking and remote-config requests
 * read the values back through the read-only properties.
 */
using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;

namespace CyreVex.SDK
{
    public class DeviceInfo : Singleton<DeviceInfo>
    {
        public string Platform
        {
            get { return platform; }
        }

        public string AdvertisingID
        {
            get { return advertisingID; }
        }
        
        public string DeveloperDeviceID
        {
            get { return developerDeviceID; }
        }


        public int LimitedAdTrackingInteger
        {
            get { return limitedAdTrackingInteger; }
        }

        public string Country
        {
            get
            {
                // Retries the native lookup on each read until it returns a non-empty code, so a
                // failure during Init can recover later; a failure leaves an empty string rather
                // than null.
                if (string.IsNullOrEmpty(country))
                {
                    try
                    {
                        country = CyreVexSDK.GetCountryCode().ToUpper();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message, "[DeviceInfo-country]");
                        country = string.Empty;
                    }
                }
                return country;
            }
        }

        public string DeviceModel
        {
            get { return deviceModel; }
        }

        public string OsVersion
        {
            get { return osVersion; }
        }

        public string GJUID
        {
            get { return gjUID; }
        }

        #region Private Variables

        private const string TAG = "[DeviceInfo]";
        private string gjUID = string.Empty;
        private string platform;
        private string advertisingID;
        private string developerDeviceID;
        private int limitedAdTrackingInteger;
        private string country;
        private string deviceModel;
        private string osVersion;
        private bool isInitialized = false;

        #endregion
        #region Initializations

        public void Init(Action callback)
        {
            // Init runs only once per instance; later calls return at once and never invoke their
            // callback.
            if (isInitialized) return;
            isInitialized = true;
            
            deviceModel = SystemInfo.deviceModel;
            developerDeviceID = SystemInfo.deviceUniqueIdentifier;

            //Getting Country
            Logger.Important("Start Getting Country", TAG);
            try
            {
                country = CyreVexSDK.GetCountryCode().ToUpper();
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, TAG);
                country = string.Empty;
            }
            Logger.Important("Getting Country: " + country, TAG);
            // Restores the GJUID saved by an earlier successful authentication, or an empty string
            // if there is none.
            gjUID = OfflineData.GetString(SaveString.GJUID, "");

            //Getting advertisingId
            var isRequestAdvertisingWork = Application.RequestAdvertisingIdentifierAsync(
                (advertisingID, isTrackingEnabled, errMessage) =>
                {
                    this.advertisingID = advertisingID;
                    // Stored as 0 when tracking is allowed and 1 when it is limited;
                    // RequestingGJUID sends the advertising id only when this is 0.
                    limitedAdTrackingInteger = isTrackingEnabled ? 0 : 1;
                    if (!string.IsNullOrEmpty(errMessage))
                    {
                        Logger.Error($"[{nameof(DeviceInfo)}]advertisingID error: " + errMessage, "[CyreVex]");
                    }
                    // The caller's callback runs only once the advertising id is known, which can
                    // be after Init has returned.
                    callback?.Invoke();
                });

            osVersion = SystemInfo.operatingSystem;
            platform = "Android";
            
            // callback if RequestAdvertisingIdentifierAsync not work
            if (!isRequestAdvertisingWork)
            {
                advertisingID = "UNKNOWN";
                limitedAdTrackingInteger = 1;
                callback?.Invoke();
            }
        }


        #endregion

        #region RequestGJUID


        /// <summary>
        /// Guards against overlapping requests; a second coroutine started while one is pending
        /// ends at once without calling its callback.
        /// </summary>
        private bool isRequestingGJUID = false;

        public IEnumerator RequestingGJUID(GameInfo gameInfo, Action<string> callback = null)
        {
            if (isRequestingGJUID) yield break;

            Logger.Info("[Authen] Start Request", "[CyreVex]");
            isRequestingGJUID = true;
            var url = Utils.DecodeBase64(gameInfo.apiURL) + gameInfo.playerAuthAPI;
            // Replaces the stored advertising id with an empty string when tracking is limited, so
            // it is left out of this request and of later reads of AdvertisingID.
            advertisingID = limitedAdTrackingInteger == 0 ? advertisingID : string.Empty;
            var rawData = Utils.GetBodyRawFromSerializeClass(new AuthenInfo(advertisingID,developerDeviceID, Application.identifier,
                platform,deviceModel,country,osVersion,gjUID, FBManager.Instance.GetUserID()));

            var req = Utils.GetRequest(url, WebRequestMethods.Http.Post, gameInfo.cyrevexToken, rawData);
            
            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Logger.Error($"{req.responseCode} - Authen Error with message: {req.error}", "[CyreVex]");
            }
            else if (req.responseCode == (long) System.Net.HttpStatusCode.OK)
            {
                try
                {
                    Logger.Error(
                        $"{req.responseCode}Authen response - Message: {req.downloadHandler.text}",
                        "[CyreVex]");
                    // Parses the body without JSON: strips braces and quotes, then splits on
                    // colons, e.g. {"gjuid":"abc"} becomes gjuid:abc and then ["gjuid","abc"].
                    var responseGJUID = Regex.Replace(req.downloadHandler.text, "[{}\"]", "")
                        .Split(':');
                    // Only a body whose first key is gjuid is accepted; any other shape clears the
                    // in-memory GJUID but keeps the saved copy.
                    if (responseGJUID[0].ToLower().Equals("gjuid"))
                    {
                        gjUID = responseGJUID[1];
                        OfflineData.SetString(SaveString.GJUID, gjUID);
                    }
                    else
                    {
                        gjUID = string.Empty;
                    }
                    Logger.Info("[Authen]Response GJUID: " + gjUID, "[CyreVex]");
                }
                catch (Exception e)
                {
                    gjUID = string.Empty;
                    Logger.Error(e.Message, "[CyreVex]");
                }
            }
            else
            {
                Logger.Warning(
                    $"[Authen]Response code: {req.responseCode}", "[CyreVex]");
            }
            
            // Runs on every outcome, including errors and non-200 codes; the callback gets
            // whatever gjUID holds by then, which can be the previously saved value.
            callback?.Invoke(gjUID);
            isRequestingGJUID = false;
        }

        #endregion
    }
}
