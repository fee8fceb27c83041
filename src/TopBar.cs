using UnityEngine;

/// <summary>
/// The menu top bar. Its Canvas sorting order decides whether the bundle panel draws over it.
/// </summary>
public class TopBar : MonoBehaviour
{
    public static TopBar tb;

    public Canvas bundles_canvas;

    public bool bundles_front;

    private void Awake()
    {
        tb = this;
    }

    /// <summary>
    /// Flips the bundle panel's canvas one order in front of the top bar, or one behind it.
    /// </summary>
    public void ToggleBundlesFront()
    {
        bundles_front = !bundles_front;
        int bar_order = GetComponent<Canvas>().sortingOrder;
        bundles_canvas.sortingOrder = bundles_front ? bar_order + 1 : bar_order - 1;
    }
}
