using UnityEngine;

/// <summary>
/// Holder of the player's power-ups in the endless scene, referenced by the Player.
/// </summary>
public class PUHandler : MonoBehaviour
{
}
