using DG.Tweening;
using UnityEngine;

/// <summary>
/// The lap and circuit timer HUD. It is in the endless scene too, since every run end hides it.
/// </summary>
public class CircuitTimer : MonoBehaviour
{
    public static CircuitTimer ct;

    public RectTransform timer_rect;

    private void Awake()
    {
        ct = this;
    }

    public void Hide()
    {
        timer_rect.DOScaleY(0f, 0.2f);
    }
}
