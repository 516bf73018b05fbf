// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the delegates, result interfaces and
// HttpMethod that the game uses, plus the one result class the stand-in FB answers with.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Called when FB.Init has finished.</summary>
    public delegate void InitDelegate();

    /// <summary>Called when the SDK hides or shows the game (never, here).</summary>
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>Called with the result of an SDK request.</summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST
    }

    /// <summary>What every SDK answer carries.</summary>
    public interface IResult
    {
        /// <summary>Error text, null on success.</summary>
        string Error { get; }

        /// <summary>The raw answer: the Graph JSON, or a Graph-style error JSON.</summary>
        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The picture of a picture request, otherwise null.</summary>
        Texture2D Texture { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
    }

    /// <summary>The answer to every request of the stand-in FB.</summary>
    internal sealed class Result : ILoginResult, IGraphResult, IAccessTokenRefreshResult
    {
        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get { return false; } }
        public Texture2D Texture { get; private set; }

        public static Result Ok(string rawResult, Texture2D texture = null)
        {
            return new Result { RawResult = rawResult, Texture = texture };
        }

        /// <summary>A failure with a Graph-style error body: {"error":{"message","type","code"}}.</summary>
        public static Result Fail(int code, string message)
        {
            var body = new Dictionary<string, object>
            {
                { "message", message },
                { "type", "OAuthException" },
                { "code", code },
            };
            return new Result
            {
                Error = message,
                RawResult = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object> { { "error", body } }),
            };
        }
    }
}
