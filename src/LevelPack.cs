using System;

/// <summary>
/// Twelve arcade levels sold together (gems).
/// </summary>
[Serializable]
public class LevelPack
{
    public string pf_item_id;
    public int price;
    public bool is_owned;
}
