// Stands in for UnityEngine.Networking: real HTTP through one HttpClient; completion is raised in the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
        internal virtual void Received(UnityWebRequest request) { }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal readonly Hash128 hash;
        public AssetBundle assetBundle { get; private set; }
        /// <summary>
        /// The crc argument is ignored; in Unity a non-zero crc is checked against the downloaded
        /// bundle, and a mismatch makes the request fail.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { this.hash = hash; }

        /// <summary>
        /// Any successful body is written to the cache and wrapped in a bundle without checking
        /// that it is an asset bundle; Unity reports an error for data that isn't one.
        /// </summary>
        internal override void Received(UnityWebRequest request)
        {
            string name = Caching.NameOf(request.url);
            Caching.Store(name, hash, data);
            assetBundle = new AssetBundle { name = name };
        }

        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = System.Net.DecompressionMethods.None }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        volatile bool aborted;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        /// <summary>
        /// Only 0 before completion and 1 after it; Unity reports fractional progress while data is
        /// being sent or received.
        /// </summary>
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, System.Text.Encoding.UTF8.GetBytes(bodyData)); }

        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc) };
        }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public string GetResponseHeader(string name)
        {
            foreach (var h in responseHeaders) if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            return null;
        }

        public void Abort() { aborted = true; cancel.Cancel(); }

        public void Dispose() { cancel.Dispose(); }

        /// <summary>
        /// Sending the same request a second time here starts another send; Unity throws an
        /// InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var cached = downloadHandler as DownloadHandlerAssetBundle;
            if (cached != null && Caching.IsVersionCached(url, cached.hash))
            {
                EngineLoop.Post(() => Finish(op, 200, Caching.Load(Caching.NameOf(url), cached.hash), null, null));
                return op;
            }
            HttpRequestMessage message = BuildMessage();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            Interlocked.Increment(ref inFlight);
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                        var headers = new Dictionary<string, string>();
                        foreach (var h in response.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        int code = (int)response.StatusCode;
                        string err = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                        EngineLoop.Post(() => Finish(op, code, body, err, headers));
                    }
                }
                catch (Exception e)
                {
                    string err = aborted ? "Request aborted" : cancel.IsCancellationRequested ? "Request timeout" : "Cannot connect to destination host";
                    if (!(e is OperationCanceledException || e is HttpRequestException)) err = e.Message;
                    EngineLoop.Post(() => { isNetworkError = true; Finish(op, 0, null, err, null); });
                }
                finally { Interlocked.Decrement(ref inFlight); }
            });
            return op;
        }

        // This stand-in's own: how many requests wait for their answer, so a host can let the network catch up with game time.
        public static int InFlight { get { return Volatile.Read(ref inFlight); } }
        static int inFlight;

        HttpRequestMessage BuildMessage()
        {
            string target = Uri.TryCreate(url, UriKind.Absolute, out Uri abs) && (abs.Scheme == "http" || abs.Scheme == "https") ? url : "http://localhost/" + url.TrimStart('/');
            var message = new HttpRequestMessage(new HttpMethod(method), target);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in requestHeaders)
            {
                if (message.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        void Finish(UnityWebRequestAsyncOperation op, long code, byte[] body, string err, Dictionary<string, string> headers)
        {
            responseCode = code;
            error = err;
            if (headers != null) responseHeaders = headers;
            if (downloadHandler != null)
            {
                downloadHandler.data = body;
                if (body != null && code < 400) downloadHandler.Received(this);
            }
            isDone = true;
            op.Complete();
        }
    }
}
