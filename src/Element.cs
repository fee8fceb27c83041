using UnityEngine;

/// <summary>
/// Base of the level elements (cannons, caps, interferers, black holes, portals), which
/// ScoreController fades out when a track is finished.
/// </summary>
public class Element : MonoBehaviour
{
}
