/*
 * Serializable request body for player authentication: DeviceInfo.RequestingGJUID builds one from
 * its cached device fields and the Facebook user id, and Utils.GetBodyRawFromSerializeClass turns
 * it into the raw bytes of the POST.
 */
using System;

namespace CyreVex.SDK
{

    [Serializable]
    public class AuthenInfo
    {
        /// <summary>
        /// Arguments are positional, so callers must keep this exact order (device before country,
        /// osVersion before gjUid); swapping two strings compiles but sends values under the wrong
        /// field names.
        /// </summary>
        public AuthenInfo(string advertisingID, string developerDeviceID, string bundleId, string platform, string device, string country, string osVersion, string gjUid, string facebookId)
        {
            this.advertisingId = advertisingID;
            developerDeviceId = developerDeviceID;
            this.bundleId = bundleId;
            this.platform = platform;
            this.device = device;
            this.country = country;
            this.osVersion = osVersion;
            this.gjUid = gjUid;
            this.facebookId = facebookId;
        }
        public string advertisingId;
        public string developerDeviceId;
        public string bundleId;
        public string platform;
        public string country;
        public string device;
        public string osVersion;
        public string gjUid;
        public string facebookId;
    }
}
