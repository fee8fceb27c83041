using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// The player's saved state (Storage.st.pd): owned and equipped items, currency and the settings
/// the title data hands down. Saved as JSON by Storage; the equipped references are rebuilt from
/// the is_equipped flags after loading.
/// </summary>
[Serializable]
public class PlayerData
{
    public List<Ship> shipList = new List<Ship>();
    public List<TrailPackage> trailList = new List<TrailPackage>();
    public List<LevelPack> levelPackList = new List<LevelPack>();
    public List<Upgrade> upgradeList = new List<Upgrade>();

    [JsonIgnore] public List<Upgrade> equippedUpgrades = new List<Upgrade>();
    [JsonIgnore] public CosmeticItem equippedSkin;
    [JsonIgnore] public CosmeticItem equippedTrailPkg;

    /// <summary>
    /// Server balances as last seen; the *Offline amounts were earned while logged out and are
    /// sent with the next currency call.
    /// </summary>
    public int currency;
    public int gems;
    public int currencyOffline;
    public int gemsOffline;

    public bool twocreditsIAP;
    public bool adsIAP;
    /// <summary>
    /// True until the tutorial has led to Explore and back to level select.
    /// </summary>
    public bool initialPlay = true;

    public int vc_maxSecondsRewarded;
    public float vc_rewardPerSec;
    public int vc_firstTimeReward;
    public int vc_adReward;
    /// <summary>
    /// Seconds of play between interstitial ads.
    /// </summary>
    public float adWaitTime;

    /// <summary>
    /// Rebuilds equippedSkin, equippedTrailPkg and equippedUpgrades from the is_equipped flags.
    /// </summary>
    public void LinkEquipped()
    {
        equippedSkin = shipList.Find(s => s.is_equipped);
        equippedTrailPkg = trailList.Find(t => t.is_equipped);
        equippedUpgrades = upgradeList.FindAll(u => u.is_equipped);
    }

    public int GetTotalCurrency()
    {
        return currency + currencyOffline;
    }

    public List<CosmeticItem> FindEquipped()
    {
        List<CosmeticItem> equipped = new List<CosmeticItem>();
        equipped.AddRange(shipList.FindAll(s => s.is_equipped));
        equipped.AddRange(trailList.FindAll(t => t.is_equipped));
        return equipped;
    }

    /// <summary>
    /// Equips the ship, trail or upgrade with this id and unequips the others of its kind.
    /// </summary>
    public void SetCosEquipped(string pfItemId)
    {
        Ship ship = shipList.Find(s => s.pf_item_id == pfItemId);
        if (ship != null)
        {
            shipList.ForEach(s => s.is_equipped = false);
            ship.is_equipped = true;
        }
        TrailPackage trail = trailList.Find(t => t.pf_item_id == pfItemId);
        if (trail != null)
        {
            trailList.ForEach(t => t.is_equipped = false);
            trail.is_equipped = true;
        }
        Upgrade upgrade = upgradeList.Find(u => u.pf_item_id == pfItemId);
        if (upgrade != null)
        {
            upgradeList.FindAll(u => u.upgrade_type == upgrade.upgrade_type).ForEach(u => u.is_equipped = false);
            upgrade.is_equipped = true;
        }
        LinkEquipped();
        Save();
    }

    /// <summary>
    /// A bought or granted item: owned, and equipped when it is something to wear.
    /// </summary>
    public void SetCosOwnedEquipped(string pfItemId)
    {
        MarkOwned(pfItemId);
        SetCosEquipped(pfItemId);
    }

    /// <summary>
    /// Marks every id the server inventory holds as owned (ships, trails, upgrades and level
    /// packs); local ownership is never taken away here.
    /// </summary>
    public void CompareCosmeticItems(List<string> ownedIds)
    {
        foreach (string id in ownedIds)
        {
            MarkOwned(id);
        }
        Save();
    }

    private void MarkOwned(string pfItemId)
    {
        shipList.FindAll(s => s.pf_item_id == pfItemId).ForEach(s => s.is_owned = true);
        trailList.FindAll(t => t.pf_item_id == pfItemId).ForEach(t => t.is_owned = true);
        upgradeList.FindAll(u => u.pf_item_id == pfItemId).ForEach(u => u.is_owned = true);
        levelPackList.FindAll(p => p.pf_item_id == pfItemId).ForEach(p => p.is_owned = true);
    }

    /// <summary>
    /// Records a finished run; true when it is a new best (a best_time of 0 means never finished).
    /// </summary>
    public bool UpdateLevelGR(Level lvl, float time)
    {
        lvl.attempts++;
        bool record = lvl.best_time == 0 || time < lvl.best_time;
        if (record)
        {
            lvl.best_time = time;
        }
        Save();
        return record;
    }

    /// <summary>
    /// Records a failed attempt; the caller saves.
    /// </summary>
    public void UpdateLevelGF(Level lvl)
    {
        lvl.attempts++;
    }

    /// <summary>
    /// Endless keeps the best distance in best_time; true when meters beats it.
    /// </summary>
    public bool UpdateLevelGREndless(Level lvl, int meters)
    {
        lvl.attempts++;
        bool record = meters > lvl.best_time;
        if (record)
        {
            lvl.best_time = meters;
        }
        Save();
        return record;
    }

    /// <summary>
    /// Success: the server balance is the truth and the offline amount sent with it is cleared.
    /// Failure: the amount is kept offline for the next call.
    /// </summary>
    public void ResolveCurrency(bool success, PlayFabController.VCURRENCY type, int amount)
    {
        if (success)
        {
            if (type == PlayFabController.VCURRENCY.CR)
            {
                currency = amount;
                currencyOffline = 0;
            }
            else
            {
                gems = amount;
                gemsOffline = 0;
            }
        }
        else
        {
            if (type == PlayFabController.VCURRENCY.CR)
            {
                currencyOffline += amount;
            }
            else
            {
                gemsOffline += amount;
            }
        }
        Save();
    }

    public void ResolveCurrencyAfterPurchase(int cr, int ge)
    {
        currency = cr;
        gems = ge;
        Save();
    }

    /// <summary>
    /// Takes the price off locally right after a server purchase, before the next inventory sync.
    /// </summary>
    public void PayForItemLocal(PlayFabController.VCURRENCY type, int price)
    {
        if (type == PlayFabController.VCURRENCY.CR)
        {
            currency -= price;
        }
        else
        {
            gems -= price;
        }
        Save();
    }

    /// <summary>
    /// Reads the "advertisements" title data, e.g. {"adWaitTime": 180}.
    /// </summary>
    public void UpdateAdTime(string json)
    {
        Dictionary<string, object> ads = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        object wait;
        if (ads != null && ads.TryGetValue("adWaitTime", out wait))
        {
            adWaitTime = Convert.ToSingle(wait, System.Globalization.CultureInfo.InvariantCulture);
        }
        Save();
    }

    private void Save()
    {
        if (Storage.st != null && Storage.st.pd == this)
        {
            Storage.st.Save();
        }
    }
}
