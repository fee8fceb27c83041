using System;
using PlayFab.StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the engine's part for the first scene, runs frames until the intro has handed
/// over and the login chain has finished, then quits the application (the save is written) and
/// exits. `--intro` plays the full intro, `--offline` makes the game server unreachable.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool offline = Array.IndexOf(args, "--offline") >= 0;
        PlayFabServer.Reachable = !offline;
        BootScene.Load(Array.IndexOf(args, "--intro") >= 0);
        bool done = Engine.RunUntil(() => SceneManager.GetActiveScene().name != BootScene.Name && (offline || BootScene.LoginFinished()), 60f);
        Engine.Run(0.5f);
        PlayerData pd = Storage.st.pd;
        Debug.Log("scene: " + SceneManager.GetActiveScene().name + ", logged in: " + PlayFabController.playfab_control.logged_in
            + ", credits: " + pd.currency + ", gems: " + pd.gems + ", catalog sorted: " + VirtualCurrencyStore.vcs.catalogSorted);
        Engine.Quit();
        return done ? 0 : 1;
    }
}
