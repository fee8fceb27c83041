/*
 * Plays the sequence for opening an explore gift and revealing its reward, with an optional
 * rewarded ad that doubles it. CollectReward sends the collect request, and the reward reveal
 * starts only when PlayFabController raises collectExploreReward with the amounts, which
 * ShowReward turns into a timed coroutine. The open flag is set when the reveal finishes and gates
 * ClosePanelReward, which fades the panel and hands control back to ExploreController. The double
 * button shows a rewarded video; a finished ad grants the same amounts again and shows the doubled
 * totals. All waits use real time, so the sequence does not depend on Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SVGImporter;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using TMPro;

public class GiftPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this panel has started.
    /// </summary>
    public static GiftPanel gp;
    public RectTransform reward_backing, gemImage, creditImage, TwoTimesButton, nextButton, gift_image;
    public SVGImage gradient, border, backing;
    public TextMeshProUGUI creditValue, gemValue;
    public GameObject xplode;
    public AudioClip expandSFX, xplodeSFX, preXplodeSFX;
    public Color gradient_2x, border_2x;
    public int credit_reward, gem_reward;
    /// <summary>
    /// collected makes CollectReward send its request only once per instance; open is true from the
    /// end of the reveal until a close begins.
    /// </summary>
    public bool collected, open;

    void Start()
    {
        gp = this;
    }

    private void OnEnable()
    {
        PlayFabController.collectExploreReward += ShowReward;
    }

    private void OnDisable()
    {
        PlayFabController.collectExploreReward -= ShowReward;
    }

    public void ShowGift()
    {
        backing.enabled = true;
        backing.DOFade(0.9f, 0.2f);
        gift_image.DOScale(5, 0.2f).SetEase(Ease.InBounce);
    }

    public void ShowReward(int credits, int gems)
    {
        StartCoroutine(ShowShowRewardCO(credits, gems));
    }

    public IEnumerator ShowShowRewardCO(int credits, int gems)
    {
        // Records the real time of collection; GiftButton adds this to its countdown, cancelling
        // out the time that passed before this point.
        Controller.c.gift_time_correction = (int)Time.realtimeSinceStartup;
        credit_reward = credits;
        gem_reward = gems;
        creditValue.text = "+" + credits;
        gemValue.text = "+" + gems;
        gift_image.DOKill();
        gift_image.DOScale(0f, 0.2f);
        xplode.SetActive(true);
        SoundFXController.s.PlaySound(preXplodeSFX);
        SoundFXController.s.PlaySound(xplodeSFX);
        // Leaves one second for the explosion effect before the reward box grows and its icons pop
        // in, 0.1 s apart.
        yield return new WaitForSecondsRealtime(1f);
        reward_backing.DOSizeDelta(new Vector2(400, 280), 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        creditImage.DOScale(1, 0.2f).SetEase(Ease.InElastic);
        yield return new WaitForSecondsRealtime(0.1f);
        creditValue.rectTransform.DOScale(1, 0.2f).SetEase(Ease.InElastic);
        yield return new WaitForSecondsRealtime(0.1f);
        gemImage.DOScale(1, 0.2f).SetEase(Ease.InElastic);
        yield return new WaitForSecondsRealtime(0.1f);
        gemValue.rectTransform.DOScale(1, 0.2f).SetEase(Ease.InElastic);
        yield return new WaitForSecondsRealtime(0.2f);
        TwoTimesButton.DOScale(1, 0.2f);
        nextButton.DOScale(1, 0.2f);
        yield return new WaitForSecondsRealtime(0.2f);
        // Loops until the DOKill calls in ClosePanelRewardCO, drawing attention to the double
        // button.
        TwoTimesButton.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 2f, 1, 1).SetLoops(-1).SetEase(Ease.Linear);
        open = true;
    }

    public void ClosePanelReward()
    {
        if(open)
            StartCoroutine(ClosePanelRewardCO());
    }

    public IEnumerator ClosePanelRewardCO()
    {
        // Cleared at once, so a second tap on Next during the fade starts no second close.
        open = false;
        StopCoroutine(ShowBonusCO());
        TwoTimesButton.DOKill();
        nextButton.DOKill();
        creditImage.DOScale(0, 0.1f).SetEase(Ease.InElastic);
        creditValue.rectTransform.DOScale(0, 0.1f).SetEase(Ease.InElastic);
        gemImage.DOScale(0, 0.1f).SetEase(Ease.InElastic);
        gemValue.rectTransform.DOScale(0, 0.1f).SetEase(Ease.InElastic);
        TwoTimesButton.DOScale(0, 0.1f);
        nextButton.DOScale(0, 0.1f);
        reward_backing.DOSizeDelta(new Vector2(0, 280), 0.2f);
        backing.DOFade(0, 0.2f);
        yield return new WaitForSecondsRealtime(0.2f);
        backing.enabled = false;
        // Runs only after the 0.2 s fade, so the backing is hidden before ExploreController
        // updates.
        ExploreController.ec.CheckState(false);
    }

    public void CollectReward()
    {
        if (!collected)
        {
            collected = true;
            gift_image.DOKill();
            gift_image.DOScale(2, 1f);
            SoundFXController.s.PlaySound(expandSFX);
            // Nothing more happens here; the reveal waits for PlayFabController to raise
            // collectExploreReward, which reaches ShowReward.
            PlayFabController.playfab_control.CollectExplore();
        }
    }

    public void WatchAdForBonus()
    {
        // If the "rewardedVideo" placement is not ready, the tap only logs and both buttons stay
        // visible.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Hides both buttons instantly (duration 0) while the ad plays; HandleShowResult
            // decides whether they return.
            TwoTimesButton.DOScale(0, 0f);
            nextButton.DOScale(0, 0f);

            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            print("Ad not ready!");
        }
    }

    public IEnumerator ShowBonusCO()
    {
        // Grants the base reward a second time, so the total is double; e.g. 50 credits and 5 gems
        // are added again and the panel then shows +100 and +10.
        PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, credit_reward, PlayFabController.GA_EVENT_ITEMTYPE.adWatch, SceneManager.GetActiveScene().name);
        PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.GE, gem_reward, PlayFabController.GA_EVENT_ITEMTYPE.adWatch, SceneManager.GetActiveScene().name);

        yield return new WaitForSecondsRealtime(0.5f);

        border.DOColor(border_2x, 0.2f);
        gradient.DOColor(gradient_2x, 0.2f);
        creditValue.text = "+" + (credit_reward * 2);
        gemValue.text = "+" + (gem_reward * 2);
        creditValue.rectTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.2f,1,1);
        gemValue.rectTransform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.2f, 1, 1);
        SoundFXController.s.PlaySound(preXplodeSFX);
        SoundFXController.s.PlaySound(xplodeSFX);

        yield return new WaitForSecondsRealtime(0.5f);

        // Only Next comes back, so the double button cannot be used a second time.
        nextButton.DOScale(1, 0f);
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // A finished ad keeps both buttons hidden; ShowBonusCO brings back only Next once the
            // bonus is shown.
            case ShowResult.Finished:
                GameAnalyticsController.ga_control.DesignEvent("ExploreAd:finished");
                TwoTimesButton.DOScale(0, 0f);
                nextButton.DOScale(0, 0f);
                StartCoroutine(ShowBonusCO());
                break;
            case ShowResult.Failed:
                GameAnalyticsController.ga_control.DesignEvent("ExploreAd:failed");
                // A failed or skipped ad restores both buttons so the player can retry or continue.
                TwoTimesButton.DOScale(1, 0f);
                nextButton.DOScale(1, 0f);
                break;
            case ShowResult.Skipped:
                TwoTimesButton.DOScale(1, 0f);
                nextButton.DOScale(1, 0f);
                break;
        }
    }
}
