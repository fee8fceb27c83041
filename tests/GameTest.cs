using System;
using System.IO;
using Facebook.Unity;
using GameAnalyticsSDK;
using Lean.Localization;
using PlayFab.StandIn;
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

    public virtual void Dispose()
    {
        Engine.Reset();
        PlayFabServer.Reset();
        Directory.Delete(saveFolder, true);
    }
}
