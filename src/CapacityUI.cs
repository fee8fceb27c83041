/*
 * Shows slow-motion capacity as a fill bar, a percentage number and a coloured bubble. Start
 * caches the rect, reads the equipped capacity upgrade's multiplier and draws a full bar.
 * SetSlomoBar takes a 0–1 fill. In endless mode it also fires a saved notice when the bar returns
 * to full after dropping below 0.1.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SVGImporter;
using TMPro;
using UnityEngine;
#pragma warning disable 0067, 0169
public class CapacityUI : MonoBehaviour
{
    RectTransform rect;
    public GameObject refill_PS;
    public SVGImage bubble;
    public TextMeshProUGUI slomo_value;
    public UnityEngine.UI.Image slowmo_bar;
    public Color32 low_slomo_color, medium_slomo_color, high_slomo_color;
    public bool can_save;
    public float capacity_multiplier;
    private void Start()
    {
        rect = GetComponent<RectTransform>();
        // The multiplier is the stat_modifier of the equipped ST_CAPACITY upgrade; it scales only
        // the displayed number, not the bar fill.
        capacity_multiplier = Storage.st.pd.equippedUpgrades.Find(u => u.upgrade_type == Upgrade.UPGRADE_TYPE.ST_CAPACITY).stat_modifier;
        SetSlomoBar(1);
    }

    public void Shake() {
        // Once the shake ends, the rotation is reset to identity so the icon does not stay tilted.
        rect.DOShakeRotation(0.5f, 90f, 8, 90, true).OnComplete(SetRotation);
    }
    public void SetRotation() {
        rect.rotation = Quaternion.identity;
    }
    public void Show()
    {
        this.transform.DOScale(1, 0.2f);
    }
    public void Hide()
    {
        this.transform.DOScale(0, 0.2f);
    }
    public IEnumerator Refill()
    {
        refill_PS.SetActive(true);
        yield return new WaitForSecondsRealtime(3f);
        refill_PS.SetActive(false);
    }
    public void SetSlomoBar(float fillamount)
    {
        // With a multiplier of 1.2 and a fill of 0.5, this shows 60; rounding up means a fill of
        // 0.001 with multiplier 1 shows 1, not 0.
        slomo_value.text = Mathf.CeilToInt(fillamount * capacity_multiplier *100).ToString();
        slowmo_bar.DOFillAmount(fillamount, 0.05f);
        // can_save arms when the fill drops below 0.1 and disarms when the fill is exactly 1, so
        // the notice fires once per drain-and-refill cycle.
        if (fillamount < 0.1f)
        {
            can_save = true;
        }
        if (fillamount == 1 && can_save)
        {
            if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
            {
                FindObjectOfType<SavedNotif>().Trigger();
            }
            can_save = false;

        }
        // Below 0.3 the colour is low, from 0.3 up to 0.6 it is medium, and otherwise it is high.
        if (fillamount < 0.3f)
        {
            slowmo_bar.color = low_slomo_color;
            bubble.color = low_slomo_color;
        }
        else if (fillamount < 0.6f)
        {
            slowmo_bar.color = medium_slomo_color;
            bubble.color = medium_slomo_color;
        }
        else
        {
            slowmo_bar.color = high_slomo_color;
            bubble.color = high_slomo_color;
        }

    }
}
