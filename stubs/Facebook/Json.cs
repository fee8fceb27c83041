// Stand-in for the Facebook SDK's bundled MiniJSON (Facebook.MiniJSON): not the package itself; only the members this project calls.
namespace Facebook.MiniJSON
{
    /// <summary>Same reader as MiniJSON.Json: Dictionary/List/long/double/bool/string, null on bad JSON.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return global::MiniJSON.JsonCore.Deserialize(json);
        }
    }
}
