/*
 * Coroutines that talk to the leaderboard server. Each public method reads the current user's id
 * and name from FBManager; the POST methods send a LeaderboardData body built by CyreVex.Utils to
 * their endpoint path. SendRequestToServer checks connectivity, prefixes the decoded base URL from
 * Boot's gameInfo, sends with the game token and hands the response text, or null on any failure,
 * to the callback. Callers must run these with StartCoroutine or yield them from another
 * coroutine, and results arrive only through the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine.Networking;
using UnityEngine;
using Logger = CyreVex.Logger;

public static class LeaderboardHelper
{
    /// <summary>
    /// Fetches the top 20 entries for this app's bundle id and the given score type as a GET with
    /// query parameters; the enum's name goes straight into the query string.
    /// </summary>
    public static IEnumerator GetLeaderboardData(LEADERBOARDTYPE type, string range = "w", Action<string> callBack = null)
    {
        string userId = SingletonPersistent<FBManager>.Instance.GetUserID();
        string userName = SingletonPersistent<FBManager>.Instance.GetUserName();
        Debug.Log("Application.identifier: " + Application.identifier);
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass(new LeaderboardData(userId,Application.identifier, 0, "", "", ""));
        string apiUrl = $"player/lb?bundleId={Application.identifier}&top=20&scoreType={type}";
        yield return SendRequestToServer(apiUrl, "GET", null, callBack);
    }
    public static IEnumerator SetScoreToLeaderboard(int score, LEADERBOARDTYPE type, int numMatch = 1,Action<string> callBack = null)
    {
        string userId = SingletonPersistent<FBManager>.Instance.GetUserID();
        string userName = SingletonPersistent<FBManager>.Instance.GetUserName();
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass(new LeaderboardData(userId, Application.identifier, score, type.ToString(), "", userName, numMatch));

        yield return SendRequestToServer("player/score/save", "POST", data, callBack);
    }
    public static IEnumerator GetScoreToLeaderboardInfo(LEADERBOARDTYPE type, Action<string> callBack = null)
    {
        string userId = SingletonPersistent<FBManager>.Instance.GetUserID();
        string userName = SingletonPersistent<FBManager>.Instance.GetUserName();
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass(new LeaderboardData(userId, Application.identifier, 0, type.ToString(), "", userName));

        yield return SendRequestToServer("player/score/info", "POST", data, callBack);
    }
    public static IEnumerator GetScoreToLeaderboardAdd(double num, LEADERBOARDTYPE type, Action<string> callBack = null)
    {
        string userId = SingletonPersistent<FBManager>.Instance.GetUserID();
        string userName = SingletonPersistent<FBManager>.Instance.GetUserName();
        // Here score stays 0 and numMatch is passed as 0; the value to add travels in the amount
        // field.
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass(new LeaderboardData(userId, Application.identifier, 0, type.ToString(), "", userName,0, num));

        yield return SendRequestToServer("player/score/add", "POST", data, callBack);
    }
    public static IEnumerator GetScoreToLeaderboardChange(LEADERBOARDTYPE type, Action<string> callBack = null)
    {
        string userId = SingletonPersistent<FBManager>.Instance.GetUserID();
        string userName = SingletonPersistent<FBManager>.Instance.GetUserName();
        byte[] data = CyreVex.Utils.GetBodyRawFromSerializeClass(new LeaderboardData(userId, Application.identifier, 0, type.ToString(), "", userName));

        yield return SendRequestToServer("player/score/change", "POST", data, callBack);
    }
    public static IEnumerator SendRequestToServer(string apiUrl, string method, byte[] data, Action<string> callBack)
    {
        // Yielding to end of frame first means the request never starts in the frame it was called
        // from.
        yield return new WaitForEndOfFrame();
        bool isInternetConnected = false;
        var gameInfo = SingletonPersistent<Boot>.Instance.gameInfo;
        // The flag starts false, so the request counts as offline unless the SDK callback reports
        // a connection while this yield runs.
        yield return CyreVexSDK.CheckInternetConnected(gameInfo, (isConnected) =>
        {
            isInternetConnected = isConnected;
        });

        if (!isInternetConnected)
        {
            callBack?.Invoke(null);
            yield break;
        }


        // gameInfo.apiURL holds the base URL in Base64; the relative path is appended without any
        // separator being added.
        string url = CyreVex.Utils.DecodeBase64(gameInfo.apiURL) + apiUrl;

        var req = CyreVex.Utils.GetRequest(url, method, gameInfo.cyrevexToken, data);
        yield return req.SendWebRequest();
        if (req.isNetworkError || req.isHttpError)
        {
            Logger.Error("Error: " + req.error);
            callBack?.Invoke(null);
        }
        else
        {
            // Only status 200 with a download handler yields text; other success codes such as 201
            // or 204 still report null.
            if (req.responseCode == 200)
            {
                if (req.downloadHandler != null)
                {
                    if (callBack != null)
                    {
                        callBack.Invoke(req.downloadHandler.text);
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
/// Request body shared by all the leaderboard endpoints above.
/// </summary>
[System.Serializable]
public class LeaderboardData
{
    public string facebookId;
    public string bundleId;
    public string scoreType;
    public double score;
    public string country;
    public double amount;
    public string id = "";
    public string name = "GUEST";
    public int numMatch = 1;
	/// <summary>
	/// Empty or null scoreType and country leave those fields null, and an empty name keeps the
	/// GUEST default; id is never set here and stays empty.
	/// </summary>
	public LeaderboardData(string facebookId, string bundleId, double score, string scoreType = "", string country = "", string name = "", int numMatch = 1 ,double amount = 0) {
        
        this.bundleId = bundleId;
        this.facebookId = facebookId;

        this.score = score;
        if (!string.IsNullOrEmpty(scoreType))
        {
            this.scoreType = scoreType;
        }
        if (!string.IsNullOrEmpty(country))
        {
            this.country = country;
        }
        if(!string.IsNullOrEmpty(name))
        {
            this.name = name;
        }
        this.amount = amount;
        this.numMatch = numMatch;
    }
}

/// <summary>
/// Shape for a response whose entries sit in a list under a field named data.
/// </summary>
[System.Serializable]
public class LeaderboardDataList
{
    public List<LeaderboardData> data = new List<LeaderboardData>();
}
