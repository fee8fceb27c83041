using UnityEngine;

/// <summary>
/// Holds the daily gift state PlayFabController reports (CheckDaily / CollectDaily). Persists
/// across scenes.
/// </summary>
public class NotificationController : MonoBehaviour
{
    public static NotificationController notif_control;

    /// <summary>
    /// Seconds until the next daily gift can be collected.
    /// </summary>
    public int timeUntilNextDaily;
    public string currentStreak = string.Empty;
    public bool collectableDailyGift;

    private void Awake()
    {
        if (notif_control == null)
        {
            DontDestroyOnLoad(gameObject);
            notif_control = this;
        }
        else if (notif_control != this)
        {
            Destroy(gameObject);
        }
    }
}
