/*
 * Plays the endless mode through a scene built in code. Build is registered as scene EN1 and lays
 * out the course, break sector, pickups, power-ups, ship, HUD and end panel, keeping the templates
 * under an inactive holder. Load switches to that scene and runs one short stretch of frames. Each
 * test then moves the ship directly, runs frames, and checks the controller's block layout,
 * pickups, distance scoring, death and revive flow, power-up lists, leaderboard markers and end
 * panel. Die and Held are the shared steps for ending a flight and for handing the ship an unused
 * power-up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;
using D = Sector.Diff_lvl;

public class EndlessTests : GameTest
{
    /// <summary>
    /// Inactive parent for every object made by Pre, so those templates' components do not run as
    /// part of the scene.
    /// </summary>
    GameObject hold;
    ScoreController score;
    Player player;
    EndlessController endless;
    EndPanel endPanel;
    /// <summary>
    /// Kept so a test can check that GetPowerUp returns these exact objects by type.
    /// </summary>
    PowerUp common, rare;

    /// <summary>
    /// Every position here lies on the line x = 4, so only the height varies; V(5) is where the
    /// ship starts, at the cannon.
    /// </summary>
    static Vector3 V(float y) => new Vector3(4, y, 0);

    /// <summary>
    /// Counts how often a clip went through the sound-effects source, so a test can tell one play
    /// from a repeat.
    /// </summary>
    static int Played(AudioClip c) => SoundFXController.s.source.StandInPlayed.Count(x => x == c);

    /// <summary>
    /// Each test starts after the first scene has loaded and the online login has finished; a
    /// failed Boot fails the test here.
    /// </summary>
    public EndlessTests() => Assert.True(Boot());

    // a prefab: under the inactive holder
    T Pre<T>() where T : Component => Fill(New<T>(null, hold.transform));

    /// <summary>
    /// A trigger collider, so the ship's overlap raises trigger events instead of a collision.
    /// </summary>
    static C Trig<C>(Component o) where C : Collider2D { var c = o.gameObject.AddComponent<C>(); c.isTrigger = true; return c; }

    /// <summary>
    /// A sector template of difficulty d whose end point sits len above its origin, with four
    /// pickup points one unit below the end at x = -3, -1, 1 and 3; for len 10 the points sit at
    /// height 9.
    /// </summary>
    Sector Sec<T>(D d, float len) where T : Sector
    {
        T s = Pre<T>();
        s.difficulty = d;
        s.endPos.localPosition = new Vector3(0, len, 0);
        for (int i = 0; i < 4; i++)
        {
            s.pickup_points.Add(new GameObject("pt") { transform = { parent = s.transform, localPosition = new Vector3(2 * i - 3, len - 1, 0) } }.transform);
        }
        return s;
    }

    T Note<T>() where T : Component
    {
        // Reads plus_text and ps by reflection so one helper serves both notification types; a T
        // without those public fields makes GetField return null and the next line throw.
        T n = Fill(New<T>());
        ((RectTransform)typeof(T).GetField("plus_text").GetValue(n)).gameObject.AddComponent<TextMeshProUGUI>();
        ((GameObject)typeof(T).GetField("ps").GetValue(n)).AddComponent<UnscaledTimeParticles>();
        return n;
    }

    // The endless scene: course, ship, HUD, end panel.
    void Build()
    {
        // The holder is made inactive before any template is put under it.
        hold = new GameObject("Prefabs");
        hold.SetActive(false);
        player = Ship(V(5));
        MakeCannon(V(5));
        new GameObject("Camera").AddComponent<CustomCamera>();
        Fill(New<CircuitTimer>());
        Fill(New<StoreController>());
        endPanel = Fill(New<EndPanel>());
        var hud = new GameObject("HUD");
        hud.AddComponent<Canvas>();
        score = Fill(hud.AddComponent<ScoreController>());
        score.slowmo_meter = Fill(New<CapacityUI>());
        // Break sector five units long; its 8-by-5 trigger, shifted up 2.5, covers the span from
        // its origin to its end.
        var brk = Sec<BreakSector>(D.EASY, 5);
        var box = Trig<BoxCollider2D>(brk);
        box.size = new Vector2(8, 5);
        box.offset = new Vector2(0, 2.5f);
        var gems = Pre<GemsPU>();
        gems.trigger = Trig<CircleCollider2D>(gems);
        gems.gems_amount = 3;
        var creds = Pre<CreditsPU>();
        creds.trigger = Trig<CircleCollider2D>(creds);
        creds.min_credits = 5;
        creds.max_credits = 30;
        var marker = Pre<EndlessPlayerMarker>();
        Trig<BoxCollider2D>(marker).size = new Vector2(8, 1);
        common = Pre<PowerUp>();
        common.cc2d = Trig<CircleCollider2D>(common);
        rare = Pre<RevivePU>();
        rare.powerup_type = PowerUp.POWERUP_TYPE.RARE;
        endless = new GameObject("Course").AddComponent<EndlessController>();
        // Two easy and two hard sectors of lengths 10, 20, 15 and 25; the block test sums these
        // lengths to find where each block ends.
        endless.sectors = new List<Sector> { Sec<Sector>(D.EASY, 10), Sec<Sector>(D.EASY, 20), Sec<Sector>(D.HARD, 15), Sec<Sector>(D.HARD, 25) };
        endless.spawnablePowerups = new List<PowerUp> { common, rare };
        endless.breakSector = brk;
        endless.gem_pickup = gems;
        endless.credit_pickup = creds;
        endless.GemPickupDisplay = Note<GemNotification>();
        endless.CreditsPickupDisplay = Note<CreditNotification>();
        endless.rev_panel = Fill(New<RevivePanel>());
        endless.rev_panel.enabled = false;
        endless.best_daily_prefab = marker.gameObject;
        endless.blockSize = 3;
        endless.GEM_SPAWN_TIME = 1;
        endless.CREDIT_SPAWN_TIME = 6;
        // The first block is laid from height 0.
        endless.spawnLocation = V(0);
        Fill(endless);
    }

    void Load()
    {
        // LoadLevel builds this scene from Build instead of reading one.
        Engine.RegisterScene("EN1", Build);
        Controller.c.LoadLevel("EN1");
        Controller.c.ad_wait_time = 0;
        // One short run lets the controller start and lay the first block.
        Engine.Run(0.05f);
    }

    /// <summary>
    /// An unused power-up put straight into the ship's held list, without passing through a pickup.
    /// </summary>
    T Held<T>() where T : PowerUp
    {
        T p = Fill(New<T>());
        p.gameObject.SetActive(false);
        endless.playerInactivePowerups.Add(p);
        return p;
    }

    // The ship comes to rest at height y on a deadly floor.
    void Die(float y)
    {
        // The ship is stopped and moved before the floor appears. With its 0.3 radius the ship's
        // bottom is at y - 0.3. The 1-high wall centred 0.7 below has its top at y - 0.2, so the
        // two overlap by 0.1.
        player.StopPlayer();
        player.transform.position = V(y);
        Engine.Frame();
        MakeWall(V(y - 0.7f), Wall.WallType.DEADLY, 9);
        Engine.Run(0.05f);
    }

    [Fact]
    public void CourseBuildsBlocksEndToEndAndFlagsPickups()
    {
        Controller.c.endless_gem_time = 5;
        Controller.c.endless_credits_time = 5.5f;
        // A fixed seed makes the random choice of sectors and flags the same on every run.
        Random.InitState(7);
        Load();
        Engine.Run(1);
        // Before measuring starts, gemTime holds the configured 5.
        Assert.Equal(5, endless.gemTime);
        Hold(0); // the first shot starts the measuring
        Engine.Run(1);
        Assert.Equal(6.5f, endless.creditsTime, 1);
        // Where the next block must begin. Each block's sectors are stacked end to end and
        // followed by the five-unit break sector, so spawnLocation is their summed lengths plus 5.
        float y = 0;
        for (int b = 0; b < 4; b++)
        {
            if (b > 0)
            {
                // into the break sector
                Sector old = endless.currentBlock[0];
                // One unit below the next spawn point lies inside the break sector; entering it
                // removes the previous block and puts the ship in break mode.
                player.transform.position = V(endless.spawnLocation.y - 1);
                Engine.Frame();
                Assert.True(old == null);
                Assert.True(player.breakMode);
            }
            List<Sector> blk = endless.currentBlock;
            foreach (Sector s in blk)
            {
                Assert.Equal(y, s.transform.position.y, 3);
                y += s.endPos.localPosition.y;
            }
            y += 5;
            Assert.Equal(y, endless.spawnLocation.y, 3);
            // Blocks 0 and 1 are all easy and block 3 all hard; block 2 is the mixed one, checked
            // as MIX_EH below.
            if (b != 2) Assert.All(blk, s => Assert.Equal(b < 2 ? D.EASY : D.HARD, s.difficulty));
            // Every block flags at least one sector for a common power-up, even blocks flag none
            // for a rare one, and gems and credits appear only from the second block on.
            Assert.Contains(blk, s => s.spawnCommon);
            if (b % 2 == 0) Assert.DoesNotContain(blk, s => s.spawnRare);
            Assert.Equal(b > 0, blk.Any(s => s.spawnGems));
            Assert.Equal(b > 0, blk.Any(s => s.spawnCredits));
            if (b == 2) Assert.Equal(EndlessController.BLOCK_DIFFICULTY.MIX_EH, endless.block_difficulty);
        }
        // Out of the break the controls resume as if held; with no finger down the slow motion ends.
        Assert.True(Engine.RunUntil(() => !player.breakMode, 3));
        Assert.Equal(Controls.c.slowmo_scale, Time.timeScale);
        Engine.Frame();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PickupsAddGemsAndCreditsToTheRun()
    {
        Controller.c.endless_gem_time = 5;
        Controller.c.endless_credits_time = 9;
        Load();
        // The first block's credit pickup is kept so the test can see SetupBlock take it off the
        // list.
        var c0 = endless.levelActivePowerups.OfType<CreditsPU>().Single();
        endless.SetupBlock();
        Engine.Run(0.05f);
        Assert.DoesNotContain(c0, endless.levelActivePowerups);
        var g = endless.levelActivePowerups.OfType<GemsPU>().Single();
        var c = endless.levelActivePowerups.OfType<CreditsPU>().Single();

        player.transform.position = g.transform.position;
        Engine.Frame();
        Assert.Equal(3, score.gems_collected);
        Assert.True(endless.GemPickupDisplay.is_showing);
        // After a gem pickup, gemTime equals minus the configured interval, -5 here.
        Assert.Equal(0, endless.gemTime + Controller.c.endless_gem_time);
        Assert.True(g.collectPS.activeSelf);
        Assert.Equal(1, Played(g.enableFX2));
        Assert.DoesNotContain(g, endless.levelActivePowerups);

        var gemRect = endless.GemPickupDisplay.GetComponent<RectTransform>();
        // The credit notice's arrival is expected to push the gem notice to 40 below its rect's y.
        float down = gemRect.rect.y - 40;
        player.transform.position = c.transform.position;
        Engine.Run(0.6f);
        // Between min_credits 5 and max_credits 30 set in Build.
        Assert.InRange(score.creditsEarned, 5, 30);
        Assert.Equal("+" + score.creditsEarned, endless.CreditsPickupDisplay.plus_text.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(0, endless.creditsTime + Controller.c.endless_credits_time);
        Assert.Equal(down, gemRect.anchoredPosition.y, 2);
        Assert.True(c.collectPS.activeSelf);
        Assert.Equal(1, Played(c.enableFX2));
        Assert.DoesNotContain(c, endless.levelActivePowerups);
    }

    [Fact]
    public void DistanceAndCheckpoint()
    {
        Load();
        MakeWall(V(6.5f), Wall.WallType.NORMAL, 9); // the first shot stops under it
        Hold(0);
        Engine.Run(0.1f);
        // 70 minus the starting height 5 gives the 65 metres shown.
        player.transform.position = V(70);
        Engine.Run(0.05f);
        Assert.Equal("65m", score.meters_text.text);
        Assert.True(score.metersAlert);
        Assert.Equal(77, score.meters_goal);
        // Passing the goal at 77 raises it to 85 and plays the record alert once.
        player.transform.position = V(78);
        Engine.Run(0.05f);
        Assert.Equal(85, score.meters_goal);
        Assert.Equal(1, Played(score.meters_record_alert));
        Vector3 cam = CustomCamera.cc.transform.position;
        // Left without moving, the ship first gets the wrong-way effects with camera movement and
        // its skin fades to 0.6 alpha, then to 0.4, and it dies within two more seconds.
        Engine.Run(2.5f);
        Assert.True(score.wrong_way_effects);
        Assert.NotEqual(cam, CustomCamera.cc.transform.position);
        Assert.Equal(0.6f, player.skin_r.color.a, 2);
        Engine.Run(2);
        Assert.Equal(0.4f, player.skin_r.color.a, 2);
        Assert.False(player.dead);
        Assert.True(Engine.RunUntil(() => player.dead, 2));
        Assert.Equal(ScoreController.SCORE_TYPE.NONE, score.score_type);
    }

    [Fact]
    public void DeathInEndlessRevivesOffersThePanelOrEndsTheRun()
    {
        Load();
        score.StartEndless();
        // The held revive is used on death: it moves from the held list to the active list and the
        // ship goes into break mode instead of dying.
        var rev = Held<RevivePU>();
        Die(100);
        Assert.Empty(endless.playerInactivePowerups);
        Assert.Contains(rev, endless.playerActivePowerups);
        Assert.True(player.breakMode && !player.dead && rev.gameObject.activeSelf);
        // The revive's lift ends within 1.2 s.
        Engine.Run(1.2f);
        Assert.False(player.breakMode);

        var server = PlayFabServer.Session;
        // Gems and credits read before the run's end so the payout can be compared.
        int ge = server.Currency["GE"], cr = server.Currency["CR"];
        score.gems_collected = 4;
        // Without a held revive, dying offers the panel; the ship is hidden with its body out of
        // simulation but is not yet dead.
        Die(85);
        Assert.True(endless.rev_panel.enabled);
        Assert.False(player.skin_r.enabled || player.rb2d.simulated || player.dead);
        // The offer lapses within six seconds and the ship dies.
        Assert.True(Engine.RunUntil(() => player.dead, 6));
        Engine.Run(0.6f);
        Assert.Equal(ScoreController.SCORE_TYPE.NONE, score.score_type);
        // Dying at height 85 after starting at 5 records 80 on both boards.
        Assert.Equal(80, server.GetStatistic("EndlessBoard"));
        Assert.Equal(80, server.GetStatistic("EndlessBoardAllTime"));
        Assert.Equal(ge + 4, server.Currency["GE"]);
        Assert.Equal(cr + Mathf.RoundToInt(score.time * Storage.st.pd.vc_rewardPerSec), server.Currency["CR"]);
        Assert.Equal(80, Controller.c.current_level.best_time);
        Assert.Equal("80m", endPanel.record_text.text);
        // The end of the run shows exactly one ad.
        Assert.Single(Advertisement.StandInShown);
        Assert.True(endless != null);

        // revived already: the run ends, the record stays
        endless.Resart();
        Engine.Run(0.05f);
        score.StartEndless();
        // A run that has already revived gets no panel and ends at once.
        score.hasRevived = true;
        Die(85);
        Assert.False(endless.rev_panel.enabled);
        Assert.True(player.dead);
        Engine.Run(0.6f);
        // Resart is called as it stands; 80m is expected here, and best_time stays at the earlier
        // 80.
        Assert.Equal("80m", endPanel.complete_text.text);
        Assert.Equal(80, Controller.c.current_level.best_time);
        Assert.Single(Advertisement.StandInShown);
    }

    [Fact]
    public void TheShipTakesAPowerUpFromTheCourseAndHoldsIt()
    {
        Load();
        PowerUp pu = endless.levelActivePowerups.Find(p => p.GetType() == typeof(PowerUp));
        player.gameObject.layer = 15; // not the ship's layer: nothing is taken
        player.transform.position = pu.transform.position;
        Engine.Run(0.05f);
        Assert.Contains(pu, endless.levelActivePowerups);
        // Back on layer 0, the ship is moved away and then onto the power-up again, so a fresh
        // overlap begins.
        player.gameObject.layer = 0;
        player.transform.position = V(5);
        Engine.Run(0.05f);
        player.transform.position = pu.transform.position;
        Engine.Run(0.3f);
        Assert.Equal(new[] { pu }, endless.playerInactivePowerups);
        Assert.DoesNotContain(pu, endless.levelActivePowerups);
        // Collected: the collect effect shows, the glow is fully transparent and the pickup sound
        // played once.
        Assert.Equal((true, 0f, 1), (pu.collectPS.activeSelf, pu.glow.color.a, Played(pu.enableFX)));

        endless.SetupBlock(); // the old block goes, the held power-up stays
        Engine.Frame();
        List<PowerUp> left = endless.levelActivePowerups.ToList();
        // The held power-up survives the first SetupBlock, and the new block has power-ups of its
        // own.
        Assert.True(pu != null && left.Count > 0);
        endless.SetupBlock(); // with the power-ups left on it
        Engine.Frame();
        Assert.All(left, p => Assert.DoesNotContain(p, endless.levelActivePowerups));
    }

    [Fact]
    public void AcceptingTheReviveOfferWatchesAnAdAndLiftsTheShip()
    {
        Load();
        score.StartEndless();
        // With no ad ready, accepting the offer ends the run at once.
        Advertisement.StandInReady = false;
        Die(85);
        endless.rev_panel.Revive(); // no ad ready: the run ends
        Assert.True(player.dead && !endless.rev_panel.enabled);

        endless.Resart();
        Engine.Run(0.05f);
        score.StartEndless();
        Advertisement.StandInReady = true;
        Die(85);
        // With an ad ready, accepting sets hasRevived and lifts the ship in break mode, visible
        // and simulated again; the lift is over within 1.2 s.
        endless.rev_panel.Revive();
        Engine.Run(0.1f);
        Assert.True(score.hasRevived && player.breakMode && player.skin_r.enabled && player.rb2d.simulated && !endless.rev_panel.enabled);
        Engine.Run(1.2f);
        Assert.False(player.breakMode || player.dead);
        Assert.Equal(new[] { "rewardedVideo" }, Advertisement.StandInShown);
    }

    [Fact]
    public void StartFromPanelClearPowerUpsResartGetPowerUp()
    {
        Load();
        Assert.Same(rare, endless.GetPowerUp(PowerUp.POWERUP_TYPE.RARE));
        Assert.Same(common, endless.GetPowerUp(PowerUp.POWERUP_TYPE.COMMON));
        var spawned = endless.levelActivePowerups.ToList();
        Assert.NotEmpty(spawned);
        // The cleared power-ups are destroyed, so they compare equal to null after a frame.
        endless.ClearLevelPowerUps();
        Engine.Frame();
        Assert.Empty(endless.levelActivePowerups);
        Assert.All(spawned, p => Assert.True(p == null));

        var boost = Held<BoostPU>();
        var rev = Held<RevivePU>();
        // Only the held boost is used at the start: boost mode, controls disabled and an upward
        // speed of 30, while the revive stays held.
        endless.StartFromPanel();
        Assert.Equal(ScoreController.SCORE_TYPE.MEASURING, score.score_type);
        Assert.True(player.boostMode && Controls.c.disabled && boost.gameObject.activeSelf);
        Assert.Equal(30, player.rb2d.velocity.y);
        Assert.Equal(new PowerUp[] { rev }, endless.playerInactivePowerups);
        Assert.Equal(new PowerUp[] { boost }, endless.playerActivePowerups);

        // stops the revive's lift, keeps the list
        player.DisableSectorBreakMode(); // a break sector ends the boost
        // Dying with the revive held starts its lift; clearing the active power-ups is expected to
        // leave break mode on 1.5 s later and both entries in the list.
        Die(100);
        endless.ClearActivePowerUps();
        Engine.Run(1.5f);
        Assert.True(player.breakMode);
        Assert.Equal(new PowerUp[] { boost, rev }, endless.playerActivePowerups);

        var old = endless;
        old.Resart();
        Engine.Run(0.05f);
        // Resart destroys the old controller and a new one takes its place as
        // EndlessController.ec.
        Assert.True(old == null);
        Assert.Same(endless, EndlessController.ec);
    }

    [Fact]
    public void DailyMarkersShowTheTopTen()
    {
        string png = Path.Combine(saveFolder, "a.png");
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 7, 0, 0, 0, 9 });
        // The first player's avatar points at the file written above.
        PlayFabServer.FindPlayer("A7F3C2D100000011").AvatarUrl = new System.Uri(png).AbsoluteUri;
        PlayFabServer.FindPlayer("A7F3C2D100000013").SetStatistic("EndlessBoard", 638);
        foreach (var id in new[] { "1A", "1B", "1C" }) PlayFabServer.FindPlayer("A7F3C2D1000000" + id).SetStatistic("EndlessBoard", 40);
        var pf = PlayFabController.playfab_control;
        // The top ten is fetched before the scene loads, since the markers are built from it.
        pf.GetTopTenEndless(10);
        Assert.True(Engine.RunUntil(() => pf.endless_leaderboard != null, 5));
        Load();
        var ms = Object.FindObjectsOfType<EndlessPlayerMarker>().OrderByDescending(m => m.transform.position.y).ToList();
        // Eight markers, checked from the highest down.
        Assert.Equal(new float[] { 917, 645, 493, 438, 396, 349, 303, 256 }, ms.Select(m => m.transform.position.y));
        Assert.Equal("1. Mia", ms[0].name.text);
        Assert.Equal("2. Leo", ms[1].name.text);
        // The first marker's picture loads from the avatar file; a player without one gets the
        // default avatar.
        Assert.True(Engine.RunUntil(() => ms[0].profile_pic.texture != null, 5));
        Assert.Equal(7, ms[0].profile_pic.texture.width);
        Assert.Same(Controller.c.default_avatar, ms[1].custom_pic.vectorGraphics);

        // The ship passes through the second marker twice; its effect shows and its sound plays
        // only once.
        for (int i = 0; i < 2; i++)
        {
            player.transform.position = ms[1].transform.position;
            Engine.Frame();
            player.transform.position = V(5);
            Engine.Frame();
        }
        Assert.True(ms[1].ps.activeSelf);
        Assert.Equal(1, Played(ms[1].soundFX));

        // With the tenth leaderboard entry removed, the restarted course holds no markers.
        pf.endless_leaderboard.RemoveAt(9);
        endless.Resart();
        Engine.Run(0.05f);
        Assert.Empty(Object.FindObjectsOfType<EndlessPlayerMarker>());
    }

    [Fact]
    public void EndlessPanelShowsAroundRowsMetersBestCreditsAndShop()
    {
        // The player's own score of 300, so the rows shown around them run from rank 7 to 10 with
        // the player at 8.
        PlayFabServer.Session.SetStatistic("EndlessBoard", 300);
        Load();
        var ep = Fill(New<EndlessPanel>());
        ep.record_prefab = Pre<PlayerRecord>().gameObject;
        endPanel.endless_panel = ep;
        CreditsPanel.cp = Fill(New<CreditsPanel>());
        Assert.True(Engine.RunUntil(() => ep.has_around, 5));
        Assert.Equal(new[] { "7.", "8.", "9.", "10." }, ep.records.Select(r => r.rank.text));
        Assert.Equal("300m", ep.records[1].score.text);

        // Meters and best are set directly so the final panel shows them as given.
        score.meters = 120;
        Controller.c.current_level.best_time = 150;
        endPanel.ShowFinalPanel();
        Engine.Run(0.6f);
        Assert.Equal("120m", ep.score.text);
        Assert.Equal("150m", ep.best_score.text);
        Assert.Equal(Storage.st.pd.GetTotalCurrency().ToString(), ep.credits_text_button.text);

        ep.LoadShop();
        Engine.Frame();
        // Loading the shop records Endless as the scene to return to.
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
        Assert.Equal("Endless", Controller.c.previous_scene);
    }
}
