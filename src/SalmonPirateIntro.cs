/*
 * Plays the title intro: the salmon sprite grows in and the two title texts pop up. It then
 * shrinks away while the backing and gradient fade, and control passes to LoginPanel. With
 * show_intro off, DevIntro only fades the backdrop and calls Setup. Clicking the sprite plays
 * AnnoySalmon, but only while busy is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SalmonPirateIntro : MonoBehaviour
{

    SpriteRenderer sr;

    public Transform salmon_text;
    public Transform pirate_text;

    public Sprite smug, angry;

    public AudioClip charge;
    public AudioClip under_water;
    public AudioClip laugh;
    public AudioClip annoy;
    public AudioClip pop_pop;

    public ParticleSystem bubbles;

    public SVGImporter.SVGImage backing;
    public SVGImporter.SVGImage gradient;

    /// <summary>
    /// busy is false only in the idle window between the text pop-up and the exit, and again after
    /// each annoy reaction.
    /// </summary>
    public bool busy;
    public bool show_intro;


    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        if (show_intro)
        {
            StartCoroutine(Intro());
        }
        else
        {
            StartCoroutine(DevIntro());
        }
    }

    IEnumerator DevIntro()
    {
        backing.DOFade(0, 0.5f);
        gradient.DOFade(0, 0.5f);

        yield return new WaitForSecondsRealtime(0.5f);
        backing.enabled = false;
        gradient.enabled = false;
        LoginPanel.lp.Setup();
    }

    IEnumerator Intro()
    {
        busy = true;

        yield return new WaitForSecondsRealtime(2f);
        SoundFXController.s.PlaySound(charge);
        sr.DOFade(1, 2);
        // Scale 2 reached here is the size AnnoySalmon snaps back to.
        transform.DOScale(2f, 1.5f).SetEase(Ease.InFlash);
        transform.DOMove(new Vector3(0, 1, 0), 2.5f);
        yield return new WaitForSecondsRealtime(1.5f);

        SoundFXController.s.PlaySound(under_water);
        sr.sprite = smug;

        SoundFXController.s.PlaySound(pop_pop);
        transform.DOShakeScale(1f, Vector3.one * 0.1f, 4, 45, true);
        yield return new WaitForSecondsRealtime(1f);
        busy = false;
        SoundFXController.s.PlaySound(pop_pop);
        salmon_text.DOScale(1f, 0.2f).SetEase(Ease.InBounce);
        salmon_text.GetChild(0).gameObject.SetActive(true);


        yield return new WaitForSecondsRealtime(0.5f);
        SoundFXController.s.PlaySound(pop_pop);
        pirate_text.DOScale(1f, 0.2f).SetEase(Ease.InBounce);
        pirate_text.GetChild(0).gameObject.SetActive(true);

        // An endless idle wobble that lasts until the exit's DOKill.
        transform.DOShakeScale(5, Vector3.one * 0.02f, 2, 25, false).SetLoops(-1);

        yield return new WaitForSecondsRealtime(2f);
        // Clicks are blocked from here on because AnnoySalmon's DOKill and snap to scale 2 would
        // undo the shrink.
        busy = true;

        transform.DOKill();
        transform.DOScale(0, 0.4f);
        sr.DOFade(0, 0.2f);
        yield return new WaitForSecondsRealtime(0.25f);
        pirate_text.DOScale(0, 0.2f);
        yield return new WaitForSecondsRealtime(0.1f);
        salmon_text.DOScale(0, 0.2f);

        yield return new WaitForSecondsRealtime(0.5f);
        backing.DOFade(0, 0.5f);
        gradient.DOFade(0, 0.5f);
        // The login player starts as the backdrop begins fading. The images are disabled 0.5 s
        // later, once the fade has finished.
        LoginPanel.lp.StartPlayer();

        yield return new WaitForSecondsRealtime(0.5f);
        backing.enabled = false;
        gradient.enabled = false;
    }

    void OnMouseDown()
    {
        if (!busy)
        {
            StartCoroutine(AnnoySalmon());
        }
    }

    public IEnumerator AnnoySalmon()
    {
        busy = true;


        // Stops the idle wobble and any running shake, so the reaction starts from a fixed size.
        // The wobble is not restarted afterwards.
        transform.DOKill();

        // A zero duration makes this an instant snap to scale 2 before the short shake.
        transform.DOScale(2f, 0f);
        transform.DOShakeScale(0.1f, -0.4f, 5, 10, true);
        SoundFXController.s.PlaySound(annoy);
        sr.sprite = angry;
        bubbles.Emit(10);
        yield return new WaitForSecondsRealtime(0.2f);
        sr.sprite = smug;

        busy = false;
    }
}
