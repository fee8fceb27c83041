/*
 * Runs the end-of-run panel for endless mode. Start asks PlayFabController for the leaderboard
 * around the player, and when the event fires, rows tagged AROUND are built under record_parent.
 * Show plays a staged slide-in that closes the credits panel and fills in the currency, this run's
 * meters and the level's best. It also offers a way to grey out the retry button and a shortcut to
 * the shop.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PlayFab.ClientModels;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class EndlessPanel : MonoBehaviour
{
	public static EndlessPanel endless_panel;

	public GameObject record_prefab;

	public Transform record_parent;

	[Header("Rect Transforms")]
	public RectTransform title_rect;

	public RectTransform nav_panel;

	public RectTransform info_panel;

	public RectTransform retry_button;

	[Header("Text Components")]
	public TextMeshProUGUI score;

	public TextMeshProUGUI best_score;

	public TextMeshProUGUI credits_text_button;

	public List<PlayerRecord> records;

	public List<PlayerLeaderboardEntry> around_list;

	public bool displayed;

	public bool has_around;

	/// <summary>
	/// OnEnable subscribes before Start runs, so the reply's event already has its handler.
	/// </summary>
	private void Start()
	{
		endless_panel = this;
		PlayFabController.playfab_control.GetAroundLeaderboardEndless();
	}

	private void OnEnable()
	{
		PlayFabController.PlayFabAroundEndlessLeaderboard += GenerateAroundLeaderboard;
	}

	private void OnDisable()
	{
		PlayFabController.PlayFabAroundEndlessLeaderboard -= GenerateAroundLeaderboard;
	}

	public void GenerateAroundLeaderboard()
	{
		// Also requests a ten-entry top-ten list while building the around rows.
		PlayFabController.playfab_control.GetTopTenEndless(10);
		around_list = PlayFabController.playfab_control.endless_around_leaderboard;
		print("Generate Around Leaderboard");
		foreach (PlayerLeaderboardEntry item in around_list)
		{
			GameObject obj = UnityEngine.Object.Instantiate(record_prefab, record_parent);
			PlayerRecord component = obj.GetComponent<PlayerRecord>();
			component.Setup(item, EndlessCanvas.Displayed.AROUND);
			records.Add(component);
		}
		has_around = true;
	}

	public void Show()
	{
		if (!displayed)
		{
			// The object is activated before StartCoroutine, because Unity can't start a coroutine
			// on an inactive object; the displayed flag stops a second Show from replaying the
			// animation.
			base.gameObject.SetActive(value: true);
			StartCoroutine(ShowCo());
		}
	}

	public IEnumerator ShowCo()
	{
		print("Show leaderboard panel");
		displayed = true;
		StartCoroutine(CreditsPanel.cp.CloseCo());
		// Staged timing: the credits panel closes first, then the title, nav bar and info panel
		// arrive 0.1 seconds apart. Realtime waits keep this working when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(0.3f);
		title_rect.DOAnchorPosY(-85f, 0.2f);
		yield return new WaitForSecondsRealtime(0.1f);
		nav_panel.DOAnchorPosY(-240f, 0.2f);
		yield return new WaitForSecondsRealtime(0.1f);
		info_panel.DOScaleY(1f, 0.2f);
		credits_text_button.text = Storage.st.pd.GetTotalCurrency().ToString();
		score.text = ScoreController.sc.meters + "m";
		best_score.text = Controller.c.current_level.best_time + "m";
		yield return new WaitForSecondsRealtime(1f);
	}

	public void DisableRetryButton()
	{
		// Disabling the EventTrigger stops taps, and the fade to 0.2 alpha shows the button is
		// off.
		retry_button.GetComponent<EventTrigger>().enabled = false;
		retry_button.GetComponent<SVGImage>().DOFade(0.2f, 0.1f);
		retry_button.GetComponentInChildren<SVGImage>().DOFade(0.2f, 0.1f);
	}

	public void LoadShop()
	{
		Controller.c.LoadScene("Shop", "Endless");
	}
}
