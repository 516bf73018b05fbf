/*
 * Wraps the Facebook SDK for login, Graph API calls and a friends leaderboard. The signed-in User
 * and the Leaders list live in static fields shared by all callers. Login and score refreshes run
 * as coroutines on SceneController, and each keeps its handle so that a second concurrent start is
 * refused. Graph requests go through CallApi, which retries once after refreshing an expired
 * token. RequestScores(Action) merges server scores with the local user and best score, then
 * stores a sorted Leaders list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Facebook.Unity;
using NiceJson;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Action = System.Action;

public static class FacebookHelper {
    public static string[] READ_PERMISSIONS = new[] {
        "user_friends",
    };

    public static string[] PUBLISH_PERMISSIONS = new[] {
        "publish_actions"
    };

    public static readonly Vector2 DEFAULT_AVATAR_SIZE = new Vector2(85, 85);

    /// <summary>
    /// Only this many of the top sorted leaders get their avatars downloaded.
    /// </summary>
    public const int LEADERBOARD_LENGTH = 4;

    public static FBUserData User = null;
    public static List<FBUserData> Leaders = null;

    private static Coroutine _loginCoroutine = null;
    private static Coroutine _requestScoresCoroutine = null;

    public static void Init(InitDelegate onInitComplete = null) {
        if (FB.IsInitialized)
            return;

        FB.Init(
            () => {
                if (FB.IsInitialized)
                    FB.ActivateApp();

                if (onInitComplete != null)
                    onInitComplete();
            },
            (isGameShown) => { }
            );
    }

    public static void Login(FacebookDelegate<ILoginResult> callback) {
        if (_loginCoroutine != null) {
            Debug.LogError("FacebookHelper.Login(): you can't call tihs method twice");
            return;
        }

        // LoginCoroutine clears this handle at each of its exits, which lets Login be called
        // again.
        _loginCoroutine = SceneController.Instance.StartCoroutine(LoginCoroutine(callback));
    }

    static IEnumerator LoginCoroutine(FacebookDelegate<ILoginResult> callback) {
        var trigger = 0;
        ILoginResult result = null;
        // The SDK reply arrives through a callback. It sets trigger to 1 on success, or to -1 on
        // failure or cancel, and the loop below checks trigger once a frame.
        FB.LogInWithReadPermissions(READ_PERMISSIONS, res => {
            var p = new FBResultParser(res);
            result = res;

            if (!p.Success || res.Cancelled) {
                Debug.LogError(p.ErrorMessage);
                trigger = -1;
            } else
                trigger = 1;
        });

        while (trigger == 0)
            yield return null;

        // If the read-permission step fails, the coroutine returns early with that result and
        // never asks for publish permissions.
        if (trigger == -1) {
            _loginCoroutine = null;

            if (callback != null)
                callback(result);

            yield break;
        }

        yield return new WaitForSeconds(1.5f);
        trigger = 0;

        FB.LogInWithPublishPermissions(PUBLISH_PERMISSIONS, res => {
            var p = new FBResultParser(res);
            result = res;

            if (!p.Success || res.Cancelled) {
                Debug.LogError(p.ErrorMessage);
                trigger = -1;
            } else
                trigger = 1;
        });

        while (trigger == 0)
            yield return null;

        // Refusing publish permissions undoes the whole login, though the callback still receives
        // the publish result.
        if (trigger == -1) {
            Logout();
        }

        _loginCoroutine = null;

        if (callback != null)
            callback(result);
    }

    public static void Logout() {
        FB.LogOut();

        User = null;
        Leaders = null;
    }

    #region Api Methods

    /// <summary>
    /// callback is invoked without a null check, so every caller must pass one. It receives null
    /// when the call fails.
    /// </summary>
    static void CallApi(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null,
        bool refreshAccessTokenIfNeed = true) {
        FB.API(query, method, res => {
            var p = new FBResultParser(res);
            if (p.Success) {
                callback(res);
            } else {
                // On an expired token it refreshes the token and retries once with refreshing
                // disabled. A second expiry then ends in callback(null) instead of another
                // refresh.
                if (refreshAccessTokenIfNeed && p.ErrorKind == FBErrorKind.AccessTokenExpiration) {
                    FB.Mobile.RefreshCurrentAccessToken(res2 => {
                        Debug.LogFormat("Facebook REFRESH TOKEN: result = '{0}'", res2.RawResult);
                        var p2 = new FBResultParser(res2);
                        if (p2.Success) {
                            CallApi(query, method, callback, formData, false);
                        } else {
                            callback(null);
                        }
                    });
                } else {
                    callback(null);
                }
            }
        }, formData);
    }

    public static void RequestUserPicture(Action<Texture2D> callback, string userId = "me", int? width = null, int? height = null, string type = null) {
        if (callback == null)
            return;

        if (FB.IsLoggedIn == false) {
            callback(null);
            return;
        }

        var formData = new Dictionary<string, string>();
        if (type != null)
            formData.Add("type", type);
        // Missing sizes default to 85 by 85, taken from DEFAULT_AVATAR_SIZE.
        if (width == null)
            width = (int) DEFAULT_AVATAR_SIZE.x;
        if (height == null)
            height = (int) DEFAULT_AVATAR_SIZE.y;

        formData.Add("height", height.Value.ToString());
        formData.Add("width", width.Value.ToString());

        CallApi(userId + "/picture", HttpMethod.GET, res => {
            var p = new FBResultParser(res);
            if (p.Success) {
                callback(res.Texture);
            } else {
                callback(null);
            }
        }, formData);
    }

    public static void RequestUserIdAndName(Action<FBUserData> callback, string userId = "me") {
        if (callback == null)
            return;

        if (FB.IsLoggedIn == false) {
            callback(null);
            return;
        }

        CallApi(userId + "?fields=id,name", HttpMethod.GET, res => {
            var p = new FBResultParser(res);
            // A successful call with an empty body, or a parse that returns null, both hand null
            // to the callback.
            if (p.Success && !String.IsNullOrEmpty(res.RawResult)) {
                var json = JsonNode.ParseJsonString(res.RawResult);
                FBUserData user = null;

                if (json != null)
                    user = new FBUserData(json);

                callback(user);
            } else {
                callback(null);
            }
        });
    }

    public static void RequestScores(Action<FBUserData[]> callback) {
        if (callback == null)
            return;

        if (FB.IsLoggedIn == false) {
            callback(null);
            return;
        }

        var appId = FB.AppId;
        CallApi(appId + "/scores", HttpMethod.GET, res => {
            var p = new FBResultParser(res);
            if (p.Success && !String.IsNullOrEmpty(res.RawResult)) {
                var json = JsonNode.ParseJsonString(res.RawResult);
                var data = json["data"];
                // A missing or empty "data" array gives null to the callback rather than an empty
                // array.
                if (data == null || data.Count == 0) {
                    callback(null);
                    return;
                }

                var users = new FBUserData[data.Count];
                for (int i = 0; i < data.Count; ++i) {
                    // Each entry holds a nested "user" object with the id and name, plus a "score"
                    // number that defaults to 0.
                    users[i] = new FBUserData(data[i]["user"]);
                    users[i].Score = data[i].GetInt("score", 0);
                }

                callback(users);
            } else {
                callback(null);
            }
        });
    }

    public static void SubmitScores(int score = -1, Action<bool> callback = null) {
        if (FB.IsLoggedIn == false) {
            if (callback != null)
                callback(false);
            return;
        }

        // A negative score means User.Score is submitted instead, so User must be set in that
        // case.
        if (score < 0)
            score = User.Score;

        var formData = new Dictionary<string, string>();
        formData.Add("score", score.ToString());

        CallApi("me/scores", HttpMethod.POST, res => {
            if (callback == null)
                return;

            var p = new FBResultParser(res);
            callback(p.Success);
        }, formData);
    }

    #endregion

    public static void RequestUserData() {
        RequestUserIdAndName(data => {
            User = data;
            // The picture is requested only when the fetched user has none. It is attached only if
            // User has not been cleared in the meantime.
            if (User != null && User.Picture == null) {
                RequestUserPicture(tex => {
                    if (User != null)
                        User.Picture = tex;
                }, "me");
            }
        });
    }

    /// <summary>
    /// Returns false without starting anything while a refresh is already running; otherwise it
    /// starts one and returns true.
    /// </summary>
    public static bool RequestScores(Action callback = null) {
        if (_requestScoresCoroutine != null)
            return false;

        _requestScoresCoroutine = SceneController.Instance.StartCoroutine(RequestScoresCoroutine(callback));
        return true;
    }

    static IEnumerator RequestScoresCoroutine(Action callback) {
        bool trigger = false;
        FBUserData[] users = null;

        RequestScores(arr => {
            users = arr;
            trigger = true;
        });

        while (!trigger)
            yield return null;

        List<FBUserData> leaders = null;

        if (users != null) {
            leaders = users.ToList();
            leaders.Sort();
        }

        // With no scores the coroutine ends here, and the callback is never called.
        if (leaders == null || leaders.Count == 0) {
            _requestScoresCoroutine = null;
            yield break;
        }

        // Scans the server list for the player's entry and keeps the higher of the two scores: a
        // local 20 and a server 30 leave User.Score at 30. The loop waits one frame after each
        // entry that does not match.
        if (User != null) {
            // Загружаем результат игрока, если он есть
            for (int i = 0; i < users.Length; ++i) {
                if (users[i].Id == User.Id) {
                    if (users[i].Score > User.Score)
                        User.Score = users[i].Score;
                    break;
                }

                yield return null;
            }
        }

        var newLeaders = new List<FBUserData>();
        var userFound = false;

        for (int i = 0; i < leaders.Count; ++i) {
            var leader = leaders[i];
            // The existing User object replaces the player's server entry, so its picture and any
            // raised score carry into Leaders.
            if (User != null && leader.Id == User.Id) {
                newLeaders.Add(User);
                userFound = true;
            } else {
                // Ищем пользователя среди лидеров, чтоб не грузить его аватар
                var knownLeader = Leaders != null && Leaders.Count > 0 ? Leaders.Find(item => item.Id == leader.Id) : null;
                if (knownLeader != null) {
                    leader.Picture = knownLeader.Picture;
                }
                // Грузим картинку, только если она нужна
                if (leader.Picture == null && i < LEADERBOARD_LENGTH) {
                    PictureRequest(leader);
                }

                newLeaders.Add(leader);
            }
        }

        // A logged-in player missing from the server list is still appended, so they appear in the
        // leaderboard.
        if (!userFound && User != null) {
            newLeaders.Add(User);
        }

        // Leaders refers to the same list that is sorted below, so that later sort reorders
        // Leaders in place.
        Leaders = newLeaders;

        SynchronizeScore();
        // This sort is needed because User.Score may exceed its server entry and User may have
        // been appended at the end; it follows the sync, which may raise User.Score.
        newLeaders.Sort();
        _requestScoresCoroutine = null;

        if (callback != null)
            callback();
    }

    /// <summary>
    /// The texture is set directly on the leader object, so it shows in Leaders whenever the
    /// request completes, even after the coroutine has ended.
    /// </summary>
    private static void PictureRequest(FBUserData leader) {
        RequestUserPicture(
            tex => {
                leader.Picture = tex;
            }, leader.Id);
    }

    private static void SynchronizeScore() {
        if (User == null)
            return;

        // With a local best of 120 and User.Score of 90, User is raised to 120 and the score is
        // submitted. In the reverse case the local best is raised to match the server instead.
        if (User.Score < GameData.Instance.BestScore) {
            User.Score = GameData.Instance.BestScore;
            SubmitScores();
        } else if (User.Score > GameData.Instance.BestScore) {
            GameData.Instance.BestScore = User.Score;
        }
    }
}
