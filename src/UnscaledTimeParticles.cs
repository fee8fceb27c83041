using UnityEngine;

/// <summary>
/// While enabled, steps the particle systems on this object and its children by real time, so UI
/// effects play while the game is paused or slowed.
/// </summary>
public class UnscaledTimeParticles : MonoBehaviour
{
    private void Update()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Simulate(Time.unscaledDeltaTime, false, false);
        }
    }
}
