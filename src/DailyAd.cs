/*
 * Daily rewarded-ad button that is enabled only when PlayFab reports an ad can be watched, and
 * that shows today's count out of three. Start dims the button first. Once the player is logged
 * in, it either requests a check-in when no streak is known or applies the cached values. Later
 * results arrive through the DailyAdData event while the object is enabled. Watching an ad
 * disables the trigger, and the result handler reports to PlayFab and analytics and grants credits
 * for a finished ad.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using Lean.Localization;
using SVGImporter;
using UnityEngine.UI;

public class DailyAd : MonoBehaviour
{
	public SVGImporter.SVGImage AdGraphic;
	public SVGImporter.SVGImage cover;
	public EventTrigger et;
	public TextMeshProUGUI amountWatched;

	private void Start ()
    {
		DisableAdWatch();

		if (PlayFabController.playfab_control.logged_in)
        {
			if(PlayFabController.playfab_control.currentAdStreak == string.Empty)
            {
				PlayFabController.playfab_control.RunDailyAds("CheckInAds");
			}
			else
            {
                UpdateAdButton(PlayFabController.playfab_control.aDWatchable, PlayFabController.playfab_control.currentAdStreak);
            }

		}
	}

    private void OnEnable()
    {
        // The handler is removed again in OnDisable, so a disabled button gets no updates.
        PlayFabController.DailyAdData += this.UpdateAdButton;
    }

    private void OnDisable()
    {
        PlayFabController.DailyAdData -= this.UpdateAdButton;
    }

    private void UpdateAdButton(bool canWatch, string streak)
    {
        if(canWatch)
        {
			EnableAdWatch();
        }
		else
        {
			DisableAdWatch();
        }

		UpdateUI(streak);
    }

    //Methods
    public void WatchDailyAd()
	{
		// The trigger is disabled before showing, so no second ad can be requested. It is
		// re-enabled here only when no ad is ready; otherwise the PlayFab reply sets the state.
		et.enabled = false;
		print("<color=green>watched a daily ad</color>");
		if (Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = HandleShowResult;
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			Debug.Log("Ad not ready!");
			et.enabled = true;
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		string sceneName = SceneManager.GetActiveScene().name;//using SceneManager.GetActiveScene().name instead of Controller.c.current_level.scene_name because by the time that AD is completed Controller.c.current_level.scene_name == "menu_scene"
		// Only a finished ad counts as a daily watch; otherwise the check-in re-enables the button.
		PlayFabController.playfab_control.RunDailyAds(result == ShowResult.Finished ? "WatchAd" : "CheckInAds");
		switch (result)
		{
			case ShowResult.Finished:
				// A finished ad grants 1000 credits, tagged with the active scene's name.
				PlayFabController.playfab_control.AddCurrency(PlayFabController.VCURRENCY.CR, 1000, PlayFabController.GA_EVENT_ITEMTYPE.adWatch, sceneName);
				GameAnalyticsController.ga_control.DesignEvent("DailyAd:" + sceneName + ":finished");
				break;
			// A skipped ad sends no analytics event.
			case ShowResult.Failed:
				GameAnalyticsController.ga_control.DesignEvent("DailyAd:" + sceneName + ":failed");
				break;
		}
	}

	//helpers
	private void EnableAdWatch()
    {
		et.enabled = true;
		AdGraphic.DOFade(1f, 0.5f);
		cover.DOFade(0f, 0.5f);
	}

	private void DisableAdWatch()
    {
		et.enabled = false;
		AdGraphic.DOFade(0.25f, 0.5f);
		cover.DOFade(0.5f, 0.5f);
	}

	private void UpdateUI(string streak)
    {
		// A streak of "2" shows "2/3" followed by the translated text for Today.
		LocalizationController.loc.SetText(amountWatched, streak + "/3 " +  
			LeanLocalization.GetTranslationText("Today"));
    }
}
