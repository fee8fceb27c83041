using System;

/// <summary>
/// One playable level. The table in Data/levels.txt gives the fixed part; best_time and attempts
/// are the player's progress and are saved by Storage.
/// </summary>
[Serializable]
public class Level
{
    public string scene_name;
    public string display_name;
    /// <summary>
    /// Number within its pack or tier, e.g. "7" for Portals 7.
    /// </summary>
    public string number;
    public Difficulty difficulty;

    /// <summary>
    /// Best time in seconds, 0 when never finished. Endless levels keep the best distance in meters.
    /// </summary>
    public float best_time;
    public int attempts;

    /// <summary>
    /// Times (seconds) to beat for one, two and three stars; 0 means the level has no stars.
    /// </summary>
    public float star_time, good_time, perfect_time;

    /// <summary>
    /// 0 when never finished, otherwise one star for each threshold the best time beats.
    /// </summary>
    public int CalculateStars()
    {
        if (best_time <= 0)
        {
            return 0;
        }
        int stars = 0;
        if (star_time > 0 && best_time <= star_time)
        {
            stars++;
        }
        if (good_time > 0 && best_time <= good_time)
        {
            stars++;
        }
        if (perfect_time > 0 && best_time <= perfect_time)
        {
            stars++;
        }
        return stars;
    }
}
