using UnityEngine;

/// <summary>
/// On every collider of the player's ray mask; a DEADLY wall kills a ship sliding along it.
/// </summary>
public class Wall : MonoBehaviour
{
    public enum WallType
    {
        NORMAL, DEADLY
    }

    public WallType wall_type;
}
