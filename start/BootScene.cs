using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene as the engine would load it: the persistent services and the intro with its
/// login panel, with the fields the scene sets (art and sounds are blank placeholders).
/// </summary>
public static class BootScene
{
    public const string Name = "Intro";

    /// <summary>
    /// Registers the scene and loads it; the objects exist after the next frame.
    /// </summary>
    public static void Load(bool showIntro)
    {
        Engine.RegisterScene(Name, () => Build(showIntro));
        SceneManager.LoadScene(Name);
        Engine.Frame();
    }

    public static void Build(bool showIntro)
    {
        Service<Storage>();
        Controller controller = Service<Controller>();
        // The scene serializes the reward list as an empty list.
        Service<PlayFabController>().p_rewards_list = new System.Collections.Generic.List<PlayerReward>();
        Service<FacebookController>();
        Service<GameAnalyticsController>();
        Service<SoundFXController>();
        MusicController music = Service<MusicController>();
        music.source = music.gameObject.AddComponent<AudioSource>();
        music.level_music = Clip("level_music");
        Service<LocalizationController>();
        Service<NotificationController>();
        Service<UnityIAPManager>();
        Service<VirtualCurrencyStore>();

        controller.default_avatar = Asset("default_avatar");
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        foreach (string id in new[] { "sk001", "sk002", "sk021", "sk022", "sk023" })
        {
            controller.skins.Add(Asset(id));
        }
        foreach (string id in new[] { "tp001", "tp002" })
        {
            GameObject trail = new GameObject(id);
            trail.transform.SetParent(prefabs.transform);
            GameObject line = new GameObject("Trail");
            line.transform.SetParent(trail.transform);
            line.AddComponent<TrailRenderer>();
            controller.trailPkgs.Add(trail);
        }

        new GameObject("LoginPanel").AddComponent<LoginPanel>();

        GameObject mascot = new GameObject("Intro");
        mascot.AddComponent<SpriteRenderer>();
        SalmonPirateIntro intro = mascot.AddComponent<SalmonPirateIntro>();
        intro.show_intro = showIntro;
        intro.salmon_text = Title("FirstTitle");
        intro.pirate_text = Title("SecondTitle");
        intro.smug = new Sprite { name = "smug" };
        intro.angry = new Sprite { name = "angry" };
        intro.charge = Clip("charge");
        intro.under_water = Clip("under_water");
        intro.laugh = Clip("laugh");
        intro.annoy = Clip("annoy");
        intro.pop_pop = Clip("pop_pop");
        intro.bubbles = new GameObject("Bubbles").AddComponent<ParticleSystem>();
        // The bubbles keep still until a click emits them.
        ParticleSystem.MainModule bubbles = intro.bubbles.main;
        bubbles.playOnAwake = false;
        intro.backing = new GameObject("Backing").AddComponent<SVGImage>();
        intro.gradient = new GameObject("Gradient").AddComponent<SVGImage>();
    }

    private static T Service<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    private static Transform Title(string name)
    {
        Transform title = new GameObject(name).transform;
        title.localScale = Vector3.zero;
        GameObject shine = new GameObject(name + "Shine");
        shine.transform.SetParent(title);
        shine.SetActive(false);
        return title;
    }

    private static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    private static SVGAsset Asset(string name)
    {
        return new SVGAsset { name = name };
    }

    /// <summary>
    /// True once the login chain has come back: account, inventory, catalog, rewards and explore data.
    /// </summary>
    public static bool LoginFinished()
    {
        PlayFabController pf = PlayFabController.playfab_control;
        return pf.logged_in && pf.pf_built && pf.inventoryChecked && pf.got_account_info && VirtualCurrencyStore.vcs.catalogSorted
            && pf.p_rewards_list.Count > 0 && pf.has_explore_data;
    }
}
