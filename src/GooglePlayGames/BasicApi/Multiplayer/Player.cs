namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Container for a single Player's information.  When received from an API method or callback,
    /// Players are immutable, that is, all instance variables are read-only.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Internal, so only this assembly creates players, and callers receive read-only
        /// instances.
        /// </summary>
        internal Player(string displayName, string playerId, string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
