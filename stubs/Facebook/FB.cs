// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a local sign-in service. Init always
// succeeds, log-in signs in one local user, and the Graph calls answer from an in-memory store (the
// user, blank pictures, the scores posted). Log-in answers inside the call; a Graph answer comes back
// on the next frame, as the real SDK's web request does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Hosting;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Id and name of the one local user that log-in signs in.</summary>
        private const string UserId = "100000000000001";
        private const string UserName = "Player";

        /// <summary>Scores posted with POST me/scores, by user id.</summary>
        private static readonly Dictionary<string, int> _scores = new Dictionary<string, int>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        /// <summary>The app id setting; GET "&lt;AppId&gt;/scores" lists the app's scores.</summary>
        public static string AppId
        {
            get { return "1234567890"; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>App-event ping; nothing to record.</summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            Console.WriteLine("[facebook] signed in as {0} ({1}), permissions: {2}", UserName, UserId,
                permissions == null ? "none" : string.Join(", ", permissions));
            if (callback != null)
                callback(Result.Ok(JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "user_id", UserId },
                    { "access_token", "local-token" },
                    { "granted_permissions", permissions == null ? new string[0] : permissions.ToArray() },
                })));
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
            Console.WriteLine("[facebook] signed out");
        }

        /// <summary>
        /// A Graph request, answered from the in-memory store: "me" or "&lt;id&gt;" (id and name),
        /// "&lt;id&gt;/picture" (a blank texture of the form's width and height), GET "&lt;AppId&gt;/scores"
        /// and POST "me/scores" (form field "score"). Without a session every request fails with
        /// Graph error 190.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null,
            IDictionary<string, string> formData = null)
        {
            var result = Answer(query ?? "", method, formData ?? new Dictionary<string, string>());
            Console.WriteLine("[facebook] {0} {1} -> {2}", method, query,
                result.Error == null ? "ok" : "error: " + result.Error);
            if (callback != null)
                Engine.Later(null, () => callback(result));
        }

        private static Result Answer(string query, HttpMethod method, IDictionary<string, string> form)
        {
            if (!IsLoggedIn)
                return Result.Fail(190, "Error validating access token: The user is not logged in.");

            var path = query.Split('?')[0].Trim('/').Split('/');
            var id = path[0] == "me" ? UserId : path[0];

            if (path.Length == 1 && method == HttpMethod.GET)
            {
                if (id != UserId)
                    return Result.Fail(803, "(#803) Some of the aliases you requested do not exist: " + id);
                return Result.Ok(JsonSerializer.Serialize(new Dictionary<string, string> { { "id", UserId }, { "name", UserName } }));
            }

            if (path.Length == 2 && path[1] == "picture" && method == HttpMethod.GET)
            {
                if (id != UserId)
                    return Result.Fail(803, "(#803) Some of the aliases you requested do not exist: " + id);
                return Result.Ok("", new Texture2D(FormInt(form, "width", 50), FormInt(form, "height", 50)));
            }

            if (path.Length == 2 && path[1] == "scores" && method == HttpMethod.GET && id == AppId)
            {
                var data = _scores.OrderByDescending(s => s.Value).Select(s => new Dictionary<string, object>
                {
                    { "user", new Dictionary<string, string> { { "id", s.Key }, { "name", UserName } } },
                    { "score", s.Value },
                });
                return Result.Ok(JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data } }));
            }

            if (path.Length == 2 && path[1] == "scores" && method == HttpMethod.POST && id == UserId)
            {
                string text;
                int score;
                if (!form.TryGetValue("score", out text) || !int.TryParse(text, out score))
                    return Result.Fail(100, "(#100) Param score must be an integer");
                _scores[UserId] = score;
                return Result.Ok("{\"success\":true}");
            }

            return Result.Fail(2500, "Unknown path components: " + query);
        }

        private static int FormInt(IDictionary<string, string> form, string key, int defaultValue)
        {
            string text;
            int value;
            return form.TryGetValue(key, out text) && int.TryParse(text, out value) ? value : defaultValue;
        }

        public static class Mobile
        {
            /// <summary>Renews the session's token: succeeds while signed in, fails with error 190 otherwise.</summary>
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                var result = IsLoggedIn
                    ? Result.Ok(JsonSerializer.Serialize(new Dictionary<string, string> { { "access_token", "local-token" } }))
                    : Result.Fail(190, "No access token to refresh: the user is not logged in.");
                Console.WriteLine("[facebook] refresh token -> {0}", result.Error == null ? "ok" : "error: " + result.Error);
                if (callback != null)
                    callback(result);
            }
        }
    }
}
