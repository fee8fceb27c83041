using UnityEngine;

/// <summary>
/// Black hole element; its main particles are switched off when the track is finished.
/// </summary>
public class BlackHole : Element
{
    public ParticleSystem main_particles;
}
