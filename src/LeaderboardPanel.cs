/*
 * Builds and animates the post-level leaderboard panel. Start stores the static lp and requests
 * the leaderboard around the player. While the panel is enabled, the PlayFabAroundLeaderboard
 * event creates one record row per entry. Show runs ShowCo, which closes the credits panel, slides
 * in the title, navigation and info sections in turn, and then fills in currency, level time and
 * best time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PlayFab;
using SVGImporter;
using PlayFab.ClientModels;
using TMPro;

public class LeaderboardPanel : MonoBehaviour
{
    public static LeaderboardPanel lp;

    public GameObject record_prefab;
    public Transform record_parent;

    [Header("Rect Transforms")]
    public RectTransform title_rect;
    public RectTransform nav_panel;
    public RectTransform info_panel;
    public RectTransform retry_button;

    [Header("Text Components")]
    public TextMeshProUGUI level_time;
    public TextMeshProUGUI best_time;
    public TextMeshProUGUI credits_text_button;

    public List<PlayerRecord> records;
    public List<PlayerLeaderboardEntry> around_list;

    public bool displayed;
    public bool has_around;

    void Start()
    {
        lp = this;
        PlayFabController.playfab_control.GetAroundLeaderboard();
    }

    void OnEnable()
    {
        // Because the handler is removed in OnDisable, results that arrive while the panel is
        // inactive produce no rows.
        PlayFabController.PlayFabAroundLeaderboard += GenerateAroundLeaderboard;
    }

    void OnDisable()
    {
        PlayFabController.PlayFabAroundLeaderboard -= GenerateAroundLeaderboard;
    }

    public void GenerateAroundLeaderboard()
    {
        around_list = PlayFabController.playfab_control.around_leaderboard;
        print("Generate Around Leaderboard");
        // Each call appends new rows to records and record_parent and keeps the earlier ones.
        foreach (PlayerLeaderboardEntry entry in around_list)
        {
            GameObject new_rec = Instantiate(record_prefab, record_parent);
            PlayerRecord rec = new_rec.GetComponent<PlayerRecord>();
            rec.Setup(entry, ChallengeCanvas.Displayed.AROUND);
            records.Add(rec);
            if (entry.PlayFabId == PlayFabController.playfab_control.playfab_id)
            {
            }
        }
        has_around = true;
    }

    public void Show()
    {
        // Once ShowCo sets displayed, later calls return at once.
        if (displayed)
            return;
        gameObject.SetActive(true);
        StartCoroutine(ShowCo());
    }

    public IEnumerator ShowCo()
    {
        print("Show leaderboard panel");
        displayed = true;
        Level current_lvl = Controller.c.current_level;
        StartCoroutine(CreditsPanel.cp.CloseCo());
        // Realtime waits keep the sequence running even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(0.3f);
        title_rect.DOAnchorPosY(-85, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        nav_panel.DOAnchorPosY(-240, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        info_panel.DOScaleY(1, 0.2f);

        credits_text_button.text = Storage.st.pd.GetTotalCurrency().ToString();

        var times = string.Format("{0,2:00.00000}", ScoreController.sc.time);
        // The time is rounded to five decimals and the last digit is dropped, so 12.345678 becomes
        // 12.34568 and is shown as 12.3456.
        level_time.text = times.Remove(times.Length - 1);
        // The stored time is negated and divided by 10000, so -653210 shows as 65.3210.
        best_time.text = string.Format("{0,2:00.0000}", -1f * PlayFabController.playfab_control.currentCircuitTime / 10000f);

        yield return new WaitForSecondsRealtime(1);
    }

    public void DisableRetryButton()
    {
        // Disabling the EventTrigger stops pointer events on the button, and the icons fade to 0.2
        // alpha.
        retry_button.GetComponent<EventTrigger>().enabled = false;
        // GetComponentsInChildren includes the button's own image as well as its icon.
        foreach (SVGImage icon in retry_button.GetComponentsInChildren<SVGImage>())
        {
            icon.DOFade(0.2f, 0.1f);
        }
    }
}
