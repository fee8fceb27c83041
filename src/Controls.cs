using DG.Tweening;
using UnityEngine;

/// <summary>
/// The player's aiming controls, on the Player's GameObject. Holding the screen aims in slow
/// motion; a sector break locks them.
/// </summary>
public class Controls : MonoBehaviour
{
    public static Controls c;

    /// <summary>
    /// Shots fire opposite to the aim (toggled by an Interferer).
    /// </summary>
    public bool inverted;

    public GameObject aim;

    public ParticleSystem holdFX;

    public bool disabled;

    public bool held_down;

    /// <summary>
    /// Time scale while aiming.
    /// </summary>
    public float slowmo_scale = 0.1f;

    private void Awake()
    {
        c = this;
    }

    /// <summary>
    /// The physics step follows the time scale at 0.01 × timeScale, as in Player.
    /// </summary>
    public void StartSlowMo()
    {
        if (disabled)
        {
            return;
        }
        Time.timeScale = slowmo_scale;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        aim.SetActive(true);
        aim.transform.DOScaleY(1f, 0.2f).SetUpdate(true);
        holdFX.Play(true);
    }

    /// <summary>
    /// Normal time again; the aim is left to the caller.
    /// </summary>
    public void EndSlowMo()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        holdFX.Stop();
    }
}
