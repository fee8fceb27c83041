using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Receives the PlayFab catalog at login and sorts it: prices onto the local ships, trails,
/// upgrades and level packs. Persists across scenes.
/// </summary>
public class VirtualCurrencyStore : MonoBehaviour
{
    public static VirtualCurrencyStore vcs;

    private List<CatalogItem> catalog = new List<CatalogItem>();

    /// <summary>
    /// Setting the catalog sorts it at once.
    /// </summary>
    public List<CatalogItem> Catalog
    {
        get { return catalog; }
        set
        {
            catalog = value;
            SortCatalog();
        }
    }

    public bool catalogSorted;

    private void Awake()
    {
        if (vcs == null)
        {
            DontDestroyOnLoad(gameObject);
            vcs = this;
        }
        else if (vcs != this)
        {
            Destroy(gameObject);
        }
    }

    private void SortCatalog()
    {
        catalogSorted = false;
        PlayerData pd = Storage.st.pd;
        foreach (CatalogItem item in catalog)
        {
            if (item.ItemClass == "cosmeticItem")
            {
                int price = Price(item, "CR");
                if (price == 0)
                {
                    price = Price(item, "GE");
                }
                pd.shipList.FindAll(s => s.pf_item_id == item.ItemId).ForEach(s => s.price = price);
                pd.trailList.FindAll(t => t.pf_item_id == item.ItemId).ForEach(t => t.price = price);
                pd.upgradeList.FindAll(u => u.pf_item_id == item.ItemId).ForEach(u => u.price = price);
                pd.levelPackList.FindAll(l => l.pf_item_id == item.ItemId).ForEach(l => l.price = price);
            }
        }
        Storage.st.Save();
        catalogSorted = true;
        print("catalog sorted: " + catalog.Count + " items");
    }

    /// <summary>
    /// The item's price in a currency, 0 when it has none.
    /// </summary>
    private static int Price(CatalogItem item, string currency)
    {
        uint price;
        if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue(currency, out price))
        {
            return (int)price;
        }
        return 0;
    }
}
