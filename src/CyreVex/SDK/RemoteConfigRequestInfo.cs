/*
 * Serializable body of the remote-config lookup POST, built by RemoteConfig from the bundle id,
 * the current GJUID, the platform and the integer build number.
 */
using System;

namespace CyreVex.SDK
{
    [Serializable]
    public class RemoteConfigRequestInfo
    {
        public string bundleId;
        public string gjUid;
        public string platform;
        public int buildNumber;

        public RemoteConfigRequestInfo(string bundleId, string gjUid, string platform, int buildNumber)
        {
            this.bundleId = bundleId;
            this.gjUid = gjUid;
            this.platform = platform;
            this.buildNumber = buildNumber;
        }
    }
}
