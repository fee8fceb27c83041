/*
 * Shows a "saved" indicator. It turns on the particle object, scales the text open and fills the
 * circle. The text stays for about 2 s, then closes while the circle empties and the particles are
 * switched off. The waits use scaled time, so a timeScale of 0 would hold the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class SavedNotif : MonoBehaviour
{
    public Image circle;
    public RectTransform saved_text_rect;
    public GameObject ps;

    public bool is_showing;

    public void Trigger()
    {
        StartCoroutine(triggerCO());
    }

    public IEnumerator triggerCO()
    {
        ps.SetActive(true);
        ps.GetComponent<UnscaledTimeParticles>().enabled = true;

        saved_text_rect.DOScaleY(1, 0.2f);

        // The circle starts filling 0.1 s after the text starts opening.
        yield return new WaitForSeconds(0.1f);
        circle.DOFillAmount(1, 1f).SetEase(Ease.InExpo);

        yield return new WaitForSeconds(2f);
        saved_text_rect.DOScaleY(0, 0.2f);


        yield return new WaitForSeconds(0.2f);

        circle.DOFillAmount(0, 0.5f).SetEase(Ease.OutExpo);
        ps.GetComponent<UnscaledTimeParticles>().enabled = true;

        // Particles are hidden as soon as the circle starts emptying, not after it finishes.
        ps.SetActive(false);
    }
}
