/*
 * Asks the server for the latest build of this app. GetLatestBuildVersion waits 0.2 seconds and
 * posts the bundle id, with the platform fixed to android, to rc/build. SendRequestToServer checks
 * connectivity, sends with Boot's token and passes the message field of the JSON reply, or null,
 * to the callback.
 */
using CyreVex.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using CyreVex;
using Logger = CyreVex.Logger;
public static class NewVersionCheckerMgr
    
{
    public static IEnumerator GetLatestBuildVersion(Action<string> callBack = null)
    {
        yield return new WaitForSeconds(0.2f);
        string platform = "android";
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass<VersionData>(new VersionData(Application.identifier, platform));

        yield return SendRequestToServer("rc/build", "POST", data, callBack);
    }
    public static IEnumerator SendRequestToServer(string apiUrl, string method, byte[] data, Action<string> callBack)
    {
        yield return new WaitForEndOfFrame();
        bool isInternetConnected = false;
        var gameInfo = SingletonPersistent<Boot>.Instance.gameInfo;
        yield return CyreVex.SDK.CyreVexSDK.CheckInternetConnected(gameInfo, (isConnected) =>
        {
            isInternetConnected = isConnected;
        });

        if (!isInternetConnected)
        {
            callBack?.Invoke(null);
            yield break;
        }


        // Same URL scheme as the leaderboard requests: the decoded Base64 base plus the relative
        // path.
        string url = CyreVex.Utils.DecodeBase64(gameInfo.apiURL) + apiUrl;

        var req = CyreVex.Utils.GetRequest(url, method, gameInfo.cyrevexToken, data);
        yield return req.SendWebRequest();
        // Network and HTTP errors are logged and report null; so does any status other than 200.
        if (req.isNetworkError || req.isHttpError)
        {
            Logger.Error("Error: " + req.error);
            callBack?.Invoke(null);
        }
        else
        {
            if (req.responseCode == 200)
            {
                if (req.downloadHandler != null)
                {
                    if (callBack != null)
                    {
                        // A 200 reply is parsed into CurrentVersionData; a missing or empty
                        // message field reports null.
                        CurrentVersionData json = JsonUtility.FromJson<CurrentVersionData>(req.downloadHandler.text);
                        if (json != null && !string.IsNullOrEmpty(json.message))
                        {
                            callBack.Invoke(json.message);
                        }
                        else
                        {
                            callBack.Invoke(null);
                        }
                    }
                }
                else
                {
                    callBack?.Invoke(null);
                }
              
            }
            else
            {
                callBack?.Invoke(null);
            }
            
        }
        yield return null;
    }
}

/// <summary>
/// Request body: the app's bundle id and a platform name.
/// </summary>
public class VersionData
{
    public string bundleId = "";
    public string platform = "";
   
    
    public VersionData(string bundleId, string platform)
    {
        this.bundleId = bundleId;
        this.platform = platform;
    }
}
/// <summary>
/// Only the message field of the version reply is read.
/// </summary>
public class CurrentVersionData
{
    public string message;
}
