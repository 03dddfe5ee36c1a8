// Stand-in for the Facebook SDK's result types and access token.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    internal class Result : IGraphResult, ILoginResult, IAccessTokenRefreshResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>
        /// Only the user id is kept, while the SDK's token also carries its token string, expiry
        /// and permissions.
        /// </summary>
        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }
}
