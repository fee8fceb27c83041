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

    public virtual void Dispose()
    {
        Engine.Reset();
        PlayFabServer.Reset();
        Directory.Delete(saveFolder, true);
    }
}
