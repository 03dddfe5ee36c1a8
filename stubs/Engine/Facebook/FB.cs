// Stand-in for the Facebook SDK's FB entry point: logged out unless a test's own call logs a user in.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public static class FB
    {
        private static string userName;
        private static List<(string id, string name)> userFriends = new List<(string id, string name)>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void TestLogIn(string userId, string name, IEnumerable<(string id, string name)> friends)
        {
            AccessToken.CurrentAccessToken = new AccessToken(userId);
            userName = name;
            userFriends = friends == null ? new List<(string id, string name)>() : friends.ToList();
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            userName = null;
            userFriends.Clear();
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        /// <summary>
        /// ActivateApp does nothing in this stub; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        /// <summary>
        /// No login dialog opens here, unlike the SDK: without TestLogIn the result is a cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Answer(callback, IsLoggedIn ? Ok(new Dictionary<string, object> { { "user_id", AccessToken.CurrentAccessToken.UserId } }) : Cancelled());
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Answer(callback, Graph(query));
        }

        /// <summary>
        /// No request dialog shows here, unlike the SDK: when logged in the request succeeds at
        /// once, sent to the given ids or else to every friend.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Answer(callback, IsLoggedIn
                ? Ok(new Dictionary<string, object> { { "request", Guid.NewGuid().ToString("N") }, { "to", (to ?? userFriends.Select(f => f.id)).Cast<object>().ToList() } })
                : Failed("not logged in"));
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                Answer(callback, IsLoggedIn ? Ok(new Dictionary<string, object> { { "user_id", AccessToken.CurrentAccessToken.UserId } }) : Failed("not logged in"));
            }
        }

        /// <summary>
        /// Only the user, the friends list and pictures are answered here, and any other query
        /// fails, where the SDK sends it to the Graph API; a picture is a blank square sized by
        /// width= or else 128.
        /// </summary>
        private static Result Graph(string query)
        {
            if (!IsLoggedIn) return Failed("not logged in");
            string me = AccessToken.CurrentAccessToken.UserId;
            string path = query.Split('?')[0].Trim('/');
            if (path == "me") path = me;
            if (path == "me/friends" || path == me + "/friends")
                return Ok(new Dictionary<string, object>
                {
                    { "data", userFriends.Select(f => (object)new Dictionary<string, object> { { "name", f.name }, { "id", f.id } }).ToList() },
                    { "summary", new Dictionary<string, object> { { "total_count", (long)userFriends.Count } } }
                });
            if (path.EndsWith("/picture"))
            {
                string id = path.Substring(0, path.Length - "/picture".Length);
                if (id == "me") id = me;
                if (id != me && userFriends.All(f => f.id != id)) return Failed("unknown user " + id);
                int size = 128;
                foreach (string arg in query.Contains('?') ? query.Split('?')[1].Split('&') : new string[0])
                    if (arg.StartsWith("width=")) int.TryParse(arg.Substring(6), out size);
                Result picture = Ok(new Dictionary<string, object> { { "id", id } });
                picture.Texture = new Texture2D(size, size);
                return picture;
            }
            if (path == me)
                return Ok(new Dictionary<string, object> { { "id", me }, { "name", userName }, { "first_name", (userName ?? "").Split(' ')[0] } });
            return Failed("unsupported request " + query);
        }

        private static Result Ok(Dictionary<string, object> body)
        {
            return new Result { RawResult = Json.Serialize(body), ResultDictionary = body };
        }

        private static Result Cancelled()
        {
            return Ok(new Dictionary<string, object> { { "cancelled", true } });
        }

        private static Result Failed(string error)
        {
            Result result = Ok(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } });
            result.Error = error;
            return result;
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) EngineLoop.Post(() => callback(result));
        }
    }
}
