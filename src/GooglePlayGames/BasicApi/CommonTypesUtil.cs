namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Utility methods for manipulating common types.
    /// </summary>
    public class CommonTypesUtil
    {
        /// <summary>
        /// Determines if a <code>ResponseStatus</code> represents a success.
        /// </summary>
        /// <returns><c>true</c>, if the <code>ResponseStatus</code> represents a
        /// success (positive status code), <c>false</c> otherwise.</returns>
        /// <param name="status">A response from the platform API.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive codes count as success. Zero and every negative status return false.
            return status > 0;
        }
    }
}
