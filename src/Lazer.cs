using UnityEngine;

public class Lazer : MonoBehaviour
{
    public AudioClip deathSFX;
    /// <summary>
    /// Reads Player.p on every trigger entry, so it must be assigned by then.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!Player.p.dead)
        {
        }
    } 
}
