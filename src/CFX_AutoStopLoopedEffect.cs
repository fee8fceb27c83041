/*
 * Counts down effectDuration seconds from each enable. It then stops the particle system and its
 * children and disables any CFX_Demo_Translate on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
		public float effectDuration = 2.5f;

		private float d;

		void OnEnable ()
		{
				d = effectDuration;
		}

		void Update ()
		{
				// Once d reaches zero this block is skipped, so the stop runs once per enable. A
				// non-positive duration never stops the effect.
				if (d > 0)
				{
						d -= Time.deltaTime;

						if (d <= 0)
						{
								GetComponent<ParticleSystem> ().Stop (true);
								var translator = gameObject.GetComponent<CFX_Demo_Translate> ();
								if (translator != null) translator.enabled = false;
						}
				}
		}
}
