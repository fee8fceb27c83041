using UnityEngine;

/// <summary>
/// Follow camera: each frame it moves lerp_time × dt of the way to the target (higher follows
/// faster), keeping its own z, plus a random shake while one is running.
/// </summary>
public class CustomCamera : MonoBehaviour
{
    public static CustomCamera cc;

    public Transform target;

    public float lerp_time = 10f;

    public float shake_strength = 0.2f;

    public float boost_shake_time = 1f;

    private Vector3 follow_pos;
    private float boost_shake_left;
    private bool backwards_shake;

    private void Awake()
    {
        cc = this;
        follow_pos = transform.position;
    }

    /// <summary>
    /// Unscaled time, so slow-motion aiming does not make the camera lag.
    /// </summary>
    private void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (target != null)
        {
            float t = lerp_time * dt;
            if (t > 1)
            {
                t = 1;
            }
            Vector3 to = target.position;
            follow_pos = new Vector3(follow_pos.x + (to.x - follow_pos.x) * t, follow_pos.y + (to.y - follow_pos.y) * t, follow_pos.z);
        }

        Vector3 shake = Vector3.zero;
        if (boost_shake_left > 0 || backwards_shake)
        {
            boost_shake_left -= dt;
            shake = new Vector3(Random.Range(-shake_strength, shake_strength), Random.Range(-shake_strength, shake_strength), 0);
        }
        transform.position = follow_pos + shake;
    }

    /// <summary>
    /// A shake of boost_shake_time seconds for a boost launch.
    /// </summary>
    public void StartBoostShake()
    {
        boost_shake_left = boost_shake_time;
    }

    /// <summary>
    /// Shakes until StopBackwardsShake: the endless "wrong way" warning.
    /// </summary>
    public void StartBackwardsShake()
    {
        backwards_shake = true;
    }

    public void StopBackwardsShake()
    {
        backwards_shake = false;
    }
}
