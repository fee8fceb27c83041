using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On trail-package prefabs: their particle systems (stopped at death or finish) and the shop
/// preview's placement. Disabled by default; only the preview enables it.
/// </summary>
public class TrailOptions : MonoBehaviour
{
    public List<ParticleSystem> psList;

    /// <summary>
    /// Rescales the package and moves it by offset from where it was placed.
    /// </summary>
    public void Setup(Vector3 scale, Vector3 offset)
    {
        transform.localScale = scale;
        transform.localPosition = transform.localPosition + offset;
    }
}
