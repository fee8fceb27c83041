using UnityEngine;

/// <summary>
/// Boost launch at the start of a run: the ship shoots straight up through everything, controls
/// locked, until the next break sector takes it over (leaving break mode ends the boost).
/// </summary>
public class BoostPU : PowerUp
{
    public float boost_speed = 30f;

    public override void Use()
    {
        base.Use();
        Player.p.boostMode = true;
        Player.p.breakMode = true;
        Player.p.DisableCollision();
        Controls.c.disabled = true;
        Player.p.rb2d.velocity = new Vector2(0, boost_speed);
        Player.p.trailRen.enabled = true;
        CustomCamera.cc.StartBoostShake();
    }
}
