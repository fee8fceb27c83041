using System;

/// <summary>
/// A stat upgrade bought with credits. One upgrade per type is equipped; its stat_modifier
/// multiplies the stat (e.g. 1.2 makes the cannon 20% faster).
/// </summary>
[Serializable]
public class Upgrade
{
    public enum UPGRADE_TYPE { SPEED, ST_CAPACITY }

    public string pf_item_id;
    public UPGRADE_TYPE upgrade_type;
    public float stat_modifier = 1f;
    public int price;
    public bool is_owned;
    public bool is_equipped;
}
