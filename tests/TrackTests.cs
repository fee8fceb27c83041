using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GameAnalyticsSDK;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Cannons, sliding and dying, failing and finishing a track. Each level scene is built as the scene
/// holds it: the player (with its controls), the HUD's ScoreController and the end panel.
/// </summary>
public class TrackTests : GameTest
{
    Player player;
    ScoreController score;
    EndPanel end;
    int builds;
    readonly List<string> scenes = new List<string>();

    static AudioClip Clip(string n) => AudioClip.Create(n, 44100, 1, 44100, false);
    static List<AudioClip> Played => SoundFXController.s.source.StandInPlayed;
    static string Active => SceneManager.GetActiveScene().name;

    void Scene()
    {
        builds++;
        player = Ship(Vector2.zero);
        player.shotSFX = Clip("shot");
        player.death_sfx = Clip("death");

        GameObject hud = new GameObject("HUD");
        hud.AddComponent<Canvas>();
        score = hud.AddComponent<ScoreController>();
        score.fade_canvas = new GameObject("Fade").AddComponent<Canvas>();
        score.trackview_rect = New<RectTransform>("TrackView");
        score.meters_rect = New<RectTransform>("Meters");
        score.menu_button = New<SVGImage>("MenuButton");

        end = new GameObject("EndPanel").AddComponent<EndPanel>();
        end.flash = New<Image>("Flash");
        end.flash.enabled = false;
        end.record_rect = New<RectTransform>("Record");
        end.complete_rect = New<RectTransform>("Complete");
        end.record_text = New<TextMeshProUGUI>("RecordText");
        end.complete_text = New<TextMeshProUGUI>("CompleteText");
        end.record_ps = new GameObject("RecordPS");
        end.record_ps.SetActive(false);
    }

    void Play(string level, bool online = true)
    {
        if (!Controller.c) Assert.True(Boot(online));
        scenes.Add(level);
        Engine.RegisterScene(level, Scene);
        new GameObject("StoreController").AddComponent<StoreController>();
        Controller.c.LoadLevel(level);
        Engine.Frame();
        Engine.Frame();
        Assert.Same(player, Player.p);
    }

    static Wall MakeWall(Vector3 at, Wall.WallType type)
    {
        GameObject g = new GameObject("Wall");
        g.layer = 8;
        g.transform.position = at;
        g.AddComponent<BoxCollider2D>();
        Wall w = g.AddComponent<Wall>();
        w.wall_type = type;
        return w;
    }

    Cannon MakeCannon(bool disableAfterStart)
    {
        GameObject g = new GameObject("Cannon");
        g.transform.position = new Vector3(0, 5, 0);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<CircleCollider2D>().isTrigger = true;
        Cannon c = g.AddComponent<Cannon>();
        c.shotSFX = Clip("cannon");
        c.disableAfterStart = disableAfterStart;
        Engine.Frame();
        return c;
    }

    // The ship slides along a deadly floor for one frame.
    void Die()
    {
        MakeWall(new Vector3(0, -0.8f, 0), Wall.WallType.DEADLY);
        player.current_state = Player.State.SLIDING_ABOVE_HORIZONTAL;
        Engine.Frame();
    }

    int SavedAttempts(string scene)
    {
        using JsonDocument d = JsonDocument.Parse(File.ReadAllText(Path.Combine(saveFolder, "save.json")));
        foreach (JsonElement l in d.RootElement.GetProperty("levels").EnumerateArray())
        {
            if (l.GetProperty("scene_name").GetString() == scene)
            {
                return l.GetProperty("attempts").GetInt32();
            }
        }
        return -1;
    }

    public override void Dispose()
    {
        scenes.ForEach(s => Engine.RegisterScene(s, null));
        base.Dispose();
    }

    [Fact]
    public void CannonHousesAndFires()
    {
        Assert.True(Boot());
        Storage.st.pd.SetCosOwnedEquipped("up001");
        Play("CH1");
        Cannon cannon = MakeCannon(false);
        Assert.Equal(17f * 1.2f, cannon.speed, 3);

        // The first launch flies the ship into the cannon while the player aims in slow motion.
        player.transform.position = new Vector3(0, 3.5f, 0);
        player.FireStart(10, Vector2.up);
        Controls.c.StartSlowMo();
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.HOUSED, 5));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(cannon.cc2d.enabled);
        Assert.Same(cannon, player.housedCannon);
        Assert.True(player.transform.position == cannon.transform.position);
        Assert.True(player.rb2d.velocity == Vector2.zero);

        cannon.Fire(Vector3.up);
        Assert.Equal(Player.State.MOVING, player.current_state);
        Assert.Equal(20.4f, player.rb2d.velocity.y, 3);
        Assert.Contains(cannon.shotSFX, Played);
        Assert.True(player.trailRen.enabled);
        Controls.c.StartSlowMo();
        Engine.Run(0.9f);
        Assert.False(cannon.cc2d.enabled);
        Engine.Run(0.2f);
        Assert.True(cannon.cc2d.enabled);
        Assert.False(player.waiting_to_fire);
    }

    [Fact]
    public void CannonInClassicKeepsSpeedFiresInvertedAndFades()
    {
        Play("E1");
        Cannon cannon = MakeCannon(true);
        Assert.Equal(17f, cannon.speed);
        player.transform.position = cannon.transform.position;
        Engine.Frame();
        Assert.Same(cannon, player.housedCannon);

        Controls.c.inverted = true;
        cannon.Fire(Vector3.right);
        Assert.Equal(-17f, player.rb2d.velocity.x, 3);
        Engine.Run(1.1f);
        Assert.True(cannon == null);
    }

    [Fact]
    public void SlidingAndDying()
    {
        Play("E1");
        Level level = Controller.c.current_level;
        Wall normal = MakeWall(new Vector3(0, -0.8f, 0), Wall.WallType.NORMAL);
        player.current_state = Player.State.SLIDING_ABOVE_HORIZONTAL;
        Engine.Frame();
        Assert.False(player.dead);
        Object.Destroy(normal.gameObject);

        var cases = new[]
        {
            (Player.State.SLIDING_ABOVE_HORIZONTAL, new Vector3(0, -0.8f, 0)),
            (Player.State.SLIDING_BELOW_HORIZONTAL, new Vector3(0, 0.8f, 0)),
            (Player.State.SLIDING_RIGHT_VERTICAL, new Vector3(-0.8f, 0, 0)),
            (Player.State.SLIDING_LEFT_VERTICAL, new Vector3(0.8f, 0, 0)),
        };
        for (int i = 0; i < cases.Length; i++)
        {
            Player p = player;
            Controls ctl = Controls.c;
            MakeWall(cases[i].Item2, Wall.WallType.DEADLY);
            Engine.Frame();
            Assert.False(p.dead);
            Controls.c.StartSlowMo();
            p.current_state = cases[i].Item1;
            Engine.Frame();
            Assert.True(p.dead);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(p.rb2d.simulated || p.cc2d.enabled || p.skin_r.enabled || ctl.enabled || ctl.aim.activeSelf);
            Assert.Equal(i + 1, level.attempts);
            Assert.Equal(i + 2, builds);
            Assert.Equal(p.death_sfx, Played[^1]);
            Engine.Frame();
        }
    }

    [Fact]
    public void PlayerLaunchTeleportStopFinishAndSectorBreak()
    {
        Play("E3");
        Controls ctl = Controls.c;
        player.FireStart(10, Vector2.up);
        Assert.Equal(Player.State.MOVING, player.current_state);
        Assert.Equal(10f, player.rb2d.velocity.y, 3);
        Assert.Equal(player.shotSFX, Played[^1]);
        player.StopPlayer();
        Assert.True(player.rb2d.velocity == Vector2.zero);
        player.current_state = Player.State.HOUSED;
        player.Teleport(5, Vector2.right);
        Assert.Equal(Player.State.MOVING, player.current_state);
        Assert.Equal(5f, player.rb2d.velocity.x, 3);
        player.StopPlayer();

        ctl.StartSlowMo();
        player.EnableSectorBreakMode(3, 4);
        Assert.True(player.breakMode && ctl.disabled && !ctl.held_down);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(4f, player.rb2d.velocity.y, 3);
        Engine.Run(1.1f);
        Assert.Equal(3f, player.transform.position.x, 3);
        Assert.Equal(0f, ctl.aim.transform.localScale.y, 3);
        player.DisableCollision();
        player.boostMode = true;
        player.DisableSectorBreakMode();
        Assert.False(player.cc2d.isTrigger || ctl.disabled || player.breakMode || player.boostMode);
        Assert.True(ctl.held_down);
        Assert.Equal(ctl.slowmo_scale, Time.timeScale);

        player.TrackFinished();
        Assert.Equal(Player.State.FINISHED, player.current_state);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(player.cc2d.enabled || ctl.enabled || ctl.aim.activeSelf);
    }

    [Fact]
    public void FailingATrack()
    {
        Play("E2");
        Level level = Controller.c.current_level;
        Controller.c.credit_boost_timer = 1000;
        int cap = Storage.st.pd.vc_maxSecondsRewarded;
        var noAd = new Action[]
        {
            () => Advertisement.StandInReady = false,
            () => Controller.c.ad_wait_time = 5,
            () => Storage.st.pd.adsIAP = true,
            () => Controller.c.credit_boost_time_level_start = 10,
        };
        var results = new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed };
        for (int n = 1; n <= noAd.Length + results.Length; n++)
        {
            Advertisement.StandInReady = true;
            Controller.c.ad_wait_time = 0;
            Storage.st.pd.adsIAP = false;
            Controller.c.credit_boost_time_level_start = 0;
            bool ad = n > noAd.Length;
            if (ad)
            {
                Advertisement.StandInResult = results[n - noAd.Length - 1];
            }
            else
            {
                noAd[n - 1]();
            }
            score.time = cap + 10;
            int b = builds;
            Die();
            Assert.Equal(n, level.attempts);
            Assert.Equal(n, Controller.c.deaths_in_current_level);
            Assert.Equal(1000 - cap * n, Controller.c.credit_boost_timer, 3);
            Assert.Equal(cap * n, Controller.c.timeInCurrentLvl, 3);
            Assert.Equal(n, SavedAttempts("E2"));
            Assert.Equal(Math.Max(0, n - noAd.Length), Advertisement.StandInShown.Count);
            Assert.Equal(ad ? b : b + 1, builds);
            if (ad)
            {
                Engine.Frame();
                Assert.Equal(b + 1, builds);
                float wait = Advertisement.StandInResult == ShowResult.Failed ? 0 : Storage.st.pd.adWaitTime;
                Assert.Equal(wait, Controller.c.ad_wait_time);
            }
            Assert.Equal("E2", Active);
            Engine.Frame();
        }
    }

    [Fact]
    public void FinishingATrack()
    {
        Play("E12");
        var account = PlayFabServer.FindPlayer(PlayFabController.playfab_control.playfab_id);
        int before = account.Currency["CR"];
        Level level = Controller.c.current_level;
        score.time = 30;
        Die();
        Engine.Frame();
        Controller.c.credit_boost_time_level_start = 50;
        Controller.c.credit_boost_timer = 50;

        int cap = Storage.st.pd.vc_maxSecondsRewarded;
        int pay = 2 * Mathf.RoundToInt((30 + cap) * Storage.st.pd.vc_rewardPerSec);
        score.time = cap + 10;
        score.GoalReached();
        Assert.Equal(Player.State.FINISHED, player.current_state);
        Assert.Equal(cap + 10f, level.best_time);
        Assert.True(Controller.c.triggerReview);
        Assert.Equal(50f - cap, Controller.c.credit_boost_timer, 3);
        Assert.Equal(0f, Controller.c.timeInCurrentLvl);
        Assert.Equal(0, Controller.c.deaths_in_current_level);
        Assert.Contains("Design:Attempts:Classic 12:2", GameAnalytics.Events);
        Assert.True(end.flash.enabled);
        // (30 + capped) s x rewardPerSec, doubled by the boost active at level start.
        Assert.True(Engine.RunUntil(() => account.Currency["CR"] == before + pay, 1));
        Assert.Equal(before + pay, Storage.st.pd.currency);
        Engine.Run(0.5f);
        Assert.True(end.record_ps.activeSelf);
        Assert.Equal((cap + 10) + ".0000", end.record_text.text);
    }

    [Fact]
    public void FinishingATrackWithoutRecordOfflineBanksCreditsAndRetries()
    {
        Play("E5", false);
        // Offline the rewards never arrive; the scene holds the serialized (empty) list.
        PlayFabController.playfab_control.p_rewards_list = new List<PlayerReward>();
        Level level = Controller.c.current_level;
        level.best_time = 10;
        Storage.st.pd.vc_rewardPerSec = 2;
        GameObject element = new GameObject("Cap");
        SpriteRenderer sprite = element.AddComponent<SpriteRenderer>();
        element.AddComponent<Element>();

        score.time = 20;
        score.GoalReached();
        Assert.Equal(10f, level.best_time);
        Assert.Equal(1, level.attempts);
        Assert.False(Controller.c.triggerReview);
        Assert.Equal(40, Storage.st.pd.currencyOffline);
        Engine.Run(0.3f);
        Assert.Equal(0f, sprite.color.a, 3);
        Assert.Equal("20.0000", end.complete_text.text);
        Assert.False(end.flash.enabled || end.record_ps.activeSelf);

        score.RetryLevel();
        Engine.Frame();
        Assert.Equal(2, builds);
        Assert.Equal("E5", Active);
    }

    [Fact]
    public void OpenNextLevelAndEndButtons()
    {
        Assert.True(Boot());
        GameObject g = new GameObject("LevelEnd");
        g.SetActive(false);
        Object.DontDestroyOnLoad(g);
        ScoreController sc = g.AddComponent<ScoreController>();
        string Next(string from)
        {
            Controller.c.LoadLevel(from);
            Engine.Frame();
            sc.OpenNextLevel();
            Engine.Frame();
            return Active;
        }
        Func<string, LevelPack> pack = id => Storage.st.pd.levelPackList.Find(p => p.pf_item_id == id);

        Assert.Equal("BA2", Next("BA1"));
        Assert.Equal("Explore", Next("BA2"));
        Assert.Equal("BA2", Controller.c.previous_scene);
        PlayFabController.playfab_control.logged_in = false;
        Assert.Equal("BA2", Next("BA2"));
        Storage.st.pd.initialPlay = false;
        Assert.Equal("M1", Next("E12"));
        Assert.Equal("LevelSelect", Next(Storage.st.ClassicLevels[^1].scene_name));

        Assert.Equal("P12", Next("P11"));
        Assert.Equal("ArcadeMode", Next("P12"));
        pack("lp002").is_owned = true;
        Assert.Equal("P13", Next("P12"));
        Assert.Equal("ArcadeMode", Next("P24"));
        pack("lp021").is_owned = true;
        Assert.Equal("MG1", Next("P24"));
        Assert.Equal("ArcadeMode", Next("MG12"));
        pack("lp022").is_owned = true;
        Assert.Equal("MG13", Next("MG12"));
        Assert.Equal("ArcadeMode", Next("MG24"));

        var buttons = new (Action press, string scene, string previous)[]
        {
            (sc.LevelSelectButtonPress, "LevelSelect", null),
            (sc.LoadShop, "Shop", "LevelSelect"),
            (sc.LoadLevelSelect, "LevelSelect", null),
            (sc.LoadChallengeScene, "Challenge", null),
            (sc.LoadMenu, "Menu", "Endless"),
            (sc.LoadEndlessScene, "Endless", null),
        };
        foreach (var b in buttons)
        {
            Controller.c.LoadLevel("E7");
            Engine.Frame();
            b.press();
            Engine.Frame();
            Assert.Equal(b.scene, Active);
            Assert.Equal(b.previous ?? "E7", Controller.c.previous_scene);
        }
    }
}
