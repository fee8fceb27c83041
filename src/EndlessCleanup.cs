/*
 * Destroys any object on layer 15 or 16 that enters this trigger.
 */
using UnityEngine;

public class EndlessCleanup : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.layer == 15 || col.gameObject.layer == 16)
		{
			Object.Destroy(col.gameObject);
		}
	}
}
