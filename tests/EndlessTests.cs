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
    GameObject hold;
    ScoreController S;
    Player P;
    EndlessController E;
    EndPanel EP;
    PowerUp common, rare;

    static Vector3 V(float y) => new Vector3(4, y, 0);

    static int Played(AudioClip c) => SoundFXController.s.source.StandInPlayed.Count(x => x == c);

    public EndlessTests() => Assert.True(Boot());

    // Sets each unset public field as the scene would: blank art, empty lists, child objects (effects hidden).
    static T Fill<T>(T c) where T : Component
    {
        foreach (var f in c.GetType().GetFields())
        {
            var t = f.FieldType;
            if (f.IsStatic || f.GetValue(c) != null) continue;
            object v = t == typeof(AudioClip) ? AudioClip.Create(f.Name, 44100, 1, 44100, false)
                : t == typeof(SVGAsset) ? new SVGAsset() : t.IsGenericType ? System.Activator.CreateInstance(t) : null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && t.Assembly != typeof(Player).Assembly)
            {
                var g = new GameObject(f.Name);
                g.transform.SetParent(c.transform);
                if (t == typeof(GameObject)) { g.AddComponent<ParticleSystem>(); g.SetActive(false); v = g; }
                else v = t == typeof(Transform) ? g.transform : g.AddComponent(t);
            }
            if (v != null) f.SetValue(c, v);
        }
        return c;
    }

    // a prefab: under the inactive holder
    T Pre<T>() where T : Component => Fill(new GameObject(typeof(T).Name) { transform = { parent = hold.transform } }.AddComponent<T>());

    static T New<T>() where T : Component => Fill(new GameObject(typeof(T).Name).AddComponent<T>());

    static C Trig<C>(Component o) where C : Collider2D { var c = o.gameObject.AddComponent<C>(); c.isTrigger = true; return c; }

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
        var g = new GameObject(typeof(T).Name);
        g.AddComponent<RectTransform>();
        T n = Fill(g.AddComponent<T>());
        ((RectTransform)typeof(T).GetField("plus_text").GetValue(n)).gameObject.AddComponent<TextMeshProUGUI>();
        ((GameObject)typeof(T).GetField("ps").GetValue(n)).AddComponent<UnscaledTimeParticles>();
        return n;
    }

    // The endless scene: course, ship, HUD, end panel.
    void Build()
    {
        hold = new GameObject("Prefabs");
        hold.SetActive(false);
        var pg = new GameObject("Player");
        P = pg.AddComponent<Player>();
        P.rb2d = pg.AddComponent<Rigidbody2D>();
        P.rb2d.gravityScale = 0;
        P.cc2d = pg.AddComponent<CircleCollider2D>();
        Fill(pg.AddComponent<Controls>());
        P.visuals = pg;
        Fill(P);
        pg.transform.position = V(5);
        new GameObject("Camera").AddComponent<CustomCamera>();
        New<CircuitTimer>();
        New<StoreController>();
        EP = New<EndPanel>();
        var hud = new GameObject("HUD");
        hud.AddComponent<Canvas>();
        S = Fill(hud.AddComponent<ScoreController>());
        S.slowmo_meter = New<CapacityUI>();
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
        rare = Pre<RevivePU>();
        rare.powerup_type = PowerUp.POWERUP_TYPE.RARE;
        E = new GameObject("Course").AddComponent<EndlessController>();
        E.sectors = new List<Sector> { Sec<Sector>(D.EASY, 10), Sec<Sector>(D.EASY, 20), Sec<Sector>(D.HARD, 15), Sec<Sector>(D.HARD, 25) };
        E.spawnablePowerups = new List<PowerUp> { common, rare };
        E.breakSector = brk;
        E.gem_pickup = gems;
        E.credit_pickup = creds;
        E.GemPickupDisplay = Note<GemNotification>();
        E.CreditsPickupDisplay = Note<CreditNotification>();
        E.rev_panel = New<RevivePanel>();
        E.rev_panel.enabled = false;
        E.best_daily_prefab = marker.gameObject;
        E.blockSize = 3;
        E.GEM_SPAWN_TIME = 1;
        E.CREDIT_SPAWN_TIME = 6;
        E.spawnLocation = V(0);
        Fill(E);
    }

    void Load()
    {
        Engine.RegisterScene("EN1", Build);
        Controller.c.LoadLevel("EN1");
        Controller.c.ad_wait_time = 0;
        Engine.Run(0.05f);
    }

    T Held<T>() where T : PowerUp
    {
        T p = New<T>();
        p.gameObject.SetActive(false);
        E.playerInactivePowerups.Add(p);
        return p;
    }

    // The ship reaches height y, then slides on a deadly wall.
    void Die(float y)
    {
        P.transform.position = V(y);
        Engine.Frame();
        var w = new GameObject("Wall") { layer = 8 };
        w.transform.position = V(y - 0.7f);
        w.AddComponent<BoxCollider2D>().size = new Vector2(9, 1);
        w.AddComponent<Wall>().wall_type = Wall.WallType.DEADLY;
        P.ray_layer_mask = 1 << 8;
        P.transform.position = V(y);
        P.current_state = Player.State.SLIDING_ABOVE_HORIZONTAL;
        Engine.Frame();
    }

    [Fact]
    public void CourseBuildsBlocksEndToEndAndFlagsPickups()
    {
        Controller.c.endless_gem_time = 5;
        Controller.c.endless_credits_time = 5.5f;
        Random.InitState(7);
        Load();
        Engine.Run(1);
        Assert.Equal(5, E.gemTime);
        S.StartEndless();
        Engine.Run(1);
        Assert.Equal(6.5f, E.creditsTime, 1);
        float y = 0;
        for (int b = 0; b < 4; b++)
        {
            if (b > 0)
            {
                // into the break sector
                Sector old = E.currentBlock[0];
                P.transform.position = V(E.spawnLocation.y - 1);
                Engine.Frame();
                Assert.True(old == null);
                Assert.True(P.breakMode);
            }
            List<Sector> blk = E.currentBlock;
            foreach (Sector s in blk)
            {
                Assert.Equal(y, s.transform.position.y, 3);
                y += s.endPos.localPosition.y;
            }
            y += 5;
            Assert.Equal(y, E.spawnLocation.y, 3);
            if (b != 2) Assert.All(blk, s => Assert.Equal(b < 2 ? D.EASY : D.HARD, s.difficulty));
            Assert.Contains(blk, s => s.spawnCommon);
            if (b % 2 == 0) Assert.DoesNotContain(blk, s => s.spawnRare);
            Assert.Equal(b > 0, blk.Any(s => s.spawnGems));
            Assert.Equal(b > 0, blk.Any(s => s.spawnCredits));
            if (b == 2) Assert.Equal(EndlessController.BLOCK_DIFFICULTY.MIX_EH, E.block_difficulty);
        }
    }

    [Fact]
    public void PickupsAddGemsAndCreditsToTheRun()
    {
        Controller.c.endless_gem_time = 5;
        Controller.c.endless_credits_time = 9;
        Load();
        var c0 = E.levelActivePowerups.OfType<CreditsPU>().Single();
        E.SetupBlock();
        Engine.Run(0.05f);
        Assert.DoesNotContain(c0, E.levelActivePowerups);
        var g = E.levelActivePowerups.OfType<GemsPU>().Single();
        var c = E.levelActivePowerups.OfType<CreditsPU>().Single();

        P.transform.position = g.transform.position;
        Engine.Frame();
        Assert.Equal(3, S.gems_collected);
        Assert.True(E.GemPickupDisplay.is_showing);
        Assert.Equal(0, E.gemTime + Controller.c.endless_gem_time);
        Assert.True(g.collectPS.activeSelf);
        Assert.Equal(1, Played(g.enableFX2));
        Assert.DoesNotContain(g, E.levelActivePowerups);

        var gemRect = E.GemPickupDisplay.GetComponent<RectTransform>();
        float down = gemRect.rect.y - 40;
        P.transform.position = c.transform.position;
        Engine.Run(0.6f);
        Assert.InRange(S.creditsEarned, 5, 30);
        Assert.Equal("+" + S.creditsEarned, E.CreditsPickupDisplay.plus_text.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(0, E.creditsTime + Controller.c.endless_credits_time);
        Assert.Equal(down, gemRect.anchoredPosition.y, 2);
        Assert.True(c.collectPS.activeSelf);
        Assert.Equal(1, Played(c.enableFX2));
        Assert.DoesNotContain(c, E.levelActivePowerups);
    }

    [Fact]
    public void DistanceAndCheckpoint()
    {
        Load();
        S.StartEndless();
        P.transform.position = V(70);
        Engine.Run(0.05f);
        Assert.Equal("65m", S.meters_text.text);
        Assert.True(S.metersAlert);
        Assert.Equal(77, S.meters_goal);
        P.transform.position = V(78);
        Engine.Run(0.05f);
        Assert.Equal(85, S.meters_goal);
        Assert.Equal(1, Played(S.meters_record_alert));
        Vector3 cam = CustomCamera.cc.transform.position;
        Engine.Run(2.5f);
        Assert.True(S.wrong_way_effects);
        Assert.NotEqual(cam, CustomCamera.cc.transform.position);
        Assert.Equal(0.6f, P.skin_r.color.a, 2);
        Engine.Run(2);
        Assert.Equal(0.4f, P.skin_r.color.a, 2);
        Assert.False(P.dead);
        Assert.True(Engine.RunUntil(() => P.dead, 2));
        Assert.Equal(ScoreController.SCORE_TYPE.NONE, S.score_type);
    }

    [Fact]
    public void DeathInEndlessRevivesOffersThePanelOrEndsTheRun()
    {
        Load();
        S.StartEndless();
        var rev = Held<RevivePU>();
        Die(100);
        Assert.Empty(E.playerInactivePowerups);
        Assert.Contains(rev, E.playerActivePowerups);
        Assert.True(P.breakMode && !P.dead && rev.gameObject.activeSelf);
        Engine.Run(1.2f);
        Assert.False(P.breakMode);

        var server = PlayFabServer.Session;
        int ge = server.Currency["GE"], cr = server.Currency["CR"];
        S.gems_collected = 4;
        Die(85);
        Assert.True(E.rev_panel.enabled);
        Assert.False(P.skin_r.enabled || P.rb2d.simulated || P.dead);
        Assert.True(Engine.RunUntil(() => P.dead, 6));
        Engine.Run(0.6f);
        Assert.Equal(ScoreController.SCORE_TYPE.NONE, S.score_type);
        Assert.Equal(80, server.GetStatistic("EndlessBoard"));
        Assert.Equal(80, server.GetStatistic("EndlessBoardAllTime"));
        Assert.Equal(ge + 4, server.Currency["GE"]);
        Assert.Equal(cr + Mathf.RoundToInt(S.time * Storage.st.pd.vc_rewardPerSec), server.Currency["CR"]);
        Assert.Equal(80, Controller.c.current_level.best_time);
        Assert.Equal("80m", EP.record_text.text);
        Assert.Single(Advertisement.StandInShown);
        Assert.True(E != null);

        // revived already: the run ends, the record stays
        E.Resart();
        Engine.Run(0.05f);
        S.StartEndless();
        S.hasRevived = true;
        Die(85);
        Assert.False(E.rev_panel.enabled);
        Assert.True(P.dead);
        Engine.Run(0.6f);
        Assert.Equal("80m", EP.complete_text.text);
        Assert.Equal(80, Controller.c.current_level.best_time);
        Assert.Single(Advertisement.StandInShown);
    }

    [Fact]
    public void StartFromPanelClearPowerUpsResartGetPowerUp()
    {
        Load();
        Assert.Same(rare, E.GetPowerUp(PowerUp.POWERUP_TYPE.RARE));
        Assert.Same(common, E.GetPowerUp(PowerUp.POWERUP_TYPE.COMMON));
        var spawned = E.levelActivePowerups.ToList();
        Assert.NotEmpty(spawned);
        E.ClearLevelPowerUps();
        Engine.Frame();
        Assert.Empty(E.levelActivePowerups);
        Assert.All(spawned, p => Assert.True(p == null));

        var boost = Held<BoostPU>();
        var rev = Held<RevivePU>();
        E.StartFromPanel();
        Assert.Equal(ScoreController.SCORE_TYPE.MEASURING, S.score_type);
        Assert.True(P.boostMode && Controls.c.disabled && boost.gameObject.activeSelf);
        Assert.Equal(30, P.rb2d.velocity.y);
        Assert.Equal(new PowerUp[] { rev }, E.playerInactivePowerups);
        Assert.Equal(new PowerUp[] { boost }, E.playerActivePowerups);

        // stops the revive's lift, keeps the list
        Die(100);
        E.ClearActivePowerUps();
        Engine.Run(1.5f);
        Assert.True(P.breakMode);
        Assert.Equal(new PowerUp[] { boost, rev }, E.playerActivePowerups);

        var old = E;
        old.Resart();
        Engine.Run(0.05f);
        Assert.True(old == null);
        Assert.Same(E, EndlessController.ec);
    }

    [Fact]
    public void DailyMarkersShowTheTopTen()
    {
        string png = Path.Combine(saveFolder, "a.png");
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 7, 0, 0, 0, 9 });
        PlayFabServer.FindPlayer("A7F3C2D100000011").AvatarUrl = new System.Uri(png).AbsoluteUri;
        PlayFabServer.FindPlayer("A7F3C2D100000013").SetStatistic("EndlessBoard", 638);
        foreach (var id in new[] { "1A", "1B", "1C" }) PlayFabServer.FindPlayer("A7F3C2D1000000" + id).SetStatistic("EndlessBoard", 40);
        var pf = PlayFabController.playfab_control;
        pf.GetTopTenEndless(10);
        Assert.True(Engine.RunUntil(() => pf.endless_leaderboard != null, 5));
        Load();
        var ms = Object.FindObjectsOfType<EndlessPlayerMarker>().OrderByDescending(m => m.transform.position.y).ToList();
        Assert.Equal(new float[] { 917, 645, 493, 438, 396, 349, 303, 256 }, ms.Select(m => m.transform.position.y));
        Assert.Equal("1. Mia", ms[0].name.text);
        Assert.Equal("2. Leo", ms[1].name.text);
        Assert.True(Engine.RunUntil(() => ms[0].profile_pic.texture != null, 5));
        Assert.Equal(7, ms[0].profile_pic.texture.width);
        Assert.Same(Controller.c.default_avatar, ms[1].custom_pic.vectorGraphics);

        for (int i = 0; i < 2; i++)
        {
            P.transform.position = ms[1].transform.position;
            Engine.Frame();
            P.transform.position = V(5);
            Engine.Frame();
        }
        Assert.True(ms[1].ps.activeSelf);
        Assert.Equal(1, Played(ms[1].soundFX));

        pf.endless_leaderboard.RemoveAt(9);
        E.Resart();
        Engine.Run(0.05f);
        Assert.Empty(Object.FindObjectsOfType<EndlessPlayerMarker>());
    }

    [Fact]
    public void EndlessPanelShowsAroundRowsMetersBestCreditsAndShop()
    {
        PlayFabServer.Session.SetStatistic("EndlessBoard", 300);
        Load();
        var ep = New<EndlessPanel>();
        ep.record_prefab = Pre<PlayerRecord>().gameObject;
        EP.endless_panel = ep;
        CreditsPanel.cp = New<CreditsPanel>();
        Assert.True(Engine.RunUntil(() => ep.has_around, 5));
        Assert.Equal(new[] { "7.", "8.", "9.", "10." }, ep.records.Select(r => r.rank.text));
        Assert.Equal("300m", ep.records[1].score.text);

        S.meters = 120;
        Controller.c.current_level.best_time = 150;
        EP.ShowFinalPanel();
        Engine.Run(0.6f);
        Assert.Equal("120m", ep.score.text);
        Assert.Equal("150m", ep.best_score.text);
        Assert.Equal(Storage.st.pd.GetTotalCurrency().ToString(), ep.credits_text_button.text);

        ep.LoadShop();
        Engine.Frame();
        Assert.Equal("Shop", SceneManager.GetActiveScene().name);
        Assert.Equal("Endless", Controller.c.previous_scene);
    }
}
