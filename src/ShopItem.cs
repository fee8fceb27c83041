using UnityEngine;

/// <summary>
/// One cosmetic tile in the shop, a ship or a trail, named by its pf_item_id.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public string pf_item_id;

    public GameObject highlight, owned_mark, equipped_mark;

    /// <summary>
    /// Equips the tile's item when the player owns it and puts it on the preview rocket; an
    /// unowned item (failed purchase, or only a login) just refreshes the tiles.
    /// </summary>
    public void Equip()
    {
        CosmeticItem item = FindItem(pf_item_id);
        if (item != null && item.is_owned)
        {
            ShopController.sc.ci_popup.Equip(item);
            Player.p.RemoveEquipped();
            Player.p.Preview(Storage.st.pd.equippedSkin, Storage.st.pd.equippedTrailPkg);
        }
        else
        {
            ShopController.sc.AdjustAllVisualsNoSort();
        }
    }

    /// <summary>
    /// The tile's tap: it becomes the selected tile; an item not owned opens the item popup, an
    /// owned one is equipped.
    /// </summary>
    public void Select()
    {
        ShopController.sc.DeselectBuyItem();
        ShopController.sc.selected_item = this;
        highlight.SetActive(true);
        CosmeticItem item = FindItem(pf_item_id);
        if (item.is_owned)
        {
            Equip();
        }
        else
        {
            ShopController.sc.ci_popup.gameObject.SetActive(true);
            ShopController.sc.ci_popup.Open(item);
        }
    }

    /// <summary>
    /// The player's own ship or trail with this id, or null.
    /// </summary>
    public static CosmeticItem FindItem(string id)
    {
        CosmeticItem ship = Storage.st.pd.shipList.Find(s => s.pf_item_id == id);
        if (ship != null)
        {
            return ship;
        }
        return Storage.st.pd.trailList.Find(t => t.pf_item_id == id);
    }
}
