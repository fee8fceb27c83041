/*
 * Spins the inner transform around its local Y axis endlessly, once per second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CreditFX : MonoBehaviour {
	public RectTransform inner;
	// Use this for initialization
	void Start () {
		inner.DORotate(new Vector3(0,360,0),1,RotateMode.LocalAxisAdd).SetLoops(-1);
	}
}
