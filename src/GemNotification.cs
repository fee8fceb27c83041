/*
 * Plays a gem-pickup banner: the backing, gem icon and "+amount" text scale in one after another,
 * a particle object shows for four seconds, and then they scale out in reverse order. Every tween
 * uses SetUpdate(true) and every wait is realtime, so the banner keeps running while
 * Time.timeScale is zero. is_showing is true from the start of the sequence until the final Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class GemNotification : MonoBehaviour
{
    public RectTransform backing, gem, plus_text;
    public GameObject ps;
    public bool is_showing;

    /// <summary>
    /// An earlier notice is stopped and Reset kills running tweens and zeroes every scale, so a new
    /// pickup restarts the animation from hidden.
    /// </summary>
    public void Pickup(int gem_amount)
    {
        StopAllCoroutines();
        Reset();
        ps.GetComponent<UnscaledTimeParticles>().enabled = true;
        StartCoroutine(pickupCO(gem_amount));
    }

    public IEnumerator pickupCO(int creds)
    {
        // The full sequence lasts about 5.2 real seconds: three 0.2 s steps in, a 4 s hold, then
        // three 0.2 s steps out.
        is_showing = true;
        backing.DOScale(1, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        gem.DOScale(0.7f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        plus_text.GetComponent<TextMeshProUGUI>().text = "+" + creds;
        plus_text.DOScale(1, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        ps.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(4f);
        plus_text.DOScale(0, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        gem.DOScale(0, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        backing.DOScale(0, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        Reset();
    }

    public void Reset()
    {
        ps.GetComponent<UnscaledTimeParticles>().enabled = false;
        ps.gameObject.SetActive(false);
        backing.DOKill();
        gem.DOKill();
        plus_text.DOKill();
        transform.DOKill();
        backing.transform.localScale = Vector3.zero;
        gem.transform.localScale = Vector3.zero;
        plus_text.transform.localScale = Vector3.zero;
        // Only the children are hidden here. The root goes back to scale 1 so that the next
        // scale-in can be seen.
        transform.localScale = new Vector3(1, 1, 1);
        is_showing = false;
    }
}
