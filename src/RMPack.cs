using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// One real-money bundle page of the bundle panel. is_ready is false while it animates in or
/// out; displayed follows what is on screen.
/// </summary>
public class RMPack : MonoBehaviour
{
    public string pf_item_id;

    public TextMeshProUGUI price;

    public RectTransform content;

    public bool is_ready = true;

    public bool displayed;

    /// <summary>
    /// The store's localized price, or "--" until the store has initialized.
    /// </summary>
    public void Setup()
    {
        if (UnityIAPManager.unityiap_manager.IsInitialized())
        {
            price.text = UnityIAPManager.unityiap_manager.controller.products.WithID(pf_item_id).metadata.localizedPriceString;
        }
        else
        {
            price.text = "--";
        }
    }

    public void Open()
    {
        is_ready = false;
        displayed = true;
        content.gameObject.SetActive(true);
        content.DOScale(1f, 0.2f).SetUpdate(true).OnComplete(Opened);
    }

    public void Close()
    {
        is_ready = false;
        displayed = false;
        content.DOScale(0f, 0.2f).SetUpdate(true).OnComplete(Closed);
    }

    private void Opened()
    {
        is_ready = true;
    }

    private void Closed()
    {
        content.gameObject.SetActive(false);
        is_ready = true;
    }
}
