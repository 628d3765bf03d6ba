/*
 * Singleton that chooses and loads the game's GameConfig. StartLoadingConfig asks the server for a
 * config URL. A new URL is downloaded by LoadOnlineConfig; otherwise LoadOfflineConfig supplies
 * either the cached save.bin or the default data.bin bundled under StreamingAssets/Android.
 * OfflineData's CONFIG_URL records which source the cached file came from. A build number that
 * differs from the saved one forces the bundled default whenever the offline path is taken.
 */
using System;
using System.Collections;
using System.Net;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;

namespace CyreVex.SDK
{
    /// <summary>
    /// Shape of the config-lookup response; message is expected to hold a config URL, and a message
    /// without "http" means none.
    /// </summary>
    [Serializable]
    internal class ResponseData
    {
        public string message;
    }
    
    public class RemoteConfig : Singleton<RemoteConfig>
    {
        /// <summary>
        /// Set once a config is applied, either from a download or because the server named no new
        /// URL; StartCheckingNewConfig skips all work while it is true.
        /// </summary>
        private bool isOnlineConfigLoaded = false;
        private const string CONFIG_FILE = "save.bin";
        
        /// <summary>
        /// Start loading configuration.
        /// Automatically check then load appropriate configuration immediately
        /// </summary>
        private bool isRequestingConfig = false;
        public IEnumerator StartLoadingConfig(GameInfo gameInfo, Action<GameConfig> callbackRes)
        {
            if (isRequestingConfig) yield break;

            isRequestingConfig = true;
            // True when the saved build number differs from this build's, so a fresh install or
            // update ignores the cached file on the offline path.
            var forceLoadDefault = !OfflineData.GetString(SaveString.BUILD_NUMBER, "").Equals(gameInfo.buildNumber);
            var url = Utils.DecodeBase64(gameInfo.apiURL) + gameInfo.remoteConfigAPI;
            var rawData = Utils.GetBodyRawFromSerializeClass(new RemoteConfigRequestInfo(
                bundleId: Application.identifier,
                gjUid: DeviceInfo.Instance.GJUID,
                platform:DeviceInfo.Instance.Platform,
                int.Parse(gameInfo.buildNumber)
                ));
            var req = Utils.GetRequest(url, WebRequestMethods.Http.Post, gameInfo.cyrevexToken,rawData);
            yield return req.SendWebRequest();

            if (req.isNetworkError || req.isHttpError)
            {
                Logger.Error("Error: " + req.error, "[CyreVex]");
                yield return LoadOfflineConfig(callbackRes, forceLoadDefault);
            }
            else if (req.responseCode == (long) HttpStatusCode.OK)
            {
                ResponseData data;
                try
                {
                    data = JsonUtility.FromJson<ResponseData>(req.downloadHandler.text);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message, "[RemoteConfig]");
                    data = null;
                }
                var offlineConfigUrl = OfflineData.GetString(SaveString.CONFIG_URL, "");
                // Downloads only when the URL is new; a URL matching the stored one means the
                // cached save.bin already holds that config.
                if (data != null && data.message.Contains("http") && !data.message.Equals(offlineConfigUrl))
                {
                    yield return LoadOnlineConfig(data.message,callbackRes, forceLoadDefault);
                }
                else
                {
                    isOnlineConfigLoaded = true;
                    // Recomputed here, dropping the build-number check: an unparsable reply or a
                    // message without "http" forces the bundled default, while a URL equal to the
                    // stored one reuses the cache.
                    forceLoadDefault = data == null || !data.message.Contains("http");
                    yield return LoadOfflineConfig(callbackRes, forceLoadDefault);
                }
            }
            else
            {
                yield return LoadOfflineConfig(callbackRes, forceLoadDefault);
            }

            yield return null;
            // Cleared only when the coroutine runs to the end, so a stopped coroutine keeps
            // further StartLoadingConfig calls returning early.
            isRequestingConfig = false;
        }


        public IEnumerator LoadOnlineConfig(string url, Action<GameConfig> callbackRes, bool forceLoadDefault)
        {
            //Load online config
            var req = new UnityWebRequest(url)
            {
                downloadHandler = new DownloadHandlerBuffer()
            };
            yield return req.SendWebRequest();

            if (req.isNetworkError || req.isHttpError)
            {
                Logger.Error("Error: " + req.error + " - url: " + url, "[CyreVex]");
                yield return LoadOfflineConfig(callbackRes, forceLoadDefault);
            }
            else
            {
                try
                {
                    GameConfig result = JsonUtility.FromJson<GameConfig>(req.downloadHandler.text);
                    // Saving the URL together with the file lets the next StartLoadingConfig
                    // recognise this config as already cached.
                    OfflineData.SetString(SaveString.CONFIG_URL, url);
                    Utils.SaveFile(result, CONFIG_FILE);
                    callbackRes.Invoke(result);
                    isOnlineConfigLoaded = true;
                }
                catch (Exception e)
                {
                    // Any exception from parsing, saving or the caller's callback lands here and
                    // leads to the offline fallback below.
                    Logger.Error(e.Message, "[RemoteConfig]");
                    isOnlineConfigLoaded = false;
                }

                if (!isOnlineConfigLoaded)
                {
                    //Load offline config
                    yield return LoadOfflineConfig(callbackRes, forceLoadDefault);
                }
            }

            yield return null;
        }

        public IEnumerator LoadOfflineConfig(Action<GameConfig> callbackRes, bool forceLoadDefault)
        {
            // Uses the bundled default when no cache exists or a default is forced; otherwise the
            // cache is read directly.
            if (!Utils.IsSaveFileExist(CONFIG_FILE) | forceLoadDefault)
            {
                var path = System.IO.Path.Combine(Application.streamingAssetsPath, System.IO.Path.Combine("Android", "data.bin"));
                yield return Utils.GetStreamingAssetData<GameConfig>(path, result =>
                {
                    callbackRes.Invoke(result);
                    Utils.SaveFile(result, CONFIG_FILE);
                    // Clearing the stored URL makes any URL the server returns next count as new,
                    // so it will be downloaded.
                    OfflineData.SetString(SaveString.CONFIG_URL, string.Empty);
                });
            }
            else
            {
                callbackRes.Invoke(Utils.LoadFile<GameConfig>(CONFIG_FILE));
            }

            yield return null;
        }

        public IEnumerator StartCheckingNewConfig(GameInfo gameInfo, Action<GameConfig> callbackRes)
        {
            // Does nothing once a config has been applied in this session; otherwise it repeats
            // the full server lookup.
            if (isOnlineConfigLoaded) yield break;
            
            yield return StartLoadingConfig(gameInfo, callbackRes);
        }
    }
}
