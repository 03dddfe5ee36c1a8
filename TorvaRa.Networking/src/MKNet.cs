/*
 * Sends JSON POST requests to the configured server with UnityWebRequest, adding optional gzip,
 * retries, standard headers and server clock syncing. SendPostRequest checks caller headers
 * against the reserved default set, builds the full URL and lets Request.Post serialize the body
 * and start the send; the request is then tracked in activeRequests and its id is returned so
 * callers can cancel it or poll progress. When a send finishes, the Request either sends again or
 * leaves activeRequests and passes a Response to the callback, carrying either a server error
 * message or the responseData string. Successful responses with a server timestamp also update
 * MKNetTime.
 */
#region — MKNet MK.Networking
using TorvaRa.Networking.UserIdentification;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace TorvaRa.Networking
{
    public static class MKNet
    {
        public delegate void RequestCompleteDelegate(Response response);

        private class Request
        {
            /// <summary>
            /// This field is static, so all requests share it; it holds a value only between the
            /// error-body parse and the reset after the callback.
            /// </summary>
            private static BadRequest sharedBadRequest;
            private readonly bool silenceLogs;

            /// <summary>
            /// Ids start at 0 and go up by one for each Request created, so the -1 that
            /// SendPostRequest returns for rejected headers is not handed out as a real id.
            /// </summary>
            private static int NextID = 0;

            private readonly string url;

            private byte[] postBytes;

            /// <summary>
            /// Remaining sends, decremented at the start of each TrySend. With SendAttempts 3 the
            /// counter goes 2, 1, 0 over three sends, and an error with the counter at 0 ends the
            /// request; a setting of 0 or 1 still gives one send.
            /// </summary>
            private int attempts;

            private UnityWebRequest webRequest;

            private UnityWebRequestAsyncOperation asyncOperation;

            private RequestCompleteDelegate onComplete;

            private Dictionary<string, string> headers;

            /// <summary>
            /// The constructor is private, so Post is the only way to create a request, and Post
            /// sends it at once.
            /// </summary>
            private Request(string url, RequestCompleteDelegate onComplete, bool ignoreLogs = false)
            {
                RequestID = NextID;
                // SendAttempts is read once here, so later changes to the settings asset do not
                // affect requests already created.
                attempts = MKNetSettings.Instance.SendAttempts;

                this.onComplete = onComplete;
                this.url = url;
                this.silenceLogs = ignoreLogs;

                NextID++;
            }

            public int RequestID { get; private set; }

            /// <summary>
            /// Both progress values are 0 before the first send.
            /// </summary>
            public float UploadProgress => webRequest == null ? 0f : webRequest.uploadProgress;

            public float DownloadProgress => webRequest == null ? 0f : webRequest.downloadProgress;

            private long clientSendTimestamp;

            public static Request Post(string url, MKRequestBody requestData, RequestCompleteDelegate onComplete, Dictionary<string, string> headers = null, bool silenceLogs = false)
            {
                // The body is wrapped in an MKNetMessage and serialized with jsonSettings, which
                // writes type names for every object. The bytes are computed once and reused by
                // every retry.
                var request = new Request(url, onComplete, silenceLogs)
                {
                    postBytes = GetBodyBytes(JsonConvert.SerializeObject(new MKNetMessage() { body = requestData }, jsonSettings)),
                    headers = headers
                };

                // The transfer starts here, before SendPostRequest adds the request to
                // activeRequests.
                request.TrySend();
                return request;
            }

            private void TrySend()
            {
                attempts--;
                if (!silenceLogs && MKNetLogSettings.Instance.Requests == LoggingMode.Verbose)
                {
                    Debug.Log($"[MKNet] Attempting request to url: {url}");
                }

                // UnityWebRequest.Put gives an upload handler holding the raw bytes; the method is
                // then switched to POST.
                webRequest = UnityWebRequest.Put(url, postBytes);
                webRequest.method = "POST";
                // The encoding headers follow the same ShouldCompressTraffic setting that
                // GetBodyBytes used to decide whether to gzip the body.
                if (ShouldCompressTraffic())
                {
                    webRequest.SetRequestHeader("Accept-Encoding", "gzip");
                    webRequest.SetRequestHeader("Content-encoding", "gzip");
                }
                else
                {
                    webRequest.SetRequestHeader("Accept-Encoding", "identity");
                    webRequest.SetRequestHeader("Content-encoding", "identity");
                }

                webRequest.SetRequestHeader("Content-Type", "application/json;");
                webRequest.uploadHandler.contentType = "application/json";

                // Default headers go on before the caller's headers. AreHeadersValid has already
                // refused caller keys that match a default key.
                foreach (var key in DefaultHeaders.Keys)
                {
                    webRequest.SetRequestHeader(key, DefaultHeaders[key]);
                }

                // The UserId header is added only when a current user exists, and it is read again
                // on every attempt.
                if (MKUserID.CurrentUser != null)
                {
                    webRequest.SetRequestHeader("UserId", MKUserID.CurrentUser.userId);
                }

                if (headers != null)
                {
                    foreach (var key in headers.Keys)
                    {
                        webRequest.SetRequestHeader(key, headers[key]);
                    }
                }

                // The send time is used both for the elapsed-time log and as the start point of
                // the round trip passed to MKNetTime.SetOffsetFromRequest.
                clientSendTimestamp = MKNetTime.GetLocalUTCNowTimestamp();
                webRequest.timeout = MKNetSettings.Instance.RequestTimeoutSeconds;
                asyncOperation = webRequest.SendWebRequest();
                // Each attempt creates a new UnityWebRequest and operation, which replace the
                // fields of the previous attempt.
                asyncOperation.completed += OnRequestComplete;
            }

            private void OnRequestComplete(AsyncOperation operation)
            {
                // HTTP status errors and network errors are treated alike, both for retrying and
                // for error reporting.
                bool hasError = webRequest.isHttpError || webRequest.isNetworkError;

                if (!silenceLogs && MKNetLogSettings.Instance.Requests != LoggingMode.NoLogging)
                {
                    if (hasError)
                    {
                        Debug.LogError($"[MKNet] Request completed int {MKNetTime.GetLocalUTCNowTimestamp() - clientSendTimestamp} ms.");
                        Debug.LogError(webRequest.error);
                    }
                    else if (MKNetLogSettings.Instance.Requests == LoggingMode.Verbose)
                    {
                        Debug.Log($"[MKNet] Request completed int {MKNetTime.GetLocalUTCNowTimestamp() - clientSendTimestamp} ms.");
                    }
                }

                // On a retry the callback is not invoked and the request stays in activeRequests
                // under the same id.
                if (hasError && attempts > 0)
                {
                    TrySend();
                }
                else
                {
                    // Once the request has finished, its id is no longer found, so KillRequest
                    // returns false and the progress getters return -1 for it.
                    activeRequests.Remove(this);

                    if (onComplete != null)
                    {
                        if (hasError)
                        {
                            try
                            {
                                // On failure the body, decompressed if it is gzip, is parsed for a
                                // Message field. A non-empty Message becomes the error text;
                                // otherwise, and also when parsing throws, the UnityWebRequest
                                // error string is used.
                                sharedBadRequest = JsonConvert.DeserializeObject<BadRequest>(ExtractJsonFromResponse(webRequest) ?? string.Empty, responseJsonSettings);
                                if (sharedBadRequest != null && !string.IsNullOrEmpty(sharedBadRequest.Message))
                                {
                                    if (!silenceLogs && MKNetLogSettings.Instance.Requests != LoggingMode.NoLogging)
                                    {
                                        Debug.LogError("[MKNet] Detailed Error: " + sharedBadRequest.Message);
                                    }
                                    onComplete(new Response() { error = sharedBadRequest.Message });
                                }
                                else
                                {
                                    onComplete(new Response() { error = webRequest.error });
                                }
                            }
                            catch
                            {
                                onComplete(new Response() { error = webRequest.error });
                            }
                            sharedBadRequest = null;
                        }
                        else
                        {
                            MKResponseData response;
                            try
                            {
                                // A successful HTTP response still has to parse as MKResponseData;
                                // if it doesn't, the caller gets a failure with a fixed error
                                // text.
                                response = JsonConvert.DeserializeObject<MKResponseData>(ExtractJsonFromResponse(webRequest) ?? string.Empty, responseJsonSettings);
                            }
                            catch
                            {
                                response = null;
                            }
                            if (response != null)
                            {
                                // Only a positive serverTimestamp changes the clock offset kept by
                                // MKNetTime.
                                if (response.serverTimestamp > 0)
                                {
                                    MKNetTime.SetOffsetFromRequest(clientSendTimestamp, response);
                                }

                                // json is set only when responseData is a string; any other value
                                // yields null json.
                                onComplete(new Response() { error = webRequest.error, json = response.responseData as string });
                            }
                            else
                            {
                                onComplete(new Response { error = "Failed to parse response as MKResponseData." });
                            }
                        }
                    }
                }
            }

            public void Kill()
            {
                // Setting attempts to 0 stops OnRequestComplete from sending again if the aborted
                // request completes with an error.
                attempts = 0;
                webRequest.Abort();
            }

            private static string ExtractJsonFromResponse(UnityWebRequest response)
            {
                if (response == null || response.downloadHandler == null || response.downloadHandler.data == null || response.downloadHandler.data.Length == 0)
                    return null;

                // Responses that begin with the two gzip header bytes are inflated whatever the
                // compression setting; any other body is read as UTF-8.
                if (response.downloadHandler.data[0] == 0x1F && response.downloadHandler.data[1] == 0x8B)
                {
                    return CompressionUtils.DecompressToString(response.downloadHandler.data);
                }
                else
                {
                    return encodingSetting.GetString(response.downloadHandler.data);
                }
            }

            private static byte[] GetBodyBytes(string postBody)
            {
                if (ShouldCompressTraffic())
                {
                    return CompressionUtils.Compress(postBody);
                }
                else
                {
                    return encodingSetting.GetBytes(postBody);
                }
            }

            private static bool ShouldCompressTraffic()
            {
                // CompressOnRelease compresses only in non-debug builds, and any enum value not
                // listed here means no compression.
                switch (MKNetSettings.Instance.Compression)
                {
                    default:
                    case MKNetSettings.CompressionMode.None:
                        return false;

                    case MKNetSettings.CompressionMode.CompressAll:
                        return true;

                    case MKNetSettings.CompressionMode.CompressOnRelease:
                        return !Debug.isDebugBuild;
                }
            }
        }

        private class BadRequest
        {
            public string Message;
        }

        /// <summary>
        /// IsError is true for any non-empty error string; on success json holds the server's
        /// responseData string.
        /// </summary>
        public class Response
        {
            public string error;
            public string json;

            public bool IsError => !string.IsNullOrEmpty(error);
        }

        private static Encoding encodingSetting = Encoding.UTF8;

        /// <summary>
        /// jsonSettings is public and used for request bodies. responseJsonSettings turns type
        /// names off, so responses are read without type metadata.
        /// </summary>
        public static JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.All,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        private static readonly JsonSerializerSettings responseJsonSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Holds each request from creation until it finishes or is killed; every lookup by id
        /// scans this list.
        /// </summary>
        private static List<Request> activeRequests = new List<Request>();

        private static Dictionary<string, string> defaultHeaders;
        private static Dictionary<string, string> DefaultHeaders
        {
            get
            {
                // Built once on first use and then cached; packedVersion is VersionUtils' integer
                // form of the cleaned app version string.
                if (defaultHeaders == null)
                {
                    string appVersion = VersionUtils.GetSafeVersionString(UnityEngine.Application.version);

                    defaultHeaders = new Dictionary<string, string>
                    {
                        { "appVersion", appVersion },
                        { "packedVersion", VersionUtils.GetVersionInteger(appVersion).ToString() },
                        { "platform", Application.platform.ToString() },
                        { "project", Application.productName }
                    };
                }

                return defaultHeaders;
            }
        }

        /// <summary>
        /// Runs automatically after the first scene has loaded and starts MKConnect.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Init()
        {
            MKConnect.Init();
        }

        /// <summary>
        /// Sends a POST request to the given endpoint with the given message body.
        /// </summary>
        public static int SendPostRequest(string endpoint, Dictionary<string, string> headers, MKRequestBody requestData, RequestCompleteDelegate onComplete)
        {
            return SendPostRequest(ServerType.Default, endpoint, headers, requestData, onComplete);
        }

        public static int SendPostRequest(ServerType server, string endpoint, Dictionary<string, string> headers, MKRequestBody requestData, RequestCompleteDelegate onComplete)
        { 
            // Rejected headers make the method return -1 without sending anything.
            if (AreHeadersValid(headers))
            {
                var request = Request.Post(GetCompleteUrl(server, endpoint), requestData, onComplete, headers);
                activeRequests.Add(request);
                return request.RequestID;
            }
            else
            {
                return -1;
            }
        }

        internal static int SendSilentPost(string endpoint, Dictionary<string, string> headers, MKRequestBody requestData, RequestCompleteDelegate onComplete)
        {
            if (AreHeadersValid(headers))
            {
                // Same as SendPostRequest to the default server, except that this request's own
                // logging is silenced.
                var request = Request.Post(GetCompleteUrl(ServerType.Default, endpoint), requestData, onComplete, headers, true);
                activeRequests.Add(request);
                return request.RequestID;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Joins the root and the endpoint with exactly one slash: "root/" with "/login" and "root"
        /// with "login" both give "root/login". An empty root returns the endpoint unchanged.
        /// </summary>
        private static string GetCompleteUrl(ServerType server, string endpoint)
        {
            string rootUrl = string.Empty;
            switch (server)
            {
                // Both ServerType cases read the same Server setting, so IAPVerification requests
                // go to the same root as default ones.
                default:                                
                case ServerType.Default:
                    rootUrl = MKNetSettings.Instance.Server;
                    break;

                case ServerType.IAPVerification:
                    rootUrl = MKNetSettings.Instance.Server;
                    break;
            }

            if (string.IsNullOrEmpty(rootUrl))
            {
                return endpoint;
            }

            string template;
            bool hasSlashOnRoot = rootUrl.EndsWith("/");
            bool hasSlashOnEndpoint = endpoint.StartsWith("/");

            if (hasSlashOnRoot != hasSlashOnEndpoint)
            {
                template = "{0}{1}";
            }
            else if (hasSlashOnRoot && hasSlashOnEndpoint)
            {
                endpoint = endpoint.Substring(1);
                template = "{0}{1}";
            }
            else
            {
                template = "{0}/{1}";
            }

            return string.Format(template, rootUrl, endpoint);
        }

        public static void KillAllRequests()
        {
            foreach (Request request in activeRequests)
            {
                request.Kill();
            }
            // The list is cleared after every request has been killed, so none of the old ids can
            // be found afterwards.
            activeRequests.Clear();
        }

        public static bool KillRequest(int id)
        {
            // The scan runs from the end, and the first match is killed and removed. If no request
            // matches, an error is logged (unless logging is off) and false is returned.
            for (int i = activeRequests.Count - 1; i >= 0; i--)
            {
                if (activeRequests[i].RequestID == id)
                {
                    if (MKNetLogSettings.Instance.Requests == LoggingMode.Verbose)
                    {
                        Debug.Log($"[MKNet] Killing request {id}");
                    }

                    activeRequests[i].Kill();
                    activeRequests.RemoveAt(i);
                    return true;
                }
            }

            if (MKNetLogSettings.Instance.Requests != LoggingMode.NoLogging)
            {
                Debug.LogError($"[MKNet] Failed to locate active request '{id}' to terminate.");
            }
            return false;
        }

        public static float GetUploadProgress(int id)
        {
            for (int i = activeRequests.Count - 1; i >= 0; i--)
            {
                if (activeRequests[i].RequestID == id)
                {
                    return activeRequests[i].UploadProgress;
                }
            }

            // -1 means the id is unknown, which keeps it apart from a real progress of 0.
            return -1f;
        }

        public static float GetDownloadProgress(int id)
        {
            for (int i = activeRequests.Count - 1; i >= 0; i--)
            {
                if (activeRequests[i].RequestID == id)
                {
                    return activeRequests[i].DownloadProgress;
                }
            }

            return -1f;
        }

        /// <summary>
        /// Null or empty headers are valid. Every key is checked instead of stopping at the first
        /// match, so each reserved key gets its own log line, and keys are compared with the
        /// dictionary's default case-sensitive string comparison.
        /// </summary>
        private static bool AreHeadersValid(Dictionary<string, string> headers)
        {
            bool ret = true;
            if (headers != null && headers.Count > 0)
            {
                foreach (var key in headers.Keys)
                {
                    if (DefaultHeaders.ContainsKey(key))
                    {
                        if (MKNetLogSettings.Instance.Requests != LoggingMode.NoLogging)
                        {
                            Debug.LogError($"[MKNet] Unable to set header for {key} this header key is reserved.");
                        }
                        ret = false;
                    }
                }
            }

            return ret;
        }
    }
}
#endregion
