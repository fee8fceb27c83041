/*
 * Runs the in-race HUD and the end-of-run bookkeeping for one level scene. Start publishes the
 * instance in the static sc and reveals the HUD parts suited to the level's difficulty. StartRace,
 * StartEndless or StartCircuit then sets score_type, and Update advances either the timer or, in
 * endless mode, the height counter and a stall check that can end the run. GoalReached,
 * CircuitGoalReached and EndlessGoalReached close a run: they stop scoring, post scores, choose
 * the record or plain finish effect and pay currency through CalculateCurrencyReward. GoalFailed
 * records the death and reloads the level, possibly after an ad.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using UnityEngine.Advertisements;
using DG.Tweening;
using SVGImporter;
using TMPro;
using UnityEngine.EventSystems;

public class ScoreController: MonoBehaviour {
	/// <summary>
	/// Static instance assigned in Start; other code reaches this controller through it, so it is
	/// unset until Start has run.
	/// </summary>
	public static ScoreController sc;
	public SCORE_TYPE score_type = SCORE_TYPE.NONE;
	public TextMeshProUGUI timer_text;
	public TextMeshProUGUI meters_text;
	public TextMeshProUGUI lap_text;
	/// <summary>
	/// Run time in seconds, counted with unscaled delta so slow motion does not stretch it;
	/// TimeReduction lowers it and ResetTime zeroes it.
	/// </summary>
	public float time = 0;
	/// <summary>
	/// time limited to Storage.st.pd.vc_maxSecondsRewarded. The timed modes use this value for the
	/// boost timer and the reward, e.g. a 500 s run with a 300 s limit adds 300.
	/// </summary>
	public float time_capped = 0;

	bool first_score = false;

	public RectTransform time_rect;
	public RectTransform meters_rect;
	public RectTransform trackview_rect;
	public CapacityUI slowmo_meter;
	public Color32 boost_time_color;

	public int meters = 0;
	public float highestPos = 0;

	public Color32 meters_record_color;
	public AudioClip meters_record_alert;
	/// <summary>
	/// Set once a run passes the level's stored best_time, so the record shake, colour and sound
	/// happen only once per run.
	/// </summary>
	public bool metersAlert = false;
	//Breaking Checkers
	public bool meters_goal_set = false;
	/// <summary>
	/// Stall check state: meters_goal is the height 7 units above the player when the check was
	/// armed, and meters_goal_timer counts the seconds spent since arming without passing it.
	/// </summary>
	public float meters_goal = 0;
	public float meters_goal_timer = 0;
	//FX when Track is ended
	public Canvas fade_canvas;

	public SVGImage menu_button;
	public SVGAsset retry_svg;

	public bool levelCompleted = false;
	public int creditsEarned = 0;
	public bool alreadyDoubled = false;
	
	public bool wrong_way_effects = false;
	public bool hasRevived = false;
	
	public int gems_collected = 0;
	
	/// <summary>
	/// Puts the fade canvas on the "Front" sorting layer at order 10 so end effects draw above the
	/// rest. Endless shows only the meters panel; every other mode except the tutorial shows the
	/// track view and menu button.
	/// </summary>
	private void Start() {
		sc = this;
		GetComponent<Canvas>().worldCamera = Camera.main;

		fade_canvas.sortingLayerName = "Front";
		fade_canvas.sortingOrder = 10;

		if (Controller.c.current_level.difficulty == Difficulty.ENDLESS) {
			meters_rect.DOScaleY (1, 0.2f);
		} else {
			if (Controller.c.current_level.difficulty != Difficulty.TUTORIAL) {
				trackview_rect.DOScaleY (1, 0.2f);
				menu_button.rectTransform.DOScaleY (1, 0.2f);
			}
		}

	}

	public void ResetTime() {
		time = 0;
	}

	public void TimeReduction(float t) {
		time -= t;
	}

	private void Update() {
		// Nothing advances while the player is dead. Both scoring modes also count down
		// Controller.c.ad_wait_time, which gates the ads in GoalFailed and EndlessGoalReached.
		if(!Player.p.dead) {
			if (score_type == SCORE_TYPE.TIMING) {
				time += Time.unscaledDeltaTime;
				Controller.c.ad_wait_time -= Time.unscaledDeltaTime;
				// Shows the time with four decimals, e.g. 12.3456.
				timer_text.text = string.Format("{0,2:00.0000}", time);
			} else if (score_type == SCORE_TYPE.MEASURING) {
				time += Time.unscaledDeltaTime;
				Controller.c.ad_wait_time -= Time.unscaledDeltaTime;
				// Height score is the player's y cast to int minus 5, e.g. y = 12.8 gives 7 m;
				// values below 0 are clamped to 0.
				meters = (int)Player.p.transform.position.y - 5;
	
				//bug fix for negative values displayed when the level is retried
				if (meters < 0)
				{	
					meters = 0;
				}
				meters_text.text = meters.ToString() + "m";
				
				if (!metersAlert && meters > Controller.c.current_level.best_time){
					meters_rect.DOShakeScale(0.5f, 0.5f, 1, 90, true);
					meters_text.color = meters_record_color;
					SoundFXController.s.PlaySound(meters_record_alert);
					metersAlert = true;
				}

				//BREAKING
				if (!Player.p.breakMode){
					if (!meters_goal_set)
					{
						Player.p.skin_r.color = new Color(1f,1f,1f,1f);
						meters_goal = Player.p.transform.position.y + 7;
						meters_goal_set = true;
						meters_goal_timer = 0;
					} 
					else 
					{
						meters_goal_timer += Time.deltaTime;

						if (Player.p.transform.position.y > meters_goal)
						{
							meters_goal_set = false;
						}
						else
						{
							if (Player.p.transform.position.y < meters_goal && meters_goal_timer >= 2)
							{
								if (!wrong_way_effects){
									CustomCamera.cc.StartBackwardsShake();
									wrong_way_effects = true;
								}	
									
								if (meters_goal_timer <= 3)
								{
									Player.p.skin_r.color = new Color(1f,1f,1f,0.6f);
								} 
								else if (meters_goal_timer <= 4)
								{
									Player.p.skin_r.color = new Color(1f,1f,1f,0.4f);
								} 
								else if (meters_goal_timer <= 5)
								{
									Player.p.skin_r.color = new Color(1f,1f,1f,0.4f);
								} 
								else if (meters_goal_timer >= 6 && !Player.p.breakMode)
								{
									EndlessController.ec.EndRun();
								}
							}
							else
							{
								// Reached when the timer is under 2 s or the player sits exactly
								// at the goal height; a shake started earlier is stopped once.
								if (wrong_way_effects){
									CustomCamera.cc.StopBackwardsShake();
									wrong_way_effects = false;
								}
							}
							
						}
					}
				
				}
				
			}
		}
	}

	public void SetSlomoBar(float fillamount){
		slowmo_meter.SetSlomoBar(fillamount);
	}


	/// <summary>
	/// Timed race: the menu button icon becomes retry, track-view input is disabled, and the track
	/// view collapses while the timer panel opens.
	/// </summary>
	public void StartRace() {
		score_type = SCORE_TYPE.TIMING;
		menu_button.vectorGraphics = retry_svg;
		trackview_rect.GetComponent<EventTrigger>().enabled = false;
		time_rect.DOScaleY (1, 0.2f);
		trackview_rect.DOScaleY (0, 0.2f);

		Player.p.trailPkTransform.gameObject.SetActive (true);
	}

	/// <summary>
	/// Endless switches Update to height scoring and shows the slow-motion meter.
	/// </summary>
	public void StartEndless() {
		slowmo_meter.Show ();
		score_type = SCORE_TYPE.MEASURING;
		Player.p.trailPkTransform.gameObject.SetActive (true);
	}

	/// <summary>
	/// Circuit mode moves the menu button to a fixed anchor and then shrinks it to 0.8 scale. It
	/// also collapses the track view and uses timer scoring.
	/// </summary>
	public void StartCircuit() {
		menu_button.vectorGraphics = retry_svg;

		menu_button.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-44f, -135.5f), 0.1f, false).OnComplete (delegate {
			menu_button.GetComponent<RectTransform>().DOScale (0.8f, 0.1f);				
		});
		trackview_rect.GetComponent<EventTrigger>().enabled = false;
		trackview_rect.DOScaleY (0, 0.2f);
		slowmo_meter.Show ();
		score_type = SCORE_TYPE.TIMING;
		Player.p.trailPkTransform.gameObject.SetActive (true);
	}

	/// <summary>
	/// Scoring stops first, so Update adds no more time before the raw time goes to the
	/// leaderboard. best_time is read before UpdateLevelGR runs, and a zero value marks this as the
	/// first score. A true result from UpdateLevelGR takes the screenshot path; otherwise the level
	/// elements are hidden and the plain finish effect runs.
	/// </summary>
	public void GoalReached() {
		levelCompleted = true;
		menu_button.enabled = false;
		score_type = SCORE_TYPE.NONE;

		Player.p.TrackFinished();
		MusicController.mu_control.FadeOutStarter();

		StoreController.sc.PostToLeaderBoard(Controller.c.current_level, time);

		float old_record_time = Controller.c.current_level.best_time;
		if(old_record_time != 0){
			first_score = false;
		}else{
			first_score = true;
		}
		if (Storage.st.pd.UpdateLevelGR(Controller.c.current_level, time)) {
			StartCoroutine(EndPanel.ep.TakeScreenShot());
			if(first_score){
				GameAnalyticsController.ga_control.DesignEvent("Attempts:" + Controller.c.current_level.display_name + ":" + Controller.c.current_level.attempts);
			}

		} else {
			HideElements();
			StartCoroutine(EndPanel.ep.TrackCompleteFX());
		}

		if (time > Storage.st.pd.vc_maxSecondsRewarded) {
			time_capped = Storage.st.pd.vc_maxSecondsRewarded;
		} else {
			time_capped = time;
		}

		// Finishing any of these four named levels sets Controller.c.triggerReview.
		if(Controller.c.current_level.display_name == "Classic 12" || Controller.c.current_level.display_name == "Classic 24" || Controller.c.current_level.display_name == "Classic 36" || Controller.c.current_level.display_name == "Classic 48" )
		{
			 Controller.c.triggerReview = true;
		}
		
		// timeInCurrentLvl also holds capped time added by GoalFailed, so the reward covers every
		// attempt since the last completion; afterwards it and the death count are zeroed.
		Controller.c.credit_boost_timer -= time_capped;
		Controller.c.timeInCurrentLvl += time_capped;
		PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, CalculateCurrencyReward(first_score, Controller.c.timeInCurrentLvl), PlayFabController.GA_EVENT_ITEMTYPE.trackReward, Controller.c.current_level.scene_name);
		Controller.c.timeInCurrentLvl = 0;
		Controller.c.deaths_in_current_level = 0;

		StoreController.sc.CheckAchievements();
	}

	/// <summary>
	/// Records the failure, adds capped time, saves and reloads the level. An ad is shown first
	/// only when it is ready, the ad wait has run out, adsIAP is not set and no credit boost was
	/// active at level start; HandleShowResult then does the reload.
	/// </summary>
	public void GoalFailed() {
		Storage.st.pd.UpdateLevelGF(Controller.c.current_level);
		Controller.c.deaths_in_current_level++;
		if (time > Storage.st.pd.vc_maxSecondsRewarded) {
			time_capped = Storage.st.pd.vc_maxSecondsRewarded;
		} else {
			time_capped = time;
		}
		Controller.c.credit_boost_timer -= time_capped;
		Controller.c.timeInCurrentLvl += time_capped;

		Storage.st.Save();

		if (Advertisement.IsReady() && Controller.c.ad_wait_time <= 0 && !Storage.st.pd.adsIAP && Controller.c.credit_boost_time_level_start <= 0)
		{
			Advertisement.Show(new ShowOptions{resultCallback = HandleShowResult});
		}
		else
		{
			Controller.c.LoadLevel(Controller.c.current_level.scene_name);
		}
	}

	/// <summary>
	/// Circuit times are negated and scaled to units of 0.0001 s, so faster runs give larger
	/// numbers: 12.5 s posts -125000. A stored currentCircuitTime of 0 means there is no earlier
	/// time, and a larger new value counts as a new best.
	/// </summary>
	public void CircuitGoalReached() {
		levelCompleted = true;
		menu_button.enabled = false;
		slowmo_meter.Hide ();
		score_type = SCORE_TYPE.NONE;
		
		Player.p.TrackFinished();
		MusicController.mu_control.FadeOutStarter();


		PlayFabController.playfab_control.PostChallengeScore ((int)(time*-10000f));


		CircuitTimer.ct.Hide ();

		if (PlayFabController.playfab_control.currentCircuitTime == 0) {
			PlayFabController.playfab_control.currentCircuitTime = (int)(time * -10000f);
			StartCoroutine(EndPanel.ep.TakeScreenShot());
		} else {
			if (PlayFabController.playfab_control.currentCircuitTime < (int)(time * -10000f)) {
				PlayFabController.playfab_control.currentCircuitTime = (int)(time * -10000f);
				StartCoroutine(EndPanel.ep.TakeScreenShot());
			} else {
				HideElements();
				StartCoroutine(EndPanel.ep.TrackCompleteFX());
			}
		}

		if (time > Storage.st.pd.vc_maxSecondsRewarded) {
			time_capped = Storage.st.pd.vc_maxSecondsRewarded;
		} else {
			time_capped = time;
		}

		Controller.c.credit_boost_timer -= time_capped;
		Controller.c.timeInCurrentLvl += time_capped;
		PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, CalculateCurrencyReward(first_score, Controller.c.timeInCurrentLvl), PlayFabController.GA_EVENT_ITEMTYPE.trackReward, Controller.c.current_level.scene_name);
		Controller.c.timeInCurrentLvl = 0;
		Controller.c.deaths_in_current_level = 0;

		StoreController.sc.CheckAchievements();
	}

	/// <summary>
	/// Posts the height twice, with the flag true and then false, and pays gems only when any were
	/// collected. An ad may start here without a reload, because HandleShowResultEndless only
	/// resets the cooldown. Unlike the timed modes, the uncapped time goes to the boost timer and
	/// the reward.
	/// </summary>
	public void EndlessGoalReached() {
		Controller.c.endless_gem_time = EndlessController.ec.gemTime;
		Controller.c.endless_credits_time = EndlessController.ec.creditsTime;
		levelCompleted = true;
		menu_button.enabled = false;
		score_type = SCORE_TYPE.NONE;

		Player.p.TrackFinished();
		MusicController.mu_control.FadeOutStarter();

		float old_record_time = Controller.c.current_level.best_time;

		PlayFabController.playfab_control.PostEndlessScore (meters, true);
		PlayFabController.playfab_control.PostEndlessScore (meters, false);

		if(gems_collected > 0)
			PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.GE, gems_collected, PlayFabController.GA_EVENT_ITEMTYPE.trackReward, Controller.c.current_level.scene_name);
		
		CircuitTimer.ct.Hide ();

		if (Advertisement.IsReady() && Controller.c.ad_wait_time <= 0 && !Storage.st.pd.adsIAP && Controller.c.credit_boost_time_level_start <= 0)
		{
			Advertisement.Show(new ShowOptions{resultCallback = HandleShowResultEndless});
		}

		if(old_record_time != 0){
			first_score = false;
		} else {
			first_score = true;
		}
		// A true result from UpdateLevelGREndless picks the new-record effect; both effects
		// receive the height.
		if (Storage.st.pd.UpdateLevelGREndless(Controller.c.current_level, meters)) {
			StartCoroutine(EndPanel.ep.NewRecordEndless(meters));
			
		} else {
			StartCoroutine(EndPanel.ep.TrackCompleteFXEndless(meters));
		}

		Controller.c.credit_boost_timer -= time;
		Controller.c.timeInCurrentLvl += time;
		PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, CalculateCurrencyReward(first_score, Controller.c.timeInCurrentLvl), PlayFabController.GA_EVENT_ITEMTYPE.trackReward, Controller.c.current_level.scene_name);
		Controller.c.timeInCurrentLvl = 0;
		Controller.c.deaths_in_current_level = 0;

		StoreController.sc.CheckAchievements();
	}

	/// <summary>
	/// Restarts the ad cooldown from the stored adWaitTime. The result handlers call it only for
	/// finished or skipped ads, so a failed ad leaves the cooldown expired.
	/// </summary>
	public void ResetAdTime () {
		Controller.c.ad_wait_time = Storage.st.pd.adWaitTime;
	}

	void HandleShowResult(ShowResult result){
		switch (result)
		{
			case ShowResult.Finished: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:finished");
				ResetAdTime();
				Controller.c.LoadLevel(Controller.c.current_level.scene_name);
				break;
			case ShowResult.Skipped: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:skipped");
				ResetAdTime();
				Controller.c.LoadLevel(Controller.c.current_level.scene_name);
				break;
			case ShowResult.Failed: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:failed");
				Controller.c.LoadLevel(Controller.c.current_level.scene_name);
				break;
		}
	}

	/// <summary>
	/// Endless version only logs the result and resets the cooldown, leaving the end panel flow to
	/// continue without a reload.
	/// </summary>
	void HandleShowResultEndless(ShowResult result){
		switch (result)
		{
			case ShowResult.Finished: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:finished");
				ResetAdTime();
				break;
			case ShowResult.Skipped: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:skipped");
				ResetAdTime();
				break;
			case ShowResult.Failed: 
				GameAnalyticsController.ga_control.DesignEvent("SkippableAd:Tracks:failed");
				break;
		}
	}

	public void RetryLevel() {
		Controller.c.LoadLevel(Controller.c.current_level.scene_name);
	}

	public void OpenCurrentLeaderboard(){
		StoreController.sc.OpenLeaderBoard(Controller.c.current_level);
	}

	/// <summary>
	/// Finds the current level's index in its list and loads the next entry, falling back to the
	/// mode's menu scene past the end. While initialPlay is set, BA2 instead opens Explore, and
	/// only when logged into PlayFab; otherwise nothing loads.
	/// </summary>
	public void OpenNextLevel() {
		
		int i = 0;
		Level level = Controller.c.current_level;
		Difficulty difficulty = level.difficulty;

		switch (difficulty) {
		case Difficulty.TUTORIAL:
		case Difficulty.EASY:
		case Difficulty.MEDIUM:
		case Difficulty.HARD:
		case Difficulty.BONUS:
			bool isInitialPlay = Storage.st.pd.initialPlay;
			if (!isInitialPlay)
			{
				i = Storage.st.ClassicLevels.FindIndex(l => l == level);
				i++;
				if (i >= Storage.st.ClassicLevels.Count)
				{
					Controller.c.LoadLevel("LevelSelect");
				}
				else
				{
					Controller.c.LoadLevel(Storage.st.ClassicLevels[i].scene_name);
				}
			}
			else
			{
				if (level.scene_name == "BA2")
				{
					if (PlayFabController.playfab_control.logged_in){	
						Controller.c.LoadScene("Explore", "BA2");
					}
				}
				else
				{
					i = Storage.st.ClassicLevels.FindIndex(l => l == level);
					i++;
				
						if (i >= Storage.st.ClassicLevels.Count) {
							Controller.c.LoadLevel("LevelSelect");
						} else {
							Controller.c.LoadLevel(Storage.st.ClassicLevels[i].scene_name);
						}
					
				}
			}
			break;
		case Difficulty.PORTALS:
		case Difficulty.MAGNETS:
			i = Storage.st.ArcadeLevels.FindIndex(l => l == level);
			i++;
			if (i >= Storage.st.ArcadeLevels.Count)
			{
				Controller.c.LoadLevel("ArcadeMode");
			}
			else
			{
				Level next_level_score = Storage.st.ArcadeLevels[i];
				// The pack gates test the current level's number, not the next one's. For example,
				// finishing portal level 12 without lp002 owned returns to ArcadeMode.
				int next_level_num = Convert.ToInt32(level.number);
				
				if (difficulty == Difficulty.PORTALS)
				{
					if (next_level_num >= 12 && next_level_num <= 23 )
					{

						if (Storage.st.pd.levelPackList.Find(pack => pack.pf_item_id == "lp002").is_owned)
						{
							Controller.c.LoadLevel(Storage.st.ArcadeLevels[i].scene_name);
						}
						else
						{
							Controller.c.LoadLevel("ArcadeMode");
						}
					}
					else if (next_level_num == 24)
					{
						if (Storage.st.pd.levelPackList.Find(pack => pack.pf_item_id == "lp021").is_owned)
						{
							Controller.c.LoadLevel(Storage.st.ArcadeLevels[i].scene_name);
						}
						else
						{
							Controller.c.LoadLevel("ArcadeMode");
						}
					}
					else
					{
						Controller.c.LoadLevel(Storage.st.ArcadeLevels[i].scene_name);
					}
				}
				else if (difficulty == Difficulty.MAGNETS)
				{
					if (next_level_num >= 12 && next_level_num <= 23 )
					{
						if (Storage.st.pd.levelPackList.Find(pack => pack.pf_item_id == "lp022").is_owned)
						{
							Controller.c.LoadLevel(Storage.st.ArcadeLevels[i].scene_name);
						}
						else
						{
							Controller.c.LoadLevel("ArcadeMode");
						}
					}
					else if (next_level_num == 24)
					{
							// Magnet level 24 always returns to ArcadeMode.
							Controller.c.LoadLevel("ArcadeMode");
					}
					else
					{
						Controller.c.LoadLevel(Storage.st.ArcadeLevels[i].scene_name);
					}
				}
			
			}
			break;
		}

	}

	public void LevelSelectButtonPress() {
		Controller.c.LoadLevel("LevelSelect");
	}
	
	public void LoadShop() {
		Controller.c.LoadScene("Shop", "LevelSelect");
	}


	public void LoadLevelSelect() {
			Controller.c.LoadLevel("LevelSelect");
		
	}

	public void LoadChallengeScene() {
		Controller.c.LoadLevel("Challenge");
			
	}

	public void LoadMenu() {
			Controller.c.LoadScene("Menu", "Endless");	

	}

	public void LoadEndlessScene() {
			Controller.c.LoadLevel("Endless");

	}



	/// <summary>
	/// Reward is timeSpent times vc_rewardPerSec, rounded, and doubled when a credit boost was
	/// active at level start. For example, 30 s at 2 per second gives 60, or 120 when boosted.
	/// creditsEarned is updated separately from the returned value.
	/// </summary>
	public int CalculateCurrencyReward(bool firstTimeBonus, float timeSpent) {
		//Time bonus
		int currencyReward = 0;
		currencyReward += Mathf.RoundToInt(timeSpent * Storage.st.pd.vc_rewardPerSec);
		
		creditsEarned += currencyReward;
		
		if (Storage.st.pd.twocreditsIAP) {
			creditsEarned = creditsEarned * 2;
		} 



		if (Controller.c.credit_boost_time_level_start > 0) {
			currencyReward *= 2;
			alreadyDoubled = true;
		}
		
		return currencyReward;
	}

	public void FacebookChallenge() {
		FacebookController.fbc.ChallengeFriend();
	}


	/// <summary>
	/// Fades every Element's sprite to transparent over 0.2 s for the plain finish effect.
	/// Interferers and black holes have their running sprite tweens killed first, and black holes
	/// also hide their main particles. Portal controllers stop each portal's particle systems, and
	/// other elements also shrink any child SVGRenderer to zero scale.
	/// </summary>
	public void HideElements() {
		Element[] elements = FindObjectsOfType<Element>();
		for (int i = 0; i < elements.Length; i++) {
			if(elements[i] is Interferer) {
				ShortcutExtensions.DOKill(elements[i].gameObject.GetComponent<SpriteRenderer>());
				DG.Tweening.ShortcutExtensions43.DOFade(elements[i].gameObject.GetComponent<SpriteRenderer>(), 0, 0.2f);
			} else if(elements[i] is BlackHole) {
				BlackHole bh = elements[i] as BlackHole;
				bh.main_particles.gameObject.SetActive(false);
				SpriteRenderer bhSprite = elements[i].gameObject.GetComponentInChildren<SpriteRenderer>();
				ShortcutExtensions.DOKill(bhSprite);
				DG.Tweening.ShortcutExtensions43.DOFade(bhSprite, 0, 0.2f);
			} else if(elements[i] is PortalController) {
				Portal[] portals = elements[i].GetComponentsInChildren<Portal>();
				foreach(var p in portals) {
					ParticleSystem[] pars = p.GetComponentsInChildren<ParticleSystem>();
					foreach(var par in pars) {
						par.Stop();
					}
					SpriteRenderer portalSprite = p.gameObject.GetComponentInChildren<SpriteRenderer>();
					ShortcutExtensions.DOKill(portalSprite);
					DG.Tweening.ShortcutExtensions43.DOFade(portalSprite, 0, 0.2f);
				}
			} else {
				DG.Tweening.ShortcutExtensions43.DOFade(elements[i].gameObject.GetComponent<SpriteRenderer>(), 0, 0.2f);
				if(elements[i].gameObject.GetComponentInChildren<SVGRenderer>()) {
					ShortcutExtensions.DOScale(elements[i].gameObject.GetComponentInChildren<SVGRenderer>().gameObject.transform, 0, 0.2f);
				}
			}
		}
	}

	 /// <summary>
	 /// NONE stops Update's scoring and is set after every goal.
	 /// </summary>
	 public enum SCORE_TYPE{
	 	TIMING,MEASURING,NONE,WAITING
	 }

}
