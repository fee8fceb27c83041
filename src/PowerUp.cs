using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the endless pickups and held power-ups. Pickups (gems, credits) collect themselves;
/// held ones (boost, revive) are used from the player's inactive list.
/// </summary>
public class PowerUp : MonoBehaviour
{
    /// <summary>
    /// How often a spawnable power-up is placed: common in every block, rare now and then.
    /// </summary>
    public enum POWERUP_TYPE
    {
        COMMON, RARE
    }

    public POWERUP_TYPE powerup_type;

    public CircleCollider2D cc2d;
    public SpriteRenderer glow;
    public Transform icon;
    public TrailRenderer trail;
    public GameObject trailPS;
    public GameObject collectPS;

    public AudioClip enableFX;

    /// <summary>
    /// The running action of a used power-up, stopped by KillActions.
    /// </summary>
    protected IEnumerator action;

    /// <summary>
    /// The ship takes a power-up from the course: it is held (inactive list) for later and hidden
    /// with its collect effect and sound. It leaves the sector, which goes with its block.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 0 && collision.gameObject.GetComponent<Player>() && EndlessController.ec.levelActivePowerups.Remove(this))
        {
            EndlessController.ec.playerInactivePowerups.Add(this);
            transform.SetParent(EndlessController.ec.transform);
            cc2d.enabled = false;
            glow.DOFade(0f, 0.2f);
            icon.DOScale(0f, 0.2f);
            collectPS.SetActive(true);
            SoundFXController.s.PlaySound(enableFX);
        }
    }

    /// <summary>
    /// One destroyed on the course leaves the course's list.
    /// </summary>
    private void OnDestroy()
    {
        EndlessController.ec.levelActivePowerups.Remove(this);
    }

    /// <summary>
    /// The power-up becomes active: it joins the player's active list and its sound plays.
    /// </summary>
    public virtual void Use()
    {
        EndlessController.ec.playerActivePowerups.Add(this);
        SoundFXController.s.PlaySound(enableFX);
    }

    /// <summary>
    /// Used at the moment of death: the death effect plays where the ship hit, then the power-up
    /// is used.
    /// </summary>
    public virtual void Use(GameObject deathFX, Vector3 deathPos, AudioClip deathSfx)
    {
        Instantiate(deathFX, deathPos, Quaternion.identity);
        SoundFXController.s.PlaySound(deathSfx);
        Use();
    }

    /// <summary>
    /// Stops the power-up's tweens and its running action; the lists are left as they are.
    /// </summary>
    public void KillActions()
    {
        transform.DOKill();
        if (action != null)
        {
            StopCoroutine(action);
            action = null;
        }
    }
}
