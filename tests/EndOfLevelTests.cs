/*
 * Tests a level's end sequence and several track, HUD and effect components inside a simulated
 * engine that is advanced by hand through Engine.Frame, Engine.Run and Engine.RunUntil. Most level
 * tests call Level, which boots the services and then calls Build. Build puts the player, the HUD
 * score controller, the circuit timer with its laps, and an end panel linked to the credits,
 * leaderboard and endless panels under one root object. Count then starts the credit count and
 * waits until the credits panel is no longer busy. Each Build replaces the root and the shared
 * fields, so a test can rebuild a level to check state that carries over, such as a boost timer or
 * a collected reward.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using Lean.Localization;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using PF = PlayFabController;

public class EndOfLevelTests : GameTest
{
	/// <summary>
	/// Parent of everything Build creates, so the next Build can discard the previous scene by
	/// destroying this one object.
	/// </summary>
	GameObject root;
	/// <summary>
	/// Reassigned on every Build, so after a rebuild they point at the new scene's components.
	/// </summary>
	ScoreController sc; EndPanel ep; CreditsPanel cp; CreditBoostButton bb; LeaderboardPanel lp; EndlessPanel enp; Player pl;
	/// <summary>
	/// Credits text expected after an ad or free boost has doubled a 30 credit count to 60.
	/// </summary>
	const string X2 = "X2 <color=\"white\"> +60";

	// A body moved by physics (no gravity in space), or a trigger T.
	static GameObject Body(Vector2 pos, int layer = 0, bool trigger = false)
	{
		var g = new GameObject("Body") { layer = layer };
		g.transform.position = pos;
		g.AddComponent<CircleCollider2D>().isTrigger = trigger;
		if (!trigger) g.AddComponent<Rigidbody2D>().gravityScale = 0;
		return g;
	}

	/// <summary>
	/// Creates a trigger collider with no rigidbody, attaches T and returns it.
	/// </summary>
	static T Trigger<T>(Vector2 pos) where T : Component => Body(pos, 0, true).AddComponent<T>();

	/// <summary>
	/// Creates only the storage, controller and sound singletons, for tests that never call Boot.
	/// </summary>
	static void Services()
	{
		New<Storage>();
		New<Controller>();
		New<SoundFXController>();
	}

	void Level(string scene)
	{
		Assert.True(Boot());
		Build(scene);
	}

	// After Boot: a level scene with the player, the HUD, the end panel and its three panels.
	void Build(string scene)
	{
		// Without this, the panels and player of an earlier build would stay in the scene next to
		// the new ones.
		if (root) UnityEngine.Object.Destroy(root);
		Controller.c.current_level = Storage.st.FindLevel(scene);
		// Each build starts with no active credit boost; a test that needs one sets these timers
		// after Build.
		Controller.c.credit_boost_timer = Controller.c.credit_boost_time_level_start = 0;
		// The store controller is created once and then reused by later builds.
		if (!StoreController.sc) New<StoreController>();
		var r = (root = new GameObject("Scene")).transform;
		New<EventSystem>(null, r);
		(pl = Ship(Vector2.zero)).transform.SetParent(r);
		Track(r);
		var laps = Fill(New<CircuitTimer>(null, r)).laps;
		for (int i = 0; i < 3; i++)
		{
			laps.Add(Fill(New<LapTime>(null, r)));
			// Each lap keeps its own red colour, so the circuit test can check that the second
			// lap's diff is shown in red.
			laps[i].red = new Color32(255, 0, 0, 255);
		}
		sc = New<Canvas>(null, r).gameObject.AddComponent<ScoreController>();
		sc.slowmo_meter = Fill(New<CapacityUI>(null, sc.transform));
		Fill(sc).trackview_rect.gameObject.AddComponent<EventTrigger>();
		// Starting these at zero scale lets the tests confirm that the timing HUD brings them back
		// to full size.
		sc.time_rect.localScale = sc.slowmo_meter.transform.localScale = Vector3.zero;
		// boost_button and bottomParticles are named to Fill and are then assigned by hand on the
		// lines below.
		cp = Fill(New<CreditsPanel>(null, r), "boost_button", "bottomParticles");
		cp.next_button_rect.localScale = Vector3.zero;
		cp.darkScreen.gameObject.AddComponent<Image>();
		cp.bottomParticles = New<ParticleSystem>(null, cp.transform).gameObject;
		New<ParticleSystem>(null, cp.bottomParticles.transform);
		cp.boost_button = bb = Fill(New<EventTrigger>(null, cp.transform).gameObject.AddComponent<CreditBoostButton>(), "trigger", "popup");
		bb.popup = Fill(New<CreditBoostPopup>(null, cp.transform));
		bb.popup.gameObject.SetActive(false);
		// One inactive record prefab is shared by the leaderboard and endless panels.
		var prefab = Fill(New<PlayerRecord>(null, r)).gameObject;
		prefab.SetActive(false);
		lp = Fill(New<LeaderboardPanel>(null, r));
		enp = Fill(New<EndlessPanel>(null, r));
		lp.record_prefab = enp.record_prefab = prefab;
		// The three result panels start hidden; the tests check that the end sequence shows them.
		foreach (Component c in new Component[] { cp, lp, enp }) c.gameObject.SetActive(false);
		ep = New<EndPanel>(null, r);
		ep.credits_panel = cp; ep.lp = lp; ep.endless_panel = enp;
		Fill(ep);
		// One frame lets the new components start before the test acts on them.
		Engine.Frame();
	}

	/// <summary>
	/// Asserts the HUD is in timing mode: the retry graphic is on the menu button, the track view
	/// trigger is disabled and collapsed, and the player trail is visible.
	/// </summary>
	void Timing() => Assert.Equal((ScoreController.SCORE_TYPE.TIMING, sc.retry_svg, false, 0f, true),
		(sc.score_type, sc.menu_button.vectorGraphics, sc.trackview_rect.GetComponent<EventTrigger>().enabled, sc.trackview_rect.localScale.y, pl.trailPkTransform.gameObject.activeSelf));

	// Three laps through the finish between the two cannons: up, back down (half a turn), up again.
	[Theory, InlineData(0, true), InlineData(-999999999, true), InlineData(-1, false)]
	public void CircuitOfThreeLapsPostsItsTimeAndKeepsTheBest(int stored, bool record)
	{
		Level("CH1");
		// Scores are the negated time times 10000, so higher is better: a run of 12.5 s posts
		// -125000. A stored -1 (0.0001 s) beats any real run and is kept, while -999999999 is
		// replaced, and so is a stored 0.
		PF.playfab_control.currentCircuitTime = stored;
		Hold(0);
		// Half a second after the shot the first lap is done, so the HUD already reads Lap 2/3.
		Engine.Run(0.5f);
		Timing();
		var menu = sc.menu_button.rectTransform;
		Assert.Equal((new Vector2(-44f, -135.5f), 0.8f, 1f, "Lap 2/3"), (menu.anchoredPosition, menu.localScale.x, sc.slowmo_meter.transform.localScale.y, sc.lap_text.text));
		// Two integer digits and four decimals, so a time of 5.25 s reads "05.2500".
		Assert.Equal(string.Format("{0,2:00.0000}", sc.time), sc.timer_text.text);
		Hold(1f);
		Engine.Run(0.5f);
		Assert.Equal("Lap 3/3", sc.lap_text.text);
		Hold(1f);
		Engine.Run(3f);
		// Recomputed the same way the posted statistic is, e.g. 4.2 s gives -42000.
		int score = (int)(sc.time * -10000f);
		string time = string.Format("{0,2:00.0000}", sc.time);
		Assert.Equal((score, record ? score : stored), (PlayFabServer.Session.GetStatistic("ChallengeBoard"), (int)PF.playfab_control.currentCircuitTime));
		// Exactly one of the two texts carries the time: the record text when the run beat the
		// stored best, otherwise the complete text.
		Assert.Equal(record ? (time, "") : ("", time), (ep.record_text.text, ep.complete_text.text));
		Assert.Equal((0f, Player.State.FINISHED, true), (CircuitTimer.ct.timer_rect.localScale.y, pl.current_state, cp.gameObject.activeSelf));
		var laps = CircuitTimer.ct.laps;
		Assert.Equal(("Lap 1/3", "00.0000", "Lap 3/3", (Color)laps[1].red), (laps[0].lap_number.text, laps[0].lap_diff.text, laps[2].lap_number.text, laps[1].lap_diff.color));
		// The lap times shown must add up to the total time to three decimals.
		Assert.Equal(sc.time, laps.Sum(l => float.Parse(l.lap_time.text)), 3);
	}

	[Fact]
	public void FirstShotOnAClassicTrackStartsTheRace()
	{
		Level("E2");
		Hold(0.25f); // up and left, past the finish
		Engine.Run(0.3f);
		Timing();
		// The race timer is shown once the first shot starts the race.
		Assert.Equal(1f, sc.time_rect.localScale.y);
	}

	/// <summary>
	/// Sets the credits to award, shows the panel and runs one frame so counting begins. Then it
	/// calls the optional hook while the count is running and waits up to 9 seconds for the panel
	/// to stop being busy.
	/// </summary>
	void Count(int credits, Action counting = null)
	{
		sc.creditsEarned = credits;
		cp.Show();
		Engine.Frame();
		counting?.Invoke();
		Engine.RunUntil(() => !cp.busy, 9f);
	}

	[Fact]
	public void EndOfLevel()
	{
		Assert.True(Boot());
		var pf = PF.playfab_control;
		// Posted before Build, so the leaderboard has this entry; -123456 stands for 12.3456 s.
		pf.PostChallengeScore(-123456);
		Build("E2");
		pf.currentCircuitTime = -123456;
		// The panel shows four decimals without rounding up, so 12.345678 is expected as
		// "12.3456".
		sc.time = 12.345678f;
		Count(30);
		Engine.Run(0.3f);
		Assert.Equal(("+30", 1f), (cp.credits.text, cp.next_button_rect.localScale.x));
		// Closing the credits moves on to the leaderboard panel.
		bb.CloseCredits();
		Engine.Run(2f);
		Assert.Equal((true, "12.3456", "12.3456", Storage.st.pd.GetTotalCurrency().ToString()), (lp.displayed, lp.level_time.text, lp.best_time.text, lp.credits_text_button.text));
		Assert.Equal(pf.around_leaderboard.Count, lp.records.Count);
		Assert.Contains(lp.records, r => r.score.text == "12.3456");
	}

	[Fact]
	public void EndOfLevel_TapSkipsToLastTenAndBoostCountsToDouble()
	{
		Level("E2");
		Count(200, () =>
		{
			// While the touch is over a UI object the count keeps running; once it is off UI, the
			// same touch jumps the count to 191, and the remaining steps reach 200.
			EventSystem.current.SetPointerOverGameObject(0, true);
			Input.SetTouches(new Touch { phase = TouchPhase.Began });
			try
			{
				Engine.Frame();
				Assert.InRange(cp.display_val, 1, 10);
				EventSystem.current.SetPointerOverGameObject(0, false);
				Engine.Frame();
				Assert.Equal(191, cp.display_val);
			}
			finally { Input.SetTouches(); }
		});
		Assert.Equal("+200", cp.credits.text);

		// With a boost active from the start of the level, the count doubles 30 credits to 60.
		Controller.c.credit_boost_time_level_start = Controller.c.credit_boost_timer = 100;
		Count(30);
		Assert.Equal(("X2 <color=\"white\">+60</color>", "33%"), (cp.credits.text, bb.bar_value.text));
		Engine.Run(1.2f);
		Assert.True(lp.displayed);
	}

	[Fact]
	public void EndOfLevel_BoostByAd()
	{
		Assert.True(Boot());
		var account = PlayFabServer.Session;
		Build("E2");
		Count(30);
		// Read after the first count, so the 30 extra credits from the ad reward show up as a
		// difference.
		int cr = account.Currency["CR"];
		bb.WatchAdForBoost();
		Assert.True(Engine.RunUntil(() => lp.displayed, 9f));
		// A rewarded ad restarts the boost timer at CREDIT_BOOST_WAIT and fills the boost bar.
		Assert.Equal((cr + 30, Controller.c.CREDIT_BOOST_WAIT, X2, "100%"), (account.Currency["CR"], Controller.c.credit_boost_timer, cp.credits.text, bb.bar_value.text));

		Build("E2");
		// A failed ad is logged to analytics and leaves the 30 credits and the timer unchanged,
		// but the leaderboard still follows.
		Advertisement.StandInResult = ShowResult.Failed;
		Count(30);
		bb.WatchAdForBoost();
		Engine.Run(2f);
		Assert.Equal((GameAnalytics.Events.Last(), 0f, "+30", true), ("Design:BoostAd:Tracks:failed", Controller.c.credit_boost_timer, cp.credits.text, lp.displayed));

		Build("E2");
		Advertisement.StandInResult = ShowResult.Skipped;
		Count(30);
		bb.WatchAdForBoost();
		Engine.Run(2f);
		Assert.True(lp.displayed);

		Build("E2");
		// An ad asked for mid-count waits for the count to finish: three ads from the earlier
		// builds have been shown at that point, and the fourth appears after Count returns.
		Count(30, () => { bb.WatchAdForBoost(); Assert.Equal((true, 3), (cp.adWaiting, Advertisement.StandInShown.Count)); });
		Assert.Equal(4, Advertisement.StandInShown.Count);
	}

	[Fact]
	public void EndOfLevel_FreeBoostOnE1()
	{
		Level("E1");
		Count(30);
		// On E1 the boost is free, but its trigger stays disabled until the free boost popup
		// appears.
		Assert.Equal((true, false), (bb.isFree, bb.trigger.enabled));
		Engine.Run(0.5f);
		Assert.Equal((true, true), (cp.freeBoostPopup.gameObject.activeSelf, bb.trigger.enabled));
		bb.trigger.OnPointerUp(new PointerEventData(EventSystem.current));
		Assert.True(Engine.RunUntil(() => lp.displayed, 9f));
		// Reward 1 is recorded on the account, so the next build of E1 no longer offers a free
		// boost.
		Assert.Contains(1, PlayFabServer.Session.CollectedRewards);
		Assert.Equal((true, Controller.c.CREDIT_BOOST_WAIT, X2), (bb.pr.collected, Controller.c.credit_boost_timer, cp.credits.text));

		Build("E1");
		Count(30);
		Assert.False(bb.isFree);
	}

	[Fact]
	public void EndOfLevel_FinalPanelInEndless()
	{
		Level("EN1");
		sc.meters = 42;
		Controller.c.current_level.best_time = 80;
		// Endless results come from the meters travelled, not credits, so no credits are awarded.
		Count(0);
		bb.CloseCredits();
		Engine.Run(2f);
		Assert.Equal((true, false, "42m", "80m", true), (enp.displayed, lp.displayed, enp.score.text, enp.best_score.text, enp.has_around));
	}

	[Fact]
	public void TrackElements()
	{
		Services();
		var scav = New<ScavengerController>();
		// Two pickups in the area; collecting both clears the current gate.
		scav.areaPickups = 2;
		scav.currentGate = New<Gate>();
		Fill(Trigger<ScavengerPickup>(new Vector2(3, 0)));
		Fill(Trigger<ScavengerPickup>(new Vector2(6, 0)));
		// keep and gone share one spot under the cleanup trigger and differ only in layer, so the
		// last step shows the cleanup choosing by layer.
		GameObject ship = Body(Vector2.zero), keep = Body(new Vector2(0, -3)), gone = Body(new Vector2(0, -3), 16);
		// The Player is present but disabled, so only the teleports in At move the ship.
		ship.AddComponent<Player>().enabled = false;
		var ctl = ship.AddComponent<Controls>();
		var it = Fill(Trigger<SpriteRenderer>(new Vector2(0, 3)).gameObject.AddComponent<Interferer>());
		Trigger<EndlessCleanup>(new Vector2(0, -3));
		// Teleports the ship and runs 0.05 s so trigger enter and exit events fire.
		void At(float x, float y) { ship.transform.position = new Vector2(x, y); Engine.Run(0.05f); }
		At(3, 0);
		Assert.Equal((1, true), (scav.currentPickups, (bool)scav.currentGate));
		At(6, 0);
		Assert.Equal((2, false), (scav.currentPickups, (bool)scav.currentGate));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ScavengerPickup>());

		// The interferer flips the inversion on enter and flips it again on exit, so a ship that
		// is already inverted becomes normal inside it.
		At(0, 3);
		Assert.True(ctl.inverted);
		At(0, 0);
		Assert.False(ctl.inverted);
		ctl.inverted = true;
		At(0, 3);
		Assert.False(ctl.inverted);
		At(0, 0);
		Assert.True(ctl.inverted);
		Assert.Equal(new[] { it.enter, it.exit, it.enter, it.exit }, SoundFXController.s.source.StandInPlayed);
		// A ship on layer 15 is inverted by the interferer too, and it is destroyed with the
		// layer-16 body when it reaches the cleanup trigger.
		ship.layer = 15;
		At(0, 3);
		Assert.True(ctl.inverted);
		At(0, -3);
		Assert.Equal((false, false, true), ((bool)ship, (bool)gone, (bool)keep));
	}

	[Fact]
	public void TrackElements_LazerKillsOnlyTheShipOutOfBreakMode()
	{
		Level("E2");
		Advertisement.StandInReady = false;
		Trigger<Lazer>(new Vector2(0, 3));
		// A second body in the beam is not killed, because only the ship dies.
		Body(new Vector2(0, 3));
		// In break mode the ship passes through the lazer unharmed.
		pl.EnableSectorBreakMode(0, 0);
		pl.transform.position = new Vector2(0, 3);
		Engine.Run(0.05f);
		Assert.False(pl.dead);
		pl.DisableSectorBreakMode();
		// Leaving and re-entering the beam gives the lazer a fresh trigger entry.
		pl.transform.position = Vector2.zero;
		Engine.Run(0.05f);
		pl.transform.position = new Vector2(0, 3);
		Engine.Run(0.05f);
		// The death turns off physics, counts one attempt on E2 and leaves E2 as the active scene.
		Assert.Equal((true, false, 1, "E2"), (pl.dead, pl.rb2d.simulated, Storage.st.FindLevel("E2").attempts, SceneManager.GetActiveScene().name));
	}

	// Seconds to end_pos and back to the start, after the frames of Start and the zero delay.
	static float[] Loop(MonoBehaviour a)
	{
		Vector3 start = a.transform.position, end = start + Vector3.right;
		// Both Arrow and CustomArrow expose a public end_pos field, so reflection sets it on
		// either type.
		a.GetType().GetField("end_pos").SetValue(a, end);
		float t = 0, hit = 0;
		Engine.Frame(0.01f);
		Engine.Frame(0.01f);
		// Stops after 3 s, or once the end has been reached and the arrow is back at the start.
		// Vector3 equality in Unity is approximate, so small float drift still counts as arrived.
		while (t < 3 && (hit == 0 || a.transform.position != start))
		{
			Engine.Frame(0.01f);
			t += 0.01f;
			if (hit == 0 && a.transform.position == end) hit = t;
		}
		// Arrow returns {1, 1.1}: it reaches the end after 1 s and is back 0.1 s later.
		return new[] { MathF.Round(hit, 2), MathF.Round(t, 2) };
	}

	[Fact]
	public void TrackElements_CapsArrowsAndHud()
	{
		Services();
		Storage.st.pd.SetCosOwnedEquipped("up002");
		Cap cap = Fill(New<SVGRenderer>().gameObject.AddComponent<Cap>());
		// Each colour sets the cap's name and graphic; NONE leaves no graphic.
		foreach (var (c, n, a) in new[] { (Cap.CapColor.RED, "Red_Diamond_Cap", cap.red_diamond), (Cap.CapColor.BLUE, "Blue_Diamond_Cap", cap.blue_diamond), (Cap.CapColor.PURPLE, "Purple_Diamond_Cap", cap.purple_diamond), (Cap.CapColor.NONE, "null_cap", null) })
		{
			cap.color = c;
			cap.SetType();
			Assert.Equal((n, a), (cap.name, cap.GetComponent<SVGRenderer>().vectorGraphics));
		}
		// Three rotations from identity end at 135 degrees, so each turn is 45 degrees.
		for (int i = 0; i < 3; i++) cap.Rotate();
		Assert.Equal(135f, cap.transform.eulerAngles.z, 2);

		var notif = Fill(New<SavedNotif>());
		notif.ps.AddComponent<UnscaledTimeParticles>();
		notif.ps.SetActive(false);
		notif.circle.fillAmount = 0;
		var ui = Fill(New<CapacityUI>());
		ui.low_slomo_color = new Color32(255, 0, 0, 255);
		ui.medium_slomo_color = new Color32(255, 255, 0, 255);
		var b = Fill(New<ButtonFX>());
		var fx = Fill(New<CreditFX>());
		Engine.Frame();
		// The bubble colour follows the fill: medium at 0.33, low at 0.05, high when full.
		ui.SetSlomoBar(0.33f);
		Assert.Equal(("40", (Color)ui.medium_slomo_color), (ui.slomo_value.text, ui.bubble.color));
		ui.SetSlomoBar(0.05f);
		Assert.Equal((Color)ui.low_slomo_color, ui.slowmo_bar.color);
		ui.SetSlomoBar(1f);
		// On a non-endless level a full bar neither arms saving nor shows the saved notice.
		Assert.Equal((false, false, (Color)ui.high_slomo_color), (ui.can_save, notif.ps.activeSelf, ui.bubble.color));
		// On the endless level EN1, a low bar arms can_save, and refilling it shows the saved
		// notice and clears the flag.
		Controller.c.current_level = Storage.st.FindLevel("EN1");
		ui.SetSlomoBar(0.05f);
		Assert.True(ui.can_save);
		ui.SetSlomoBar(1f);
		Assert.Equal((false, true), (ui.can_save, notif.ps.activeSelf));
		Engine.Run(1.2f);
		Assert.Equal((1f, 1f), (notif.circle.fillAmount, notif.saved_text_rect.localScale.y));
		Engine.Run(3f);
		// About three seconds after filling, the notice hides again and resets to empty.
		Assert.Equal((false, 0f, 0f), (notif.ps.activeSelf, notif.circle.fillAmount, notif.saved_text_rect.localScale.y));

		b.Down();
		Engine.Run(0.3f);
		Assert.Equal(0.8f, b.transform.localScale.x, 3);
		// A second press followed by a release brings the button back to full size.
		b.Down();
		Engine.Frame();
		b.Up();
		Engine.Run(0.3f);
		Assert.Equal(1f, b.transform.localScale.x);
		Assert.Contains(b.down_SFX, SoundFXController.s.source.StandInPlayed);
		Assert.NotEqual(0f, fx.inner.localEulerAngles.y);

		// With time frozen the arrows still move, so their timing does not depend on the game's
		// time scale.
		Time.timeScale = 0;
		Assert.Equal(new[] { 1f, 1.1f }, Loop(Fill(New<SpriteRenderer>().gameObject.AddComponent<Arrow>())));
		foreach (var (speed, hit, back) in new[] { (CustomArrow.ARROWSPEED.none, 1f, 1.1f), (CustomArrow.ARROWSPEED.medium, 0.5f, 0.58f), (CustomArrow.ARROWSPEED.fast, 0.25f, 0.55f) })
		{
			var a = New<SpriteRenderer>().gameObject.AddComponent<CustomArrow>();
			a.arrowspeed = speed;
			Assert.Equal(new[] { hit, back }, Loop(a));
		}
	}

	static ParticleSystem Fx(bool loop)
	{
		// One-second effect with half-second particles, already playing, used by Effects.
		var ps = New<ParticleSystem>();
		var m = ps.main;
		m.loop = loop;
		m.duration = 1;
		m.startLifetime = 0.5f;
		ps.Play();
		return ps;
	}

	[Fact]
	public void Effects()
	{
		// A non-looping effect with auto-destruct is destroyed when it ends; with OnlyDeactivate
		// it is only switched off.
		var gone = Fx(false).gameObject.AddComponent<CFX_AutoDestructShuriken>();
		var off = Fx(false).gameObject.AddComponent<CFX_AutoDestructShuriken>();
		off.OnlyDeactivate = true;
		var looped = Fx(true);
		looped.gameObject.AddComponent<CFX_AutoStopLoopedEffect>();
		var tr = looped.gameObject.AddComponent<CFX_Demo_Translate>();
		var dir = New<CFX_Demo_RandomDir>();
		var rdt = New<CFX_Demo_RandomDirectionTranslate>();
		rdt.gravity = true;
		var cam = New<CFX_Demo_RotateCamera>();
		cam.transform.position = new Vector3(10, 0, 0);
		cam.rotationCenter = new GameObject("c").transform;
		var child = Fx(true);
		child.transform.SetParent(new GameObject("fix").transform);
		child.transform.parent.gameObject.AddComponent<CFX_ShurikenThreadFix>();
		// Under the thread fix the child effect is not playing at first; it plays after a second.
		Assert.False(child.isPlaying);
		Assert.Equal(1f, (dir.transform.rotation * Vector3.up).y, 3);
		Engine.Run(1f);
		Assert.Equal((true, true, true, 0f), (child.isPlaying, (bool)gone, off.gameObject.activeSelf, rdt.transform.position.x));
		Assert.InRange(tr.transform.position.z, 29f, 31f);
		Assert.InRange(rdt.transform.position.y, -10.3f, -9.3f);
		// Starting 10 units out, the camera sits at x 8.7 and z ±5 after one second, which is 30
		// degrees around its centre.
		Assert.Equal((8.7f, 5f), (MathF.Round(cam.transform.position.x, 1), MathF.Round(Math.Abs(cam.transform.position.z), 1)));
		CFX_Demo_RotateCamera.rotating = false;
		Vector3 camAt = cam.transform.position;
		Engine.Run(2f);
		// The static flag is restored so other tests see a rotating camera.
		CFX_Demo_RotateCamera.rotating = true;
		Assert.Equal((camAt, false, false, false, false), (cam.transform.position, (bool)gone, off.gameObject.activeSelf, looped.isPlaying, tr.enabled));
		Assert.InRange(tr.transform.position.z, 74f, 76f);
		off.gameObject.SetActive(true); // a pooled effect plays again when switched on
		Assert.True(off.GetComponent<ParticleSystem>().isPlaying);

		var help = New<CFX_InspectorHelp>();
		help.Locked = true;
		// Unlock is private, so it is called through reflection.
		typeof(CFX_InspectorHelp).GetMethod("Unlock", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(help, null);
		Assert.False(help.Locked);
	}

	[Fact]
	public void LeanSliderToArgShowsTheSliderValue()
	{
		// The phrase folder is swapped to a temporary file and restored in finally, even when an
		// assert fails.
		string old = LeanLocalization.PhrasesFolder;
		File.WriteAllText(Path.Combine(saveFolder, "English.txt"), "Volume = Volume {0}\n");
		LeanLocalization.PhrasesFolder = saveFolder;
		try
		{
			var slider = New<Slider>();
			slider.value = 0.5f;
			var text = New<TextMeshProUGUI>();
			var args = text.gameObject.AddComponent<LeanLocalizedTextArgs>();
			args.TranslationName = "Volume";
			GameObject go = new GameObject("ToArg");
			// The object stays inactive while it is wired, so on activation it already has its
			// slider and shows 0.5 at once.
			go.SetActive(false);
			var toArg = go.AddComponent<LeanSliderToArg>();
			toArg.Slider = slider;
			toArg.LocalizedTextArgs = args;
			go.SetActive(true);
			Assert.Equal("Volume 0.5", text.text);
			// The test adds this listener itself; later slider changes reach the text only through
			// it.
			slider.onValueChanged.AddListener(toArg.OnValueChanged);
			slider.value = 0.75f;
			Assert.Equal("Volume 0.75", text.text);
		}
		finally { LeanLocalization.PhrasesFolder = old; }
	}
}
