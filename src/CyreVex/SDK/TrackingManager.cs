/*
 * Persistent singleton that queues analytics events and posts them one at a time to the tracking
 * endpoint. SendEvent also forwards each event to Facebook, adds it to a queue capped at 100, and
 * starts a send coroutine when none is running and a GJUID is set. That coroutine checks
 * connectivity once, then sends the head event, removing it only on HTTP 200. The queue is read
 * lazily from tracking.bin and written back whenever the app pauses. A session id stays the same
 * across pauses of up to 60 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Facebook.Unity;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;

namespace CyreVex.SDK
{
    /// <summary>
    /// Queued form of an event; the list of these is what tracking.bin holds between sessions.
    /// </summary>
    [Serializable]
    public class TrackingEvent
    {
        public string eventName;
        public string eventValue;
        public long timeInMs;
        public string id;

        public TrackingEvent(string name, string value, long timeInMs, string id)
        {
            eventName = name;
            eventValue = value;
            this.timeInMs = timeInMs;
            this.id = id;
        }
    }
    
    public class TrackingManager : SingletonPersistentAutoCreate<TrackingManager>
    {
        /// <summary>
        /// Seconds an app may stay paused and keep its session id.
        /// </summary>
        private const int MAX_SESSION_INTERRUPTED_TIME = 60;
        /// <summary>
        /// Queue limit; adding the 101st event drops the oldest one.
        /// </summary>
        private const int MAX_QUEUE = 100;
        
        private string cfgId = string.Empty;
        private Queue<TrackingEvent> queue;
        private const string TRACKING_SAVE = "tracking.bin";
        private bool isSendingEvent = false;
        private string gameVersion;
        private string gjUID;
        private string id;

        /// <summary>
        /// Doubles as the session start and the pause time; the year-2000 default only matters
        /// before the first id exists.
        /// </summary>
        private DateTime startPauseTime = new DateTime(2000,1,1);

        private GameInfo gameInfo;

        #region Initialization

        public override void Awake()
        {
            base.Awake();
            if (string.IsNullOrEmpty(cfgId))
            {
                // Falls back to "localConfig" when no config id has been saved.
                cfgId = OfflineData.GetString(SaveString.CFGID, "localConfig");
            }
            
            GenerateUID();
        }

        public void GenerateUID()
        {
            // Example: paused at 10:00:00 and resumed at 10:00:45 gives 45 seconds and keeps the
            // id; resumed at 10:02:00 gives 120 seconds and creates a new id.
            if (string.IsNullOrEmpty(id) || new TimeSpan(DateTime.Now.Ticks - startPauseTime.Ticks).TotalSeconds > MAX_SESSION_INTERRUPTED_TIME)
            {
                id = Guid.NewGuid().ToString();
                startPauseTime = DateTime.Now;
            }
        }
        
        public void SetCFGID(string cfgId)
        {
            this.cfgId = cfgId;
        }
        
        public void Initialize(GameInfo gameInfo)
        {
            SetGameInfo(gameInfo);
        }

        private void FBAppActive()
        {
            if (!FB.IsInitialized)
            {
                // ActivateApp needs an initialized SDK, so it runs inside the Init callback here.
                FB.Init(()=>{FB.ActivateApp();});
            }
            else
            {
                FB.ActivateApp();
            }
        }
        
        public void StartCheckSendEvents()
        {
            // The isSendingEvent check keeps a single send coroutine at a time; the coroutine also
            // clears the flag when it ends.
            if (GetQueue().Count > 0 && !isSendingEvent) StartCoroutine(StartSendingEvents());
        }
        
        public void SetGJUID(string uid)
        {
            // Without a GJUID the send coroutine stops at once, so setting one is the trigger that
            // flushes events already queued.
            this.gjUID = uid;
            StartCheckSendEvents();
        }
        
        private void SetGameInfo(GameInfo info)
        {
            gameInfo = info;
        }
        #endregion
        #region Queue of events

        private Queue<TrackingEvent> GetQueue()
        {
            // Built once on first access and kept in memory; after that the file is only rewritten
            // by SaveTrackingEvents.
            if (queue == null)
            {
                //Get from offline data
                if (Utils.IsSaveFileExist(TRACKING_SAVE))
                {
                    try
                    {
                        var list = Utils.LoadFile<List<TrackingEvent>>(TRACKING_SAVE);
                        queue = new Queue<TrackingEvent>(list);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e.Message, "[CyreVex]");
                        queue = new Queue<TrackingEvent>();
                    }
                }
                //Create new queue
                else
                {
                    queue = new Queue<TrackingEvent>();
                }
            }
        
            return queue;
        }
        #endregion

        private IEnumerator StartSendingEvents()
        {
            // Returns before isSendingEvent is set, so a later SetGJUID or SendEvent can start
            // sending.
            if (string.IsNullOrEmpty(gjUID))
            {
                Logger.Info("Don't have gjUID", "[CyreVex]");
                yield break;
            }
            
            isSendingEvent = true;
            #region Check Internet connection
            
            var isInternetConnected = false;
                
                // A single probe (shouldLoop is false): when offline, the loop below is skipped
                // and events stay queued until the next trigger.
                yield return CyreVexSDK.CheckInternetConnected(gameInfo,isConnected =>
                {
                    isInternetConnected = isConnected;
                });

                if (!isInternetConnected)
                {
                    Logger.Error("Cannot send event when you're offline", "[CyreVex]");
                }

                #endregion

            // A failed send leaves the head event in place, so the loop retries it after the
            // one-second wait as long as the queue is not empty.
            while (isInternetConnected && GetQueue().Count > 0)
            {
                #region Get Queue and Send Event

                var trackingEvent = GetQueue().Peek();
                yield return SendingEvent(trackingEvent.eventName,trackingEvent.eventValue, trackingEvent.timeInMs,trackingEvent.id);
                if (GetQueue().Count > 0)
                {
                    yield return new WaitForSeconds(1f);
                }
                #endregion
            }
            
            isSendingEvent = false;
        }

        #region GenerateTrackingData

        /// <summary>
        /// Generate data from event name, event value and time in millisecond then save it into Serialization class
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="eventValue"></param>
        /// <param name="timeInMs"></param>
        /// <returns>
        /// byte[]
        /// </returns>
        private byte[] GenerateTrackingData(string eventName, string eventValue,long timeInMs,string id)
        {

            // Combines the stored event fields with current device data and config id, so country,
            // device and GJUID reflect send time rather than the time the event was queued.
            var trackingMessage = new TrackingMessage
            {
                id=id,
                cfgId = cfgId,
                bundleId = Application.identifier,
                platform = DeviceInfo.Instance.Platform,
                timeInMs = timeInMs,
                country = DeviceInfo.Instance.Country,
                device = DeviceInfo.Instance.DeviceModel,
                osVersion = DeviceInfo.Instance.OsVersion,
                appVersion = gameInfo.buildVersion + "-" + gameInfo.buildNumber,
                gjSdkVersion = CyreVexSDK.GetVersion(),
                gjUid = DeviceInfo.Instance.GJUID,
                eventName = eventName,
                value = eventValue,
            };
            
            Logger.Info("[TrackingMgr]Data Send: " + JsonUtility.ToJson(trackingMessage), "[CyreVex]");
            
            return Utils.GetBodyRawFromSerializeClass(trackingMessage);
        }
        #endregion

        public void SendEvent(string eventName, string eventValue = null)
        {
            SendFBEvent(eventName,eventValue);
            // Stamped with the current session id and Utils.GetTimeStamp now, so a late or retried
            // send keeps its original time and session.
            GetQueue().Enqueue(new TrackingEvent(eventName,eventValue,Utils.GetTimeStamp(),id));
            // Holds the queue at MAX_QUEUE by dropping the oldest, unsent event.
            if (GetQueue().Count > MAX_QUEUE) GetQueue().Dequeue();
            
            StartCheckSendEvents();
        }

        private void SendFBEvent(string eventName, string eventValue = null)
        {
            if (!FB.IsInitialized) return;
            
            // Facebook gets a numeric value only when eventValue parses as a float; other values
            // are dropped and only the event name is logged.
            if (string.IsNullOrEmpty(eventValue))
            {
                FB.LogAppEvent(
                    eventName
                );
            }
            else
            {
                float value;
                if (float.TryParse(eventValue, out value))
                {
                    FB.LogAppEvent(
                        eventName,
                        value
                    );
                }
                else
                {
                    FB.LogAppEvent(
                        eventName
                    );
                }
            }
        }
        private IEnumerator SendingEvent(string eventName, string eventValue,long timeInMs,string id)
        {
            var url = Utils.DecodeBase64(gameInfo.apiURL) + gameInfo.trackingEventAPI;
            var req = Utils.GetRequest(url, WebRequestMethods.Http.Post,gameInfo.cyrevexToken, GenerateTrackingData(eventName,eventValue,timeInMs,id));
            
            yield return req.SendWebRequest();

            if (req.isHttpError || req.isNetworkError)
            {
                Logger.Error($"{req.responseCode} - Send event Error: {req.error}", "[CyreVex]");
            }
            else if (req.responseCode == (long)System.Net.HttpStatusCode.OK)
            {
                // Only an HTTP 200 removes the event; errors and other codes leave it at the head
                // for the next attempt.
                GetQueue().Dequeue();
            }
            else
            {
                Logger.Warning($"Server response with code : {req.responseCode}", "[CyreVex]");
            }
        }
        
        #region OnApplicationPause

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // Saved so GenerateUID can measure how long the app stayed paused.
                startPauseTime = DateTime.Now;
                SaveTrackingEvents();
            }
            else
            {
                GenerateUID();
            }
        }

        private void SaveTrackingEvents()
        {
            // Snapshots the queue as a list because that is the type GetQueue expects when it
            // reloads the file.
            if (GetQueue().Count > 0)
            {
                try
                {
                    Utils.SaveFile(new List<TrackingEvent>(GetQueue()), TRACKING_SAVE);
                }
                catch (Exception e)
                {
                    Logger.Error("[TrackingEvents]: " + e.Message, "[CyreVex]");
                }
            }
            else
            {
                // An empty queue deletes the file so that sent events are not reloaded on the next
                // launch.
                Utils.DeleteSaveFile(TRACKING_SAVE);
            }
        }
        #endregion
    }
}
