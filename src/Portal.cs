using UnityEngine;

/// <summary>
/// One portal of a PortalController, with its sprite and particle systems in its children.
/// </summary>
public class Portal : MonoBehaviour
{
}
