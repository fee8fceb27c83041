/*
 * End-of-level panel that counts the earned credits up on screen. It doubles the count when a
 * credit boost was running at level start, then either offers the boost or moves on to the final
 * panel. Show stops the player, runs Setup to register the static instance and event system,
 * slides the panel's pieces in and starts creditsFX. While canSkip is set, Update lets a new touch
 * that is not over a UI element call SkipCreditsCounting. DoubleAfter counts from the earned
 * amount up to double after a boost is taken, and CloseCo slides everything away and stops the
 * bottom particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class CreditsPanel : MonoBehaviour
{
    public static CreditsPanel cp;

    [Header("Audio Clips")] public AudioClip credits_finish;
    public AudioClip credits_calculating;
    
    [Header("Other")]
    public CreditBoostButton boost_button;
    public RectTransform next_button_rect, boost_button_rect;
    public TextMeshProUGUI credits;
    public RectTransform boost_bar, credits_title_rect, big_credit;
    public GameObject bottomParticles;
    public RectTransform darkScreen, freeBoostPopup;
    public bool busy = false;
    public bool adWaiting = false;
    public int display_val = 0;
    public float val = 0f;
    private EventSystem es;
    public bool canSkip = false;
    public PlayerReward pr;
    public Color32 yellow;
    public RectTransform double_stars_imgs;

    private void Start()
    {
        
    }

    private void Update()
    {
        if (canSkip && Input.touchCount > 0)
        {
            // Only the newest touch is checked, and only on the frame it begins. A touch over a UI
            // object is ignored, so pressing a button does not also skip the count.
            Touch aTouch = Input.GetTouch(Input.touchCount - 1);
            if (aTouch.phase == TouchPhase.Began)
            {
                if (es.IsPointerOverGameObject(aTouch.fingerId))
                    return;

                SkipCreditsCounting();
            }
        }
    }

    private void Setup()
    {
        cp = this;
        es = EventSystem.current;
        GameObject credit_text = GameObject.Find("s1");
        if (credit_text != null)
        {
            // A zero-duration scale tween hides the object named s1 at once.
            credit_text.GetComponent<RectTransform>().DOScale(0f, 0f);
        }

        // The free-boost reward is looked up only in scene E1. The button becomes free when that
        // reward exists and has not been collected.
        if (Controller.c.current_level.scene_name == "E1")
        {
            boost_button.pr = PlayFabController.playfab_control.p_rewards_list.Find(t => t.name == "FreeBoost");
            if (boost_button.pr != null && !boost_button.pr.collected) boost_button.isFree = true;
        }
    }

    public void Show()
    {
        print("credits panel show");
        Player.p.StopPlayer();
        this.gameObject.SetActive(true);
        // Setup runs before creditsFX, so es is set by the time canSkip lets Update use it.
        Setup();
        if (Storage.st.pd.twocreditsIAP)
        {
            double_stars_imgs.DOScaleY(1f, 0.2f);
            credits_title_rect.GetComponent<SVGImporter.SVGImage>().DOColor(yellow, 0.2f);
        }
        
        credits_title_rect.DOAnchorPosY(-85f, 0.2f);
        boost_bar.DOAnchorPosY(-150f, 0.2f);
        busy = true;
        // With no boost at level start, the boost button is shown, and the next button too unless
        // the boost is free. Otherwise only the credits text moves in.
        if (Controller.c.credit_boost_time_level_start <= 0f)
        {
            boost_button_rect.DOScale(1f, 0.2f);

            if (!boost_button.isFree)
                next_button_rect.DOScale(1f, 0.2f);
            
            credits.GetComponent<RectTransform>().DOAnchorPosY(50f, 0.2f);
        }
        else
        {
            credits.GetComponent<RectTransform>().DOAnchorPosY(50f, 0.2f);
        }
        StartCoroutine(creditsFX());
    }

    public IEnumerator CloseCo()
    {
        print("Close credits panel");

        ParticleSystem bottom_ps = bottomParticles.GetComponent<ParticleSystem>();
        var bottom_em = bottom_ps.emission;
        // Zeroing the emission rate and clearing the child's bursts stops new particles, while
        // live ones finish on their own.
        bottom_em.rateOverTime = new ParticleSystem.MinMaxCurve(0f);
        ParticleSystem bottom_ps_child = bottomParticles.transform.GetChild(0).GetComponent<ParticleSystem>();
        var bottom_em_child = bottom_ps_child.emission;
        bottom_em_child.SetBursts(new ParticleSystem.Burst[] { });

        // Each piece starts 0.1 s after the previous one and tweens over 0.2 s, so the moves
        // overlap.
        credits_title_rect.DOAnchorPosY(400f, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        boost_button_rect.DOScale(0f, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        next_button_rect.DOScale(0f, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        boost_bar.DOAnchorPosY(-800f, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        credits.GetComponent<RectTransform>().DOAnchorPosY(-700f, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        big_credit.DOAnchorPosY(-700f, 0.2f);
    }

    public IEnumerator creditsFX()
    {
        val = (float)ScoreController.sc.creditsEarned;
        display_val = 0;
        // The step delay shrinks as the total grows: 25 credits gives 0.075 - 0.025 = 0.05 s per
        // step. The delay reaches zero at 75 credits and is negative above that.
        float speed = 0.075f - val / 1000f;

        canSkip = true;
        // The test is <=, so the text ends on val and display_val finishes one past it; for 25
        // credits it shows +0 to +25 and leaves display_val at 26.
        while (display_val <= val)
        {
            credits.text = string.Format("+{0}", display_val);
            ++display_val;
            SoundFXController.s.PlaySound(credits_calculating);
            yield return new WaitForSecondsRealtime(speed);
        }
        canSkip = false;

        credits.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.2f, 0.2f, 1f), 0.2f, 1, 1);
        yield return new WaitForSecondsRealtime(0.1f);
        SoundFXController.s.PlaySound(credits_finish);
        yield return new WaitForSecondsRealtime(0.1f);

        // With a boost active at level start, counting continues from where the first loop stopped
        // up to double; 25 earned goes on from 26 to 50.
        if (Controller.c.credit_boost_time_level_start > 0f)
        {
            boost_button.SetBar(Controller.c.credit_boost_timer / Controller.c.CREDIT_BOOST_WAIT, 2f);
            val *= 2;
            canSkip = true;
            while (display_val <= val)
            {
                credits.text = string.Format("X2 <color=\"white\">+{0}</color>", display_val);
                ++display_val;
                SoundFXController.s.PlaySound(credits_calculating);
                yield return new WaitForSecondsRealtime(speed);
            }
            canSkip = false;

            credits.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.2f, 0.2f, 1f), 0.2f, 1, 1);
            yield return new WaitForSecondsRealtime(0.1f);
            SoundFXController.s.PlaySound(credits_finish);
        }

        busy = false;
        if (Controller.c.credit_boost_time_level_start <= 0f)
        {
            // The boost button's trigger is enabled only once the free-boost popup has finished
            // scaling in.
            if (CreditBoostButton.cbb.isFree)
            {
                darkScreen.gameObject.SetActive(true);
                next_button_rect.DOScaleY(0f, 0.1f);
                darkScreen.GetComponent<Image>().DOFade(0.5f, 0.2f);
                freeBoostPopup.gameObject.SetActive(true);
                freeBoostPopup.DOScaleY(1f, 0.4f).OnComplete(ActivateBoostButton);
            }
            else
            {
                // If adWaiting is set, the boost ad is started only now that counting has ended.
                if (adWaiting)
                {
                    CreditBoostButton.cbb.WatchAdForBoost();
                }
            }
        }
        else
        {
            yield return new WaitForSecondsRealtime(1f);
            EndPanel.ep.ShowFinalPanel();
        }
        // Copies the current boost timer into the level-start value, so later checks of
        // credit_boost_time_level_start see it.
        Controller.c.credit_boost_time_level_start = Controller.c.credit_boost_timer;
    }

    public void DoubleAfter()
    {
        StartCoroutine(DoubleAfterCo());
    }

    private IEnumerator DoubleAfterCo()
    {
        // Grants creditsEarned as currency once more before the doubling animation plays.
        PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, ScoreController.sc.creditsEarned, PlayFabController.GA_EVENT_ITEMTYPE.trackReward,
            Controller.c.current_level.scene_name);

        // These locals have the same names as the fields, and the count below uses them, not the
        // fields.
        float val = (float)ScoreController.sc.creditsEarned * 2;
        int display_val = ScoreController.sc.creditsEarned;
        // This uses a larger divisor than creditsFX; 25 earned gives val 50 and 0.075 - 50/1500 ≈
        // 0.042 s per step.
        float speed = 0.075f - val / 1500f;

        canSkip = true;
        while (display_val <= val)
        {
            credits.text = string.Format("X2 <color=\"white\"> +{0}", display_val);
            ++display_val;
            SoundFXController.s.PlaySound(credits_calculating);
            yield return new WaitForSecondsRealtime(speed);
        }
        canSkip = false;

        boost_button.AfterBoost();
    }

    public void SkipCreditsCounting()
    {
        // Jumps to ten below the total, so the last ten steps still play; val 200 with display_val
        // 30 jumps to 190. Nothing changes when the count is already within ten, and canSkip is
        // cleared only when a jump happens.
        if (display_val < (int)val - 10)
        {
            display_val = (int)val - 10;
            canSkip = false;
        }
    }

    public void FreeCreditsBooster(PointerEventData data)
    {
        print("Free boost called");
        // Close the popup, apply the boost, and claim the reward on PlayFab. The boost button's pr
        // is marked collected locally.
        next_button_rect.DOScale(0f, 0.4f);
        darkScreen.GetComponent<Image>().DOFade(0f, 0.2f);
        freeBoostPopup.DOScaleY(0f, 0.2f);
        CreditBoostButton.cbb.FreeBoost();
        PlayFabController.playfab_control.RequestPlayerReward(CreditBoostButton.cbb.pr.id);
        CreditBoostButton.cbb.pr.collected = true;
    }

    private void ActivateBoostButton()
    {
        CreditBoostButton.cbb.trigger.enabled = true;
    }
}
