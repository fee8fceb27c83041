using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One chunk of the endless course; endPos marks its top. EndlessController sets the spawn flags
/// right after Instantiate, so the pickups are placed in Start.
/// </summary>
public class Sector : MonoBehaviour
{
    public enum Diff_lvl
    {
        EASY, MEDIUM, HARD
    }

    public Diff_lvl difficulty;

    public Transform endPos;

    /// <summary>
    /// Where pickups may go; each spawned pickup takes a different point.
    /// </summary>
    public List<Transform> pickup_points;

    public bool spawnRare;
    public bool spawnCommon;
    public bool spawnGems;
    public bool spawnCredits;

    private void Start()
    {
        List<Transform> free = new List<Transform>(pickup_points);
        if (spawnRare)
        {
            Spawn(EndlessController.ec.GetPowerUp(PowerUp.POWERUP_TYPE.RARE), free);
        }
        if (spawnCommon)
        {
            Spawn(EndlessController.ec.GetPowerUp(PowerUp.POWERUP_TYPE.COMMON), free);
        }
        if (spawnGems)
        {
            Spawn(EndlessController.ec.gem_pickup, free);
        }
        if (spawnCredits)
        {
            Spawn(EndlessController.ec.credit_pickup, free);
        }
    }

    /// <summary>
    /// The pickup is parented to the sector, so it goes when the block is destroyed.
    /// </summary>
    private void Spawn(PowerUp pickup, List<Transform> free)
    {
        if (free.Count == 0)
        {
            return;
        }
        int i = Random.Range(0, free.Count);
        PowerUp pu = Instantiate(pickup, free[i].position, Quaternion.identity, transform);
        free.RemoveAt(i);
        EndlessController.ec.levelActivePowerups.Add(pu);
    }
}
