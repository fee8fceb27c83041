/*
 * A gem power-up that, when it touches a Player object on layer 0, adds gems_amount to the score
 * controller's gem count and shows the gem banner. GiveGems also removes it from the endless
 * controller's active power-up list, turns off its colliders and fades its visuals while a collect
 * effect plays.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GemsPU : PowerUp
{
    public int gems_amount;
    public Rigidbody2D rb2d;
    public CircleCollider2D trigger;
    public AudioClip enableFX2;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 0 && collision.gameObject.GetComponent<Player>())
        {
            // With simulation off, this body's colliders report no further contacts, so the gems
            // are not granted twice.
            rb2d.simulated = false;
            GiveGems();
            Controller.c.endless_gem_time = 0;
            EndlessController.ec.gemTime = 0;
        }
    }

    public void GiveGems()
    {
        ScoreController.sc.gems_collected += gems_amount;
        EndlessController.ec.levelActivePowerups.Remove(this);
        cc2d.enabled = false;
        trigger.enabled = false;
        glow.DOFade(0, 0.2f);
        icon.DOScale(0, 0.2f);
        // If the credits banner is on screen, its anchored Y is tweened to its rect's y minus 40
        // over 0.5 unscaled seconds.
        if (EndlessController.ec.CreditsPickupDisplay.is_showing)
        {
            RectTransform r = EndlessController.ec.CreditsPickupDisplay.GetComponent<RectTransform>();
            r.DOAnchorPosY(r.rect.y - 40, 0.5f, false).SetUpdate(true);
        }
        EndlessController.ec.GemPickupDisplay.Pickup(gems_amount);
        trail.DOTime(0, 0.2f);
        trailPS.GetComponent<ParticleSystem>().Stop();
        collectPS.gameObject.SetActive(true);
        SoundFXController.s.PlaySound(enableFX2);
    }

    void OnDestroy()
    {
        if (EndlessController.ec.levelActivePowerups.Contains(this))
            EndlessController.ec.levelActivePowerups.Remove(this);
        // The collect effect is destroyed along with the pickup whenever it still exists.
        if (collectPS != null)
            Destroy(collectPS.gameObject);
    }
}
