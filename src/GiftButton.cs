/*
 * Shows how long until the next explore gift is ready, or a shaking gift with a "Collect" label
 * once it is due, and opens the Explore scene when tapped. Setup runs on Start and again whenever
 * PlayFabController raises checkExploreVars, so the display follows fresh server data. The
 * remaining seconds come from the server value, adjusted by the real time since startup and the
 * correction that GiftPanel records at collection. The Counter coroutine then counts down once per
 * real second and switches the label to "Collect" when it runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;
using Lean.Localization;

public class GiftButton : MonoBehaviour
{
    public RectTransform gift_image;
    public TextMeshProUGUI text;
    System.TimeSpan time_left;
    long seconds_left;

    void Start()
    {
        Setup();
    }

    private void OnEnable()
    {
        PlayFabController.checkExploreVars += Setup;
    }

    private void OnDisable()
    {
        PlayFabController.checkExploreVars -= Setup;
    }

    public void Setup()
    {
        if (!PlayFabController.playfab_control.has_explore_data)
        {
            text.text = "Searching...";
            LocalizationController.loc.SetText(text, LeanLocalization.GetTranslationText("Searching..."));
            return;
        }

        // The server count is offset by time since startup, plus the startup time recorded at the
        // last collection; e.g. 3600 from the server, 250 s since startup and a correction of 100
        // gives 3450.
        seconds_left = PlayFabController.playfab_control.seconds_left - (int)Time.realtimeSinceStartup + Controller.c.gift_time_correction;
        if (seconds_left < 0)
        {
            gift_image.DOKill();
            // A loop count of -1 keeps the shake repeating until DOKill stops it.
            gift_image.DOShakeRotation(1, new Vector3(0, 0, 25), 8, 90, true).SetLoops(-1);
            LocalizationController.loc.SetText(text, LeanLocalization.GetTranslationText("Collect"));
        }
        else
        {
            gift_image.DOKill();
            StartCoroutine(Counter());
        }
    }

    public void KillButton()
    {
        gift_image.DORotate(new Vector3(0, 0, 0), 0.1f);
        // Passing true completes the tweens before killing them, so the rotation just started
        // snaps straight to zero.
        gift_image.DOKill(true);
    }

    public IEnumerator Counter()
    {
        // Zero is still shown before exiting; starting at 2 displays 2, 1, 0, then "Collect" a
        // second later.
        while (seconds_left > -1)
        {
            time_left = System.TimeSpan.FromSeconds(seconds_left);
            // The "c" TimeSpan format gives hh:mm:ss, so 3661 seconds shows as 01:01:01.
            text.text = string.Format("<#FFFFFF>{0:c}</color>", time_left);
            seconds_left--;
            yield return new WaitForSecondsRealtime(1);
        }

        LocalizationController.loc.SetText(text, LeanLocalization.GetTranslationText("Collect"));
    }

    public void LoadExplore()
    {
        if (PlayFabController.playfab_control.has_explore_data)
        {
            Controller.c.LoadScene("Explore", SceneManager.GetActiveScene().name);
        }
        else
        {
            FindObjectOfType<InfoBox>().Open(LeanLocalization.GetTranslationText("No Connection"), LeanLocalization.GetTranslationText("Error"), false);
        }
    }
}
