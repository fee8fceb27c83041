/*
 * An Item for the store that also records which of the two BUNDLE_TYPE kinds it is.
 */
using UnityEngine;

public class BundleItem : Item
{

    public BUNDLE_TYPE b_type;
    public enum BUNDLE_TYPE { CR, GE};

    public BundleItem(string pf_item_id, int price, string name, BUNDLE_TYPE b_type)
    {
        this.pf_item_id = pf_item_id;
        this.price = price;
        this.name = name;
        this.b_type = b_type;
    }
}
