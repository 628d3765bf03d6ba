using UnityEngine;

/// <summary>
/// The game's per-build settings, one asset per store build. The API fields are paths appended to
/// the decoded apiURL, so apiURL ends with "/" and they do not start with one.
/// </summary>
[CreateAssetMenu(fileName = "GameInfo", menuName = "Cyrevex/ScriptableObject/GameInfo", order = 0)]
public class GameInfo : ScriptableObject
{
    /// <summary>
    /// Compared as text with the saved BUILD_NUMBER and parsed as an int for the update check, so
    /// it holds digits only, e.g. "104".
    /// </summary>
    [Header("Build")]
    public string buildNumber;
    public string buildVersion;

    /// <summary>
    /// Base64 of the API base URL, decoded with Utils.DecodeBase64 before each request.
    /// </summary>
    [Header("Server")]
    public string apiURL;
    /// <summary>
    /// Sent in the Cyrevex-Token header of every request to the API.
    /// </summary>
    public string cyrevexToken;
    public string playerAuthAPI;
    public string remoteConfigAPI;
    public string trackingConnectAPI;
    public string trackingEventAPI;

    [Header("SDK Keys")]
    public string IronSourceAndroidKey;
    /// <summary>
    /// Google Play's public key, handed to the billing library to check purchases.
    /// </summary>
    public string ggpPublicKey;
}
