/*
 * Drives the credits-screen boost button. It shows a fill bar for the remaining boost wait and
 * pulses the icon between two colors. On press it either plays a rewarded video or, when free,
 * passes the pointer-up to the credits panel. A finished ad or a free boost sets the controller's
 * boost timer to its full wait and opens the popup, while AfterBoost animates the bar to full
 * before showing the final panel. Failed, skipped or unavailable ads go straight to the final
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SVGImporter;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CreditBoostButton : MonoBehaviour {
	public Image bar;
	public RectTransform boost_bar_rect;
	public TextMeshProUGUI bar_value;
	public GameObject bar_ps;
	public bool pressed_boost;

	public AudioClip boostFillSFX, popupSFX;
	public Color yellow_flash, blue_flash;

	public SVGImage svg;

	public PlayerReward pr;

	public delegate void BoostAction();
	public static event BoostAction successful_boost;

	public EventTrigger trigger;
	public bool isFree;

	/// <summary>
	/// Set in Start to the most recently started instance, so other scripts can reach it
	/// statically.
	/// </summary>
	public static CreditBoostButton cbb;

	public CreditBoostPopup popup;

	// Use this for initialization
	void Start () 
	{
		cbb = this;
		trigger = GetComponent<EventTrigger>();
		if(Controller.c.credit_boost_timer > 0)
		{
			// Shows the wait that remained at level start as a fraction of the full wait, drawn
			// instantly with time 0; e.g. 300 of 600 gives 0.5, or 50%.
			float amount = ((((float)Controller.c.credit_boost_time_level_start))/ (Controller.c.CREDIT_BOOST_WAIT));
			SetBar(amount,0);
		}
		// A free button replaces its trigger entries with the free-boost handler and starts with
		// the trigger disabled.
		if(isFree)
		{
			ChangeEventTrigger();
			trigger.enabled = false;
		}
		// Fade1 and Fade2 start each other on completion, so the color pulse loops indefinitely.
		Fade1();

	}

	public void CloseCredits()
	{
		DisableButton();
		// A pressed boost reaches the final panel through its ad result or AfterBoost instead.
		if(!pressed_boost)
		{
			EndPanel.ep.ShowFinalPanel();
		}
		SoundFXController.s.StopSounds();
	}

	public void AfterBoost()
	{
		StartCoroutine(AfterBoostCo());
	}

	public IEnumerator AfterBoostCo()
	{
		print("afterboostco");
		SoundFXController.s.PlaySound(boostFillSFX);
		GetComponent<RectTransform>().DOScale(0f,0.2f);
		CreditsPanel.cp.next_button_rect.DOScale(0f,0.4f);
		SetBar(1,2);
		// Realtime waits keep the sequence running even when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(1);
		boost_bar_rect.DOShakeRotation(0.2f,new Vector3(0,0,10),10,10,true);
		bar_ps.SetActive(true);
		yield return new WaitForSecondsRealtime(2);

		EndPanel.ep.ShowFinalPanel();
	}

	public void Fade1()
	{
		svg.DOColor(yellow_flash,0.4f).OnComplete(Fade2);
	}

	public void Fade2()
	{
		svg.DOColor(blue_flash,0.4f).OnComplete(Fade1);
	}

	public void SetBar(float value,float time)
	{
		if(value < 0)
			{value = 0;}
		bar.enabled = true;
		bar_value.enabled = true;
		int percent = (int)(value*100);
		// Fractions below 1% would truncate to 0, so they show as 1%; e.g. 0.004 gives 1%.
		if(value < 0.01f && value > 0f)
		{
			percent = 1;
		}
		bar.DOFillAmount(value,time).SetEase(Ease.OutCirc);
		bar_value.text = percent.ToString() + "%";
	}

	public void WatchAdForBoost()
	{
		GetComponent<RectTransform>().DOScale(0f,0.4f);
		CreditsPanel.cp.next_button_rect.DOScale(0f,0.4f);
		GetComponent<EventTrigger>().enabled = false;
		// While the panel is busy, the ad is deferred through adWaiting; the button has already
		// shrunk and is disabled.
		if(CreditsPanel.cp.busy)
		{
			CreditsPanel.cp.adWaiting = true;
			return;
		}
		// An active boost timer blocks another ad.
		if(Controller.c.credit_boost_timer > 0)
		{
			return;
		}
		else
		{
			pressed_boost = true;
			if (Advertisement.IsReady("rewardedVideo"))
	        {
	        	var options = new ShowOptions();
	            options.resultCallback = HandleShowResult;
	            SoundFXController.s.StopSounds();
	            Advertisement.Show("rewardedVideo", options);
	        }
	        else
	        {
	        	print("Ad not ready!");
	        	SoundFXController.s.StopSounds();
	        	EndPanel.ep.ShowFinalPanel();
	        }
		}
	}

	void HandleShowResult(ShowResult result)
    {
    	// Every scene other than Shop is reported to analytics as Tracks.
    	string type = SceneManager.GetActiveScene().name;
    	if(type != "Shop")
    	{
    		type = "Tracks";
    	}
    	// Skipped results send no event.
    	switch (result)
    	{
    		case ShowResult.Finished:
    		GameAnalyticsController.ga_control.DesignEvent("BoostAd:"+type+":finished");
    		// Both fields get the full wait, so a later Start reads them as a full bar.
    		Controller.c.credit_boost_timer = Controller.c.CREDIT_BOOST_WAIT;
        	Controller.c.credit_boost_time_level_start = Controller.c.CREDIT_BOOST_WAIT;
        	popup.Open();
        	SoundFXController.s.PlaySound(popupSFX);
            break;
	    	case ShowResult.Failed:
	    	GameAnalyticsController.ga_control.DesignEvent("BoostAd:"+type+":failed");
            EndPanel.ep.ShowFinalPanel();
            break;
	    	case ShowResult.Skipped:
            EndPanel.ep.ShowFinalPanel();
            break;
    	}
    }

    public void ChangeEventTrigger()
    {
    	EventTrigger.Entry entry_Drag= new EventTrigger.Entry();
		entry_Drag.eventID = EventTriggerType.PointerUp;
		entry_Drag.callback.AddListener((data) => CreditsPanel.cp.FreeCreditsBooster((PointerEventData)data));

		// Clearing first leaves the free-boost handler as the only entry.
		trigger.triggers.Clear();
		trigger.triggers.Add(entry_Drag);
    }

    public void FreeBoost()
    {
    	SoundFXController.s.StopSounds();
    	GameAnalyticsController.ga_control.DesignEvent("PlayerReward:FreeBoost");
    	Controller.c.credit_boost_timer = Controller.c.CREDIT_BOOST_WAIT;
        Controller.c.credit_boost_time_level_start = Controller.c.CREDIT_BOOST_WAIT;
    	popup.Open();
    	SoundFXController.s.PlaySound(popupSFX);
    }

    void DisableButton()
    {
    	GetComponent<EventTrigger>().enabled = false;
    }

}
