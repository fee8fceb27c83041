/*
 * Popup for one cosmetic item. Open stores the item, shows its price and buy button, and scales
 * the content in. Close deselects the shop item and scales the content out, then deactivates the
 * GameObject when the tween ends. Purchase branches on login and balance: when logged out it waits
 * for a connection and logs in; with enough credits it starts a credit purchase; otherwise it
 * shows a not-enough-credits message. Equip and UpdatePurchased dim the equip button and switch
 * off its trigger.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

#pragma warning disable 0067, 0169
public class CIPopup : MonoBehaviour
{
    public CosmeticItem item;

    public RectTransform content, buy_button, equip_button;
    public TextMeshProUGUI item_price;

    public RectTransform item_stats;
    public TextMeshProUGUI wallspeed_text, slowmo_capacity_text, slowmo_recharge_text;
    public UnityEngine.UI.Image stats_fader;

    public AudioClip open_sfx, close_sfx, equip_sfx;

    public bool is_open;
    public void Open(CosmeticItem selected_item)
    {
        item = selected_item;

        buy_button.gameObject.SetActive(true);
        is_open = true;
        this.item_price.text = item.price.ToString();
        SoundFXController.s.PlaySound(open_sfx);

        this.content.DOScaleY(1f, 0.2f);
    }
    public void Close()
    {
        print("ran close on pop");
        ShopController.sc.DeselectBuyItem();
        SoundFXController.s.PlaySound(close_sfx);
        buy_button.gameObject.SetActive(false);
        // DisableSelf runs on tween completion, so the popup stays visible while it shrinks.
        this.content.DOScaleY(0f, 0.2f).OnComplete(DisableSelf);
        is_open = false;
    }
    public void Purchase()
    {
        print("attempting to purchase" + item.pf_item_id);
        if (!PlayFabController.playfab_control.logged_in)
        {
            print("not logged in -- purchase");
            ShopController.sc.WaitForConnection();
            PlayFabController.playfab_control.LoginWithDeviceID(false);
        }
        else if (Storage.st.pd.currency >= item.price)
        {
            ShopController.sc.WaitForConfirmation();

            PlayFabController.playfab_control.PurchaseWithVirtual(PlayFabController.VCURRENCY.CR, item.pf_item_id, item.price,
            PlayFabController.GA_EVENT_ITEMTYPE.cosmeticPurchase);

        }
        else { Popup.p.DisplayNotEnoughCredits(); }




    }
    public void Equip(CosmeticItem i)
    {
        item = i;
        SoundFXController.s.PlaySound(this.equip_sfx);
        // Records the equipped item, then refreshes the shop visuals without re-sorting them.
        Storage.st.pd.SetCosEquipped(item.pf_item_id);
        ShopController.sc.AdjustAllVisualsNoSort();
        equip_button.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
        equip_button.GetComponent<SVGImporter.SVGImage>().DOFade(0.3f, 0.2f);

    }
    /// <summary>
    /// Restores both buttons' triggers and full opacity and hides the stats; a zero duration
    /// applies each change at once.
    /// </summary>
    private void ResetElements()
    {
        buy_button.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
        equip_button.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;
        equip_button.GetComponent<SVGImporter.SVGImage>().DOFade(1, 0f);
        buy_button.GetComponent<SVGImporter.SVGImage>().DOFade(1, 0f);
        // Keeps the current width and sets the content height to 200.
        content.DOSizeDelta(new Vector2(content.sizeDelta.x, 200), 0f);
        item_stats.gameObject.SetActive(false);

    }
    public void UpdatePurchased()
    {
        buy_button.gameObject.SetActive(false);
        equip_button.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;
        equip_button.GetComponent<SVGImporter.SVGImage>().DOFade(0.3f, 0f);
        equip_button.gameObject.SetActive(true);

    }
    private void DisableSelf()
    {
        this.gameObject.SetActive(false);
    }
}
