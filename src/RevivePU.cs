using System.Collections;
using UnityEngine;

/// <summary>
/// Revive at the point of death: after the burst the ship is lifted back to the course's middle
/// without collisions, then play resumes as after a sector break.
/// </summary>
public class RevivePU : PowerUp
{
    public float rise_speed = 10f;
    public float revive_time = 1f;

    public override void Use(GameObject deathFX, Vector3 deathPos, AudioClip deathSfx)
    {
        base.Use(deathFX, deathPos, deathSfx);
        action = Lift(rise_speed, revive_time);
        StartCoroutine(action);
    }

    /// <summary>
    /// Lifts the ship back to the course's middle without collisions for revive_time real seconds,
    /// then play resumes as after a sector break (RevivePanel revives this way too).
    /// </summary>
    public static IEnumerator Lift(float rise_speed, float revive_time)
    {
        Player.p.DisableCollision();
        Player.p.EnableSectorBreakMode(EndlessController.ec.spawnLocation.x, rise_speed);
        yield return new WaitForSecondsRealtime(revive_time);
        Player.p.DisableSectorBreakMode();
    }
}
