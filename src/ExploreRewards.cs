/*
 * Button handler that asks PlayFabController to collect the explore reward.
 */
using TMPro;
using UnityEngine;

public class ExploreRewards : MonoBehaviour
{
    public void CollectReward()
    {
        print("clicked");
        PlayFabController.playfab_control.CollectExplore();
    }
}
