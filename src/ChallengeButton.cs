/*
 * Reveals a challenge button once the PlayFab account info says the challenge is available, and
 * wobbles its trophy icon in an endless loop. Start subscribes AdjustButton to GotAccountInfo and
 * also calls it directly if the info has already arrived, so the button updates whether the info
 * comes before or after this object starts.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using TMPro;
using UnityEngine;

#pragma warning disable 0067, 0169
public class ChallengeButton : MonoBehaviour
{
    public TextMeshProUGUI notificaton_text;
    public SVGImage border_image, gradient_image, trophy_image, notif_image;

    private void Start()
    {
        PlayFabController.GotAccountInfo += AdjustButton;
        if (PlayFabController.playfab_control.showChallenge  && PlayFabController.playfab_control.got_account_info)
        {
            AdjustButton();
        }
        // The wobble runs for as long as this GameObject stays active.
        StartCoroutine(thing());
    }
    public IEnumerator thing() {
        // Each cycle waits 0.6 s, then swings the trophy through ±2.5°, ±1.5° and ±0.5° before
        // returning to 0°, about 1.5 s in all. Each wait matches its tween's duration, so the
        // tweens never overlap. Scaled-time waits pause the loop when the time scale is zero.
        while (true) {
            yield return new WaitForSeconds(0.6f);
            trophy_image.rectTransform.DORotate(new Vector3(0, 0, 2.5f), 0.1f);
            yield return new WaitForSeconds(0.1f);
            trophy_image.rectTransform.DORotate(new Vector3(0, 0, -2.5f), 0.2f);
            yield return new WaitForSeconds(0.2f);
            trophy_image.rectTransform.DORotate(new Vector3(0, 0, 1.5f), 0.125f);
            yield return new WaitForSeconds(0.125f);
            trophy_image.rectTransform.DORotate(new Vector3(0, 0, -1.5f), 0.25f);
            yield return new WaitForSeconds(0.25f);
            trophy_image.rectTransform.DORotate(new Vector3(0, 0, 0.5f), 0.05f);
            yield return new WaitForSeconds(0.05f);
            trophy_image.rectTransform.DORotate(new Vector3(0,0,-0.5f), 0.1f);
            yield return new WaitForSeconds(0.1f);
            trophy_image.rectTransform.DORotate(new Vector3(0,0,0), 0.08f);
            yield return new WaitForSeconds(0.08f);
            
        }
    }
    private void OnDisable()
    {
        PlayFabController.GotAccountInfo -= AdjustButton;
    }
    public void AdjustButton()
    {
        // When the challenge is unavailable, only clicks are turned off; the images keep their
        // current alpha.
        if (PlayFabController.playfab_control.showChallenge  && PlayFabController.playfab_control.got_account_info)
        {
            border_image.raycastTarget = true;
            border_image.DOFade(1, 0.2f);
            gradient_image.DOFade(1, 0.2f);
            trophy_image.DOFade(1, 0.2f);
            notif_image.DOFade(1, 0.2f);
        }
        else
        {
            border_image.raycastTarget = false;
        }
       
    }
}
