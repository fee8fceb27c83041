// Stand-in for the Facebook SDK for Unity (sign-in, Graph API, app requests): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Answers the SDK calls from the host-set FB.StandIn profile instead of Facebook's servers.
    /// Sign-in creates a token from the profile, and Graph queries and app requests are built from
    /// its fields. Each answer is handed to LaterRunner.Later rather than sent over the network,
    /// and every call except Init throws until Init has run.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(IEnumerable<string> list)
        {
            return list == null ? "" : string.Join(",", list);
        }
    }

    public sealed class StandInFriend
    {
        public string Id;
        public string Name;

        public StandInFriend(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }

    /// <summary>
    /// The stand-in Facebook user (host-settable through FB.StandIn). CancelNextLogin makes the next
    /// login dialog end cancelled. NextRequestRecipients are the ids the user picks in the next
    /// app-request dialog (null: the user cancels it). Both are used up by the next dialog.
    /// </summary>
    public sealed class StandInProfile
    {
        public string UserId = "100000000000001";
        public string FirstName = "Robin";
        public string Token = "EAAStandInAccessToken";
        public List<StandInFriend> Friends = new List<StandInFriend>();
        public bool CancelNextLogin;
        public List<string> NextRequestRecipients;
    }

    /// <summary>
    /// Host API: FB.StandIn (the signed-in user), FB.StandInReset() (forget init and session and
    /// restore the default profile). Answers arrive on a later frame. OnHideUnity is not called, as on
    /// mobile, where the system pauses the app behind SDK dialogs.
    /// </summary>
    public sealed class FB
    {
        public static StandInProfile StandIn = new StandInProfile();

        private static bool initCalled;
        private static readonly TimeSpan TokenLife = TimeSpan.FromDays(60);

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow; }
        }

        public static void StandInReset()
        {
            StandIn = new StandInProfile();
            initCalled = false;
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            initCalled = true;
            LaterRunner.Later("Facebook", () =>
            {
                IsInitialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>
        /// In this stub this only logs, while the real SDK reports an app-activation event to
        /// Facebook.
        /// </summary>
        public static void ActivateApp()
        {
            CheckInit();
            Debug.Log("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            CheckInit();
            StandInProfile user = StandIn;
            bool cancel = user.CancelNextLogin;
            user.CancelNextLogin = false;
            List<string> granted = permissions == null ? new List<string>() : new List<string>(permissions);
            LaterRunner.Later("Facebook", () =>
            {
                Result result;
                if (cancel)
                {
                    result = new Result("{\"cancelled\":true}", null, true);
                }
                else
                {
                    AccessToken.CurrentAccessToken = new AccessToken(user.Token, user.UserId, DateTime.UtcNow + TokenLife, granted);
                    result = new Result(TokenJson(AccessToken.CurrentAccessToken), null, false);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>Graph API over the profile: "/me" (fields id, first_name) and "/me/friends".</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            CheckInit();
            Result result = Graph(query);
            LaterRunner.Later("Facebook", () =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// This stub shows no dialog and ignores message, filters, data and title. The recipients
        /// are the to list, or else the profile's NextRequestRecipients, while in the real SDK the
        /// user picks them in a Facebook dialog.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            CheckInit();
            List<string> picked = StandIn.NextRequestRecipients;
            StandIn.NextRequestRecipients = null;
            Result result;
            if (picked == null)
            {
                result = new Result("{\"cancelled\":true}", null, true);
            }
            else
            {
                List<string> recipients = new List<string>(to != null ? to : picked);
                if (excludeIds != null)
                {
                    recipients.RemoveAll(id => new List<string>(excludeIds).Contains(id));
                }
                if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
                {
                    recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
                }
                // The request id here is the current UtcNow tick count, not an id issued by
                // Facebook.
                string requestId = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
                Dictionary<string, object> raw = new Dictionary<string, object> { { "request", requestId }, { "to", recipients } };
                result = new Result(global::MiniJSON.JsonCore.Serialize(raw), null, false);
                result.To = recipients;
            }
            LaterRunner.Later("Facebook", () =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
            {
                CheckInit();
                LaterRunner.Later("Facebook", () =>
                {
                    Result result;
                    if (!IsLoggedIn)
                    {
                        result = new Result(null, "No active access token to refresh", false);
                    }
                    else
                    {
                        AccessToken old = AccessToken.CurrentAccessToken;
                        AccessToken.CurrentAccessToken = new AccessToken(old.TokenString, old.UserId, DateTime.UtcNow + TokenLife, old.Permissions);
                        result = new Result(TokenJson(AccessToken.CurrentAccessToken), null, false);
                        result.AccessToken = AccessToken.CurrentAccessToken;
                    }
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
            }
        }

        private static void CheckInit()
        {
            if (!initCalled)
            {
                throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            }
        }

        private static string TokenJson(AccessToken token)
        {
            return global::MiniJSON.JsonCore.Serialize(new Dictionary<string, object>
            {
                { "access_token", token.TokenString },
                { "user_id", token.UserId },
                { "permissions", Utilities.ToCommaSeparateList(token.Permissions) },
                { "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
            });
        }

        /// <summary>
        /// This stub serves only /me (or the profile's own id) with the fields id and first_name,
        /// plus /me/friends, and answers any other path or field with an error, while the real
        /// Graph API serves many more. The friends list comes back whole, with no paging.
        /// </summary>
        private static Result Graph(string query)
        {
            string path = query ?? "";
            string fields = null;
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                {
                    if (pair.StartsWith("fields=", StringComparison.Ordinal))
                    {
                        fields = Uri.UnescapeDataString(pair.Substring(7));
                    }
                }
                path = path.Substring(0, q);
            }
            string[] parts = path.Trim('/').Split('/');
            if (parts[0] != "me" && parts[0] != StandIn.UserId)
            {
                return new Result(null, "(#803) Some of the aliases you requested do not exist: " + parts[0], false);
            }
            if (!IsLoggedIn)
            {
                return new Result(null, "An active access token must be used to query information about the current user.", false);
            }
            Dictionary<string, object> answer = new Dictionary<string, object>();
            if (parts.Length == 1)
            {
                foreach (string field in (fields ?? "id,first_name").Split(','))
                {
                    if (field == "id")
                    {
                        answer["id"] = StandIn.UserId;
                    }
                    else if (field == "first_name")
                    {
                        answer["first_name"] = StandIn.FirstName;
                    }
                    else
                    {
                        return new Result(null, "(#100) Tried accessing nonexisting field (" + field + ") on node type (User)", false);
                    }
                }
                answer["id"] = StandIn.UserId;
            }
            else if (parts.Length == 2 && parts[1] == "friends")
            {
                List<object> list = new List<object>();
                foreach (StandInFriend f in StandIn.Friends)
                {
                    list.Add(new Dictionary<string, object> { { "name", f.Name }, { "id", f.Id } });
                }
                answer["data"] = list;
                answer["summary"] = new Dictionary<string, object> { { "total_count", list.Count } };
            }
            else
            {
                return new Result(null, "(#2500) Unknown path components: /" + string.Join("/", parts, 1, parts.Length - 1), false);
            }
            return new Result(global::MiniJSON.JsonCore.Serialize(answer), null, false);
        }
    }

    internal sealed class Result : ILoginResult, IAccessTokenRefreshResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public AccessToken AccessToken { get; set; }
        public IEnumerable<string> To { get; set; }

        public Result(string rawResult, string error, bool cancelled)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            ResultDictionary = global::MiniJSON.JsonCore.Deserialize(rawResult) as IDictionary<string, object>;
        }
    }
}
