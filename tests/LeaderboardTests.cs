/*
 * Drives the daily challenge and endless leaderboard canvases, the challenge button and score
 * posting, advancing time with Engine.Run and reading back what the UI shows against PlayFabServer
 * and FB objects the tests control. Row and Canvas build the objects each canvas expects, Shown
 * reduces the visible rows to "rank name score" strings, and Countdown checks the reset timer
 * against the server clock. Each test boots first, then seeds account statistics, title data or
 * clock offsets before the code under test reads them, since the canvases fetch their boards when
 * created or switched to another category.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Facebook.Unity;
using GameAnalyticsSDK;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Account = PlayFab.StandIn.Player;

public class LeaderboardTests : GameTest
{
    // The row prefab (texts, hidden photo and avatar), kept in an inactive holder as an asset.
    static GameObject Row()
    {
        // Parenting the template under an inactive holder keeps it out of the live scene, while
        // the row object itself stays activeSelf true; photo and avatar start hidden so the tests
        // can see which one a loaded row turns on.
        Transform assets = new GameObject("Assets").transform;
        assets.gameObject.SetActive(false);
        PlayerRecord r = New<PlayerRecord>("Record", assets);
        r.rank = New<TextMeshProUGUI>("Rank", r);
        r.player_name = New<TextMeshProUGUI>("Name", r);
        r.score = New<TextMeshProUGUI>("Score", r);
        r.profile_pic = New<RawImage>("Photo", r);
        r.custom_pic = New<SVGImage>("Avatar", r);
        r.profile_pic.gameObject.SetActive(false);
        r.custom_pic.gameObject.SetActive(false);
        return r.gameObject;
    }

    // The canvas as the scene holds it.
    static T Canvas<T>() where T : MonoBehaviour
    {
        // Fields are set through dynamic so one helper serves both canvas types; a field either
        // type lacked would fail only at run time with a binder exception.
        T c = New<T>(typeof(T).Name);
        dynamic d = c;
        d.record_prefab = Row();
        d.time_remaining = New<TextMeshProUGUI>("Time", c);
        d.border = New<SVGImage>("Border", c);
        d.gradient = New<SVGImage>("Gradient", c);
        d.facebook_invite_button = New<RectTransform>("Invite", c);
        d.loading_icon = New<RectTransform>("Loading", c);
        // Starts empty; the canvas appends rows to it, which is why later counts exceed the rows
        // that are visible.
        d.records = new List<PlayerRecord>();
        return c;
    }

    static List<string> Shown(List<PlayerRecord> rs)
    {
        // Hidden rows are skipped, so the result is what a player sees; a row with rank "1.", name
        // "Mia" and score "23.1500" becomes "1. Mia 23.1500".
        return rs.Where(r => r.gameObject.activeSelf).Select(r => r.rank.text + " " + r.player_name.text + " " + r.score.text).ToList();
    }

    // Seconds shown by the countdown; checked against the server's next daily reset.
    static int Countdown(TextMeshProUGUI t)
    {
        // Expects text such as "5hrs 12mins 30s", which gives 5*3600 + 12*60 + 30 = 18750 seconds.
        Match m = Regex.Match(t.text, @"^(\d+)hrs (\d+)mins (\d+)s$");
        Assert.True(m.Success, t.text);
        int s = int.Parse(m.Groups[1].Value) * 3600 + int.Parse(m.Groups[2].Value) * 60 + int.Parse(m.Groups[3].Value);
        // The expected value runs from the server's current moment to the start of its next
        // calendar day; the range lets the shown value trail by up to five seconds or lead by one.
        double e = (PlayFabServer.Now.Date.AddDays(1) - PlayFabServer.Now).TotalSeconds;
        Assert.InRange(s, e - 5, e + 1);
        return s;
    }

    static Account Me()
    {
        // Changes the current session account in place, so later logins and the canvases see this
        // name and Facebook id.
        Account me = PlayFabServer.Session;
        me.DisplayName = "Robin";
        me.FacebookId = FB.StandIn.UserId; // Mia and Leo are Robin's Facebook friends
        return me;
    }

    [Fact]
    public void ChallengeLeaderboard()
    {
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        Account me = Me();
        // Challenge times are stored negated; the test expects -240000 to show as 24.0000 in
        // second place, between Mia at 23.1500 and Leo at 24.8200.
        me.SetStatistic("ChallengeBoard", -240000);
        string png = Path.Combine(saveFolder, "me.png");
        // Writes a small file into the save folder and points the account's avatar URL at it as a
        // file URI; Robin's row is later expected to load it as a photo 90 pixels wide.
        File.WriteAllBytes(png, new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 90, 0, 0, 0, 90 });
        me.AvatarUrl = new Uri(png).AbsoluteUri;
        pf.LoginWithFacebook(FB.StandIn.Token, false); // the account keeps this Facebook token...
        Engine.Run(0.3f);
        FB.StandIn.Token = "EAARenewedToken"; // ...which Facebook has since replaced
        // The player's circuit time stays 0 until a challenge canvas asks for the board.
        Assert.Equal(0, pf.currentCircuitTime);

        ChallengeCanvas cc = Canvas<ChallengeCanvas>();
        cc.scrollbar = New<Scrollbar>("Scrollbar", cc);
        // Creating the canvas fetches the top board and the player's own statistic within half a
        // second.
        Engine.Run(0.5f);
        Assert.Equal(-240000, pf.currentCircuitTime);
        List<string> top = Shown(cc.records);
        Assert.Equal(13, top.Count);
        Assert.Equal(new[] { "1. Mia 23.1500", "2. Robin 24.0000", "3. Leo 24.8200" }, top.Take(3));
        Assert.Equal("13. Hugo 37.7700", top[12]);
        // Mia has no photo, so her row shows the default vector avatar, while Robin's row shows
        // the downloaded photo instead.
        Assert.Same(Controller.c.default_avatar, cc.records[0].custom_pic.vectorGraphics);
        Assert.True(cc.records[0].custom_pic.gameObject.activeSelf);
        Assert.Equal(90, cc.records[1].profile_pic.texture.width);
        Assert.True(cc.records[1].profile_pic.gameObject.activeSelf);
        // The loading icon is collapsed to zero scale once the board is in.
        Assert.Equal(0f, cc.loading_icon.localScale.x);
        // Three seconds of run time must lower the countdown by two or three seconds, allowing for
        // a tick on either side.
        int left = Countdown(cc.time_remaining);
        Engine.Run(3f);
        Assert.InRange(Countdown(cc.time_remaining), left - 3, left - 2);

        // The canvas is switched off and on before the category switch, so the switch runs on a
        // re-enabled canvas.
        cc.gameObject.SetActive(false);
        cc.gameObject.SetActive(true);
        cc.DisplayCategory("yesterday");
        Engine.Run(0.5f);
        List<string> y = Shown(cc.records);
        Assert.Equal(7, y.Count);
        Assert.Equal("1. Leo 23.9900", y[0]);
        Assert.Equal("7. Hugo 36.0500", y[6]);

        cc.DisplayCategory("friends"); // token error: signs in to Facebook again, then the board comes
        Engine.Run(1f);
        // After the token error the second sign-in's renewed token must be the current one.
        Assert.Equal("EAARenewedToken", AccessToken.CurrentAccessToken.TokenString);
        Assert.Equal(new[] { "1. Mia 23.1500", "2. Robin 24.0000", "3. Leo 24.8200" }, Shown(cc.records));
        // The invite button is shown on the friends board and collapsed again on topten.
        Assert.Equal(1f, cc.facebook_invite_button.localScale.y);

        cc.DisplayCategory("topten");
        Engine.Run(0.5f);
        Assert.Equal(top, Shown(cc.records));
        // 23 = 13 top + 7 yesterday + 3 friends: rows from earlier boards stay in records but
        // hidden, while topten shows the same 13 as the first load.
        Assert.Equal(23, cc.records.Count);
        Assert.Equal(0f, cc.facebook_invite_button.localScale.y);
    }

    [Fact]
    public void ChallengeLeaderboardNavigatesAndInvites()
    {
        // Title data names challenge 3, so loading the circuit must open scene CH3 with display
        // name "Challenge 3".
        PlayFabServer.SetTitleData("challengeSceneName", "3");
        Assert.True(Boot());
        ChallengeCanvas cc = Canvas<ChallengeCanvas>();
        cc.scrollbar = New<Scrollbar>("Scrollbar", cc);
        Engine.Run(0.3f);
        // Two recipients from the invite dialog must produce an analytics event ending in the
        // count 2.
        FB.StandIn.NextRequestRecipients = new List<string> { "200000000000011", "200000000000012" };
        cc.InviteFacebookFriends();
        Engine.Run(0.3f);
        Assert.Contains("Design:FacebookInvite:Confirmed:2", GameAnalytics.Events);

        cc.LoadChallengeCircuit();
        Engine.Frame();
        Assert.Equal("CH3", SceneManager.GetActiveScene().name);
        Assert.Equal("Challenge 3", Controller.c.current_level.display_name);
        // Going to the menu records CH3 as the previous scene, yet LoadPreviousScene is expected
        // to land on ChallengeSelect.
        cc.LoadMenu();
        Engine.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal("CH3", Controller.c.previous_scene);
        cc.LoadPreviousScene();
        Engine.Frame();
        Assert.Equal("ChallengeSelect", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EndlessLeaderboard()
    {
        Assert.True(Boot());
        // Robin has 700 and P1..P40 each get their index as score; with 50 rows the last is P4 at
        // 4m, so P1 to P3 fall below the cut.
        Me().SetStatistic("EndlessBoard", 700);
        for (int i = 1; i <= 40; i++)
        {
            PlayFabServer.AddPlayer("P" + i).SetStatistic("EndlessBoard", i);
        }
        EndlessCanvas ec = Canvas<EndlessCanvas>();
        Engine.Run(0.5f);
        List<string> top = Shown(ec.records);
        Assert.Equal(50, top.Count);
        Assert.Equal(new[] { "1. Mia 912m", "2. Robin 700m" }, top.Take(2));
        Assert.Equal("50. P4 4m", top[49]);
        int left = Countdown(ec.time_remaining);
        Engine.Run(2f);
        // Two seconds must lower the countdown by one or two.
        Assert.InRange(Countdown(ec.time_remaining), left - 2, left - 1);

        ec.gameObject.SetActive(false);
        ec.gameObject.SetActive(true);
        ec.DisplayCategory("alltime");
        Engine.Run(0.5f);
        List<string> all = Shown(ec.records);
        Assert.Equal(12, all.Count);
        Assert.Equal("1. Mia 2410m", all[0]);
        ec.DisplayCategory("yesterday");
        Engine.Run(0.5f);
        List<string> y = Shown(ec.records);
        Assert.Equal(new[] { "1. Mia 870m", "2. Leo 702m" }, y.Take(2));
        Assert.Equal("12. Hugo 112m", y[11]);
        ec.DisplayCategory("friends");
        Engine.Run(0.5f);
        Assert.Equal(new[] { "1. Mia 912m", "2. Robin 700m", "3. Leo 640m" }, Shown(ec.records));
        ec.DisplayCategory("topten");
        Engine.Run(0.5f);
        Assert.Equal(top, Shown(ec.records));
        // 77 = 50 top + 12 all-time + 12 yesterday + 3 friends, every row kept in records.
        Assert.Equal(77, ec.records.Count);
    }

    [Fact]
    public void ChallengeButton()
    {
        // With challenges off, the first button stays transparent and ignores taps even after
        // account info arrives.
        PlayFabServer.SetTitleData("showChallenge", "false");
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        ChallengeButton a = Button();
        pf.GetAccountInfo();
        Engine.Run(0.5f);
        Assert.False(a.border_image.raycastTarget);
        Assert.Equal(0f, a.border_image.color.a);

        PlayFabServer.SetTitleData("showChallenge", "true");
        pf.GetPublicTitleData();
        // Clearing the flag makes the second button wait: its trophy stays transparent until
        // GetAccountInfo completes, after which both buttons, including the one made while
        // challenges were off, become fully visible.
        pf.got_account_info = false; // challenges on, account info not in yet
        ChallengeButton b = Button();
        Engine.Run(0.3f);
        Assert.True(pf.showChallenge);
        Assert.Equal(0f, b.trophy_image.color.a);
        pf.GetAccountInfo();
        Engine.Run(0.5f);
        foreach (ChallengeButton x in new[] { a, b })
        {
            Assert.True(x.border_image.raycastTarget);
            Assert.All(new[] { x.border_image, x.gradient_image, x.trophy_image, x.notif_image }, i => Assert.Equal(1f, i.color.a));
        }

        // The trophy wiggle, about 1.5 s a cycle, starts again after each.
        ChallengeButton c = Button();
        // Raycasting turned off by hand must be restored within one frame now that both conditions
        // hold.
        c.border_image.raycastTarget = false;
        Engine.Frame();
        Assert.True(c.border_image.raycastTarget);
        for (int cycle = 0; cycle < 2; cycle++)
        {
            List<float> z = new List<float>();
            // The predicate never returns true, so each call samples every frame for the full 1.6
            // s; angles above 180 are shifted down, 357.5 becoming -2.5, so the swing reads as
            // about ±2.5 degrees and ends near 0.
            Engine.RunUntil(() => { float a = c.trophy_image.transform.localEulerAngles.z; z.Add(a > 180f ? a - 360f : a); return false; }, 1.6f);
            Assert.InRange(z.Max(), 2.4f, 2.6f);
            Assert.InRange(z.Min(), -2.6f, -2.4f);
            Assert.InRange(z.Last(), -0.01f, 0.01f);
        }
    }

    /// <summary>
    /// Builds a challenge button with its text and four images, all at alpha 0 so the tests can
    /// tell which ones the button fades in.
    /// </summary>
    static ChallengeButton Button()
    {
        ChallengeButton b = New<ChallengeButton>("ChallengeButton");
        b.notificaton_text = New<TextMeshProUGUI>("Notif", b);
        b.border_image = New<SVGImage>("Border", b);
        b.gradient_image = New<SVGImage>("Gradient", b);
        b.trophy_image = New<SVGImage>("Trophy", b);
        b.notif_image = New<SVGImage>("NotifImage", b);
        foreach (SVGImage i in new[] { b.border_image, b.gradient_image, b.trophy_image, b.notif_image })
        {
            i.color = new Color(1f, 1f, 1f, 0f);
        }
        return b;
    }

    [Fact]
    public void PostingToClosedVersionRefreshesTitleDataAndDisablesRetry()
    {
        Assert.True(Boot());
        PlayFabController pf = PlayFabController.playfab_control;
        EndPanel ep = New<EndPanel>("EndPanel");
        ep.lp = New<LeaderboardPanel>("LeaderboardPanel", ep);
        ep.lp.record_prefab = Row();
        ep.lp.record_parent = ep.lp.transform;
        ep.lp.records = new List<PlayerRecord>();
        ep.lp.retry_button = New<RectTransform>("Retry", ep.lp);
        EventTrigger trigger = ep.lp.retry_button.gameObject.AddComponent<EventTrigger>();
        SVGImage image = ep.lp.retry_button.gameObject.AddComponent<SVGImage>();

        // Posting at the current version is accepted and leaves the retry trigger on.
        pf.PostChallengeScore(-250000);
        Engine.Run(0.3f);
        Assert.Equal(-250000, PlayFabServer.Session.GetStatistic("ChallengeBoard"));
        Assert.True(trigger.enabled);

        PlayFabServer.ClockOffset = TimeSpan.FromDays(1); // the daily boards move to version 13
        // This post is expected to be rejected: the statistic reads null at the new version, the
        // controller adopts version 13, and the retry button is disabled and dimmed to alpha 0.2,
        // compared to three decimals.
        pf.PostChallengeScore(-240000);
        Engine.Run(0.5f);
        Assert.Null(PlayFabServer.Session.GetStatistic("ChallengeBoard"));
        Assert.Equal(13, pf.leaderboardVersion);
        Assert.False(trigger.enabled);
        Assert.Equal(0.2f, image.color.a, 3);

        ep.lp = null; // the endless scene has no leaderboard panel
        PlayFabServer.ClockOffset = TimeSpan.FromDays(2);
        // Two days ahead the endless board is at version 14; the post must update endlessLBVersion
        // even with no panel to touch.
        pf.PostEndlessScore(800, true);
        Engine.Run(0.5f);
        Assert.Null(PlayFabServer.Session.GetStatistic("EndlessBoard"));
        Assert.Equal(14, pf.endlessLBVersion);
    }
}
