using System;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using GameAnalyticsSDK;
using Lean.Localization;
using PlayFab.StandIn;
using SVGImporter;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the engine's part on a fresh world: its own save folder and device id, an empty
/// scene, the stand-in server reloaded from its title file and the SDK stand-ins at their defaults.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(saveFolder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
        Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "device-" + Guid.NewGuid().ToString("N"));
        Engine.Reset();
        PlayFabServer.Reset();
        FB.StandInReset();
        Advertisement.StandInReady = true;
        Advertisement.StandInResult = ShowResult.Finished;
        Advertisement.StandInShown.Clear();
        GameAnalytics.Events.Clear();
        LeanLocalization.CurrentLanguage = "English";
        Input.SetTouches();
    }

    /// <summary>
    /// Loads the first scene and runs frames until the intro has handed over and the login chain
    /// has finished (or, offline, until the intro has handed over).
    /// </summary>
    protected static bool Boot(bool online = true)
    {
        PlayFabServer.Reachable = online;
        BootScene.Load(false);
        return Engine.RunUntil(() => SceneManager.GetActiveScene().name != BootScene.Name && (!online || BootScene.LoginFinished()), 30f);
    }

    /// <summary>A new object (on a RectTransform, as UI objects are) holding T, under parent when given.</summary>
    protected static T New<T>(string name = null, Component parent = null) where T : Component
    {
        return (T)New(typeof(T), name ?? typeof(T).Name, parent);
    }

    private static Component New(Type t, string name, Component parent)
    {
        RectTransform r = new GameObject(name).AddComponent<RectTransform>();
        if (parent)
        {
            r.SetParent(parent.transform, false);
        }
        return typeof(Transform).IsAssignableFrom(t) ? r : r.gameObject.AddComponent(t);
    }

    /// <summary>
    /// Sets the unset public fields (but skip) as the scene would: blank art and sounds, empty lists,
    /// child objects holding the engine's and packages' components, and hidden effects (a particle
    /// system on an inactive child) for GameObjects.
    /// </summary>
    protected static T Fill<T>(T c, params string[] skip) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (f.GetValue(c) != null || Array.IndexOf(skip, f.Name) >= 0)
            {
                continue;
            }
            object v = t == typeof(AudioClip) ? AudioClip.Create(f.Name, 44100, 1, 44100, false)
                : t == typeof(SVGAsset) ? new SVGAsset { name = f.Name }
                : t.IsGenericType ? Activator.CreateInstance(t)
                : typeof(Component).IsAssignableFrom(t) && t.Namespace != null ? New(t, f.Name, c) : null;
            if (t == typeof(GameObject))
            {
                GameObject g = New<ParticleSystem>(f.Name, c).gameObject;
                g.SetActive(false);
                v = g;
            }
            if (v != null)
            {
                f.SetValue(c, v);
            }
        }
        return c;
    }

    /// <summary>The ship as a scene holds it: a body (no gravity in space), its collider, the controls and the Player.</summary>
    protected static Player Ship(Vector2 at)
    {
        Player p = New<Player>("Player");
        p.transform.position = at;
        p.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0;
        p.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        Fill(p.gameObject.AddComponent<Controls>());
        p.visuals = New<Transform>("Visuals", p).gameObject;
        p.ray_layer_mask = 1 << 8;
        return Fill(p, "skin", "trailPackage", "trailPkTransform", "rb2d", "cc2d", "anim", "trailRen");
    }

    /// <summary>One frame of `seconds` real time with the player's finger in this phase (null: lifted).</summary>
    protected static void Finger(TouchPhase? phase, float seconds = 1f / 60f)
    {
        Input.SetTouches(phase == null ? new Touch[0] : new[] { new Touch { phase = phase.Value } });
        Engine.Frame(seconds);
    }

    /// <summary>The player's finger goes down, stays for `seconds` of real time (one frame) and lifts.</summary>
    protected static void Hold(float seconds)
    {
        Finger(TouchPhase.Began, 0f);
        Finger(TouchPhase.Stationary, seconds);
        Finger(null);
    }

    /// <summary>A wall as a level holds it: a solid box on the walls' layer.</summary>
    protected static Wall MakeWall(Vector2 at, Wall.WallType type, float width = 1f)
    {
        Wall w = New<BoxCollider2D>("Wall").gameObject.AddComponent<Wall>();
        w.gameObject.layer = 8;
        w.transform.position = at;
        w.GetComponent<BoxCollider2D>().size = new Vector2(width, 1f);
        w.wall_type = type;
        return w;
    }

    /// <summary>A cannon; its aim turns a quarter in 0.5 s of holding (in slow motion).</summary>
    protected static Cannon MakeCannon(Vector2 at, Component parent = null)
    {
        Cannon c = Fill(New<SpriteRenderer>("Cannon", parent).gameObject.AddComponent<Cannon>(), "cc2d");
        c.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        c.transform.position = at;
        c.timePerRevolution = 0.2f;
        return c;
    }

    /// <summary>A straight track: the first cannon at the origin (where the ship starts), the finish at (0, 3), a cannon at (0, 6).</summary>
    protected static Cannon[] Track(Component parent = null)
    {
        FinishLine finish = New<FinishLine>("Finish", parent);
        finish.transform.position = new Vector2(0f, 3f);
        finish.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        return new[] { MakeCannon(Vector2.zero, parent), MakeCannon(new Vector2(0f, 6f), parent) };
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        PlayFabServer.Reset();
        Directory.Delete(saveFolder, true);
    }
}
