using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Facebook.Unity.Example;
using GameAnalyticsSDK;
using Lean.Localization;
using PlayFab.StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using VC = PlayFabController.VCURRENCY;
using Account = PlayFab.StandIn.Player;

public class AccountTests : GameTest
{
    /// <summary>
    /// These shortcuts are expression-bodied, so each use reads the singleton current at that
    /// moment rather than one captured before a second boot.
    /// </summary>
    static PlayFabController Pf => PlayFabController.playfab_control;
    static FacebookController Fb => FacebookController.fbc;
    static PlayerData Pd => Storage.st.pd;
    static List<string> Ga => GameAnalytics.Events;
    static string Device => SystemInfo.deviceUniqueIdentifier;
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Ga is emptied after the boot, so a test's event checks count only events sent after login.
    /// </summary>
    static void Booted()
    {
        Assert.True(Boot());
        Ga.Clear();
    }

    // Only the Facebook and analytics services, for the jobs that need no login.
    static void FacebookServices()
    {
        new GameObject("FacebookController").AddComponent<FacebookController>();
        new GameObject("GameAnalyticsController").AddComponent<GameAnalyticsController>();
        // The short run gives the two new components their first frames before the test calls
        // them.
        Engine.Run(0.05f);
    }

    [Fact]
    public void IntroShowsTheMascotAnswersIdleClicksAndStartsThePlayer()
    {
        BootScene.Load(true);
        SalmonPirateIntro intro = Object.FindObjectOfType<SalmonPirateIntro>();
        SpriteRenderer sr = intro.GetComponent<SpriteRenderer>();
        List<AudioClip> played = SoundFXController.s.source.StandInPlayed;
        // The intro first runs for 3 s. The first click then only sets busy and must not play the
        // annoy clip; annoy comes from a later click, once busy has cleared.
        Engine.Run(3f);
        Engine.MouseDown(intro.gameObject);
        Assert.True(intro.busy);
        Assert.DoesNotContain(intro.annoy, played);
        // The time limit bounds the wait, and wrapping RunUntil in Assert.True turns a missed
        // condition into a test failure.
        Assert.True(Engine.RunUntil(() => !intro.busy, 2f));
        Engine.Run(0.8f);
        // A range is used because simulated frame steps need not land exactly on the end of the
        // scale animation, which should finish near 2.
        Assert.InRange(intro.transform.localScale.x, 1.9f, 2.1f);
        Assert.Equal(Vector3.one, intro.salmon_text.localScale);
        Assert.Equal(Vector3.one, intro.pirate_text.localScale);
        Assert.True(intro.pirate_text.GetChild(0).gameObject.activeSelf);
        // Distinct collapses repeats, so this checks the order in which each clip first played
        // (charge, under_water, pop_pop) and that no other clip played.
        Assert.Equal(new[] { intro.charge, intro.under_water, intro.pop_pop }, played.Distinct());
        Assert.False(intro.bubbles.IsAlive(true));
        // A click once busy has cleared shows the angry sprite, plays annoy and starts the
        // bubbles; 0.3 s later the sprite is smug.
        Engine.MouseDown(intro.gameObject);
        Assert.Equal(intro.angry, sr.sprite);
        Assert.Contains(intro.annoy, played);
        Assert.True(intro.bubbles.IsAlive(true));
        Engine.Run(0.3f);
        Assert.Equal(intro.smug, sr.sprite);
        // busy turns true again as the exit starts. After 0.7 s the mascot and texts have scaled
        // to zero and faded, yet the scene is still the boot scene; the switch to BA1 follows
        // within 3 s.
        Assert.True(Engine.RunUntil(() => intro.busy, 2.5f));
        Engine.Run(0.7f);
        Assert.Equal(Vector3.zero, intro.transform.localScale);
        Assert.Equal(Vector3.zero, intro.salmon_text.localScale);
        Assert.Equal(0f, sr.color.a);
        Assert.Equal(BootScene.Name, Scene);
        Assert.True(Engine.RunUntil(() => Scene == "BA1", 3f));
    }

    [Fact]
    public void DevIntroFadesTheBackdropAndSetsUpTheLogin()
    {
        BootScene.Load(false);
        SalmonPirateIntro intro = Object.FindObjectOfType<SalmonPirateIntro>();
        Assert.True(Engine.RunUntil(() => !intro.backing.enabled, 1f));
        Assert.Equal(0f, intro.backing.color.a);
        Assert.False(intro.gradient.enabled);
        Assert.True(Engine.RunUntil(() => Scene == "BA1", 3f));
    }

    [Fact]
    public void FirstLoginCreatesTheAccountAndBuildsFromTheServer()
    {
        // Title data set before the boot is what the login reads. The asserts trace each key:
        // creditBoostWait 450 becomes CREDIT_BOOST_WAIT, adWaitTime 90 comes from the
        // advertisements JSON, challengeSceneName 4 becomes CH4, and rewardAd 30 becomes
        // vc_adReward.
        PlayFabServer.SetTitleData("creditBoostWait", "450");
        PlayFabServer.SetTitleData("advertisements", "{\"adWaitTime\": 90}");
        PlayFabServer.SetTitleData("challengeSceneName", "4");
        PlayFabServer.SetTitleData("rewardAd", "30");
        BootScene.Load(false);
        // The test waits for the server session, then edits that account before login finishes, so
        // the loaded currency, name and avatar must come from these server-side values.
        Assert.True(Engine.RunUntil(() => PlayFabServer.Session != null, 5f));
        Account me = PlayFabServer.Session;
        me.Currency["CR"] = 250;
        me.Currency["GE"] = 7;
        me.DisplayName = "Captain";
        me.AvatarUrl = "https://example.org/a.png";
        Assert.True(Engine.RunUntil(BootScene.LoginFinished, 5f));

        Assert.Equal(me.Id, Pf.playfab_id);
        Assert.Equal(new[] { Device }, me.AndroidDeviceIds);
        Assert.Equal((250, 7), (Pd.currency, Pd.gems));
        // The values this test did not set (0.5, 14400 and 100) are the ones the login is expected
        // to end with regardless.
        Assert.Equal((0.5f, 14400, 90f, 100, 30), (Pd.vc_rewardPerSec, Pd.vc_maxSecondsRewarded, Pd.adWaitTime, Pd.vc_firstTimeReward, Pd.vc_adReward));
        Assert.Equal(450f, Controller.c.CREDIT_BOOST_WAIT);
        Assert.Equal(PlayFabServer.StatisticVersion("ChallengeBoard"), Pf.leaderboardVersion);
        Assert.Equal(PlayFabServer.StatisticVersion("EndlessBoard"), Pf.endlessLBVersion);
        Assert.Equal("CH4", Pf.current_challenge_scene_name);
        Assert.True(Pf.showChallenge && Pf.show_rate_box);
        Assert.Equal(("Captain", "https://example.org/a.png"), (Pf.display_name, Pf.avatar_url));
        Assert.Empty(Pf.friends_list);
        Assert.Equal(13, Pf.p_rewards_list.Count);
        Assert.True(Pf.has_explore_data);
    }

    [Fact]
    public void ReturningPlayerFindsTheSameAccountAndMarksOwnedItems()
    {
        Booted();
        Account me = PlayFabServer.Session;
        // These grants reach only the server account, so the local IAP flags stay false until a
        // later login reads the inventory.
        foreach (string id in new[] { "sk002", "tp002", "lp021", "da001", "dc001" })
        {
            me.GiveItem(id);
        }
        Assert.False(Pd.adsIAP || Pd.twocreditsIAP);
        // The reset simulates a restart. The second boot must find the same account by device id,
        // and Assert.Single shows it did not create another one.
        Engine.Reset();
        Booted();
        Assert.Equal(me.Id, Pf.playfab_id);
        Assert.Single(PlayFabServer.Players, p => p.AndroidDeviceIds.Contains(Device));
        Assert.True(Pd.shipList.Find(s => s.pf_item_id == "sk002").is_owned);
        Assert.True(Pd.trailList.Find(t => t.pf_item_id == "tp002").is_owned);
        Assert.True(Pd.levelPackList.Find(l => l.pf_item_id == "lp021").is_owned);
        Assert.False(Pd.levelPackList.Find(l => l.pf_item_id == "lp022").is_owned);
        // Owning da001 and dc001 on the server is expected to set all four flags, local and
        // controller alike.
        Assert.True(Pd.adsIAP && Pd.twocreditsIAP && Pf.playfabAdItem && Pf.playfabDoubleItem);

        // With the vendor id fix the local balance goes to the server once, however often the inventory loads.
        Pf.vendoridfix = true;
        Pd.currency = 90;
        Pf.INIT_Inventory();
        Engine.Run(0.2f);
        Pf.INIT_Inventory();
        Engine.Run(0.2f);
        Assert.Equal(90, me.Currency["CR"]);
    }

    [Fact]
    public void OfflineBanksCurrencyAndTheNextLoginSendsIt()
    {
        // The handler keeps the last status text the login event reports.
        string said = null;
        PlayFabController.PlayFabLoginAction heard = s => said = s;
        PlayFabController.PlayFabLogin += heard;
        // This boot is expected to fail with the no-connection message and leave logged_in false.
        Assert.True(Boot(false));
        Assert.Equal("No Connection!", said);
        Assert.False(Pf.logged_in);
        // While offline, grants go to the offline counters and are saved; the check reads
        // save.json to find the banked 40.
        Pf.AddCurrency(VC.CR, 40, PlayFabController.GA_EVENT_ITEMTYPE.adWatch, "ad");
        Pf.AddCurrency(VC.GE, 3, PlayFabController.GA_EVENT_ITEMTYPE.trackReward, "BA1");
        Assert.Contains("\"currencyOffline\": 40", File.ReadAllText(Path.Combine(saveFolder, "save.json")));

        // After the restart, the login sends the banked 40 CR and 3 GE to the server and the
        // offline counters drop to 0.
        Engine.Reset();
        Booted();
        Engine.Run(0.1f);
        PlayFabController.PlayFabLogin -= heard;
        Assert.Equal("Connected!", said);
        Account me = PlayFabServer.Session;
        Assert.Equal((40, 3), (me.Currency["CR"], me.Currency["GE"]));
        Assert.Equal((40, 3, 0, 0), (Pd.currency, Pd.gems, Pd.currencyOffline, Pd.gemsOffline));

        // Once the server is unreachable mid-session, the 25 CR is banked offline, the local
        // currency stays at 40 and logged_in turns false.
        PlayFabServer.Reachable = false;
        Pf.AddCurrency(VC.CR, 25, PlayFabController.GA_EVENT_ITEMTYPE.adWatch, "ad");
        Engine.Run(0.1f);
        Assert.Equal((40, 25), (Pd.currency, Pd.currencyOffline));
        Assert.False(Pf.logged_in);
    }

    [Fact]
    public void FacebookSignInThenLinkToTheAccount()
    {
        Booted();
        int linked = 0;
        PlayFabController.PlayFabAction onLinked = () => linked++;
        PlayFabController.linkedFacebook += onLinked;
        // The Facebook callbacks are expected to have run by the end of the 0.3 s run.
        Fb.Login(Fb.LoginCallback);
        Engine.Run(0.3f);
        Assert.Equal(new[] { "Design:Facebook:Login:Confirmed" }, Ga);
        Assert.Equal((FB.StandIn.Token, "Robin", "Robin"), (Fb.aToken, Fb.name, Pf.display_name));
        Assert.Null(PlayFabServer.Session.FacebookId);

        // With a changed first name, the next sign-in must refresh the display name, and the link
        // callback sets FacebookId and raises linkedFacebook once. Assert.Single shows neither
        // later login adds an analytics event.
        FB.StandIn.FirstName = "Robyn";
        Fb.Login(Fb.LoginCallback);
        Fb.Login(Fb.LinkPlayFabCallback);
        Engine.Run(0.3f);
        PlayFabController.linkedFacebook -= onLinked;
        Assert.Single(Ga);
        Assert.Equal("Robyn", Pf.display_name);
        Assert.Equal(1, linked);
        Assert.Equal(FB.StandIn.UserId, PlayFabServer.Session.FacebookId);
        Assert.Equal(FB.StandIn.UserId, Pf.fb_id);
        Assert.Equal("https://graph.facebook.com/" + FB.StandIn.UserId + "/picture", Pf.avatar_url);
        Assert.Equal(new[] { "Mia", "Leo" }, Pf.friends_list.Select(f => f.TitleDisplayName));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FacebookSignInToALinkedAccountOnAnotherDevice(bool link)
    {
        // This account on another device already holds the Facebook user, so a Facebook sign-in
        // should switch the session to it.
        Account linked = PlayFabServer.AddPlayer("Sailor", "old-phone", FB.StandIn.UserId);
        Booted();
        Account own = PlayFabServer.Session;
        FacebookDelegate<ILoginResult> cb = link ? Fb.LoginLinkCallback : Fb.LoginFacebookPlayFabCallback;
        Fb.Login(cb);
        Engine.Run(0.3f);
        Assert.Same(linked, PlayFabServer.Session);
        Assert.Equal(linked.FacebookId, Pf.fb_id);
        // Only the link callback moves this device's id to the Facebook account; with the plain
        // sign-in, the device stays on the account created at boot.
        Assert.Same(link ? linked : own, PlayFabServer.FindPlayerByDevice(Device));
        Assert.Equal("Robin", linked.DisplayName);

        // With fb_id cleared, a second sign-in must set it again, and Ga must still hold only the
        // first login event.
        Pf.fb_id = "";
        Fb.Login(cb);
        Engine.Run(0.3f);
        Assert.Equal(linked.FacebookId, Pf.fb_id);
        Assert.Equal(new[] { "Design:Facebook:Login:Confirmed" }, Ga);

        // The around board's own row, the one LeaderboardPanel marks, is the signed-in account's.
        GameObject row = Fill(New<PlayerRecord>()).gameObject;
        row.SetActive(false);
        LeaderboardPanel lp = Fill(New<LeaderboardPanel>());
        lp.record_prefab = row;
        Engine.Run(0.3f);
        Assert.Equal((linked.Id, "Robin"), (Pf.playfab_id, lp.records[lp.around_list.FindIndex(e => e.PlayFabId == Pf.playfab_id)].player_name.text));
    }

    [Fact]
    public void FacebookAccountAlreadyClaimedRaisesFBAccountClaimed()
    {
        // Linking fails because another account already holds this Facebook user. FBAccountClaimed
        // fires once, the Connect event is sent, and the current account stays unlinked.
        PlayFabServer.AddPlayer("Sailor", "old-phone", FB.StandIn.UserId);
        Booted();
        int claimed = 0;
        PlayFabController.PlayFabAction onClaimed = () => claimed++;
        PlayFabController.FBAccountClaimed += onClaimed;
        Fb.Login(Fb.LinkPlayFabCallback);
        Engine.Run(0.3f);
        PlayFabController.FBAccountClaimed -= onClaimed;
        Assert.Equal(1, claimed);
        Assert.Equal(new[] { "Design:Facebook:Connect:Confirmed" }, Ga);
        Assert.Null(PlayFabServer.Session.FacebookId);
    }

    [Fact]
    public void FacebookCancelledSignInSendsOnlyCancelledAndInviteSignInInvites()
    {
        Booted();
        // The cancelled sign-in must send only the Cancelled event and leave no token.
        FB.StandIn.CancelNextLogin = true;
        Fb.Login(Fb.LoginLinkCallback);
        Engine.Run(0.3f);
        Assert.Equal(new[] { "Design:Facebook:Login:Cancelled" }, Ga);
        Assert.False(FB.IsLoggedIn);
        Assert.Null(Fb.aToken);

        // The recipient list serves one request: the first invite reports 2 recipients, and the
        // second reports Cancelled with 0.
        FB.StandIn.NextRequestRecipients = new List<string> { "200000000000011", "200000000000012" };
        Fb.Login(Fb.InviteCallback);
        Engine.Run(0.3f);
        Fb.Login(Fb.InviteCallback);
        Engine.Run(0.3f);
        Assert.Equal(new[] { "Design:Facebook:Login:Cancelled", "Design:Facebook:Invite:Confirmed", "Design:FacebookInvite:Confirmed:2",
            "Design:FacebookInvite:Cancelled:0" }, Ga);
        Assert.Equal("Robin", Fb.name);
    }

    [Fact]
    public void InviteFriendsAndChallengeFriendCountRecipientsOrSayCancelled()
    {
        FacebookServices();
        // Each list serves one request, so the counts 3 and 1 come from the list sizes, and each
        // second call reports Cancelled with 0.
        FB.StandIn.NextRequestRecipients = new List<string> { "a", "b", "c" };
        Fb.InviteFriends();
        Fb.InviteFriends();
        FB.StandIn.NextRequestRecipients = new List<string> { "a" };
        Fb.ChallengeFriend();
        Fb.ChallengeFriend();
        Engine.Run(0.1f);
        Assert.Equal(new[] { "Design:FacebookInvite:Confirmed:3", "Design:FacebookInvite:Cancelled:0",
            "Design:FacebookChallenge:Confirmed:1", "Design:FacebookChallenge:Cancelled:0" }, Ga);
    }

    [Fact]
    public void AccessTokenMenuRefreshesTheTokenAndKeepsTheResult()
    {
        FacebookServices();
        AccessTokenMenu menu = new GameObject("AccessTokenMenu").AddComponent<AccessTokenMenu>();
        // Pressed queues a button press for the next OnGUI; with no one logged in, the refresh
        // ends in Error.
        ConsoleBase.Pressed.Add("Refresh Access Token");
        menu.OnGUI();
        Engine.Run(0.1f);
        Assert.Equal("Error", menu.Status);

        FB.LogInWithReadPermissions(new[] { "public_profile" }, null);
        Engine.Run(0.1f);
        AccessToken old = AccessToken.CurrentAccessToken;
        // An OnGUI with no queued press must leave the token alone. The following press replaces
        // the token, and the response is expected to contain the old token string.
        menu.OnGUI();
        Engine.Run(0.1f);
        Assert.Same(old, AccessToken.CurrentAccessToken);
        ConsoleBase.Pressed.Add("Refresh Access Token");
        menu.OnGUI();
        Engine.Run(0.1f);
        Assert.Equal("Success", menu.Status);
        Assert.NotSame(old, AccessToken.CurrentAccessToken);
        Assert.Contains(old.TokenString, menu.LastResponse);
    }

    [Fact]
    public void LinkAndUnlinkThisDevice()
    {
        Booted();
        Account me = PlayFabServer.Session;
        int linked = 0;
        PlayFabController.PlayFabAction onLinked = () => linked++;
        PlayFabController.linkedDeviceID += onLinked;
        // After unlinking, no account is found by device. The item granted in between must show as
        // owned once LinkDeviceID has run.
        Pf.UnlinkDeviceID();
        Engine.Run(0.1f);
        Assert.Null(PlayFabServer.FindPlayerByDevice(Device));
        me.GiveItem("sk002");
        Pf.LinkDeviceID();
        Engine.Run(0.1f);
        PlayFabController.linkedDeviceID -= onLinked;
        Assert.Same(me, PlayFabServer.FindPlayerByDevice(Device));
        Assert.Equal(1, linked);
        Assert.True(Pd.shipList.Find(s => s.pf_item_id == "sk002").is_owned);
    }

    [Fact]
    public void GetNewsFillsTheNewestItem()
    {
        Booted();
        int news = 0;
        PlayFabController.PlayFabAction onNews = () => news++;
        PlayFabController.PlayFabNews += onNews;
        Pf.GetNews();
        Engine.Run(0.1f);
        PlayFabController.PlayFabNews -= onNews;
        Assert.Equal(1, news);
        Assert.Equal("Magnets are here", Pf.news_title);
        Assert.Equal("Two new level packs with magnets are in the shop.", Pf.news_body);
    }

    [Fact]
    public void DailyGiftIsCheckedAndCollected()
    {
        Booted();
        Account me = PlayFabServer.Session;
        NotificationController n = NotificationController.notif_control;
        string data = null, collected = null;
        PlayFabController.PlayFabGiftUpdate onData = (b, s) => data = b + s;
        PlayFabController.PlayFabGiftAction onCollected = s => collected = s;
        PlayFabController.DailyGiftData += onData;
        PlayFabController.DailyGiftCollected += onCollected;
        // A fresh account can collect: the data reads True with streak 0. Collecting moves the
        // streak to 1, sets 86400 seconds until the next gift, and adds 100 CR both on the server
        // and locally.
        Pf.CheckDaily();
        Engine.Run(0.1f);
        Assert.Equal("True0", data);
        Assert.Equal((true, "0", 0), (n.collectableDailyGift, n.currentStreak, n.timeUntilNextDaily));

        Pf.CollectDaily();
        Engine.Run(0.2f);
        PlayFabController.DailyGiftData -= onData;
        PlayFabController.DailyGiftCollected -= onCollected;
        Assert.Equal("1", collected);
        Assert.Equal((false, "1", 86400), (n.collectableDailyGift, n.currentStreak, n.timeUntilNextDaily));
        Assert.Equal(100, me.Currency["CR"]);
        Assert.Equal(100, Pd.currency);
    }

    [Fact]
    public void GameAnalyticsControllerSendsEventsUnlessDisabled()
    {
        GameAnalyticsController ga = new GameObject("GameAnalyticsController").AddComponent<GameAnalyticsController>();
        // One frame starts the controller. The loop's second pass runs with all three event kinds
        // disabled, so Ga holds only the three events of the first pass, each built from its
        // arguments joined by colons.
        Engine.Frame();
        for (int i = 0; i < 2; i++)
        {
            GameAnalyticsController.ga_control.ResourceEvent(GAResourceFlowType.Source, "CR", 5, "adWatch", "ad");
            GameAnalyticsController.ga_control.DesignEvent("Menu:Open");
            GameAnalyticsController.ga_control.BusinessEvent("USD", 99, "doubleBundle", "dc001", "Shop");
            ga.resourceDisabled = ga.designEventDisabled = ga.businessEventDisabled = true;
        }
        Assert.Equal(new[] { "Resource:Source:CR:5:adWatch:ad", "Design:Menu:Open", "Business:USD:99:doubleBundle:dc001:Shop" }, Ga);
    }

    [Fact]
    public void LangPopupOpensAndClosesAndSetTextShowsTheCurrentLanguage()
    {
        LangPopup popup = Fill(New<LangPopup>());
        // The window starts at height scale 0. Open activates the popup and brings y to 1 within
        // 0.3 s, while Close clears popupActive and the title at once but deactivates only after
        // its 0.3 s close.
        popup.window.localScale = new Vector3(1, 0, 1);
        popup.gameObject.SetActive(false);
        popup.Open();
        Engine.Run(0.3f);
        Assert.True(popup.gameObject.activeSelf && popup.popupActive);
        Assert.Equal(1f, popup.window.localScale.y);
        popup.title.text = "Language";
        popup.Close();
        Assert.False(popup.popupActive);
        Assert.Equal("", popup.title.text);
        Assert.True(popup.gameObject.activeSelf);
        Engine.Run(0.3f);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(0f, popup.window.localScale.y);

        // With Finnish as the current language, SetText must write the Finnish translation of the
        // key Collect.
        new GameObject("LocalizationController").AddComponent<LocalizationController>();
        TextMeshProUGUI label = New<TextMeshProUGUI>();
        LeanLocalization.CurrentLanguage = "Finnish";
        LocalizationController.loc.SetText(label, LeanLocalization.GetTranslationText("Collect"));
        Assert.Equal("Kerää", label.text);
    }
}
