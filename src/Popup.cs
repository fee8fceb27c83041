/*
 * Runs a single modal popup for purchases and connection status. Opening methods show the window's
 * image, scale the window in and start an endlessly spinning loading icon. Result methods shrink
 * the icon, set localized text, play a success or failure sound and start a two-second realtime
 * timer that closes the window. Purchase sends a virtual-currency buy to login, a local balance
 * message or a PlayFab purchase, whose one-shot event handler passes the reply on to the caller's
 * display method. Close also stops the icon tween and hides the dim background, while CloseRM
 * leaves both alone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Collections;

public class Popup : MonoBehaviour {

    public static Popup p;

    public bool popupActive;

    public TextMeshProUGUI title;
    public TextMeshProUGUI msg;

    public RectTransform window;

    public RectTransform loading_icon;

    public AudioClip successSFX;
    public AudioClip failSFX;

    public Image black_fade;

    public Image backImg, fillImg;

    public Color32 rm_backing, rm_fill, shop_backing, shop_fill;

    /// <summary>
    /// Calls made through Popup.p before this Start has run find it null.
    /// </summary>
    void Start() {
        p = this;
    }

    void OnDisable() {
    }

    /// <summary>
    /// The plain title text is overwritten right away by its localized translation. The rotation
    /// tween repeats indefinitely until Close calls DOKill.
    /// </summary>
    public void Open() {

        black_fade.enabled = true;
        black_fade.DOFade(.6f, .2f);

        popupActive = true;

        print("in popup open");

        GetComponent<Image>().enabled = true;

        title.text = "Purchasing...";
        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Purchasing..."));

        loading_icon.DOScale(1,.1f);
        loading_icon.DORotate(new Vector3(0, 0, 90), 1, RotateMode.FastBeyond360)
        .SetLoops(-1);

        window.DOScaleY(1, .2f);
    }

    /// <summary>
    /// Closes after two seconds through CloseRM, which does not touch the dim background or the
    /// icon tweens; the title stays at the "Purchasing..." translation.
    /// </summary>
    public void RMSuccess()
    {
        popupActive = true;

        loading_icon.DOScale(0, .05f);

        print("in RMSuccess open");

        GetComponent<Image>().enabled = true;

        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Purchasing..."));

        LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Successful Purchase!"));

        window.DOScaleY(1, .2f);

        SoundFXController.s.PlaySound(successSFX);

        StartCoroutine(waitForCloseRM());
    }

    public void RMFailed()
    {
        popupActive = true;

        loading_icon.DOScale(0, .05f);

        print("in RMFailed open");

        GetComponent<Image>().enabled = true;

        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Error"));

        LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed!"));

        window.DOScaleY(1, .2f);

        SoundFXController.s.PlaySound(failSFX);

        StartCoroutine(waitForCloseRM());
    }

    /// <summary>
    /// Same as Open, but with no dim background and with a connecting title.
    /// </summary>
    public void OpenAndConnect()
    {
        popupActive = true;

        GetComponent<Image>().enabled = true;

        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Attempting to connect..."));

        loading_icon.DOScale(1, .1f);
        loading_icon.DORotate(new Vector3(0, 0, 90), 1, RotateMode.FastBeyond360)
        .SetLoops(-1);

        window.DOScaleY(1, .2f);
    }

    /// <summary>
    /// A local failure that needs no server call: it dims the screen, hides the icon instantly with
    /// a duration of 0, and closes after two seconds through waitForClose.
    /// </summary>
    public void DisplayNotEnoughCredits()
    {
        black_fade.enabled = true;
        black_fade.DOFade(.6f, .2f);

        SoundFXController.s.PlaySound(failSFX);

        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed"));
        LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Not Enough Credits"));

        loading_icon.DOScale(0, 0);

        window.DOScaleY(1, .2f);

        StartCoroutine(waitForClose());
    }

    public void DisplayNotEnoughGems()
    {
        black_fade.enabled = true;
        black_fade.DOFade(.6f, .2f);

        SoundFXController.s.PlaySound(failSFX);

        LocalizationController.loc.SetText(title, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed"));
        LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Not Enough Gems"));

        loading_icon.DOScale(0, 0);

        window.DOScaleY(1, .2f);

        StartCoroutine(waitForClose());
    }

    /// <summary>
    /// Buys an item with virtual currency as CIPopup.Purchase does: logged out, it connects first;
    /// with too little of the currency it shows so; the answer (or the login's) goes to show.
    /// </summary>
    public void Purchase(PlayFabController.VCURRENCY currency, string item_id, int price, System.Action<string> show)
    {
        PlayFabController pf = PlayFabController.playfab_control;
        if (!pf.logged_in)
        {
            OpenAndConnect();
            // The handler is declared null first so the lambda can refer to itself and unsubscribe
            // on its first call; later logins therefore do not call show again.
            PlayFabController.PlayFabLoginAction connected = null;
            connected = s => { PlayFabController.PlayFabLogin -= connected; show(s); };
            PlayFabController.PlayFabLogin += connected;
            pf.LoginWithDeviceID(false);
        }
        else if (currency == PlayFabController.VCURRENCY.GE ? Storage.st.pd.gems < price : Storage.st.pd.currency < price)
        {
            if (currency == PlayFabController.VCURRENCY.GE)
            {
                DisplayNotEnoughGems();
            }
            else
            {
                DisplayNotEnoughCredits();
            }
        }
        else
        {
            Open();
            PlayFabController.PlayFabPurchaseAction bought = null;
            // Unsubscribes itself the same way, so show runs once for this purchase.
            bought = s => { PlayFabController.PlayFabVCPurchase -= bought; show(s); };
            PlayFabController.PlayFabVCPurchase += bought;
            pf.PurchaseWithVirtual(currency, item_id, price, PlayFabController.GA_EVENT_ITEMTYPE.cosmeticPurchase);
        }
    }

    public void ChangeColors(Color32 backing, Color32 fill)
    {
        this.backImg.color = backing;
        this.fillImg.color = fill;
    }

    /// <summary>
    /// Only the exact strings "Successful Purchase!" and "Connected!" count as success; any other
    /// reply takes the failure branch. Every branch then calls Equip on the shop's selected item
    /// and closes after two seconds.
    /// </summary>
    public void ShowMessage(string m)
    {
        loading_icon.DOScale(0, .2f);
        if(m == "Successful Purchase!")
        {

            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Successful Purchase!"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else if(m == "Connected!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Connected"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else //fail
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed"));

            SoundFXController.s.PlaySound(failSFX);
        }

        ShopController.sc.selected_item.Equip();

        StartCoroutine(waitForClose());
    }

    /// <summary>
    /// Same reply mapping as ShowMessage, then refreshes the sliders on the first UpgradePanel
    /// found in the scene.
    /// </summary>
    public void ShowMessageUpgrade(string m)
    {
        loading_icon.DOScale(0, .2f);
        if (m == "Successful Purchase!")
        {

            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Successful Purchase!"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else if (m == "Connected!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Connected"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else //fail
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed!"));

            SoundFXController.s.PlaySound(failSFX);
        }

        FindObjectOfType<UpgradePanel>().SetupSliders();

        StartCoroutine(waitForClose());
    }

    /// <summary>
    /// Same reply mapping, with no follow-up beyond the timed close.
    /// </summary>
    public void ShowMessageLevelPack(string m)
    {
        loading_icon.DOScale(0, .2f);
        if (m == "Successful Purchase!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Successful Purchase!"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else if (m == "Connected!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Connected"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else //fail
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed!"));

            SoundFXController.s.PlaySound(failSFX);
        }

        StartCoroutine(waitForClose());
    }

    /// <summary>
    /// Same reply mapping; success only writes a log line.
    /// </summary>
    public void ShowMessagePowerup(string m)
    {
        loading_icon.DOScale(0, .2f);

        if (m == "Successful Purchase!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Successful Purchase!"));

            SoundFXController.s.PlaySound(successSFX);

            print("Equipped power up");

        }
        else if (m == "Connected!")
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Connected"));

            SoundFXController.s.PlaySound(successSFX);
        }
        else //fail
        {
            LocalizationController.loc.SetText(msg, Lean.Localization.LeanLocalization.GetTranslationText("Purchase Failed!"));

            SoundFXController.s.PlaySound(failSFX);
        }

        
        StartCoroutine(waitForClose());
    }

    /// <summary>
    /// Uses realtime seconds, so the two-second wait is unaffected by slow motion changing
    /// timeScale.
    /// </summary>
    IEnumerator waitForClose() {

        yield return new WaitForSecondsRealtime(2);

        black_fade.DOFade(0, .2f);

        Close();
    }

    /// <summary>
    /// Resets the icon scale to 1 before killing its tweens, which ends the endless rotation, then
    /// scales the window down and hides the dim background and image.
    /// </summary>
    public void Close() {

        title.text = string.Empty;
        msg.text = string.Empty;

        loading_icon.DOScale(1, 0);
        loading_icon.DOKill();

        window.DOScaleY(0, .2f);

        black_fade.enabled = false;
        GetComponent<Image>().enabled = false;
        popupActive = false;
    }

    IEnumerator waitForCloseRM()
    {
        yield return new WaitForSecondsRealtime(2);
        CloseRM();
    }

    /// <summary>
    /// Clears the text, scales the window down and hides the image; the dim background and the
    /// loading icon tweens are left as they are.
    /// </summary>
    public void CloseRM()
    {
        title.text = string.Empty;
        msg.text = string.Empty;

        window.DOScaleY(0, .2f);

        GetComponent<Image>().enabled = false;
        popupActive = false;
    }
}
