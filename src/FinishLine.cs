using UnityEngine;

/// <summary>
/// The finish of a track, a trigger: the ship entering it during a timed run ends the track, or on a
/// challenge circuit completes a lap (CircuitTimer counts them).
/// </summary>
public class FinishLine : Element
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<Player>() && ScoreController.sc.score_type == ScoreController.SCORE_TYPE.TIMING)
        {
            if (Controller.c.current_level.difficulty == Difficulty.CHALLENGE)
            {
                CircuitTimer.ct.Lap();
            }
            else
            {
                ScoreController.sc.GoalReached();
            }
        }
    }
}
