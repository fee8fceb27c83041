using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop panel of the stat upgrades: one level slider per upgrade type, in enum order.
/// </summary>
public class UpgradePanel : MonoBehaviour
{
    public List<Slider> sliders;

    private void Start()
    {
        SetupSliders();
    }

    /// <summary>
    /// The tap of an upgrade type (its slider's index) buys the next upgrade of that type not owned
    /// yet, with credits; the bought one is equipped.
    /// </summary>
    public void Purchase(int type)
    {
        Upgrade next = Storage.st.pd.upgradeList.Find(u => u.upgrade_type == (Upgrade.UPGRADE_TYPE)type && !u.is_owned);
        if (next != null)
        {
            Popup.p.Purchase(PlayFabController.VCURRENCY.CR, next.pf_item_id, next.price, Popup.p.ShowMessageUpgrade);
        }
    }

    /// <summary>
    /// Each slider shows the owned share of its type's upgrades, e.g. 2 of 4 owned gives 0.5.
    /// </summary>
    public void SetupSliders()
    {
        for (int i = 0; i < sliders.Count; i++)
        {
            Upgrade.UPGRADE_TYPE type = (Upgrade.UPGRADE_TYPE)i;
            List<Upgrade> all = Storage.st.pd.upgradeList.FindAll(u => u.upgrade_type == type);
            int owned = all.FindAll(u => u.is_owned).Count;
            sliders[i].value = all.Count == 0 ? 0f : (float)owned / all.Count;
        }
    }
}
