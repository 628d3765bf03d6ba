// Stand-in for the Facebook SDK's access token and result types (IResult, ILoginResult, IGraphResult, IAppRequestResult).
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }

        internal AccessToken(string tokenString, string userId, DateTime expirationTime)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
        }
    }

    public interface IResult
    {
        string RawResult { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    // Error and Cancelled are read from the raw JSON answer.
    class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string RawResult { get; private set; }
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }

        public FacebookResult(string raw)
        {
            RawResult = raw;
            var dict = Json.Deserialize(raw) as Dictionary<string, object>;
            Cancelled = dict != null && dict.ContainsKey("cancelled") && true.Equals(dict["cancelled"]);
            var error = dict != null && dict.ContainsKey("error") ? dict["error"] as Dictionary<string, object> : null;
            Error = error == null ? null : error["message"] as string;
        }
    }
}
