using System;

/// <summary>
/// A real-money store product. name holds the raw amount it gives (e.g. "1000"), so it can be
/// parsed for the bonus percentage.
/// </summary>
[Serializable]
public class Item
{
    public string pf_item_id;
    public int price;
    public string name;
}
