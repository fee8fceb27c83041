using System.Collections.Generic;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;

/// <summary>
/// The lap and circuit timer HUD. It is in the endless scene too, since every run end hides it.
/// </summary>
public class CircuitTimer : MonoBehaviour
{
    public static CircuitTimer ct;

    public RectTransform timer_rect;

    /// <summary>
    /// The rows of the three laps, in order.
    /// </summary>
    public List<LapTime> laps;

    private int lap;
    private float lap_start, last_lap;

    private void Awake()
    {
        ct = this;
    }

    public void Hide()
    {
        timer_rect.DOScaleY(0f, 0.2f);
    }

    /// <summary>
    /// A lap is done: its row shows the lap time and the difference to the previous lap, the HUD
    /// the next lap; the third lap ends the circuit.
    /// </summary>
    public void Lap()
    {
        float time = ScoreController.sc.time - lap_start;
        laps[lap].Setup(lap + 1);
        laps[lap].Lock(time, lap == 0 ? 0f : time - last_lap);
        lap_start = ScoreController.sc.time;
        last_lap = time;
        lap++;
        if (lap == 3)
        {
            ScoreController.sc.CircuitGoalReached();
        }
        else
        {
            LocalizationController.loc.SetText(ScoreController.sc.lap_text, LeanLocalization.GetTranslationText("Lap") + " " + (lap + 1) + "/3");
        }
    }
}
