using System.Collections;
using UnityEngine;

/// <summary>
/// The pause between blocks. When the ship enters, it is carried up the middle with the controls
/// locked while the next block is built; it gets control back at the sector's top.
/// </summary>
public class BreakSector : Sector
{
    public float break_speed = 10f;

    private bool triggered;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (triggered || !other.GetComponent<Player>() || Player.p.dead)
        {
            return;
        }
        triggered = true;
        Player.p.EnableSectorBreakMode(transform.position.x, break_speed);
        EndlessController.ec.SetupBlock();
        StartCoroutine(WaitForTop());
    }

    /// <summary>
    /// Leaving break mode also ends a boost and restores collisions.
    /// </summary>
    private IEnumerator WaitForTop()
    {
        while (Player.p.transform.position.y < endPos.position.y)
        {
            yield return null;
        }
        Player.p.DisableSectorBreakMode();
    }
}
