/*
 * Shows a pop-up for collected credits. The backing, gem and "+N" text grow one after another,
 * stay on screen with a particle effect, then shrink in reverse order before everything is reset.
 * The full sequence lasts 0.2 × 3 + 4 + 0.2 × 3 = 5.2 seconds of real time. All tweens use
 * SetUpdate(true) and the waits are realtime, so the notice keeps running when the game's time
 * scale is paused or slowed. is_showing stays true from the first step until the final Reset.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections;

public class CreditNotification : MonoBehaviour
{
    public RectTransform backing, gem, plus_text;
    public GameObject ps;
    public bool is_showing = false;
    public void Pickup(int cred_amount)
    {
        // Stop an earlier notice and reset first, so its tweens are killed and every piece grows
        // again from zero scale.
        StopAllCoroutines();
        Reset();
        ps.GetComponent<UnscaledTimeParticles>().enabled = true;
        StartCoroutine(pickupCO(cred_amount));
    }
    public IEnumerator pickupCO(int creds)
    {
        is_showing = true;

        backing.DOScale(1f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        gem.DOScale(0.5f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);

        plus_text.GetComponent<TextMeshProUGUI>().text = "+" + creds;
        plus_text.DOScale(1f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        ps.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(4f);

        plus_text.DOScale(0f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        gem.DOScale(0f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        backing.DOScale(0f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
        Reset();
    }

    /// <summary>
    /// Kills the pieces' tweens without completing them and sets them to zero scale. It also hides
    /// and stops the particles and puts this object's own scale back to 1, so the next Pickup
    /// starts from the same state.
    /// </summary>
    public void Reset()
    {
        ps.GetComponent<UnscaledTimeParticles>().enabled = false;
        ps.gameObject.SetActive(false);
        backing.DOKill(false);
        gem.DOKill(false);
        plus_text.DOKill(false);
        this.transform.DOKill(false);
        backing.localScale = Vector3.zero;
        gem.localScale = Vector3.zero;
        plus_text.localScale = Vector3.zero;
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        is_showing = false;
    }
}
