using System;
using UnityEngine;

/// <summary>
/// One portal of a PortalController, with its sprite and particle systems in its children. The ship
/// that enters it comes out of the other portal of the pair with the speed and direction it had.
/// </summary>
public class Portal : MonoBehaviour
{
    /// <summary>
    /// The ship has just come out here: this portal sends it nowhere until it has left.
    /// </summary>
    private bool arrived;

    private void OnTriggerEnter2D(Collider2D other)
    {
        Player player = other.GetComponent<Player>();
        if (player && !arrived)
        {
            Portal exit = Array.Find(transform.parent.GetComponentsInChildren<Portal>(), p => p != this);
            exit.arrived = true;
            Vector2 velocity = player.rb2d.velocity;
            player.StopPlayer();
            player.transform.position = exit.transform.position;
            player.Teleport(velocity.magnitude, velocity.normalized);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<Player>())
        {
            arrived = false;
        }
    }
}
