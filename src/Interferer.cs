/*
 * A trigger zone that flips the controls' inverted flag while a layer-0 object is inside and plays
 * enter and exit sounds. Its sprite blinks with an endless yoyo fade.
 */
using UnityEngine;
using DG.Tweening;

public class Interferer : Element
{
		private SpriteRenderer spr;
		private bool orig_controls;

		public AudioClip enter, exit;

		void Start ()
		{
				spr = GetComponent<SpriteRenderer> ();
				spr.DOFade (0.3f, 0.2f).SetLoops (-1, LoopType.Yoyo);
		}

		private void OnTriggerEnter2D (Collider2D collision)
		{
				if (collision.gameObject.layer == 0)
				{
						orig_controls = Controls.c.inverted;

						if (Controls.c.inverted)
								Controls.c.inverted = false;
						else
								Controls.c.inverted = true;

						SoundFXController.s.PlaySound (enter);
				}
		}

		private void OnTriggerExit2D (Collider2D collision)
		{
				if (collision.gameObject.layer == 0)
				{
						// This restores the value saved on entry instead of flipping the flag
						// again.
						Controls.c.inverted = orig_controls;
						SoundFXController.s.PlaySound (exit);
				}
		}
}
