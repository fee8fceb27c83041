using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Endless revive offer, made once per run after 75 m. The component stays disabled until the
/// player enables it at death; while enabled it counts the offer down in real time. Accepting it
/// shows a rewarded ad.
/// </summary>
public class RevivePanel : MonoBehaviour
{
    public RectTransform window;

    public Image timer_bar;

    public float offer_time = 5f;

    /// <summary>
    /// How the ship is lifted back after a watched ad.
    /// </summary>
    public float rise_speed = 10f, revive_time = 1f;

    private float time_left;
    private bool offered;

    /// <summary>
    /// The ship bursts where it hit: the death effect plays, the ship is hidden and held still,
    /// and the offer opens with its timer bar running down.
    /// </summary>
    public void Show(GameObject deathFX, Vector3 deathPos, AudioClip deathSfx)
    {
        Instantiate(deathFX, deathPos, Quaternion.identity);
        SoundFXController.s.PlaySound(deathSfx);
        Player.p.skin_r.enabled = false;
        Player.p.StopPlayer();
        Player.p.rb2d.simulated = false;

        time_left = offer_time;
        offered = true;
        window.DOScale(1f, 0.2f).SetUpdate(true);
        timer_bar.DOFillAmount(1f, 0f);
        timer_bar.DOFillAmount(0f, offer_time).SetEase(Ease.Linear).SetUpdate(true);
    }

    /// <summary>
    /// When the offer runs out the run ends, as a death without a revive does.
    /// </summary>
    private void Update()
    {
        if (!offered)
        {
            return;
        }
        time_left -= Time.unscaledDeltaTime;
        if (time_left <= 0)
        {
            Result(ShowResult.Failed);
        }
    }

    /// <summary>
    /// The accept tap, once per offer: a rewarded ad, as for the credit boost; without one ready the run ends.
    /// </summary>
    public void Revive()
    {
        if (!offered)
        {
            return;
        }
        offered = false;
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = Result });
        }
        else
        {
            Result(ShowResult.Failed);
        }
    }

    /// <summary>
    /// The offer closes; a watched ad brings the ship back as a held revive does, anything else ends the run.
    /// </summary>
    private void Result(ShowResult result)
    {
        offered = false;
        enabled = false;
        window.DOScale(0f, 0.2f).SetUpdate(true);
        if (result == ShowResult.Finished)
        {
            ScoreController.sc.hasRevived = true;
            Player.p.skin_r.enabled = true;
            Player.p.rb2d.simulated = true;
            StartCoroutine(RevivePU.Lift(rise_speed, revive_time));
        }
        else
        {
            Player.p.dead = true;
            ScoreController.sc.EndlessGoalReached();
        }
    }
}
