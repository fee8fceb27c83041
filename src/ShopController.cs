using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shop scene: the cosmetic tiles, the selected tile and the preview rocket. Purchases and the
/// login they may need report back through PlayFabController's events to the shared Popup.
/// </summary>
public class ShopController : MonoBehaviour
{
    public static ShopController sc;

    /// <summary>
    /// Trail prefabs only the shop shows (pack and squad exclusives), named by pf_item_id.
    /// </summary>
    public List<GameObject> shop_specific;

    /// <summary>
    /// The tile last picked; Popup equips it after every purchase or login result.
    /// </summary>
    public ShopItem selected_item;

    public List<ShopItem> items;

    public CIPopup ci_popup;

    /// <summary>
    /// The preview Player's transform; it hovers from its start position by loop_distance.
    /// </summary>
    public Transform rocket;
    public float loop_distance = 1f;
    public float loop_time = 1.5f;

    private Vector3 rocket_start;

    private void Awake()
    {
        sc = this;
        rocket_start = rocket.localPosition;
    }

    private void Start()
    {
        AdjustAllVisualsNoSort();
    }

    /// <summary>
    /// The events are static, so a pending wait is dropped when the shop goes away.
    /// </summary>
    private void OnDisable()
    {
        PlayFabController.PlayFabLogin -= ConnectionResult;
        PlayFabController.PlayFabVCPurchase -= PurchaseResult;
    }

    public void HideRocket()
    {
        rocket.DOKill();
        rocket.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the rocket again and restarts its endless hover from the start position.
    /// </summary>
    public void PreviewLoop()
    {
        rocket.gameObject.SetActive(true);
        rocket.DOKill();
        rocket.localPosition = rocket_start;
        rocket.DOLocalMoveX(rocket_start.x + loop_distance, loop_time).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Only the highlight goes: selected_item stays set, because a purchase result may still
    /// arrive and Popup equips it.
    /// </summary>
    public void DeselectBuyItem()
    {
        if (selected_item != null)
        {
            selected_item.highlight.SetActive(false);
        }
    }

    /// <summary>
    /// Shows "Attempting to connect..." until PlayFabLogin answers "Connected!" or "No Connection!".
    /// </summary>
    public void WaitForConnection()
    {
        Popup.p.OpenAndConnect();
        PlayFabController.PlayFabLogin -= ConnectionResult;
        PlayFabController.PlayFabLogin += ConnectionResult;
    }

    /// <summary>
    /// Shows "Purchasing..." until PlayFabVCPurchase answers with the result.
    /// </summary>
    public void WaitForConfirmation()
    {
        Popup.p.Open();
        PlayFabController.PlayFabVCPurchase -= PurchaseResult;
        PlayFabController.PlayFabVCPurchase += PurchaseResult;
    }

    /// <summary>
    /// Sets every tile's owned and equipped marks from the player data; the tile order stays.
    /// </summary>
    public void AdjustAllVisualsNoSort()
    {
        foreach (ShopItem tile in items)
        {
            CosmeticItem item = ShopItem.FindItem(tile.pf_item_id);
            tile.owned_mark.SetActive(item != null && item.is_owned);
            tile.equipped_mark.SetActive(item != null && item.is_equipped);
        }
    }

    private void ConnectionResult(string s)
    {
        PlayFabController.PlayFabLogin -= ConnectionResult;
        Popup.p.ShowMessage(s);
    }

    private void PurchaseResult(string s)
    {
        PlayFabController.PlayFabVCPurchase -= PurchaseResult;
        if (s == "Successful Purchase!")
        {
            ci_popup.UpdatePurchased();
        }
        Popup.p.ShowMessage(s);
    }
}
