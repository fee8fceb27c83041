using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;

#pragma warning disable 0067, 0169
public class BuyLevelPackButton : MonoBehaviour
{

    public TextMeshProUGUI title, price, desc;

    /// <summary>
    /// The pack last shown, which a tap buys.
    /// </summary>
    private LevelPack pack;

    /// <summary>
    /// Only the four listed ids set a title. Any other id keeps whatever title text was there
    /// before.
    /// </summary>
    public void UpdateButton(LevelPack lp)
    {
        print("UPDATE BUTTON");
        pack = lp;
        this.GetComponent<RectTransform>().DOScaleY(1f, 0.1f);
        this.price.text = lp.price.ToString();

        switch (lp.pf_item_id)
        {
            case "lp001":
                LocalizationController.loc.SetText(title, LeanLocalization.GetTranslationText("Portals") + " I");
                break;
            case "lp002":
                LocalizationController.loc.SetText(title, LeanLocalization.GetTranslationText("Portals") + " II");
                break;
            case "lp021":
                LocalizationController.loc.SetText(title, LeanLocalization.GetTranslationText("Magnets") + " I");
                break;
            case "lp022":
                LocalizationController.loc.SetText(title, LeanLocalization.GetTranslationText("Magnets") + " II");
                break;

        }

        // Every pack gets the same twelve-level description.
        LocalizationController.loc.SetText(desc, LeanLocalization.GetTranslationText("Unlock 12 levels"));
    }

    /// <summary>
    /// Buys the pack in the currency of its catalog price; a bought pack opens its levels. Before
    /// the catalog has loaded (logged out) the Popup connects first.
    /// </summary>
    public void Purchase()
    {
        bool gems = VirtualCurrencyStore.vcs.Catalog.Find(i => i.ItemId == pack.pf_item_id)?.VirtualCurrencyPrices.ContainsKey("GE") == true;
        Popup.p.Purchase(gems ? PlayFabController.VCURRENCY.GE : PlayFabController.VCURRENCY.CR, pack.pf_item_id, pack.price, Popup.p.ShowMessageLevelPack);
    }

    public void Hide()
    {
        this.GetComponent<RectTransform>().DOScaleY(0f, 0.1f);
    }
}
