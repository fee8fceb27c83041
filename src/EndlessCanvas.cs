/*
 * Drives the endless-mode leaderboard screen: it asks PlayFabController for leaderboard data, and
 * when a static event reports that a list has arrived, the matching Generate method builds one
 * PlayerRecord row per entry under this object, tagged with its category. All rows stay in the
 * shared records list, and switching tabs never destroys them; ShowCategory only toggles which are
 * active. DisplayCategory handles tab clicks: it recolours the frame, then either shows rows
 * already built or sends a first request and spins the loading icon until the Generate method
 * hides it. The top-ten handler also starts a countdown to the leaderboard reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PlayFab.ClientModels;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndlessCanvas : MonoBehaviour
{
	/// <summary>
	/// Category tag stored on each PlayerRecord, which ShowCategory compares to pick the rows to
	/// show; EndlessPanel tags its rows AROUND.
	/// </summary>
	public enum Displayed
	{
		TOP_TEN = 0,
		FRIENDS = 1,
		AROUND = 2,
		RECRUIT = 3,
		YESTERDAYS_TOP_TEN = 4,
		ALL_TIME = 5,
		NONE = 6
	}

	/// <summary>
	/// Static instance, assigned in Start.
	/// </summary>
	public static EndlessCanvas enc;

	public GameObject record_prefab;

	public TextMeshProUGUI time_remaining;

	public SVGImage border;

	public SVGImage gradient;

	public Color32 top_ten_color;

	public Color32 friends_color;

	public Color32 recruit_color;

	public Color32 yesterdays_color;

	public Color32 all_time_color;

	/// <summary>
	/// Every row built by the Generate methods across all categories, kept so tab switches can
	/// toggle rows instead of rebuilding them.
	/// </summary>
	public List<PlayerRecord> records;

	public List<PlayerLeaderboardEntry> top_ten_list;

	public List<PlayerLeaderboardEntry> all_time_list;

	public List<PlayerLeaderboardEntry> yesterdays_top_ten_list;

	public List<PlayerLeaderboardEntry> friends_list;

	public RectTransform facebook_invite_button;

	public RectTransform loading_icon;

	/// <summary>
	/// Each has_ flag turns true when the request for that list is sent, not when it arrives, so a
	/// second tap on the same tab shows the existing rows instead of requesting again.
	/// </summary>
	public bool has_top_ten;

	public bool has_all_time;

	public bool has_friends;

	public bool has_yesterdays_top_ten;

	public Displayed current;

	/// <summary>
	/// Countdown value that Counter shows and lowers once per second.
	/// </summary>
	private int seconds_left;

	private TimeSpan time_left;

	/// <summary>
	/// Top ten is the opening tab, so its flag is set and its request for 50 entries goes out at
	/// once. Unity runs OnEnable before Start, so GenerateTopTen is already subscribed when the
	/// reply's event fires.
	/// </summary>
	private void Start()
	{
		enc = this;
		has_top_ten = true;
		ShowIcon();
		PlayFabController.playfab_control.GetTopTenEndless(50);
	}

	private void OnEnable()
	{
		PlayFabController.PlayFabEndlessLeaderboard += GenerateTopTen;
		PlayFabController.PlayFabEndlessLeaderboardAllTime += GenerateAllTime;
		PlayFabController.PlayFabFriendEndlessLeaderboard += GenerateFriendsList;
		PlayFabController.PlayFabYesterdaysEndlessLeaderboard += GenerateYesterdaysTopTen;
	}

	/// <summary>
	/// The events are static, so they would keep calling this object after it is disabled unless
	/// removed here; OnEnable adds them back.
	/// </summary>
	private void OnDisable()
	{
		PlayFabController.PlayFabEndlessLeaderboard -= GenerateTopTen;
		PlayFabController.PlayFabEndlessLeaderboardAllTime -= GenerateAllTime;
		PlayFabController.PlayFabFriendEndlessLeaderboard -= GenerateFriendsList;
		PlayFabController.PlayFabYesterdaysEndlessLeaderboard -= GenerateYesterdaysTopTen;
	}

	/// <summary>
	/// Splits the remaining seconds into hours, minutes and seconds each tick; for example 3725
	/// shows "1hrs 2mins 5s". The realtime wait keeps the countdown going even when Time.timeScale
	/// is 0.
	/// </summary>
	public IEnumerator Counter()
	{
		while (seconds_left > 0)
		{
			time_left = TimeSpan.FromSeconds(seconds_left);
			time_remaining.text = string.Format(time_left.Hours + "hrs " + time_left.Minutes + "mins " + time_left.Seconds + "s", seconds_left);
			seconds_left--;
			yield return new WaitForSecondsRealtime(1f);
		}
	}

	public void GenerateTopTen()
	{
		print("generate top ten endless");
		// The reset time is converted to local time before subtracting DateTime.Now, so both sides
		// are in the same zone; a reset two hours and five seconds away gives 7205.
		seconds_left = (int)(PlayFabController.playfab_control.endless_reset_time.ToLocalTime() - DateTime.Now).TotalSeconds;
		StartCoroutine(Counter());
		top_ten_list = PlayFabController.playfab_control.endless_leaderboard;
		// Rows go under this transform and into records, so later tab switches can find them.
		foreach (PlayerLeaderboardEntry item in top_ten_list)
		{
			GameObject obj = UnityEngine.Object.Instantiate(record_prefab, base.transform);
			PlayerRecord component = obj.GetComponent<PlayerRecord>();
			component.Setup(item, Displayed.TOP_TEN);
			records.Add(component);
		}
		ShowCategory(Displayed.TOP_TEN);
		HideIcon();
	}

	public void GenerateAllTime()
	{
		print("generate all time endless");
		all_time_list = PlayFabController.playfab_control.endless_leaderboard_all_time;
		foreach (PlayerLeaderboardEntry item in all_time_list)
		{
			GameObject obj = UnityEngine.Object.Instantiate(record_prefab, base.transform);
			PlayerRecord component = obj.GetComponent<PlayerRecord>();
			component.Setup(item, Displayed.ALL_TIME);
			records.Add(component);
		}
		ShowCategory(Displayed.ALL_TIME);
		HideIcon();
	}

	/// <summary>
	/// Same pattern as GenerateTopTen: build rows tagged with this category, show them, then stop
	/// the loading icon.
	/// </summary>
	public void GenerateYesterdaysTopTen()
	{
		yesterdays_top_ten_list = PlayFabController.playfab_control.endless_yesterdays_leaderboard;
		foreach (PlayerLeaderboardEntry item in yesterdays_top_ten_list)
		{
			GameObject obj = UnityEngine.Object.Instantiate(record_prefab, base.transform);
			PlayerRecord component = obj.GetComponent<PlayerRecord>();
			component.Setup(item, Displayed.YESTERDAYS_TOP_TEN);
			records.Add(component);
		}
		ShowCategory(Displayed.YESTERDAYS_TOP_TEN);
		HideIcon();
	}

	public void GenerateFriendsList()
	{
		friends_list = PlayFabController.playfab_control.endless_friends_leaderboard;
		foreach (PlayerLeaderboardEntry item in friends_list)
		{
			GameObject obj = UnityEngine.Object.Instantiate(record_prefab, base.transform);
			PlayerRecord component = obj.GetComponent<PlayerRecord>();
			component.Setup(item, Displayed.FRIENDS);
			records.Add(component);
		}
		ShowCategory(Displayed.FRIENDS);
		HideIcon();
	}

	public void DisplayCategory(string cat)
	{
		// Every row is hidden first, so a tab whose data is still loading shows nothing instead of
		// the previous tab's rows.
		foreach (PlayerRecord record in records)
		{
			record.gameObject.SetActive(value: false);
		}
		if (cat == "topten")
		{
			// The Facebook invite button appears only on the friends tab, where it is scaled to 1
			// in Y; every other tab collapses it to 0.
			facebook_invite_button.DOScaleY(0f, 0.2f);
			border.DOColor(top_ten_color, 0.2f);
			gradient.DOColor(top_ten_color, 0.2f);
			if (has_top_ten)
			{
				ShowCategory(Displayed.TOP_TEN);
			}
			else
			{
				// No data yet: request it and spin the icon. GenerateTopTen shows the rows and
				// hides the icon when the event fires.
				PlayFabController.playfab_control.GetTopTenEndless(50);
				has_top_ten = true;
				ShowIcon();
			}
			return;
		}
		if (cat == "friends")
		{
			facebook_invite_button.DOScaleY(1f, 0.2f);
			border.DOColor(friends_color, 0.2f);
			gradient.DOColor(friends_color, 0.2f);
			if (has_friends)
			{
				ShowCategory(Displayed.FRIENDS);
			}
			else
			{
				PlayFabController.playfab_control.GetFriendsLeaderboardEndless();
				has_friends = true;
				ShowIcon();
			}
			return;
		}
		if (cat == "yesterday")
		{
			facebook_invite_button.DOScaleY(0f, 0.2f);
			border.DOColor(yesterdays_color, 0.2f);
			gradient.DOColor(yesterdays_color, 0.2f);
			if (has_yesterdays_top_ten)
			{
				ShowCategory(Displayed.YESTERDAYS_TOP_TEN);
			}
			else
			{
				PlayFabController.playfab_control.GetYesterdaysTopTenEndless();
				has_yesterdays_top_ten = true;
				ShowIcon();
			}
			return;
		}
		if (cat == "alltime")
		{
			facebook_invite_button.DOScaleY(0f, 0.2f);
			border.DOColor(all_time_color, 0.2f);
			gradient.DOColor(all_time_color, 0.2f);
			if (has_all_time)
			{
				ShowCategory(Displayed.ALL_TIME);
				return;
			}
			PlayFabController.playfab_control.GetAllTimeEndless();
			has_all_time = true;
			ShowIcon();
		}
	}

	public void ShowCategory(Displayed cat)
	{
		// Each row is shown only when its e_category matches the chosen category, so one pass both
		// shows and hides.
		foreach (PlayerRecord record in records)
		{
			if (record.e_category == cat)
			{
				record.gameObject.SetActive(value: true);
			}
			else
			{
				record.gameObject.SetActive(value: false);
			}
		}
		current = cat;
	}

	public void ShowIcon()
	{
		// Grows the icon over 0.1 seconds while it turns 90 degrees per second without end.
		loading_icon.DOScale(1f, 0.1f);
		// Loops until HideIcon kills it.
		loading_icon.DORotate(new Vector3(0f, 0f, 90f), 1f, RotateMode.LocalAxisAdd).SetLoops(-1);
	}

	public void HideIcon()
	{
		// DOKill stops the endless rotation and any scale tween still running. It must run before
		// the new scale tween, or it would cancel that tween too.
		loading_icon.DOKill();
		loading_icon.DOScale(0f, 0.1f);
	}

	public void LoadEndlessLevel()
	{
		Controller.c.LoadLevel("EN1");
	}

	public void LoadPreviousScene()
	{
		// Passes the active scene's name as the second argument of LoadScene.
		Controller.c.LoadScene("ChallengeSelect", SceneManager.GetActiveScene().name);
	}

	public void LoadMenu()
	{
		Controller.c.LoadScene("Menu", SceneManager.GetActiveScene().name);
	}

	public void InviteFacebookFriends()
	{
		FacebookController.fbc.InviteFriends();
	}
}
