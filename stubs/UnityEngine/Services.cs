// Stand-in for UnityEngine (Social): not the package itself; only the members this project calls.
//
// Host-readable state: Social.StandInScores (every score reported, oldest first) and
// Social.StandInLeaderboardUIShown (how many times the leaderboard UI was asked for). A report needs
// an authenticated local user, as on the engine's local platform; Social.localUser.Authenticate signs
// in at once and succeeds.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public struct ReportedScore
        {
            public string board;
            public long score;
        }

        public static readonly List<ReportedScore> StandInScores = new List<ReportedScore>();
        public static int StandInLeaderboardUIShown;

        private static readonly LocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                StandInScores.Add(new ReportedScore { board = board, score = score });
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ShowLeaderboardUI()
        {
            StandInLeaderboardUIShown++;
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
