using System;

/// <summary>
/// A ship skin; its pf_item_id names the SVG asset in Controller.c.skins.
/// </summary>
[Serializable]
public class Ship : CosmeticItem
{
}
