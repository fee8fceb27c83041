/*
 * Credit power-up that awards a random number of credits when the player's object on layer 0
 * enters its trigger. GiveCredits removes the power-up from the endless controller's active list,
 * turns off both colliders, fades its visuals and hands the amount to the credit notice. OnDestroy
 * removes it from that list if it is still there, and destroys the collect particle object.
 */
using UnityEngine;
using DG.Tweening;

public class CreditsPU : PowerUp
{
    [Range(1, 20)]
    public int min_credits;
    [Range(20, 50)]
    public int max_credits;
    public Rigidbody2D rb2d;
    public CircleCollider2D trigger;
    public AudioClip enableFX2;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 0 && collision.gameObject.GetComponent<Player>())
        {
            // Takes the body out of the physics simulation, so it stops moving and colliding once
            // collected.
            rb2d.simulated = false;
            GiveCredits();
            Controller.c.endless_credits_time = 0f;
            EndlessController.ec.creditsTime = 0f;
        }
    }

    public void GiveCredits()
    {
        // Range with int bounds excludes the upper bound, so the +1 makes max_credits reachable;
        // min 5 and max 30 give any value from 5 to 30.
        int cred_amount = UnityEngine.Random.Range(min_credits, max_credits + 1);
        ScoreController.sc.creditsEarned += cred_amount;
        EndlessController.ec.levelActivePowerups.Remove(this);
        cc2d.enabled = false;
        trigger.enabled = false;
        glow.DOFade(0f, 0.2f);
        icon.DOScale(0f, 0.2f);
        // If the gem notice is already showing, its anchored Y is tweened to its rect's y minus 40
        // before the credit notice starts.
        if (EndlessController.ec.GemPickupDisplay.is_showing)
        {
            RectTransform gempickuprect = EndlessController.ec.GemPickupDisplay.GetComponent<RectTransform>();
            gempickuprect.DOAnchorPosY(gempickuprect.rect.y - 40f, 0.5f).SetUpdate(true);
        }
        EndlessController.ec.CreditsPickupDisplay.Pickup(cred_amount);
        trail.DOTime(0f, 0.2f);
        trailPS.GetComponent<ParticleSystem>().Stop();
        collectPS.gameObject.SetActive(true);
        SoundFXController.s.PlaySound(enableFX2);
    }

    private void OnDestroy()
    {
        if (EndlessController.ec.levelActivePowerups.Contains(this))
        {
            EndlessController.ec.levelActivePowerups.Remove(this);
        }
        if (collectPS != null)
        {
            Destroy(collectPS.gameObject);
        }
    }
}
