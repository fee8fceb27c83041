using System.Collections;
using PlayFab.ClientModels;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, name, score and avatar. The category it was made for lets the
/// canvases show one tab's rows at a time.
/// </summary>
public class PlayerRecord : MonoBehaviour
{
    public TextMeshProUGUI rank, player_name, score;

    public RawImage profile_pic;

    public SVGImage custom_pic;

    public ChallengeCanvas.Displayed category = ChallengeCanvas.Displayed.NONE;

    public EndlessCanvas.Displayed e_category = EndlessCanvas.Displayed.NONE;

    /// <summary>
    /// Challenge times are stored as seconds × -10000, e.g. -123456 shows "12.3456".
    /// </summary>
    public void Setup(PlayerLeaderboardEntry e, ChallengeCanvas.Displayed cat)
    {
        category = cat;
        e_category = EndlessCanvas.Displayed.NONE;
        Fill(e, string.Format("{0,2:00.0000}", e.StatValue / -10000f));
    }

    /// <summary>
    /// Endless scores are metres.
    /// </summary>
    public void Setup(PlayerLeaderboardEntry e, EndlessCanvas.Displayed cat)
    {
        e_category = cat;
        category = ChallengeCanvas.Displayed.NONE;
        Fill(e, e.StatValue + "m");
    }

    /// <summary>
    /// Position is zero-based. A missing or empty avatar URL gets the default avatar.
    /// </summary>
    private void Fill(PlayerLeaderboardEntry e, string value)
    {
        rank.text = (e.Position + 1) + ".";
        player_name.text = e.DisplayName;
        score.text = value;
        string url = e.Profile != null ? e.Profile.AvatarUrl : null;
        if (!string.IsNullOrEmpty(url))
        {
            StartCoroutine(GetProfilePicture(url));
        }
        else
        {
            custom_pic.vectorGraphics = Controller.c.default_avatar;
            custom_pic.gameObject.SetActive(true);
        }
    }

    private IEnumerator GetProfilePicture(string s)
    {
        WWW url = new WWW(System.Uri.EscapeUriString(s));
        yield return url;
        Texture2D texture = new Texture2D(180, 180, TextureFormat.DXT1, false);
        url.LoadImageIntoTexture(texture);
        profile_pic.texture = texture;
        profile_pic.gameObject.SetActive(true);
    }
}
