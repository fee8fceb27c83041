/*
 * Runs a challenge leaderboard screen. Start requests the top-ten board from PlayFabController,
 * and when the matching event fires, one record_prefab row is created under this transform for
 * each entry, tagged with a Displayed category. Rows from every category share the records list,
 * so switching tabs only turns rows on and off and never rebuilds them. The has_* flags mean
 * "requested", so a tab fetches its board only the first time it is opened. A loading icon spins
 * from the request until the callback, and a coroutine counts down to the challenge reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;
using TMPro;
using SVGImporter;
using DG.Tweening;
using System;

public class ChallengeCanvas : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it points at the most recently started instance.
    /// </summary>
    public static ChallengeCanvas cc;

    public GameObject record_prefab;
    public Scrollbar scrollbar;
    public TextMeshProUGUI time_remaining;
    public SVGImage border;
    public SVGImage gradient;

    public Color32 top_ten_color;
    public Color32 friends_color;
    public Color32 recruit_color;
    public Color32 yesterdays_color;

    /// <summary>
    /// Holds the rows of all categories together; the Generate methods append to it and nothing in
    /// this class removes entries.
    /// </summary>
    public List<PlayerRecord> records;

    public List<PlayerLeaderboardEntry> top_ten_list;
    public List<PlayerLeaderboardEntry> yesterdays_top_ten_list;
    public List<PlayerLeaderboardEntry> friends_list;

    public RectTransform facebook_invite_button;

    public RectTransform loading_icon;

    /// <summary>
    /// These flags turn true when a request is sent, not when its data arrives, so a second tab
    /// click during a pending fetch does not request again.
    /// </summary>
    public bool has_top_ten = false;
    public bool has_friends = false;
    public bool has_yesterdays_top_ten = false;

    public Displayed current;

    public enum Displayed { TOP_TEN, FRIENDS, AROUND, RECRUIT, YESTERDAYS_TOP_TEN, NONE }

    /// <summary>
    /// Set by GenerateTopTen and counted down by Counter.
    /// </summary>
    private int seconds_left;
    private TimeSpan time_left;

    void Start () {
        cc = this;

        // Marked before the request so that selecting the top-ten tab while it loads shows
        // existing rows instead of fetching twice.
        has_top_ten = true;
        ShowIcon();
        PlayFabController.playfab_control.GetTopTenChallenge();

        //Load if not loaded
        if (PlayFabController.playfab_control.currentCircuitTime == 0)
        {
            PlayFabController.playfab_control.GetCircuitStatistic();
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so these handlers are attached before Start sends its first
    /// request.
    /// </summary>
    void OnEnable()
    {
        //Add PlayFab Stuff
        PlayFabController.PlayFabChallengeLeaderboard += GenerateTopTen;
        PlayFabController.PlayFabFriendChallengeLeaderboard += GenerateFriendsList;
        PlayFabController.PlayFabYesterdaysChallengeLeaderboard += GenerateYesterdaysTopTen;
    }

    /// <summary>
    /// Unsubscribing here pairs with the subscriptions in OnEnable.
    /// </summary>
    void OnDisable()
    {
        PlayFabController.PlayFabChallengeLeaderboard -= GenerateTopTen;
        PlayFabController.PlayFabFriendChallengeLeaderboard -= GenerateFriendsList;
        PlayFabController.PlayFabYesterdaysChallengeLeaderboard -= GenerateYesterdaysTopTen;
    }

    public IEnumerator Counter()
    {
        // Ticks once per real-time second, so Time.timeScale does not affect it; if seconds_left
        // is already 0 or less, the text is left unchanged.
        while (seconds_left > 0)
        {
            time_left = TimeSpan.FromSeconds(seconds_left);

            // For example, 3725 seconds gives "1hrs 2mins 5s".
            time_remaining.text = string.Format(time_left.Hours + "hrs " + time_left.Minutes + "mins " + time_left.Seconds + "s", seconds_left);

            seconds_left--;
            yield return new WaitForSecondsRealtime(1);

        }
    }

    //Generate Lists
    public void GenerateTopTen()
    {

        // The reset time is converted to local time before being compared with DateTime.Now, and
        // the cast drops any fractional second; a reset 90.7 s away gives 90.
        seconds_left = (int)(PlayFabController.playfab_control.challenge_reset_time.ToLocalTime() - DateTime.Now).TotalSeconds;

        StartCoroutine(Counter());

        top_ten_list = PlayFabController.playfab_control.challenge_leaderboard;

        // Each entry becomes one row parented to this transform and tagged TOP_TEN, so
        // ShowCategory can filter it later.
        foreach (PlayerLeaderboardEntry p in top_ten_list){

            GameObject rec = Instantiate(record_prefab,transform);

            PlayerRecord rec_script = rec.GetComponent<PlayerRecord>();

            rec_script.Setup(p, Displayed.TOP_TEN);

            records.Add(rec_script);
        }

        // Called after the rows are added, so the new rows are shown and rows from other
        // categories are hidden.
        ShowCategory(Displayed.TOP_TEN);
        HideIcon();

    }

    public void GenerateYesterdaysTopTen()
    {

        yesterdays_top_ten_list = PlayFabController.playfab_control.yesterdays_challenge_leaderboard;

        foreach (PlayerLeaderboardEntry p in yesterdays_top_ten_list){

            GameObject rec = Instantiate(record_prefab,transform);

            PlayerRecord rec_script = rec.GetComponent<PlayerRecord>();

            rec_script.Setup(p, Displayed.YESTERDAYS_TOP_TEN);

            records.Add(rec_script);
        }

        ShowCategory(Displayed.YESTERDAYS_TOP_TEN);
        HideIcon();
    }


    public void GenerateFriendsList()
    {

        friends_list = PlayFabController.playfab_control.friends_leaderboard;

        foreach (PlayerLeaderboardEntry p in friends_list){

            GameObject rec = Instantiate(record_prefab,transform);

            PlayerRecord rec_script = rec.GetComponent<PlayerRecord>();

            rec_script.Setup(p, Displayed.FRIENDS);

            records.Add(rec_script);
        }

        ShowCategory(Displayed.FRIENDS);
        HideIcon();
    }

    /// <summary>
    /// Accepts "topten", "friends" or "yesterday"; any other string hides every row and changes
    /// nothing else.
    /// </summary>
    public void DisplayCategory(string cat){

        // Hides everything first, so nothing is shown while a first fetch is pending.
        foreach (PlayerRecord pr in records){
            pr.gameObject.SetActive(false);
        }

        if (cat == "topten"){

            // The invite button is scaled open only on the friends tab and collapsed on the
            // others.
            facebook_invite_button.DOScaleY(0,0.2f);

            border.DOColor(top_ten_color,0.2f);
            gradient.DOColor(top_ten_color,0.2f);

            if (has_top_ten == true)
            {
                ShowCategory(Displayed.TOP_TEN);
            }
            else
            {
                // Results come back through the PlayFabChallengeLeaderboard event to
                // GenerateTopTen, which builds and shows the rows.
                PlayFabController.playfab_control.GetTopTenChallenge();
                has_top_ten = true;
                ShowIcon();
            }

        }else if (cat == "friends"){

            facebook_invite_button.DOScaleY(1,0.2f);


            border.DOColor(friends_color,0.2f);
            gradient.DOColor(friends_color,0.2f);

            if (has_friends == true)
            {
                ShowCategory(Displayed.FRIENDS);
            }
            else
            {
                PlayFabController.playfab_control.GetFriendsLeaderboardChallenge();
                has_friends = true;
                ShowIcon();
            }

        }
        else if (cat == "yesterday")
        {

            facebook_invite_button.DOScaleY(0, 0.2f);

            border.DOColor(yesterdays_color, 0.2f);
            gradient.DOColor(yesterdays_color, 0.2f);

            if (has_yesterdays_top_ten == true)
            {
                ShowCategory(Displayed.YESTERDAYS_TOP_TEN);
            }
            else
            {
                PlayFabController.playfab_control.GetYesterdaysTopTenChallenge();
                has_yesterdays_top_ten = true;
                ShowIcon();
            }

        }
    }

    public void ShowCategory(Displayed cat){
        foreach (PlayerRecord pr in records){
            if (pr.category == cat){
                pr.gameObject.SetActive(true);
            }else{
                pr.gameObject.SetActive(false);
            }
        }
        current = cat;
        // Resets the scroll position to the scrollbar's value-1 end on every category change.
        scrollbar.value = 1;
    }

    public void ShowIcon(){
        loading_icon.DOScale(1,0.1f);
        // Adds 90 degrees per second on the local Z axis and loops until HideIcon kills it.
        loading_icon.DORotate(new Vector3(0,0,90),1,RotateMode.LocalAxisAdd).SetLoops(-1);

    }

    public void HideIcon(){
        // Kills the looping rotation and any scale tween still running before shrinking, which is
        // the only thing that stops the infinite loop.
        loading_icon.DOKill();
        loading_icon.DOScale(0,0.1f);

    }

    public void LoadChallengeCircuit()
    {
        Controller.c.LoadLevel(PlayFabController.playfab_control.current_challenge_scene_name);
    }

    public void LoadMenu()
    {
        // Passes the active scene's name along with the target scene.
        Controller.c.LoadScene("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public void LoadPreviousScene()
    {
        Controller.c.LoadScene("ChallengeSelect", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    public void InviteFacebookFriends()
    {
        FacebookController.fbc.InviteFriends();
    }
}
