using DG.Tweening;
using Lean.Localization;
using TMPro;
using UnityEngine;

#pragma warning disable 0067, 0169
public class BuyLevelPackButton : MonoBehaviour
{

    public TextMeshProUGUI title, price, desc;

    /// <summary>
    /// Only the four listed ids set a title. Any other id keeps whatever title text was there
    /// before.
    /// </summary>
    public void UpdateButton(LevelPack lp)
    {
        print("UPDATE BUTTON");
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

    public void Hide()
    {
        this.GetComponent<RectTransform>().DOScaleY(0f, 0.1f);
    }
}
