/*
 * Shows a modal message box with a title, text and optional confirm and decline buttons, animated
 * with DOTween. Open starts OpenCO only while ready is set, and is_open turns on only after the
 * opening delay. Confirm, Decline and Close act only while is_open is set. Close runs
 * DisablePopup, which sets ready again after the fade, so a new box cannot open until the last one
 * has fully closed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using SVGImporter;

public class InfoBox : MonoBehaviour
{
		public static InfoBox ib;

		public TextMeshProUGUI title;
		public TextMeshProUGUI msg;
		public SVGImage backing;
		public RectTransform panel;
		public RectTransform confirm_button;
		public RectTransform decline_button;
		public AudioClip confirmSFX, successSFX;
		public bool is_open;
		public bool ready = true;

		public delegate void InputAction ();
		public static event InputAction confirm, decline;

		void Start ()
		{
				// The static ib is set only once Start runs, so other scripts cannot reach it
				// before then.
				ib = this;
		}

		public void Open (string m, string t, bool choice)
		{
				if(ready)
				{
						print ("OPEN INFO BOX");
						StartCoroutine (OpenCO(m, t, choice));
				}
		}

		public IEnumerator OpenCO (string m, string t, bool choice)
		{
				ready = false;
				confirm_button.DOScale (0f, 0f);
				decline_button.DOScale (0f, 0f);
				backing.enabled = true;
				backing.DOFade (0.7f, 0.2f);
				panel.DOScaleY (1f, 0.2f);

				msg.text = m;
				title.text = t;

				if (choice)
				{
						confirm_button.DOScale (1f, 0.4f);
						decline_button.DOScale (1f, 0.4f);
				}

				// This wait is unscaled, so the box still opens while Time.timeScale is zero.
				yield return new WaitForSecondsRealtime (0.5f);
				is_open = true;
		}

		public void Close ()
		{
				if (is_open)
				{
						print ("CLOSE INFO BOX");
						StartCoroutine (DisablePopup ());
				}
		}

		public IEnumerator DisablePopup () 
		{
				is_open = false;
				panel.DOScaleY (0f, 0.2f);
				confirm_button.DOScale (0f, 0.2f);
				decline_button.DOScale (0f, 0.2f);
				title.text = string.Empty;
				msg.text = string.Empty;
				backing.DOFade (0f, 0.2f);
				yield return new WaitForSecondsRealtime (0.3f);
				backing.enabled = false;
				ready = true;
		}

		public void Confirm ()
		{
				if (is_open)
				{
						if (confirm != null)
								confirm ();

						Close ();
				}
		}
		public void Decline ()
		{
				if (is_open)
				{
						if (decline != null)
								decline ();

						Close ();
				}
		}
}
