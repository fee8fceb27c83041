using System;

/// <summary>
/// Base of the shop's looks (ships and trails). Exclusive items come only with a bundle or a
/// squad reward and are previewed from the shop's own prefab list.
/// </summary>
[Serializable]
public class CosmeticItem
{
    public string pf_item_id;
    public int price;
    public bool is_owned;
    public bool is_equipped;
    public bool is_pack_exclusive;
    public bool is_squad_exclusive;
}
