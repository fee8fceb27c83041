/*
 * A collectible whose icon pulses on unscaled time. On player contact, it reports to
 * ScavengerController once and destroys itself.
 */
using DG.Tweening;
using UnityEngine;

public class ScavengerPickup : MonoBehaviour
{

    public Transform icon;


    // Start is called before the first frame update
    void Start()
    {
        icon.DOShakeScale(1, 0.5f, 4, 90, true).SetLoops(-1).SetUpdate(true);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        print("collly");
        if (collision.gameObject.GetComponent<Player>())
        {
            ScavengerController.scav.PickupCollected();
            // Destroy takes effect only at the end of the frame, so the collider is turned off
            // first to stop further contacts.
            GetComponent<CircleCollider2D>().enabled = false;
            Destroy(gameObject);
        }
    }
}
