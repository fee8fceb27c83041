using UnityEngine;

/// <summary>
/// The double-credits offer: its buy button, or an owned badge once the purchase is validated.
/// </summary>
public class DoubleCredits : MonoBehaviour
{
    public GameObject buy_button, owned_badge;

    public void CheckOwned()
    {
        bool owned = Storage.st.pd.twocreditsIAP;
        buy_button.SetActive(!owned);
        owned_badge.SetActive(owned);
    }
}
