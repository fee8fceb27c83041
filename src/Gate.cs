/*
 * Opening a gate destroys its whole GameObject, not just this component.
 */
using UnityEngine;

public class Gate : MonoBehaviour
{
    public void Open()
    {
        Destroy(gameObject);
    }
}
