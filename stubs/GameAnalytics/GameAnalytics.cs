// Stand-in for the GameAnalytics SDK (event tracking): not the package itself; only the members this project calls.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }

    /// <summary>
    /// Records every event, in order, in Events (host-readable; the host may Clear it) and logs it.
    /// Formats: "Design:&lt;eventName&gt;", "Resource:&lt;Source|Sink&gt;:&lt;currency&gt;:&lt;amount&gt;:&lt;itemType&gt;:&lt;itemId&gt;",
    /// "Business:&lt;currency&gt;:&lt;amount&gt;:&lt;itemType&gt;:&lt;itemId&gt;:&lt;cartType&gt;".
    /// </summary>
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Record("Design:" + eventName);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("Resource:" + flowType + ":" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture) + ":" + itemType + ":" + itemId);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("Business:" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture) + ":" + itemType + ":" + itemId + ":" + cartType);
        }

        private static void Record(string gaEvent)
        {
            Events.Add(gaEvent);
            Debug.Log("GameAnalytics event " + gaEvent);
        }
    }
}
