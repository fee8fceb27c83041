/*
 * Moves a sprite arrow repeatedly from its spawn position to end_pos, fading it in and out. All
 * tweens and waits use unscaled time, so the effect keeps running when Time.timeScale is changed
 * or zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class Arrow : MonoBehaviour
{

    public Vector3 start_pos;
    public Vector3 end_pos;

    SpriteRenderer sr;

    public float start_delay;

    // Start is called before the first frame update
    void Start()
    {
        start_pos = transform.position;
        sr = GetComponent<SpriteRenderer>();
        StartCoroutine(ArrowFX());
    }

    IEnumerator ArrowFX()
    {
        yield return new WaitForSecondsRealtime(start_delay);
        // Unity treats a destroyed transform as false, so the loop ends with the object. Each 2 s
        // cycle: fade in while a 1 s move starts, fade out so the arrow arrives unseen, snap back,
        // then rest.
        while(transform)
        {
            sr.DOFade(1, 0.5f).SetUpdate(true);
            transform.DOMove(end_pos, 1f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);

            sr.DOFade(0, 0.5f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(0.5f);

            transform.DOMove(start_pos, 0.1f).SetUpdate(true);
            yield return new WaitForSecondsRealtime(1f);
        }
    }
}
