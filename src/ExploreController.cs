/*
 * Runs the explore countdown. On start, CheckState works out the seconds left; if any remain, it
 * starts the rocket flying and runs Counter, and if none remain, it plays the short collect
 * sequence and shows a searching label. Counter rewrites the label once per real-time second. When
 * seconds_left drops below zero, Counter calls CheckState with false, which lands the rocket.
 */
using Lean.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ExploreController : MonoBehaviour
{
    public static ExploreController ec;
    public TextMeshProUGUI time_remaining_text;
    public TimeSpan time_left;
    public long seconds_left;
    public ExploreRocket rocket;

    // Start is called before the first frame update
    void Start()
    {
        ec = this;
        CheckState(true);
        MusicController.mu_control.FadeInLevelMusic();
    }

    public void CheckState(bool initial)
    {
        // Truncated real time since startup is subtracted and the correction added: e.g. 300 from
        // PlayFab, 120.7 seconds since startup (cast to 120) and a correction of 5 give 185.
        seconds_left = PlayFabController.playfab_control.seconds_left - (int)Time.realtimeSinceStartup + Controller.c.gift_time_correction;
        if (seconds_left <= 0)
        {
            if (initial){
                rocket.InitialCollect();
                LocalizationController.loc.SetText(time_remaining_text, LeanLocalization.GetTranslationText("Searching..."));
                
            }
            else{
                rocket.StopFlying();
            }
        }
        else
        {
            rocket.StartFlying();
            StartCoroutine(Counter());
        }
    }

    public IEnumerator Counter()
    {
        // The loop also runs at 0, so the label shows 00:00:00 for one second; when
        // CheckState(false) then recomputes, the value is not above zero, so the rocket stops.
        while (seconds_left > -1)
        {
            time_left = TimeSpan.FromSeconds(seconds_left);
            if (LeanLocalization.CurrentLanguage == "Finnish")
            {
                // For these two languages the translation must hold a '#': the text before it goes
                // ahead of the coloured time and the text after it follows the time.
                string ori_words = LeanLocalization.GetTranslationText("Arriving in");
                var split_ori_words = ori_words.Split('#');
                string full_time_string = string.Format(split_ori_words[0]+" <#2AFFFF>{0:c}</color>", time_left);
                full_time_string = string.Format(split_ori_words[0] + " <#2AFFFF>{0:c}</color>", time_left);
                full_time_string = full_time_string + " " + split_ori_words[1];
                LocalizationController.loc.SetText(time_remaining_text, full_time_string);
            }
            else if (LeanLocalization.CurrentLanguage == "Chinese")
            {
                string ori_words = LeanLocalization.GetTranslationText("Arriving in");
                var split_ori_words = ori_words.Split('#');
                string full_time_string = string.Format(split_ori_words[0] + " <#2AFFFF>{0:c}</color>", time_left);
                full_time_string = string.Format(split_ori_words[0] + " <#2AFFFF>{0:c}</color>", time_left);
                full_time_string = full_time_string + " " + split_ori_words[1];
                LocalizationController.loc.SetText(time_remaining_text, full_time_string);
            }
            else
            {
                // {0:c} prints the TimeSpan as [d.]hh:mm:ss, e.g. 3725 seconds gives 01:02:05,
                // wrapped in a colour tag.
                LocalizationController.loc.SetText(time_remaining_text, string.Format(LeanLocalization.GetTranslationText("Arriving in") + " <#2AFFFF>{0:c}</color>", time_left));
            }
            seconds_left -= 1;
            yield return new WaitForSecondsRealtime(1);
        }
        CheckState(false);
    }
}
