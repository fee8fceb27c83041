/*
 * Start gives the object a random local rotation, keeping only the angles where rotation is
 * nonzero. Update then moves the object along axis in its own space.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
    private Vector3 dir;
    public float speed = 30;
    public Vector3 rotation = Vector3.forward;
    public Vector3 axis = Vector3.forward;
    public bool gravity = false;

    void Start()
    {
        dir = new Vector3(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f));
        dir.Scale(rotation);
        transform.localEulerAngles = dir;
    }

    void Update()
    {
        transform.Translate(axis * speed * Time.deltaTime, Space.Self);
    }
}
