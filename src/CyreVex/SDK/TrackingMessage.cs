/*
 * Serializable body of one tracking POST, filled by TrackingManager.GenerateTrackingData from a
 * queued event together with device, config and version details.
 */
using System;

namespace CyreVex.SDK
{
    [Serializable]
    public class TrackingMessage
    {
        public string id;
        public string cfgId;
        public string bundleId;
        public string platform;
        public long timeInMs;
        public string country; 
        public string device;
        public string gjUid; 
        public string osVersion;
        public string appVersion;
        public string gjSdkVersion;
        public string eventName;
        public string value;
    }
}
