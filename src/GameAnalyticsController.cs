/*
 * Sends gameplay analytics to the GameAnalytics SDK through one scene-wide instance, with a
 * separate off switch for each event kind. Start stores the instance in the static ga_control, so
 * callers must wait until it has run. Each method then passes its arguments on unchanged, or only
 * prints a log line when its flag is set.
 */
using UnityEngine;

public class GameAnalyticsController : MonoBehaviour
{
    /// <summary>
    /// Null until Start runs; if several instances exist, the last one to start replaces the
    /// others.
    /// </summary>
    public static GameAnalyticsController ga_control;

    public bool resourceDisabled;
    public bool designEventDisabled;
    public bool businessEventDisabled;

    void Start()
    {
        ga_control = this;
    }

    public void ResourceEvent(GameAnalyticsSDK.GAResourceFlowType ga_flow_type, string currency_name, float i_amount, string i_type, string i_id)
    {
        if (resourceDisabled == false)
        {
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(ga_flow_type, currency_name, i_amount, i_type, i_id);
        }
        else
            print("GA Testing -- Did not run Resource Event");
    }

    public void DesignEvent (string data)
    {
        if (designEventDisabled == false)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(data);
        }
        else
            print("GA Testing -- Did not run DesignEvent");
    }

    public void BusinessEvent (string currency, int amount, string itemType, string itemId, string cartType)
    {
        if (businessEventDisabled == false)
        {
            GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, cartType);
        }
        else
            print("GA Testing -- Did not run BusinessEvent");
    }
}
