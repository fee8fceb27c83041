/*
 * Loops a sprite arrow toward end_pos while fading it in and then out, then snaps it back, with
 * timings picked by arrowspeed. Start overwrites start_pos with the current position, and the loop
 * begins after start_delay. All waits are realtime and the tweens ignore time scale.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class CustomArrow : MonoBehaviour
{
	public enum ARROWSPEED
	{
		none = 0,
		slow = 1,
		medium = 2,
		fast = 3
	}

	public Vector3 start_pos;
	public Vector3 end_pos;
	private SpriteRenderer sr;
	public float start_delay;

	public ARROWSPEED arrowspeed;
	private float moveTime;
	private float waitTime;
	private float resetPosTime;

	private void Start ()
	{
		//set the speed
		switch(arrowspeed)
		{
			// none and any value outside the listed cases use the slow timings.
			default:
			{
				moveTime = 1f;
				waitTime = .5f;
				resetPosTime = .1f;
			}
			break;

			case(ARROWSPEED.slow):
			{
				moveTime = 1f;
				waitTime = .5f;
				resetPosTime = .1f;
			}
			break;

			case(ARROWSPEED.medium):
			{
				moveTime = .5f;
				waitTime = .25f;
				resetPosTime = .075f;
			}
			break;

			case(ARROWSPEED.fast):
			{
				moveTime = .25f;
				waitTime = .25f;
				resetPosTime = .05f;
			}
			break;
		}
		//default values
		start_pos = this.transform.position;
		sr = this.GetComponent<SpriteRenderer>();
		StartCoroutine(ArrowFX());
	}
		
	private IEnumerator ArrowFX()
	{
		yield return new WaitForSecondsRealtime(start_delay);

		while(this.transform)
		{
			// One cycle lasts 2 × waitTime + resetPosTime, which is 0.575 s for medium. The move
			// to end_pos runs alongside both fades.
			sr.DOFade(1f, waitTime).SetUpdate(true);
			this.transform.DOMove(end_pos, moveTime).SetUpdate(true);
			yield return new WaitForSecondsRealtime(waitTime);
			sr.DOFade(0f, waitTime).SetUpdate(true);
			yield return new WaitForSecondsRealtime(waitTime);
			this.transform.DOMove(start_pos, resetPosTime).SetUpdate(true);
			yield return new WaitForSecondsRealtime(resetPosTime);
		}
	}
}
