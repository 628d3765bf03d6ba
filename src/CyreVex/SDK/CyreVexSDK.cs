/*
 * Static bridge between Unity and the native Android plugin, plus a connectivity probe against the
 * tracking-connect endpoint. The Unity activity, its application context and the plugin object are
 * each created on first use and then reused from static fields. GetCountryCode depends on
 * GetNative and GetUnityContext, and it only works where the UnityPlayer Java class exists.
 * TrackingManager runs CheckInternetConnected as a coroutine before it sends queued events.
 */
using System.Collections;
using System.Net;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Assertions;

namespace CyreVex.SDK
{
    public class CyreVexSDK
    {
        private static AndroidJavaObject unityContext;
        private static AndroidJavaObject unityActivity;
        private static AndroidJavaObject sdkInstance;

        /// <summary>
        /// Looks up UnityPlayer.currentActivity once and caches it, so later calls skip the JNI
        /// lookup.
        /// </summary>
        public static AndroidJavaObject GetUnityActivity()
        {
            if (unityActivity == null)
            {
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return unityActivity;
        }

        public static AndroidJavaObject GetUnityContext()
        {
            if (unityContext == null)
            {
                // Built from the cached activity, so the first call also resolves the activity.
                unityContext = GetUnityActivity().Call<AndroidJavaObject>("getApplicationContext");
            }
            return unityContext;
        }

        private static AndroidJavaObject GetNative()
        {
            // The single plugin instance is shared by every native call made through this class.
            if (sdkInstance==null)
            {
                sdkInstance = new AndroidJavaObject ("co.cyrevex.cyrevexsdk.AndroidSDK");
                return sdkInstance;
            }
            else
            {
                return sdkInstance;
            }
        }

        //Control flow
        
        public static IEnumerator CheckInternetConnected(GameInfo gameInfo,System.Action<bool> callback, bool shouldLoop = false)
        {
            var isConnect = false;
            // With shouldLoop false the body runs exactly once; with true it repeats until one
            // request succeeds.
            do
            {
                var url =  Utils.DecodeBase64(gameInfo.apiURL) + gameInfo.trackingConnectAPI;
                var req = Utils.GetRequest(url,WebRequestMethods.Http.Get,gameInfo.cyrevexToken);
                yield return req.SendWebRequest();

                if (req.isHttpError || req.isNetworkError)
                {
                    Logger.Error("Network error: " + req.error, "[CyreVex]");
                    // The callback fires on every failed attempt, so a looping caller can receive
                    // several false results before one true.
                    callback.Invoke(false);
                    if (shouldLoop)
                    {
                        // Waits five seconds between failed probes so the endpoint is not polled
                        // in a tight loop.
                        yield return new WaitForSeconds(5f);
                    }
                }
                else
                {
                    isConnect = true;
                    callback.Invoke(true);
                }
            } while (!isConnect && shouldLoop);
        }
        
        //Call Native-API
        public static string GetCountryCode()
        {
            // Passes the application context to the plugin; DeviceInfo upper-cases the result and
            // treats any exception as an unknown country.
            return GetNative().Call<string>("GetCountryCode", GetUnityContext());
        }

        public static bool IsOtherAudioSourcesPlaying()
        {
            return false;
        }

        public static string GetVersion()
        {
            // Reported as gjSdkVersion in every tracking message.
            return "0.1.1";
        }
    }
}
