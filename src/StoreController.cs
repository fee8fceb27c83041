using UnityEngine;

/// <summary>
/// The platform store's social layer (Game Center / Google Play Games through UnityEngine.Social):
/// level leaderboards and the mission check after a run. Persists across scenes.
/// </summary>
public class StoreController : MonoBehaviour
{
    public static StoreController sc;

    private void Awake()
    {
        if (sc == null)
        {
            DontDestroyOnLoad(gameObject);
            sc = this;
        }
        else if (sc != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (sc == this && !Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(success => print("Social sign-in: " + success));
        }
    }

    /// <summary>
    /// Posts the raw time, in milliseconds, to the level's board (named after its scene).
    /// </summary>
    public void PostToLeaderBoard(Level level, float time)
    {
        if (!Social.localUser.authenticated)
        {
            print("not signed in to the platform, score not posted");
            return;
        }
        long score = (long)(time * 1000f);
        Social.ReportScore(score, level.scene_name, success => print("Posted " + score + " to " + level.scene_name + ": " + success));
    }

    /// <summary>
    /// Runs the mission checks (star ratings) after a finished run.
    /// </summary>
    public void CheckAchievements()
    {
        PlayFabController.playfab_control.CheckMissions();
    }

    /// <summary>
    /// Shows the platform's leaderboard screen, where the level's board (named after its scene) is
    /// listed.
    /// </summary>
    public void OpenLeaderBoard(Level level)
    {
        if (!Social.localUser.authenticated)
        {
            print("not signed in to the platform, no leaderboard for " + level.scene_name);
            return;
        }
        Social.ShowLeaderboardUI();
    }
}
