/*
 * Shows a full-screen panel that steps through a list of RMPack offers, one pack at a time. Open
 * runs Setup on every pack once, closes the other top-bar panels, fades in the backing and
 * buttons, and shows the first pack. Close reverses these steps and closes whichever pack is
 * showing. The is_ready flag guards each entry point, so only one open, close or pack-switch
 * coroutine runs at a time. While the panel is open, purchase success and failure events close it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;

#pragma warning disable 0067, 0169
public class BundlePanel : MonoBehaviour
{
    public SVGImage backing;
    public RectTransform panel, exitButton, nextButton, previousButton, notif_rect;
    public UnityEngine.UI.Image touchBlocker;
    public bool is_open, is_ready = true;

    public AudioClip open_sfx, close_sfx;

    public List<RMPack> packs;
    public RMPack currently_displayed;
    public bool has_setup = false;
    private void Start()
    {
        ShowNotification();
    }
    public void ShowNotification()
    {
        // The notification dot scales in only while the bundle notification is unseen and at least
        // one of the three listed ships is not owned; OpenCO sets bundleNotification to true, so
        // after the first open it stays hidden.
        if (!Controller.c.bundleNotification && 
            ((!Storage.st.pd.shipList.Find(r => r.pf_item_id == "sk021").is_owned)
            || (!Storage.st.pd.shipList.Find(r => r.pf_item_id == "sk022").is_owned)
            || (!Storage.st.pd.shipList.Find(r => r.pf_item_id == "sk023").is_owned)))
        {
            notif_rect.DOScale(1f, 0.2f);
        }
    }
    private void OnEnable()
    {

    }
    private void OnDisable()
    {
        // These removals also run in CloseCO, so a disabled panel stops receiving purchase events;
        // removing a handler that is not attached does nothing.
        UnityIAPManager.PurchaseSuccess -= PurchaseSuccessOnGPEvent;
        UnityIAPManager.PurchaseFailed -= PurchaseFailedOnGPEvent;
    }
    public void DisplayNextPack()
    {
        if (is_ready)
        {
            StartCoroutine(DisplayNextPackCo());
        }
    }
    public IEnumerator DisplayNextPackCo()
    {
        is_ready = false;
        // Waits for any running animation of the current pack before closing it.
        while (!currently_displayed.is_ready)
        {
            yield return null;
        }
        // The pack to close is looked up by its displayed flag rather than taken from
        // currently_displayed.
        currently_displayed = packs.Find(p => p.displayed);
        currently_displayed.Close();

        while (!currently_displayed.is_ready)
        {
            yield return null;
        }

        // Wraps forward: with 3 packs, index 2 gives 3, which resets to 0.
        int next_pack = packs.IndexOf(currently_displayed) + 1;
        if (next_pack >= packs.Count)
        {
            next_pack = 0;
        }
        DisplayPack(next_pack);


        // Ready again without waiting for the new pack to finish opening; the next switch waits on
        // that pack's own is_ready instead.
        is_ready = true;

    }
    public void DisplayPreviousPack()
    {
        if (is_ready)
        {
            StartCoroutine(DisplayPreviousPackCo());
        }
    }
    public IEnumerator DisplayPreviousPackCo()
    {
        is_ready = false;
        while (!currently_displayed.is_ready)
        {
            yield return null;
        }
        currently_displayed = packs.Find(p => p.displayed);
        currently_displayed.Close();

        while (!currently_displayed.is_ready)
        {
            yield return null;
        }

        // Wraps backward: with 3 packs, index 0 gives -1, which becomes 2.
        int next_pack = packs.IndexOf(currently_displayed) - 1;
        if (next_pack < 0)
        {
            next_pack = packs.Count - 1;
        }
        DisplayPack(next_pack);

        is_ready = true;
    }
    /// <summary>
    /// The index must lie in 0..packs.Count-1; the opened pack becomes currently_displayed, which
    /// the switch and close coroutines wait on.
    /// </summary>
    public void DisplayPack(int index)
    {
        SoundFXController.s.PlaySound(open_sfx);
        packs[index].Open();
        currently_displayed = packs[index];
    }
    public void Toggle()
    {
        if (is_ready)
        {
            if (is_open)
            { Close(); }
            else { Open(); }
        }
    }
    public void Open()
    {
        // Without a sorted catalog, an info box reports no connection, and the panel neither sets
        // up nor opens.
        if (!VirtualCurrencyStore.vcs.catalogSorted)
        {
            FindObjectOfType<InfoBox>().Open(LeanLocalization.GetTranslationText("No Connection"), LeanLocalization.GetTranslationText("Error"), false);
            return;
        }
        // Each pack is set up only on the first open that gets past the catalog check.
        if (!has_setup)
        {
            foreach (RMPack pack in packs)
            { pack.Setup(); }
            has_setup = true;
        }
        if (is_ready && TopBarMenu.tbm.Ready())
        {
            StartCoroutine(OpenCO());
        }
    }
    public IEnumerator OpenCO()
    {
        is_ready = false;
        // Added here and removed in CloseCO and OnDisable, so a purchase result while the panel is
        // open triggers Close.
        UnityIAPManager.PurchaseSuccess += PurchaseSuccessOnGPEvent;
        UnityIAPManager.PurchaseFailed += PurchaseFailedOnGPEvent;

        TopBar.tb.ToggleBundlesFront();

        TopBarMenu.tbm.CloseAllPanels();
        // Holds the backing back until the other top-bar panels have finished closing.
        while (TopBarMenu.tbm.Waiting())
        {
            yield return null;
        }
        Controller.c.bundleNotification = true;
        notif_rect.DOScale(0f, 0.2f);

        this.backing.enabled = true;
        backing.DOFade(0.95f, 0.2f);

        SoundFXController.s.PlaySound(open_sfx);

        // Real-time waits keep the sequence moving even when the time scale is zero.
        yield return new WaitForSecondsRealtime(0.3f);

        nextButton.DOScale(1f, 0.2f);
        previousButton.DOScale(1f, 0.2f);
        exitButton.DOScale(1f, 0.2f);

        if (SceneManager.GetActiveScene().name == "Shop")
        {
            ShopController.sc.HideRocket();
        }

        this.touchBlocker.raycastTarget = true;

        DisplayPack(0);

        yield return new WaitForSecondsRealtime(0.3f);

        is_ready = true;
        is_open = true;
    }
    public void Close()
    {
        if (is_ready)
        {
            StartCoroutine(CloseCO());
        }


    }
    public IEnumerator CloseCO()
    {
        is_ready = false;

        UnityIAPManager.PurchaseSuccess -= PurchaseSuccessOnGPEvent;
        UnityIAPManager.PurchaseFailed -= PurchaseFailedOnGPEvent;

        nextButton.DOScale(0f, 0.2f);
        previousButton.DOScale(0f, 0.2f);
        exitButton.DOScale(0f, 0.2f);

        backing.DOFade(0f, 0.2f);

        SoundFXController.s.PlaySound(close_sfx);

        // currently_displayed stays null until a pack has been shown; if one was shown, it is
        // allowed to finish animating before it is closed.
        if (currently_displayed != null)
        {
            while (!currently_displayed.is_ready)
            {
                yield return null;
            }
            currently_displayed.Close();
        }

        if (SceneManager.GetActiveScene().name == "Shop")
        {
            ShopController.sc.PreviewLoop();
        }

        this.touchBlocker.raycastTarget = false;
        yield return new WaitForSecondsRealtime(0.3f);
        // The backing is disabled only after the 0.3 s wait, so its 0.2 s fade can finish.
        this.backing.enabled = false;

        is_ready = true;
        is_open = false;
    }

    /// <summary>
    /// Both purchase outcomes close the panel; Close is ignored while another transition is
    /// running.
    /// </summary>
    public void PurchaseSuccessOnGPEvent()
    {
        Close();
    }
    public void PurchaseFailedOnGPEvent()
    {
        Close();
    }

}
