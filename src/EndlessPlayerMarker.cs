/*
 * Marks a leaderboard player's score height on the endless course, with their rank, name and
 * avatar, and plays a particle effect and a sound the first time the player passes through it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndlessPlayerMarker : MonoBehaviour
{
	public GameObject ps;

	public AudioClip soundFX;

	public TextMeshProUGUI name;

	public RawImage profile_pic;

	public SVGImporter.SVGImage custom_pic;

	public bool triggered;

	public void Setup(PlayFab.ClientModels.PlayerLeaderboardEntry e)
	{
		// Position is zero-based, so position 0 shows "1. " followed by the name.
		name.text = e.Position + 1 + ". " + e.DisplayName;
		// A null or empty avatar URL falls back to the default avatar; any other URL is
		// downloaded.
		if (e.Profile.AvatarUrl != null)
		{
			if (e.Profile.AvatarUrl != string.Empty)
			{
				StartCoroutine(GetFBProfilePicture(e.Profile.AvatarUrl));
			}
			else
			{
				GetCustomPic();
			}
		}
		else
		{
			GetCustomPic();
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (!triggered && (bool)other.GetComponent<Player>())
		{
			// The triggered flag makes the effect play only once per marker.
			triggered = true;
			ps.SetActive(value: true);
			SoundFXController.s.PlaySound(soundFX);
		}
	}

	public IEnumerator GetFBProfilePicture(string s)
	{
		if (s.Length == 0)
		{
			yield break;
		}
		WWW url = new WWW(System.Uri.EscapeUriString(s));
		yield return url;
		// Downloads the image into a 180 by 180 texture without mipmaps, then shows it.
		Texture2D texture = new Texture2D(180, 180, TextureFormat.DXT1, mipChain: false);
		url.LoadImageIntoTexture(texture);
		profile_pic.texture = texture;
		profile_pic.gameObject.SetActive(value: true);
	}

	private void GetCustomPic()
	{
		custom_pic.vectorGraphics = Controller.c.default_avatar;
		custom_pic.gameObject.SetActive(value: true);
	}
}
