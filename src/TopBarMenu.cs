using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The panels opened from the top bar (settings, currency...). Another panel may open only while
/// none of them is still closing.
/// </summary>
public class TopBarMenu : MonoBehaviour
{
    public static TopBarMenu tbm;

    public List<RectTransform> panels;

    private int closing;

    private void Awake()
    {
        tbm = this;
    }

    public bool Ready()
    {
        return closing == 0;
    }

    /// <summary>
    /// Scales every open panel shut, on unscaled time, and deactivates it when done.
    /// </summary>
    public void CloseAllPanels()
    {
        foreach (RectTransform panel in panels)
        {
            if (panel.gameObject.activeSelf)
            {
                RectTransform p = panel;
                closing++;
                p.DOScaleY(0f, 0.2f).SetUpdate(true).OnComplete(() =>
                {
                    p.gameObject.SetActive(false);
                    closing--;
                });
            }
        }
    }

    public bool Waiting()
    {
        return closing > 0;
    }
}
