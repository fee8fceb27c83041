// Stand-in for UnityEngine (Social): not the package itself; only the members this project calls.
//
// Scores and the leaderboard UI are logged (nothing is shown). A report needs an authenticated local
// user, as on the engine's local platform; Social.localUser.Authenticate signs in at once and succeeds.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Debug.Log("Social: score " + score + " on " + board);
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboard UI");
        }

        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
