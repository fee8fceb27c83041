/*
 * A cannon element that catches the player. On trigger contact, Collect parks the player at the
 * cannon's centre, clears its velocity and marks it HOUSED. Fire then launches the player with
 * this cannon's speed. After that, the cannon either fades out and destroys itself or re-arms its
 * collider a second later. In CHALLENGE and ENDLESS levels, the speed is multiplied by the
 * equipped SPEED upgrade's modifier.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Cannon : Element
{
    public float speed = 17f, timePerRevolution;

    public CircleCollider2D cc2d; 

    public AudioClip shotSFX;

    public bool disableAfterStart;

    // Start is called before the first frame update
    void Start()
    {
        cc2d = GetComponent<CircleCollider2D>();
        transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 3f, 2).SetLoops(-1);
        if (Controller.c.current_level.difficulty == Difficulty.CHALLENGE || Controller.c.current_level.difficulty == Difficulty.ENDLESS)
        {
            // Scales the base 17 once at spawn, e.g. a modifier of 1.2 gives 20.4.
            speed *= Storage.st.pd.equippedUpgrades.Find(up => up.upgrade_type == Upgrade.UPGRADE_TYPE.SPEED).stat_modifier;
            print("modified cannon speed");
        }
        else
        {
            print("did not modify cannon speed");
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.GetComponent<Player>())
        {
            Collect();
            Player.p.current_state = Player.State.HOUSED;
        }
    }

    public void Collect()
    {
        // Restores normal time, and the fixed step with it (0.02 × 1 = 0.02), while the player is
        // held.
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        // The collider is off while the player sits inside, so the overlap cannot collect again.
        cc2d.enabled = false;
        Player.p.housedCannon = this;
        Player.p.rb2d.velocity = Vector2.zero;
        Player.p.transform.position = transform.position;

    }

    public void Fire(Vector3 dir)
    {
        transform.DOShakeScale(0.4f, new Vector3(0f, 0.5f, 0f), 8, 10, true);
        Player.p.Fire(speed, dir);
        SoundFXController.s.PlaySound(shotSFX);
        if(disableAfterStart)
        {
            TurnOff();
        }
        else
        {
            StartCoroutine(ResetCollider());
        }
    }

    IEnumerator ResetCollider()
    {
        // The one-second realtime delay lets the launched player clear the cannon before it can
        // catch them again.
        yield return new WaitForSecondsRealtime(1);
        // DOKill also stops the endless punch-scale loop started in Start.
        transform.DOKill();
        cc2d.enabled = true;
    }


    
    public void TurnOff()
    {
        GetComponent<SpriteRenderer>().DOFade(0, 1f).OnComplete(DisableCannon);
    }

    void DisableCannon()
    {
        Destroy(gameObject);
    }
}
