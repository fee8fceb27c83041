using UnityEngine;

/// <summary>
/// Real-money shop popup. The base bundle (cb000 or gb000) stores its price and amount here, and
/// every other RMItem measures its bonus against them.
/// </summary>
public class ShopPopup : MonoBehaviour
{
    public static ShopPopup sp;

    public decimal lowestBundlePrice;

    /// <summary>
    /// The base bundle's raw amount, as RMItem parses it.
    /// </summary>
    public string lowestBundleCurrencyAm;

    private void Awake()
    {
        sp = this;
    }
}
