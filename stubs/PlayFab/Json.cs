// Stand-in for the PlayFab SDK (PlayFab.Json: the JSON values a cloud script result arrives as): not the package itself; only the members this project calls.
using System.Collections.Generic;
using System.Text.Json;

namespace PlayFab.Json
{
    /// <summary>A JSON object as the SDK hands it out; ToString() gives its JSON text.</summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonSerializer.Serialize<object>(this);
        }
    }

    /// <summary>A JSON array as the SDK hands it out; ToString() gives its JSON text.</summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return JsonSerializer.Serialize<object>(this);
        }
    }
}
