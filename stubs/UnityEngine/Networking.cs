// Stand-in for the Unity engine, not the engine itself: web requests and downloads over real HTTP
// (HttpClient), the certificate check they obey, and plain asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    /// <summary>A download from http(s) or file://, yieldable until it is over.</summary>
    public class WWW : IWait, IDisposable
    {
        byte[] bytes;
        volatile bool isDone;

        /// <summary>
        /// A failed download is swallowed here: bytes stays null and no error is kept, whereas
        /// Unity's WWW reports the failure through its error property.
        /// </summary>
        public WWW(string url)
        {
            Interlocked.Increment(ref Engine.requests);
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    else using (var client = new HttpClient()) bytes = await client.GetByteArrayAsync(url);
                }
                catch (Exception) { }
                finally
                {
                    isDone = true;
                    Interlocked.Decrement(ref Engine.requests);
                }
            });
        }

        bool IWait.IsDone => isDone;
        public AssetBundle assetBundle => AssetBundle.From(bytes);
        /// <summary>
        /// Does nothing here, while in Unity disposing a WWW aborts the download and frees its
        /// data.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A plain bundle: the text "UnityFS" and then the names of the assets it holds, a line each.
    /// As in the engine, the same bundle can't load again until it is unloaded.</summary>
    public class AssetBundle : Object
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        string file;
        string[] names;

        internal static AssetBundle From(byte[] bytes)
        {
            string file = bytes == null ? "" : Encoding.UTF8.GetString(bytes);
            string[] lines = file.Split('\n').Select(l => l.Trim()).ToArray();
            // Only text whose first line is UnityFS, followed by asset names, makes a bundle here;
            // Unity reads the real binary bundle format instead.
            return lines[0] == "UnityFS" && loaded.Add(file) ? new AssetBundle { file = file, names = lines.Skip(1).ToArray() } : null;
        }

        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(file);

        public T LoadAsset<T>(string name) where T : Object =>
            names.Contains(name) && typeof(T) == typeof(GameObject) ? (T)(Object)Engine.MakePrefab(new GameObject(name)) : null;
    }
}

namespace UnityEngine.Networking
{
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        internal bool Validate(byte[] certificateData) => ValidateCertificate(certificateData);
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        string url;
        WWWForm form;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        public CertificateHandler certificateHandler { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        /// <summary>Null on success.</summary>
        public string error { get; private set; }

        public Uri uri => new Uri(url);

        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest { url = url, form = form };

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            bool finished = false;
            Interlocked.Increment(ref Engine.requests);
            Task.Run(async () =>
            {
                try
                {
                    using var handler = new HttpClientHandler();
                    if (certificateHandler != null)
                        handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificateHandler.Validate(certificate.RawData);
                    using var client = new HttpClient(handler);
                    var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
                    foreach (var header in headers)
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        else
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    using HttpResponseMessage response = await client.SendAsync(request);
                    responseCode = (long)response.StatusCode;
                    downloadHandler.text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.InnerException?.Message ?? e.Message;
                }
                finally
                {
                    Volatile.Write(ref finished, true);
                    Interlocked.Decrement(ref Engine.requests);
                }
            });
            return new UnityWebRequestAsyncOperation { done = () => Volatile.Read(ref finished) };
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose aborts an unfinished request and releases its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
