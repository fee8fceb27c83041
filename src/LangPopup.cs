/*
 * Opens and closes a popup window by tweening its vertical scale. The object is activated before
 * it grows and deactivated only after it shrinks. The static p is set in Start, so it stays null
 * until this object has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

public class LangPopup : MonoBehaviour
{
    public static LangPopup p;
    public bool popupActive;
    public TextMeshProUGUI title;
    public RectTransform window;
    public AudioClip selectSFX;
    public AudioClip closeSFX;

    public Image backImg;
    public Image fillImg;
    public Color32 lang_backing;
    public Color32 lang_fill;

    // Start is called before the first frame update
    void Start()
    {
        p = this;
    }

    public void Open()
    {
        EnablePopup();
        popupActive = true;
        window.DOScaleY(1, 0.2f);
    }

    IEnumerator waitForClose()
    {
        yield return new WaitForSecondsRealtime(2);
        Close();
    }

    public void Close()
    {
        title.text = string.Empty;
        // Deactivation waits for OnComplete so the 0.2 second shrink can play, but popupActive is
        // cleared at once.
        window.DOScaleY(0, 0.2f).OnComplete(delegate { DisablePopup(); });
        popupActive = false;
    }

    private void EnablePopup()
    {
        gameObject.SetActive(true);
    }

    private void DisablePopup()
    {
        gameObject.SetActive(false);
    }
}
