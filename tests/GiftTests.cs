/*
 * Tests the reward features against the server session: the daily rewarded ad and its per-day
 * count, the gift button's countdown, the Explore scene's gift with its ad bonus, player rewards
 * and mission checks. Each test boots, online or offline, then changes the session directly, such
 * as due times, streaks, collected rewards and reachability. It then runs frames so the client's
 * requests can finish. Balance reads credits and gems from the session so grants can be compared
 * before and after. ExploreDueIn and LoadExplore set up the explore gift and build the Explore
 * scene, which loads with nothing in it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using Lean.Localization;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Daily ad, gift button, explore, player rewards, missions.</summary>
public class GiftTests : GameTest
{
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Credits first, gems second, as every comparison below expects.
    /// </summary>
    private static (int, int) Balance => (PlayFabServer.Session.Currency["CR"], PlayFabServer.Session.Currency["GE"]);

    /// <summary>The due time of the player's explore gift on the server, read by the client.</summary>
    private static void ExploreDueIn(double seconds)
    {
        // The due time is set first, then the client asks for it; 0.2 s lets the reply arrive.
        PlayFabServer.Session.ExploreNextGrant = PlayFabServer.Now.AddSeconds(seconds);
        PlayFabController.playfab_control.CheckExplore();
        Engine.Run(0.2f);
    }

    /// <summary>
    /// Hands the tests the parts LoadExplore built.
    /// </summary>
    private class ExploreScene
    {
        public ExploreController ec;
        public ExploreRocket rocket;
        public GiftPanel gp;
        public ExploreCanvas canvas;
        public ExploreRewards rewards;
    }

    /// <summary>Loads the (empty) Explore scene from `from` and builds what it holds.</summary>
    private static ExploreScene LoadExplore(string from)
    {
        Controller.c.LoadScene("Explore", from);
        Engine.Frame();
        ExploreScene s = new ExploreScene();
        New<CustomCamera>();
        // The rocket rides on a ship with its own audio source; its stars and planet start
        // inactive.
        Player player = Ship(Vector2.zero);
        player.gameObject.AddComponent<AudioSource>();
        s.rocket = player.gameObject.AddComponent<ExploreRocket>();
        s.rocket.stars_ps = new GameObject("Stars");
        s.rocket.stars_ps.SetActive(false);
        s.rocket.planet = NewPlanet(false).gameObject;
        s.gp = Fill(New<GiftPanel>());
        // The gift panel's backing starts disabled, so tests can wait for the gift to switch it
        // on.
        s.gp.backing.enabled = false;
        s.ec = Fill(New<ExploreController>());
        s.ec.rocket = s.rocket;
        s.canvas = New<ExploreCanvas>();
        s.rewards = New<ExploreRewards>();
        // One frame lets the new components start before the test uses them.
        Engine.Frame();
        return s;
    }

    private static ExlporePlanet NewPlanet(bool active)
    {
        GameObject go = new GameObject("Planet");
        go.SetActive(active);
        go.AddComponent<SVGRenderer>();
        ExlporePlanet planet = go.AddComponent<ExlporePlanet>();
        // Three named pictures, so the one a planet picks can be told apart by name.
        planet.planet_svgs = new List<SVGAsset> { new SVGAsset { name = "p1" }, new SVGAsset { name = "p2" }, new SVGAsset { name = "p3" } };
        return planet;
    }

    [Fact]
    public void DailyAd()
    {
        Assert.True(Boot());
        DailyAd ad = Fill(New<DailyAd>());
        Engine.Run(0.5f);
        Assert.True(ad.et.enabled);
        // Nothing watched yet today out of three.
        Assert.Equal("0/3 Today", ad.amountWatched.text);

        (int cr, int ge) = Balance;
        ad.WatchDailyAd();
        // The button is disabled as soon as the ad starts.
        Assert.False(ad.et.enabled);
        Engine.Run(0.5f);
        Assert.Equal(1, PlayFabServer.Session.AdCount);
        Assert.Equal(new[] { "rewardedVideo" }, Advertisement.StandInShown);
        Assert.Equal("1/3 Today", ad.amountWatched.text);
        Assert.True(ad.et.enabled);
        // A finished ad grants 1000 credits and no gems, on the server and in the local save.
        Assert.Equal((cr + 1000, ge), Balance);
        Assert.Equal(cr + 1000, Storage.st.pd.currency);
        Assert.Contains("Design:DailyAd:BA1:finished", GameAnalytics.Events);
    }

    [Fact]
    public void DailyAdNotReadyFailedLastAndCached()
    {
        Assert.True(Boot());
        var acc = PlayFabServer.Session;
        // Two ads already watched today.
        acc.AdDay = PlayFabServer.Now.Date;
        acc.AdCount = 2;
        DailyAd ad = Fill(New<DailyAd>());
        Engine.Run(0.5f);
        Assert.Equal("2/3 Today", ad.amountWatched.text);

        // With no ad ready, nothing is shown, the count stays at 2 and the button stays enabled.
        Advertisement.StandInReady = false;
        ad.WatchDailyAd();
        Assert.True(ad.et.enabled);
        Engine.Run(0.5f);
        Assert.Equal(2, acc.AdCount);
        Assert.Empty(Advertisement.StandInShown);

        Advertisement.StandInReady = true;
        // A failed ad grants nothing and logs the failed event only.
        Advertisement.StandInResult = ShowResult.Failed;
        (int cr, int ge) = Balance;
        ad.WatchDailyAd();
        Engine.Run(0.5f);
        Assert.Equal((2, "2/3 Today", true), (acc.AdCount, ad.amountWatched.text, ad.et.enabled));
        Assert.Equal((cr, ge), Balance);
        Assert.Contains("Design:DailyAd:BA1:failed", GameAnalytics.Events);
        Assert.DoesNotContain("Design:DailyAd:BA1:finished", GameAnalytics.Events);

        Advertisement.StandInResult = ShowResult.Finished;
        ad.WatchDailyAd();
        Engine.Run(0.5f);
        // The third finished ad reaches the daily limit and disables the button.
        Assert.Equal((3, "3/3 Today", false), (acc.AdCount, ad.amountWatched.text, ad.et.enabled));

        // A second button takes the cached answer and does not ask the server.
        acc.AdCount = 0;
        DailyAd again = Fill(New<DailyAd>());
        Engine.Run(0.5f);
        Assert.Equal("3/3 Today", again.amountWatched.text);
        Assert.False(again.et.enabled);
    }

    [Fact]
    public void GiftButton()
    {
        Assert.True(Boot());
        ExploreDueIn(3.5);
        GiftButton gb = Fill(New<GiftButton>());
        Engine.Frame();
        // 3.5 s was set and about 0.2 s has passed, so one to three whole seconds remain.
        Assert.Matches(@"^<#FFFFFF>00:00:0[1-3]</color>$", gb.text.text);

        // The countdown runs in real seconds, also while the game is paused.
        Time.timeScale = 0;
        Assert.True(Engine.RunUntil(() => gb.text.text == "Collect", 5));
        Time.timeScale = 1;

        // An overdue gift shows Collect and turns the gift image.
        ExploreDueIn(-1);
        Engine.Run(0.3f);
        Assert.Equal("Collect", gb.text.text);
        Assert.NotEqual(0f, gb.gift_image.localEulerAngles.z);

        gb.LoadExplore();
        Engine.Frame();
        Assert.Equal("Explore", Scene);
        // BA1 is the scene the boot ended in.
        Assert.Equal("BA1", Controller.c.previous_scene);
    }

    [Fact]
    public void GiftButtonWithoutExploreData()
    {
        // Offline, the button has no explore data and keeps searching.
        Assert.True(Boot(false));
        GiftButton gb = Fill(New<GiftButton>());
        InfoBox ib = Fill(New<InfoBox>());
        Engine.Frame();
        Assert.Equal("Searching...", gb.text.text);

        gb.LoadExplore();
        // Opening Explore without data shows a connection error and stays in the current scene.
        Engine.Run(0.5f);
        Assert.Equal(("No Connection", "Error"), (ib.msg.text, ib.title.text));
        Assert.NotEqual("Explore", Scene);
    }

    [Fact]
    public void Explore()
    {
        Assert.True(Boot());
        // The third gift is due: 100 credits and 2 gems.
        PlayFabServer.Session.ExploreStreak = 2;
        PlayFabServer.Session.ExploreNextGrant = PlayFabServer.Now;
        ExploreScene s = LoadExplore("BA2");
        // Shown before the server's reply arrives.
        Assert.Equal("Searching...", s.ec.time_remaining_text.text);
        Assert.True(Engine.RunUntil(() => s.gp.backing.enabled, 5));
        Assert.True(s.rocket.planet.activeSelf);

        (int cr, int ge) = Balance;
        // Collecting the third gift grants 100 credits and 2 gems, on the server and in the save.
        s.gp.CollectReward();
        Assert.True(Engine.RunUntil(() => s.gp.open, 5));
        Assert.Equal((cr + 100, ge + 2), Balance);
        Assert.Equal(("+100", "+2"), (s.gp.creditValue.text, s.gp.gemValue.text));
        Assert.Equal((cr + 100, ge + 2), (Storage.st.pd.currency, Storage.st.pd.gems));

        // A skipped ad gives no bonus and leaves the next button at full scale.
        Advertisement.StandInResult = ShowResult.Skipped;
        s.gp.WatchAdForBonus();
        Engine.Run(0.1f);
        Assert.Equal(1f, s.gp.nextButton.localScale.x);
        Advertisement.StandInResult = ShowResult.Finished;
        s.gp.WatchAdForBonus();
        // A finished ad doubles the gift to 200 credits and 4 gems in total.
        Engine.Run(1.5f);
        Assert.Equal((cr + 200, ge + 4), Balance);
        Assert.Equal(("+200", "+4"), (s.gp.creditValue.text, s.gp.gemValue.text));
        Assert.Contains("Design:ExploreAd:finished", GameAnalytics.Events);

        s.gp.ClosePanelReward();
        Engine.Run(0.5f);
        Assert.False(s.gp.backing.enabled);
        // After closing, the next gift is a little under four hours away.
        Assert.StartsWith("Arriving in <#2AFFFF>03:59:", s.ec.time_remaining_text.text);

        s.canvas.LoadMenu();
        Engine.Frame();
        // On the first play, the menu button leads to level select with the first classic level as
        // the previous level.
        Assert.Equal("LevelSelect", Scene);
        Assert.Equal("Classic 1", Controller.c.previous_level.display_name);
        Assert.False(Storage.st.pd.initialPlay);
        Engine.Pause(true); // the app may be closed now: the cleared first-play flag is saved
        Assert.Contains("\"initialPlay\": false", File.ReadAllText(Path.Combine(saveFolder, "save.json")));
        // With the first-play flag cleared, the same button now leads to the menu.
        LoadExplore("BA2").canvas.LoadMenu();
        Engine.Frame();
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void ExploreCountdownInThreeLanguagesFailedCollectAndPlanet()
    {
        Assert.True(Boot());
        ExploreDueIn(4.5);
        ExploreScene s = LoadExplore("Menu");
        // Due in 4.5 s, so two to four whole seconds remain; each later check, after another 1.1 s
        // and in another language, expects a second less.
        Assert.Matches(@"^Arriving in <#2AFFFF>00:00:0[2-4]</color>$", s.ec.time_remaining_text.text);
        LeanLocalization.CurrentLanguage = "Finnish";
        Engine.Run(1.1f);
        Assert.Matches(@"^Saapuu <#2AFFFF>00:00:0[1-3]</color> kuluttua$", s.ec.time_remaining_text.text);
        LeanLocalization.CurrentLanguage = "Chinese";
        Engine.Run(1.1f);
        Assert.Matches(@"^将在 <#2AFFFF>00:00:0[0-2]</color> 后到达$", s.ec.time_remaining_text.text);
        // The gift becomes collectable within 8 s, and the ship is not in break mode.
        Assert.True(Engine.RunUntil(() => s.gp.backing.enabled, 8));
        Assert.False(Player.p.breakMode);

        // Collecting while the server is unreachable returns to the menu.
        PlayFabServer.Reachable = false;
        s.rewards.CollectReward();
        Assert.True(Engine.RunUntil(() => Scene == "Menu", 2));

        // Thirty active planets each pick a picture; more than one distinct name shows the choice
        // varies.
        List<string> picked = Enumerable.Range(0, 30).Select(i => NewPlanet(true)).ToList()
            .Select(p => { Engine.Frame(); return p.GetComponent<SVGRenderer>().vectorGraphics.name; }).ToList();
        Assert.True(picked.Distinct().Count() > 1);
    }

    [Fact]
    public void PlayerRewards()
    {
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        // Reward 4 is collected on the server before the client reads the list.
        PlayFabServer.Session.CollectedRewards.Add(4);
        new PlayerReward().CheckPlayerData();
        Engine.Run(0.3f);
        // Thirteen rewards, with reward 7 worth 300 credits and 5 gems.
        Assert.Equal(13, pf.p_rewards_list.Count);
        Assert.True(pf.p_rewards_list.Find(r => r.id == 4).collected);
        PlayerReward r7 = pf.p_rewards_list.Find(r => r.id == 7);
        Assert.Equal(("GoodEasy", false, 300, 5), (r7.name, r7.collected, r7.credits, r7.gems));

        int raised = 0;
        // Counts how often the collected event fires during the request.
        PlayFabController.PlayFabAction count = () => raised++;
        PlayFabController.PlayerRewardCollected += count;
        (int cr, int ge) = Balance;
        pf.RequestPlayerReward(7);
        Engine.Run(0.5f);
        PlayFabController.PlayerRewardCollected -= count;
        Assert.Equal(1, raised);
        Assert.True(r7.collected);
        Assert.Equal((cr + 300, ge + 5), Balance);
        Assert.Equal((cr + 300, ge + 5), (Storage.st.pd.currency, Storage.st.pd.gems));
        Assert.Contains("Design:Reward:Mission:7", GameAnalytics.Events);
    }

    [Fact]
    public void PlayerRewardFailed()
    {
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        int raised = 0;
        PlayFabController.PlayFabAction count = () => raised++;
        PlayFabController.PlayerRewardFailed += count;
        // With the server unreachable, the failed event fires once, reward 8 stays uncollected and
        // the client counts as logged out.
        PlayFabServer.Reachable = false;
        pf.RequestPlayerReward(8);
        Engine.Run(0.5f);
        PlayFabController.PlayerRewardFailed -= count;
        Assert.Equal(1, raised);
        Assert.False(pf.p_rewards_list.Find(r => r.id == 8).collected);
        Assert.False(pf.logged_in);
    }

    [Fact]
    public void Missions()
    {
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        New<StoreController>();
        PlayFabServer.Session.CollectedRewards.Add(11);
        pf.CheckPlayerRewards();
        Engine.Run(0.3f);
        // Easy all three stars (11 collected before), Medium two, Hard one but one unplayed, Bonus three but one with one.
        foreach (Level l in Storage.st.ClassicLevels)
        {
            // Medium levels at the good time, hard levels at the star time, and the rest at the
            // perfect time.
            l.best_time = l.difficulty == Difficulty.MEDIUM ? l.good_time : l.difficulty == Difficulty.HARD ? l.star_time : l.perfect_time;
        }
        // One hard level left unplayed.
        Storage.st.ClassicLevels.Find(l => l.difficulty == Difficulty.HARD).best_time = 0;
        Level b1 = Storage.st.ClassicLevels.Find(l => l.difficulty == Difficulty.BONUS);
        // The first bonus level only reaches the star time.
        b1.best_time = b1.star_time;

        StoreController.sc.CheckAchievements();
        // Five requests are pending before any frame runs.
        Assert.Equal(5, PlayFabServer.Pending);
        Engine.Run(0.5f);
        // With 11 collected before, rewards 3, 7, 8, 12 and 14 are added, and only these five log
        // an analytics event.
        Assert.Equal(new[] { 3, 7, 8, 11, 12, 14 }, PlayFabServer.Session.CollectedRewards.OrderBy(i => i));
        Assert.Equal(new[] { 3, 7, 8, 12, 14 }.Select(i => "Design:Reward:Mission:" + i),
            GameAnalytics.Events.Where(e => e.StartsWith("Design:Reward")));

        // After the next goal nothing is left to request.
        StoreController.sc.CheckAchievements();
        Assert.Equal(0, PlayFabServer.Pending);
    }
}
