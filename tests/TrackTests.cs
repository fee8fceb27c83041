/*
 * Plays level scenes through the game loop and asserts on ship, cannon, score and controller
 * state. Play registers Scene as the builder for a level name, loads it and steps two frames. Each
 * build bumps a counter, so tests see when a death or retry has reloaded the level. Tests aim and
 * fire with Hold and Finger, advance time with Engine.Run, RunUntil and Frame, read played sounds
 * from the sound controller's source, and read attempts back from save.json. Dispose clears the
 * builder of each name Play registered before the base teardown.
 */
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
using UnityEngine.EventSystems;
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
    Cannon[] cannons;
    ScoreController score;
    EndPanel end;
    /// <summary>
    /// Counts calls of Scene: Play's load makes it 1, and each later death or retry that rebuilds
    /// the level adds one.
    /// </summary>
    int builds;
    /// <summary>
    /// Every level name Play registered, kept so Dispose can unregister each one.
    /// </summary>
    readonly List<string> scenes = new List<string>();

    /// <summary>
    /// Clips the sound controller's source has played, in order; tests read the newest with [^1].
    /// </summary>
    static List<AudioClip> Played => SoundFXController.s.source.StandInPlayed;
    static string Active => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Runs on every build of a registered level and points all four fields at the new objects, so
    /// after a reload the fields hold the rebuilt scene.
    /// </summary>
    void Scene()
    {
        builds++;
        player = Ship(Vector2.zero);
        cannons = Track();
        score = Fill(New<Canvas>("HUD").gameObject.AddComponent<ScoreController>());
        score.trackview_rect.gameObject.AddComponent<EventTrigger>();
        score.slowmo_meter = Fill(New<CapacityUI>());
        end = Fill(New<EndPanel>());
        // Flash starts off so the finish tests can tell whether a finish turned it on: on with a
        // record, off without one.
        end.flash.enabled = false;
    }

    /// <summary>
    /// Boots only when no Controller exists yet, so a test that booted and set things up first (an
    /// equipped cosmetic) keeps that state; pass online false for an offline boot. The two frames
    /// let the load run before Player.p is checked against the ship Scene built.
    /// </summary>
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

    // The ship, fired up from its cannon, meets a deadly wall.
    void Die()
    {
        // Held in a local because the death rebuilds the scene and Scene then replaces the player
        // field; the condition must watch the ship that dies.
        Player p = player;
        MakeWall(new Vector2(0, 2), Wall.WallType.DEADLY);
        Hold(0);
        Assert.True(Engine.RunUntil(() => p.dead, 1));
    }

    /// <summary>
    /// Reads the save file from the test save folder and returns the attempts of the level whose
    /// scene_name matches, or -1 when none matches; it shows a death reached disk, not just memory.
    /// </summary>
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
    public void HoldAimsInSlowMotionAndLettingGoFiresTheHousedCannon()
    {
        Assert.True(Boot());
        // Equipped before Play, so Play doesn't boot again; with it the expected cannon speed is
        // 17 × 1.2 = 20.4.
        Storage.st.pd.SetCosOwnedEquipped("up001");
        Play("CH1");
        Cannon cannon = cannons[0];
        Controls ctl = Controls.c;
        Assert.Equal(17f * 1.2f, cannon.speed, 3);
        Assert.Equal((Player.State.HOUSED, cannon, false, 1f), (player.current_state, player.housedCannon, cannon.cc2d.enabled, Time.timeScale));
        Assert.True(player.transform.position == cannon.transform.position && player.rb2d.velocity == Vector2.zero);

        Finger(TouchPhase.Began, 0f);
        Assert.Equal((0.1f, true, true), (Time.timeScale, ctl.held_down, ctl.aim.activeSelf));
        // Finger's value turns the aim: at 1 the cannon points straight down, so release fires at
        // y velocity -20.4.
        Finger(TouchPhase.Stationary, 1f); // half a turn, half the meter
        Assert.Equal(("50", ScoreController.SCORE_TYPE.NONE), (score.slowmo_meter.slomo_value.text, score.score_type));
        Finger(null);
        Assert.Equal((1f, false, Player.State.MOVING, ScoreController.SCORE_TYPE.TIMING), (Time.timeScale, ctl.aim.activeSelf, player.current_state, score.score_type));
        Assert.Equal(-20.4f, player.rb2d.velocity.y, 2);
        Assert.Contains(cannon.shotSFX, Played);
        // The cannon's collider is still off at 0.9 and back on by 2.1 in all, by which time the
        // meter has refilled from 50 to 100.
        Engine.Run(0.9f);
        Assert.False(cannon.cc2d.enabled);
        Engine.Run(1.2f);
        Assert.Equal((true, "100"), (cannon.cc2d.enabled, score.slowmo_meter.slomo_value.text));

        // Held past an empty meter, the slow motion ends; a flying ship fires nothing.
        Finger(TouchPhase.Began, 0f);
        // As 1 took the meter from 100 to 50, 2 would empty it; 2.1 goes past, so time returns to
        // 1 while the finger is still held.
        Finger(TouchPhase.Stationary, 2.1f);
        Assert.Equal((1f, true, "0"), (Time.timeScale, ctl.held_down, score.slowmo_meter.slomo_value.text));
        Finger(null);
        Assert.False(ctl.held_down || player.waiting_to_fire);
    }

    [Fact]
    public void CannonInClassicKeepsSpeedFiresInvertedAndFades()
    {
        // E1 gives the base speed 17 with no multiplier; inverted controls turn the same upward
        // hold into a -17 shot.
        Play("E1");
        Cannon cannon = cannons[0];
        cannon.disableAfterStart = true;
        Controls.c.inverted = true;
        Hold(0);
        Assert.Equal((17f, -17f, ScoreController.SCORE_TYPE.TIMING), (cannon.speed, player.rb2d.velocity.y, score.score_type));
        Engine.Run(1.1f);
        // Unity's overloaded == reports a destroyed object as null, so this checks the cannon was
        // removed within 1.1.
        Assert.True(cannon == null);
    }

    [Fact]
    public void WallsStopTheShipAndDeadlyOnesKill()
    {
        Play("E1");
        Level level = Controller.c.current_level;
        // A quarter turn more each time: up, left, down, right.
        var sides = new[]
        {
            (new Vector2(0, 2), Player.State.SLIDING_BELOW_HORIZONTAL),
            (new Vector2(-2, 0), Player.State.SLIDING_RIGHT_VERTICAL),
            (new Vector2(0, -2), Player.State.SLIDING_ABOVE_HORIZONTAL),
            (new Vector2(2, 0), Player.State.SLIDING_LEFT_VERTICAL),
        };
        // Each pass aims a quarter turn further (Hold 0, 0.5, 1, 1.5) into a deadly wall on that
        // side, so the slide state entered names the side hit.
        for (int i = 0; i < sides.Length; i++)
        {
            // Read again each pass because the previous death rebuilt the scene.
            Player p = player;
            Controls ctl = Controls.c;
            MakeWall(sides[i].Item1, Wall.WallType.DEADLY);
            Hold(0.5f * i);
            Assert.True(Engine.RunUntil(() => p.current_state == sides[i].Item2, 1));
            if (i == 0)
            {
                // A shop preview that started later holds Player.p: the ship still checks its own wall.
                Player.p = New<Player>("Preview");
                Player.p.gameObject.SetActive(false);
            }
            Engine.Frame();
            // attempts counts deaths, i + 1; builds is Play's build plus one per death, i + 2, so
            // the reload already happened in the death frame.
            Assert.Equal((true, 1f, i + 1, i + 2), (p.dead, Time.timeScale, level.attempts, builds));
            Assert.False(p.rb2d.simulated || p.cc2d.enabled || p.skin_r.enabled || ctl.enabled || ctl.aim.activeSelf);
            Assert.Equal(p.death_sfx, Played[^1]);
            Engine.Frame();
        }

        // Fired up and left into a normal ceiling: it stops going up and slides along to the end.
        player.collisionFX.SetActive(true);
        // A normal wall of length 8 centred above and left; Hold 0.25 aims halfway between up (0)
        // and left (0.5).
        MakeWall(new Vector2(-1, 2), Wall.WallType.NORMAL, 8);
        Hold(0.25f);
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.SLIDING_BELOW_HORIZONTAL, 1));
        Engine.Frame();
        // Contact zeroes the y velocity and holds the ship at 1.2 below the ceiling at 2, while
        // the collision effect spawns at 1.5; x speed stays above 10 leftward.
        Assert.Equal((0f, 1.2f, 1.5f), (player.rb2d.velocity.y, MathF.Round(player.transform.position.y, 2), MathF.Round(GameObject.Find("collisionFX(Clone)").transform.position.y, 2)));
        Assert.True(player.rb2d.velocity.x < -10);
        // Sliding off the wall's end returns the ship to MOVING, well to the left and alive.
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.MOVING, 1));
        Assert.True(player.transform.position.x < -5 && !player.dead);
    }

    [Fact]
    public void PortalCarriesTheShipAcross()
    {
        Play("E3");
        PortalController pair = New<PortalController>();
        // Both portals share one controller; the trigger colliders are added here so entering A
        // fires the jump.
        Portal a = New<Portal>("A", pair), b = New<Portal>("B", pair);
        a.transform.position = new Vector2(-3, 0);
        b.transform.position = new Vector2(10, 10);
        a.gameObject.AddComponent<CircleCollider2D>().isTrigger = b.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
        Hold(0.5f); // fired left into A
        Assert.True(Engine.RunUntil(() => player.transform.position.y > 5, 1));
        Engine.Run(0.1f);
        // After the jump the ship keeps its leftward -17 with no y speed at B's height 10; x
        // between 7 and 9.5 shows it left B's x of 10 still moving left.
        Assert.Equal((-17f, 0f, 10f), (MathF.Round(player.rb2d.velocity.x, 2), MathF.Round(player.rb2d.velocity.y, 2), MathF.Round(player.transform.position.y, 2)));
        Assert.InRange(player.transform.position.x, 7f, 9.5f);
        Assert.Equal(player.shotSFX, Played[^1]);
    }

    [Fact]
    public void FailingATrack()
    {
        Play("E2");
        Level level = Controller.c.current_level;
        // The boost timer starts at 1000 and each death takes cap seconds off it, because the run
        // time is set to cap + 10 and only cap counts.
        Controller.c.credit_boost_timer = 1000;
        int cap = Storage.st.pd.vc_maxSecondsRewarded;
        // Each action alone blocks the ad: none ready, a wait still running, adsIAP set, or a
        // boost that began with the level.
        var noAd = new Action[]
        {
            () => Advertisement.StandInReady = false,
            () => Controller.c.ad_wait_time = 5,
            () => Storage.st.pd.adsIAP = true,
            () => Controller.c.credit_boost_time_level_start = 10,
        };
        // Passes 5 to 7 allow the ad and give it each result in turn.
        var results = new[] { ShowResult.Finished, ShowResult.Skipped, ShowResult.Failed };
        // n runs 1 to 7: passes 1 to 4 apply noAd[n - 1], passes 5 to 7 use results[n - 5].
        for (int n = 1; n <= noAd.Length + results.Length; n++)
        {
            // Every pass first resets the four conditions to allow an ad, so only the chosen
            // condition differs.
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
            // Both totals add up across deaths: at n = 3 the timer is 1000 - 3·cap and the level
            // time 3·cap.
            Assert.Equal(1000 - cap * n, Controller.c.credit_boost_timer, 3);
            Assert.Equal(cap * n, Controller.c.timeInCurrentLvl, 3);
            Assert.Equal(n, SavedAttempts("E2"));
            // Ads are shown only from pass 5 on, so the count is n - 4 there and 0 before.
            Assert.Equal(Math.Max(0, n - noAd.Length), Advertisement.StandInShown.Count);
            // With no ad the level reloads in the death frame; with an ad the reload waits one
            // frame.
            Assert.Equal(ad ? b : b + 1, builds);
            if (ad)
            {
                Engine.Frame();
                Assert.Equal(b + 1, builds);
                // A finished or skipped ad sets the wait to adWaitTime; a failed one leaves it at
                // 0.
                float wait = Advertisement.StandInResult == ShowResult.Failed ? 0 : Storage.st.pd.adWaitTime;
                Assert.Equal(wait, Controller.c.ad_wait_time, 0);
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
        // A first death at 30 s adds 30 to the level time before the finishing run; waiting for
        // HOUSED means the rebuilt ship is back in its cannon.
        score.time = 30;
        Die();
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.HOUSED, 1));
        // A boost active at level start doubles the pay; the timer then loses the capped run time,
        // 50 - cap.
        Controller.c.credit_boost_time_level_start = 50;
        Controller.c.credit_boost_timer = 50;

        int cap = Storage.st.pd.vc_maxSecondsRewarded;
        // For cap 60 and 1 per second this is 2 × round(90 × 1) = 180: the 30 s run that died plus
        // the capped finishing run, doubled.
        int pay = 2 * Mathf.RoundToInt((Controller.c.timeInCurrentLvl + cap) * Storage.st.pd.vc_rewardPerSec);
        score.time = cap + 10;
        Hold(0); // up through the finish
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.FINISHED, 1));
        // The run time keeps counting during the flight, so the record lands just above the cap +
        // 10 it was set to.
        Assert.InRange(level.best_time, cap + 10f, cap + 10.5f);
        Assert.Equal(score.time, level.best_time);
        Assert.True(Controller.c.triggerReview);
        Assert.Equal(50f - cap, Controller.c.credit_boost_timer, 3);
        Assert.Equal(0f, Controller.c.timeInCurrentLvl);
        Assert.Equal(0, Controller.c.deaths_in_current_level);
        // Two attempts reach analytics: the death and the finish.
        Assert.Contains("Design:Attempts:Classic 12:2", GameAnalytics.Events);
        Assert.True(end.flash.enabled);
        // (30 + capped) s x rewardPerSec, doubled by the boost active at level start.
        Assert.True(Engine.RunUntil(() => account.Currency["CR"] == before + pay, 1));
        Assert.Equal(before + pay, Storage.st.pd.currency);
        // Half a second on, the record effect is showing and the record text holds the time
        // formatted as 00.0000.
        Engine.Run(0.5f);
        Assert.True(end.record_ps.activeSelf);
        Assert.Equal(string.Format("{0,2:00.0000}", score.time), end.record_text.text);
    }

    [Fact]
    public void FinishingATrackWithoutRecordOfflineBanksCreditsAndRetries()
    {
        Play("E5", false);
        // Offline the rewards never arrive; the scene holds the serialized (empty) list.
        PlayFabController.playfab_control.p_rewards_list = new List<PlayerReward>();
        Level level = Controller.c.current_level;
        // A best of 10 beats this run's 20, so no record; with 2 per second the offline bank gets
        // 20 × 2 = 40, no boost doubling.
        level.best_time = 10;
        Storage.st.pd.vc_rewardPerSec = 2;
        // A sprite with an Element component, which the finish fades to alpha 0 within 0.3.
        GameObject element = new GameObject("Cap");
        SpriteRenderer sprite = element.AddComponent<SpriteRenderer>();
        element.AddComponent<Element>();

        score.time = 20;
        Hold(0);
        Assert.True(Engine.RunUntil(() => player.current_state == Player.State.FINISHED, 1));
        Assert.Equal(10f, level.best_time);
        Assert.Equal(1, level.attempts);
        Assert.False(Controller.c.triggerReview);
        Assert.Equal(40, Storage.st.pd.currencyOffline);
        Engine.Run(0.3f);
        Assert.Equal(0f, sprite.color.a, 3);
        Assert.Equal(string.Format("{0,2:00.0000}", score.time), end.complete_text.text);
        Assert.False(end.flash.enabled || end.record_ps.activeSelf);

        // Retry rebuilds E5 after one frame, making builds 2.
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
        // Inactive, so Unity runs none of its lifecycle callbacks; kept across loads, so its
        // buttons can be pressed from any level.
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

        // While initialPlay is set, BA1 leads to BA2 and BA2 to Explore; logged out, BA2 leads to
        // itself. Once it is cleared, E12 leads to M1 and the last classic level back to
        // LevelSelect.
        Assert.Equal("BA2", Next("BA1"));
        Assert.Equal("Explore", Next("BA2"));
        Assert.Equal("BA2", Controller.c.previous_scene);
        PlayFabController.playfab_control.logged_in = false;
        Assert.Equal("BA2", Next("BA2"));
        Storage.st.pd.initialPlay = false;
        Assert.Equal("M1", Next("E12"));
        Assert.Equal("LevelSelect", Next(Storage.st.ClassicLevels[^1].scene_name));

        // Levels past a pack border open only when that pack is owned, otherwise ArcadeMode: P13
        // needs lp002, MG1 needs lp021 and MG13 needs lp022; P24 and MG24 end their packs.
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

        // Each row is pressed from E7; previous_scene is expected to be E7 unless the row names
        // another value.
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
