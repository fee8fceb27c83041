/*
 * Serializable reward record holding an id, a name, a collected flag and amounts of credits and
 * gems; CheckPlayerData only forwards to the PlayFab controller's reward check.
 */
using UnityEngine;

[System.Serializable]
public class PlayerReward
{
    public int id;
    public string name;
    public bool collected;
    public int credits;
    public int gems;

    /// <summary>
    /// Leaves every field at its default value: 0, null or false.
    /// </summary>
    public PlayerReward()
    {

    }

    public PlayerReward(int id, string name, bool collected, int credits, int gems)
    {
        this.id = id;
        this.name = name;
        this.collected = collected;
        this.credits = credits;
        this.gems = gems;
    }

    public void CheckPlayerData()
    {
        PlayFabController.playfab_control.CheckPlayerRewards();
    }


}
