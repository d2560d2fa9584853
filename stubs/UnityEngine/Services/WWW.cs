// Engine stand-in: WWW (real HTTP through .NET behind the host map; file:// and jar:file:// read local files). Not Unity's code; only what the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// HTTP requests go out through .NET on a background task, and named hosts can be redirected
    /// through the host map. File and jar URLs are read from disk or a zip at once. Results reach
    /// the public members only in Publish at a frame start, so isDone changes between frames, never
    /// during one. A request from an earlier frame is waited for once before it is published.
    /// </summary>
    public sealed class WWW : IDisposable
    {
        static HttpClient s_client;
        static readonly List<WWW> s_inFlight = new List<WWW>();

        readonly string m_url;
        readonly CancellationTokenSource m_cts = new CancellationTokenSource();
        Task m_task;
        int m_frame;
        bool m_waited;

        // Filled by the background work; shown to the game only at a frame start.
        string r_error;
        byte[] r_bytes;
        Dictionary<string, string> r_headers;

        bool m_done;
        string m_error;
        byte[] m_bytes;
        Dictionary<string, string> m_headers = new Dictionary<string, string>();
        AssetBundle m_bundle;
        internal KeyValuePair<string, int>? m_cacheKey;

        public WWW(string url)
            : this(url, null, null, null) { }

        public WWW(string url, WWWForm form)
            : this(url, form, null, null) { }

        public WWW(string url, byte[] postData)
            : this(url, null, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, null, postData, headers) { }

        WWW(string url, WWWForm form, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url;
            m_frame = Time.frameCount;
            try
            {
                string lower = (url ?? string.Empty).ToLowerInvariant();
                if (lower.StartsWith("file://") || lower.StartsWith("jar:file://"))
                {
                    // The local read happens inside the constructor. A missing file or zip entry
                    // is caught below, and the error shows up at the next Publish like any failed
                    // request.
                    r_bytes = ReadLocal(url);
                    r_headers = new Dictionary<string, string>();
                    m_task = Task.CompletedTask;
                }
                else
                {
                    HttpRequestMessage req = BuildRequest(url, form, postData, headers);
                    m_task = Task.Run(() => Send(req));
                }
            }
            catch (Exception e)
            {
                r_error = e.Message;
                m_task = Task.CompletedTask;
            }
            lock (s_inFlight)
            {
                s_inFlight.Add(this);
            }
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return m_done; } }
        /// <summary>
        /// Unity reports real download progress. Here it is 0.5 until Publish marks the request
        /// done.
        /// </summary>
        public float progress { get { return m_done ? 1f : 0.5f; } }
        public string error { get { return m_error; } }
        public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
        public string text { get { return m_bytes == null ? string.Empty : TextAsset.Decode(m_bytes); } }

        // A placeholder texture of the image's size (PNG header), 8x8 otherwise.
        public Texture2D texture
        {
            get { return Texture2D.FromImageBytes(m_bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // The bundle is built straight from the downloaded bytes. While loading, or after
                // an error, this returns null.
                if (m_bundle == null && m_done && m_error == null)
                {
                    m_bundle = new AssetBundle(m_bytes, m_url);
                }
                return m_bundle;
            }
        }

        public void Dispose()
        {
            m_cts.Cancel();
        }

        public static string EscapeURL(string s) { return s == null ? null : HttpUtility.UrlEncode(s, Encoding.UTF8); }

        // Loads like any URL; a successful load marks (url, version) cached.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            WWW w = new WWW(url);
            w.m_cacheKey = new KeyValuePair<string, int>(url, version);
            return w;
        }

        // The host map sends a named server host to its local stand-in (https becomes http there).
        internal static string MapUrl(string url)
        {
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https"))
            {
                return url;
            }
            string target;
            if (Engine.HostMap.TryGetValue(u.Authority, out target) || Engine.HostMap.TryGetValue(u.Host, out target))
            {
                return "http://" + target + u.PathAndQuery;
            }
            return url;
        }

        static HttpRequestMessage BuildRequest(string url, WWWForm form, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage req = new HttpRequestMessage(HttpMethod.Get, MapUrl(url));
            if (form != null)
            {
                req.Method = HttpMethod.Post;
                req.Content = form.Content();
            }
            else if (postData != null)
            {
                req.Method = HttpMethod.Post;
                req.Content = new ByteArrayContent(postData);
                req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else
                    {
                        req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
            }
            return req;
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (HttpResponseMessage resp = await Client.SendAsync(req, m_cts.Token).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var kv in resp.Headers)
                    {
                        h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    }
                    foreach (var kv in resp.Content.Headers)
                    {
                        h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    }
                    h["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    r_headers = h;
                    r_bytes = body;
                    if (!resp.IsSuccessStatusCode)
                    {
                        r_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                // Error texts are .NET exception messages, or "Request timeout" when the client's
                // own timeout cancelled the request. They are not Unity's wording.
                r_error = e is TaskCanceledException && !m_cts.IsCancellationRequested ? "Request timeout" : inner.Message;
            }
        }

        static HttpClient Client
        {
            get
            {
                if (s_client == null)
                {
                    // The system proxy is ignored. Connecting may take at most 5 seconds and a
                    // whole request at most 30.
                    SocketsHttpHandler handler = new SocketsHttpHandler
                    {
                        UseProxy = false,
                        AllowAutoRedirect = true,
                        ConnectTimeout = TimeSpan.FromSeconds(5),
                    };
                    s_client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
                }
                return s_client;
            }
        }

        // file:///path, or jar:file:///zip-or-folder!/entry.
        static byte[] ReadLocal(string url)
        {
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                string rest = LocalPath(url.Substring(4));
                int bang = rest.IndexOf("!/", StringComparison.Ordinal);
                string container = bang < 0 ? rest : rest.Substring(0, bang);
                string entry = bang < 0 ? string.Empty : rest.Substring(bang + 2);
                if (Directory.Exists(container))
                {
                    return File.ReadAllBytes(Path.Combine(container, entry));
                }
                using (ZipArchive zip = ZipFile.OpenRead(container))
                {
                    ZipArchiveEntry e = zip.GetEntry(entry) ?? zip.GetEntry(entry.Replace('/', '\\'));
                    if (e == null)
                    {
                        throw new FileNotFoundException("Entry '" + entry + "' not found in " + container);
                    }
                    using (Stream s = e.Open())
                    {
                        MemoryStream ms = new MemoryStream();
                        s.CopyTo(ms);
                        return ms.ToArray();
                    }
                }
            }
            return File.ReadAllBytes(LocalPath(url));
        }

        static string LocalPath(string fileUrl)
        {
            string p = fileUrl.Substring("file://".Length);
            return Uri.UnescapeDataString(p);
        }

        // Frame start: finished requests become visible. A request made before this frame is waited for
        // once (up to Engine.WwwWaitSeconds of real time), so local servers answer on the next frame.
        internal static void Publish()
        {
            WWW[] list;
            lock (s_inFlight)
            {
                list = s_inFlight.ToArray();
            }
            foreach (WWW w in list)
            {
                if (!w.m_task.IsCompleted && !w.m_waited && w.m_frame < Time.frameCount)
                {
                    w.m_waited = true;
                    try
                    {
                        w.m_task.Wait(TimeSpan.FromSeconds(Engine.WwwWaitSeconds));
                    }
                    catch (AggregateException) { }
                }
                if (w.m_task.IsCompleted)
                {
                    w.Complete();
                    lock (s_inFlight)
                    {
                        s_inFlight.Remove(w);
                    }
                }
            }
        }

        void Complete()
        {
            m_bytes = r_bytes;
            m_error = r_error ?? (m_task.IsFaulted ? "request failed" : null);
            m_headers = r_headers ?? new Dictionary<string, string>();
            m_done = true;
            if (m_error == null && m_cacheKey.HasValue)
            {
                Caching.MarkCached(m_cacheKey.Value.Key, m_cacheKey.Value.Value);
            }
        }

        internal static void Reset()
        {
            lock (s_inFlight)
            {
                foreach (WWW w in s_inFlight)
                {
                    w.m_cts.Cancel();
                }
                s_inFlight.Clear();
            }
        }
    }
}
