using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End-of-run effects of the gameplay scenes. Each effect ends by showing the credits panel; after
/// the credits, ShowFinalPanel opens the leaderboard (timed levels) or the endless panel.
/// </summary>
public class EndPanel : MonoBehaviour
{
    public static EndPanel ep;

    /// <summary>
    /// The timed levels' leaderboard panel; unset in the endless scene.
    /// </summary>
    public LeaderboardPanel lp;

    public EndlessPanel endless_panel;

    public CreditsPanel credits_panel;

    [Header("Effects")]
    public Image flash;
    public RectTransform record_rect, complete_rect;
    public TextMeshProUGUI record_text, complete_text;
    public GameObject record_ps;
    public AudioClip shutter_sfx, record_sfx, complete_sfx;
    public float hold_time = 1.5f;

    private void Awake()
    {
        ep = this;
    }

    /// <summary>
    /// Repeated calls are harmless: both panels ignore Show once displayed.
    /// </summary>
    public void ShowFinalPanel()
    {
        if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
        {
            endless_panel.Show();
        }
        else
        {
            lp.Show();
        }
    }

    /// <summary>
    /// New record on a timed level: the screen flashes white as the shot of the finished track is
    /// taken, then the elements fade and the record time shows.
    /// </summary>
    public IEnumerator TakeScreenShot()
    {
        yield return Flash();
        ScoreController.sc.HideElements();
        yield return Banner(record_rect, record_text, FormatTime(ScoreController.sc.time), record_sfx, true);
        credits_panel.Show();
    }

    public IEnumerator TrackCompleteFX()
    {
        yield return Banner(complete_rect, complete_text, FormatTime(ScoreController.sc.time), complete_sfx, false);
        credits_panel.Show();
    }

    public IEnumerator NewRecordEndless(int meters)
    {
        yield return Flash();
        yield return Banner(record_rect, record_text, meters + "m", record_sfx, true);
        credits_panel.Show();
    }

    public IEnumerator TrackCompleteFXEndless(int meters)
    {
        yield return Banner(complete_rect, complete_text, meters + "m", complete_sfx, false);
        credits_panel.Show();
    }

    /// <summary>
    /// Realtime waits and unscaled tweens, so the effects play whatever the time scale.
    /// </summary>
    private IEnumerator Flash()
    {
        flash.enabled = true;
        flash.DOFade(1f, 0.05f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.05f);
        SoundFXController.s.PlaySound(shutter_sfx);
        flash.DOFade(0f, 0.3f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.3f);
        flash.enabled = false;
    }

    private IEnumerator Banner(RectTransform rect, TextMeshProUGUI text, string value, AudioClip sfx, bool record)
    {
        text.text = value;
        rect.DOScale(1f, 0.2f).SetUpdate(true);
        SoundFXController.s.PlaySound(sfx);
        if (record)
        {
            record_ps.SetActive(true);
        }
        yield return new WaitForSecondsRealtime(hold_time);
        rect.DOScale(0f, 0.2f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.2f);
    }

    /// <summary>
    /// Same format as the HUD and lap times, e.g. 5.3 gives "05.3000".
    /// </summary>
    private static string FormatTime(float t)
    {
        return string.Format("{0,2:00.0000}", t);
    }
}
