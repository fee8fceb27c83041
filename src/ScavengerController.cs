/*
 * Counts scavenger pickups through the static scav instance. Once the count reaches areaPickups,
 * it opens currentGate.
 */
using UnityEngine;

public class ScavengerController : MonoBehaviour
{
    public static ScavengerController scav;

    public int currentPickups;
    public int areaPickups;

    public int currentArea;

    public Gate currentGate;

    // Start is called before the first frame update
    void Start()
    {
        scav = this;
    }

    public void PickupCollected()
    {
        currentPickups++;
        CheckArea();
    }

    void CheckArea()
    {
        // Because of >=, every pickup at or past the target calls Open again.
        if(currentPickups >= areaPickups)
        {
            OpenNextArea();
        }
    }

    void OpenNextArea()
    {
        currentGate.Open();
    }
}
