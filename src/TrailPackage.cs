using System;

/// <summary>
/// A trail package; its pf_item_id names the prefab in Controller.c.trailPkgs.
/// </summary>
[Serializable]
public class TrailPackage : CosmeticItem
{
}
