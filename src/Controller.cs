using System.Collections.Generic;
using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent game state across scenes: the level being played, the previous scene, the credit
/// boost and ad countdowns, and the art the gameplay looks up by item id. All scene changes go
/// through LoadLevel and LoadScene.
/// </summary>
public class Controller : MonoBehaviour
{
    public static Controller c;

    /// <summary>
    /// The level being played; in menus the placeholder whose scene_name is "menu_scene".
    /// </summary>
    public Level current_level;
    public Level previous_level;
    public string previous_scene;

    public bool bundleNotification;
    public bool triggerReview;

    /// <summary>
    /// Play seconds left on the credit boost; credit_boost_time_level_start is its value when the
    /// level began.
    /// </summary>
    [Header("Credit boost and ads")]
    public float credit_boost_timer;
    public float credit_boost_time_level_start;
    /// <summary>
    /// Length of a credit boost in play seconds (title data creditBoostWait); never 0.
    /// </summary>
    public float CREDIT_BOOST_WAIT = 300f;
    /// <summary>
    /// Seconds of play left before the next interstitial ad may show.
    /// </summary>
    public float ad_wait_time;

    [Header("Current level")]
    public float timeInCurrentLvl;
    public int deaths_in_current_level;
    public float endless_gem_time;
    public float endless_credits_time;
    public int gift_time_correction;

    [Header("Art")]
    public SVGAsset default_avatar;
    public List<SVGAsset> skins = new List<SVGAsset>();
    public List<GameObject> trailPkgs = new List<GameObject>();

    private Level menu_level = new Level { scene_name = "menu_scene", display_name = "Menu" };

    private void Awake()
    {
        if (c == null)
        {
            DontDestroyOnLoad(gameObject);
            c = this;
        }
        else if (c != this)
        {
            Destroy(gameObject);
            return;
        }
        current_level = menu_level;
    }

    private void Start()
    {
        if (c == this)
        {
            ad_wait_time = Storage.st.pd.adWaitTime;
        }
    }

    /// <summary>
    /// Loads a level scene (classic, arcade, endless "EN1" or challenge "CH..") and makes it the
    /// current level; a menu scene name gets the menu placeholder. Reloading the same level keeps
    /// the time and deaths gathered in it.
    /// </summary>
    public void LoadLevel(string sceneName)
    {
        Level level = Storage.st.FindLevel(sceneName);
        if (level == null)
        {
            level = menu_level;
        }
        if (level != current_level)
        {
            timeInCurrentLvl = 0;
            deaths_in_current_level = 0;
        }
        current_level = level;
        previous_scene = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Loads a menu scene and remembers where it was opened from.
    /// </summary>
    public void LoadScene(string sceneName, string previousScene)
    {
        current_level = menu_level;
        previous_scene = previousScene;
        SceneManager.LoadScene(sceneName);
    }
}
