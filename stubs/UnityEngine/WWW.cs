// Stands in for the Unity engine: WWW and WWWForm (real HTTP through HttpClient, files for file:// and paths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false });

        readonly string m_Url;
        readonly object m_Lock = new object();
        byte[] m_Bytes;
        string m_Error;
        long m_Received;
        long m_Total = -1;
        volatile bool m_Done;
        AssetBundle m_AssetBundle;

        public WWW(string url)
            : this(url, null)
        {
        }

        // GET, or POST of the form's fields (url-encoded) when a form is given.
        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                // The fixed host of the code goes to the host EngineHost.HostMap names; no other machine is called.
                UriBuilder target = new UriBuilder(url);
                target.Port = EngineHost.MapPort(target.Host, target.Port);
                target.Host = EngineHost.MapHost(target.Host);
                if (EngineHost.IsThisMachine(target.Host))
                {
                    Task.Run(() => DownloadHttp(target.Uri, form));
                }
                else
                {
                    m_Error = "Couldn't resolve host " + target.Host + " (not mapped to this machine by EngineHost.HostMap)";
                    m_Done = true;
                }
            }
            else
                ReadFile();
        }

        /// <summary>
        /// This stub ignores version and caches nothing, so each call starts a fresh load. Unity's
        /// LoadFromCacheOrDownload keeps downloads in a cache keyed by version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }

        public float progress
        {
            get
            {
                if (m_Done)
                    return 1f;
                long total = System.Threading.Interlocked.Read(ref m_Total);
                return total > 0 ? (float)System.Threading.Interlocked.Read(ref m_Received) / total : 0f;
            }
        }

        public int bytesDownloaded { get { return (int)System.Threading.Interlocked.Read(ref m_Received); } }

        // Null while loading or when all went well.
        public string error { get { return m_Done ? m_Error : null; } }

        public byte[] bytes { get { return m_Done ? m_Bytes ?? new byte[0] : new byte[0]; } }

        public string text { get { return m_Done ? TextAsset.DecodeText(m_Bytes ?? new byte[0]) : ""; } }

        public AssetBundle assetBundle
        {
            get
            {
                lock (m_Lock)
                {
                    if (!m_Done || m_Error != null || m_Bytes == null)
                        return null;
                    if (m_AssetBundle == null)
                        m_AssetBundle = new AssetBundle(m_Bytes, BundleName(), m_Url);
                    return m_AssetBundle;
                }
            }
        }

        string BundleName()
        {
            string path = m_Url;
            int q = path.IndexOf('?');
            if (q >= 0)
                path = path.Substring(0, q);
            return Path.GetFileNameWithoutExtension(path);
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Bytes = null;
                m_AssetBundle = null;
            }
        }

        void ReadFile()
        {
            string path = m_Url ?? "";
            try
            {
                if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    path = Uri.UnescapeDataString(path.Substring(path.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5));
                m_Bytes = File.ReadAllBytes(path);
                m_Received = m_Total = m_Bytes.Length;
            }
            catch (Exception e)
            {
                m_Error = "Couldn't open file " + path + " (" + e.GetType().Name + ")";
            }
            m_Done = true;
        }

        async Task DownloadHttp(Uri target, WWWForm form)
        {
            try
            {
                HttpRequestMessage request;
                if (form != null)
                {
                    request = new HttpRequestMessage(HttpMethod.Post, target);
                    request.Content = new FormUrlEncodedContent(form.m_Fields);
                }
                else
                {
                    request = new HttpRequestMessage(HttpMethod.Get, target);
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    long? length = response.Content.Headers.ContentLength;
                    if (length.HasValue)
                        System.Threading.Interlocked.Exchange(ref m_Total, length.Value);
                    MemoryStream ms = new MemoryStream();
                    using (Stream s = await response.Content.ReadAsStreamAsync())
                    {
                        byte[] buffer = new byte[16384];
                        int n;
                        while ((n = await s.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, n);
                            System.Threading.Interlocked.Add(ref m_Received, n);
                        }
                    }
                    m_Bytes = ms.ToArray();
                    if (!response.IsSuccessStatusCode)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_Done = true;
        }
    }
}
