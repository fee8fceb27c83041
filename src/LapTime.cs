/*
 * Fills one row of lap results: Setup labels the lap number out of three, and Lock writes the lap
 * time and difference and tints the difference.
 */
using UnityEngine;

using TMPro;
using DG.Tweening;
using Lean.Localization;

public class LapTime : MonoBehaviour
{
    public int lap_num;
    public TextMeshProUGUI lap_number;
    public TextMeshProUGUI lap_time;
    public TextMeshProUGUI lap_diff;

    public Color32 green;
    public Color32 red;

    public void Setup(int ln)
    {
        lap_num = ln;
        LocalizationController.loc.SetText(lap_number, LeanLocalization.GetTranslationText("Lap") + " " + ln + "/3");
    }

    public void Lock(float lt, float ld)
    {
        // The 00.0000 format pads to two integer digits with four decimals, so 7.5 becomes 07.5000
        // and -1.25 becomes -01.2500.
        string time_string = string.Format("{0,2:00.0000}", lt);
        string diff_string = string.Format("{0,2:00.0000}", ld);
        lap_time.text = time_string;
        lap_diff.text = diff_string;
        // Only a positive difference turns red; zero or negative turns green.
        if (ld > 0)
        {
            lap_diff.DOColor(red, 0.1f);
        }
        else
        {
            lap_diff.DOColor(green, 0.1f);
        }
    }
}
