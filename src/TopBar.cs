using UnityEngine;

/// <summary>
/// The menu top bar. Its Canvas sorting order decides whether the bundle panel draws over it.
/// </summary>
public class TopBar : MonoBehaviour
{
    public static TopBar tb;

    public Canvas bundles_canvas;

    private void Awake()
    {
        tb = this;
    }

    /// <summary>
    /// Brings the bundle panel's canvas one order in front of the top bar; the panel calls it on each open.
    /// </summary>
    public void ToggleBundlesFront()
    {
        bundles_canvas.sortingOrder = GetComponent<Canvas>().sortingOrder + 1;
    }
}
