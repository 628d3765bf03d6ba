// Stand-in for the Facebook SDK's access token and result types (IResult, ILoginResult, IGraphResult, IAppRequestResult).
using System;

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
        /// <summary>
        /// Only RawResult here; the SDK's IResult also has Error, Cancelled and ResultDictionary.
        /// </summary>
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string RawResult { get; private set; }

        public FacebookResult(string raw)
        {
            RawResult = raw;
        }
    }
}
