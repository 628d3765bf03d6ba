// Stand-in for UnityEngine.Networking's UnityWebRequest and UnityWebRequestAsyncOperation: real HTTP(S) through HttpClient on a
// background task, files for file:// URLs and plain paths; completion, progress, errors and status codes reported as the engine does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { m_Request = request; }

        public override bool isDone { get { return m_Request.isDone; } }

        public override float progress { get { return m_Request.isDone ? 1f : m_Request.downloadProgress; } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = true, MaxAutomaticRedirections = 32 })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        UnityWebRequestAsyncOperation m_Operation;
        CancellationTokenSource m_Cancel;
        readonly ManualResetEventSlim m_Finished = new ManualResetEventSlim(false);
        int m_LastWaitFrame = -1;

        // Written by the background task; m_Done is set last.
        volatile bool m_Done;
        volatile bool m_NetworkError;
        volatile string m_Error;
        long m_ResponseCode;
        long m_Received;
        long m_Expected = -1;

        public UnityWebRequest(string url) : this(url, "GET", null, null) { }

        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method ?? "GET";
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        // Seconds; 0 = no limit.
        public int timeout { get; set; }

        // Frames run as fast as the host steps them, so while a request is pending the first look at isDone in each frame
        // waits for it up to one frame's worth of real time (as a frame of the engine would take): simulated time never
        // runs ahead of the network, and timeouts keep their real length.
        public bool isDone
        {
            get
            {
                if (m_Done || m_Operation == null) return m_Done;
                int frame = Time.frameCount;
                if (frame != m_LastWaitFrame)
                {
                    m_LastWaitFrame = frame;
                    float dt = Time.deltaTime;
                    int ms = dt > 0f ? (int)Math.Ceiling(dt * 1000f) : 33;
                    // Unity's isDone returns at once; blocking here, for at most 100 ms of real
                    // time per frame, is this stub's own behaviour.
                    m_Finished.Wait(Math.Min(ms, 100));
                }
                return m_Done;
            }
        }
        public bool isNetworkError { get { return m_Done && m_NetworkError; } }
        public bool isHttpError { get { return m_Done && !m_NetworkError && Interlocked.Read(ref m_ResponseCode) >= 400; } }
        public long responseCode { get { return Interlocked.Read(ref m_ResponseCode); } }
        public string error { get { return m_Done ? m_Error : null; } }

        public float downloadProgress
        {
            get
            {
                if (m_Done) return 1f;
                long expected = Interlocked.Read(ref m_Expected);
                if (expected <= 0) return 0f;
                float p = (float)Interlocked.Read(ref m_Received) / expected;
                return p > 1f ? 1f : p;
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null value");
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_Cancel = new CancellationTokenSource();
            string target = url;
            Uri uri;
            bool http = Uri.TryCreate(target, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            if (http) Task.Run(() => RunHttp(uri, m_Cancel.Token));
            else Task.Run(() => RunFile(target));
            return m_Operation;
        }

        /// <summary>
        /// Abort is private here, while Unity's UnityWebRequest.Abort is public; in this code only
        /// Dispose calls it.
        /// </summary>
        void Abort()
        {
            if (m_Cancel != null && !m_Done) m_Cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }

        void Finish(byte[] body, long code, string error, bool networkError)
        {
            if (downloadHandler != null && body != null) downloadHandler.ReceiveData(body);
            Interlocked.Exchange(ref m_ResponseCode, code);
            m_Error = error;
            m_NetworkError = networkError;
            m_Done = true;
            m_Finished.Set();
        }

        void RunFile(string target)
        {
            try
            {
                string path = target;
                Uri uri;
                if (target != null && target.StartsWith("file:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(target, UriKind.Absolute, out uri))
                    path = uri.LocalPath;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    Finish(null, 0, "Cannot connect to destination host", true);
                    return;
                }
                byte[] data = File.ReadAllBytes(path);
                Interlocked.Exchange(ref m_Expected, data.LongLength);
                Interlocked.Exchange(ref m_Received, data.LongLength);
                Finish(data, 200, null, false);
            }
            catch (Exception)
            {
                Finish(null, 0, "Cannot connect to destination host", true);
            }
        }

        async Task RunHttp(Uri uri, CancellationToken cancel)
        {
            CancellationTokenSource limit = timeout > 0 ? CancellationTokenSource.CreateLinkedTokenSource(cancel) : null;
            if (limit != null) limit.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = limit != null ? limit.Token : cancel;
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), uri))
                {
                    string contentType = null;
                    foreach (var h in m_Headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        var content = new ByteArrayContent(uploadHandler.data);
                        string type = contentType ?? uploadHandler.contentType ?? "application/octet-stream";
                        content.Headers.TryAddWithoutValidation("Content-Type", type);
                        request.Content = content;
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        long code = (long)response.StatusCode;
                        Interlocked.Exchange(ref m_ResponseCode, code);
                        long? length = response.Content.Headers.ContentLength;
                        if (length.HasValue) Interlocked.Exchange(ref m_Expected, length.Value);
                        var body = new MemoryStream();
                        using (Stream s = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                        {
                            byte[] buffer = new byte[16384];
                            int n;
                            while ((n = await s.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                            {
                                body.Write(buffer, 0, n);
                                Interlocked.Add(ref m_Received, n);
                            }
                        }
                        string err = code >= 400 ? "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + Reason(response) : null;
                        Finish(body.ToArray(), code, err, false);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Finish(null, 0, cancel.IsCancellationRequested ? "Request aborted" : "Request timeout", true);
            }
            catch (HttpRequestException e)
            {
                SocketException se = e.InnerException as SocketException;
                bool unresolved = se != null && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain);
                Finish(null, 0, unresolved ? "Cannot resolve destination host" : "Cannot connect to destination host", true);
            }
            catch (Exception)
            {
                Finish(null, 0, "Cannot connect to destination host", true);
            }
            finally
            {
                if (limit != null) limit.Dispose();
            }
        }

        // The server's reason phrase, else the status name spaced out ("NotFound" -> "Not Found").
        static string Reason(HttpResponseMessage response)
        {
            if (!string.IsNullOrEmpty(response.ReasonPhrase)) return response.ReasonPhrase;
            string name = response.StatusCode.ToString();
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }
    }
}
