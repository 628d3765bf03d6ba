// Stand-in for UnityEngine.Networking's upload and download handlers: UploadHandler(Raw) holding the body; DownloadHandler(Buffer)
// keeping the received bytes; DownloadHandlerAssetBundle opening them as the stand-in's zip AssetBundle; DownloadHandlerTexture decoding a PNG.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        volatile byte[] m_Data;

        // Called once the whole body has arrived (on the request's background task).
        internal virtual void ReceiveData(byte[] body) { m_Data = body; }

        public byte[] data { get { return m_Data; } }

        public string text
        {
            get
            {
                byte[] d = m_Data;
                if (d == null) return "";
                int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(d, skip, d.Length - skip);
            }
        }

        public void Dispose() { }

        internal static T GetCheckedDownloader<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new ArgumentNullException("www");
            if (!www.isDone) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            if (www.isNetworkError || www.isHttpError) throw new InvalidOperationException(www.error);
            T handler = www.downloadHandler as T;
            if (handler == null) throw new InvalidOperationException("Can't get content from a downloader of the wrong type");
            return handler;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string m_Url;
        AssetBundle m_Bundle;
        bool m_Opened;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            // The crc is ignored here, whereas Unity checks the bundle against a nonzero CRC and
            // fails on a mismatch.
            m_Url = url;
        }

        // Opened on first use, on the game thread.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Opened)
                {
                    m_Opened = true;
                    byte[] d = data;
                    if (d != null)
                    {
                        string name = m_Url ?? "";
                        int slash = Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\'));
                        name = name.Substring(slash + 1);
                        int q = name.IndexOf('?');
                        if (q >= 0) name = name.Substring(0, q);
                        m_Bundle = AssetBundle.Open(d, name);
                    }
                }
                return m_Bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return GetCheckedDownloader<DownloadHandlerAssetBundle>(www).assetBundle;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        bool m_Decoded;

        public DownloadHandlerTexture() { }

        /// <summary>
        /// readable is ignored here; in Unity, false leaves the texture's pixels unreadable from
        /// script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        // Decoded on first use, on the game thread; null when the bytes are not a PNG.
        public Texture2D texture
        {
            get
            {
                if (!m_Decoded)
                {
                    m_Decoded = true;
                    // Only PNG bytes decode here, while Unity's texture handler also decodes JPEG.
                    if (data != null) m_Texture = Texture2D.FromPng(data, "");
                }
                return m_Texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return GetCheckedDownloader<DownloadHandlerTexture>(www).texture;
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            // version is ignored here, while Unity uses a nonzero version to cache the bundle.
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null);
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true), null);
        }
    }
}
