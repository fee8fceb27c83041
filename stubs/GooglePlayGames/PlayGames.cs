// Stand-in for Google Play Games plugin (profiles, status codes): not the package itself; only the members this project calls.
namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        public string userName { get; private set; }
        public string id { get; private set; }
        public string AvatarURL { get; private set; }

        public PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>Success codes are positive, errors negative.</summary>
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        LicenseCheckFailed = -1,
        InternalError = -2,
        NotAuthorized = -3,
        VersionUpdateRequired = -4,
        Timeout = -5
    }
}
