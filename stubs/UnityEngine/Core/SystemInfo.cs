// Stand-in for UnityEngine's SystemInfo: device facts taken from this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")"; }
        }

        // Stable per machine and user: a hash of their names.
        public static string deviceUniqueIdentifier
        {
            get { return DeviceGuid("device").ToString("N"); }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        internal static Guid DeviceGuid(string purpose)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(purpose + "|" + Environment.MachineName + "|" + Environment.UserName));
            byte[] bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            return new Guid(bytes);
        }
    }
}
