using UnityEngine;

public class Lazer : MonoBehaviour
{
    public AudioClip deathSFX;
    /// <summary>
    /// Reads Player.p on every trigger entry, so it must be assigned by then.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the ship dies, and not in break mode, where no deadly wall can touch it either.
        if (!Player.p.dead && !Player.p.breakMode && collision.GetComponent<Player>())
        {
            // As a deadly wall: endless offers a revive first, other modes fail the goal.
            if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
            {
                Player.p.CheckPowerups(Player.p.transform.position);
            }
            else
            {
                Player.p.KillPlayer(Player.p.transform.position);
                ScoreController.sc.GoalFailed();
            }
        }
    } 
}
