/*
 * Drives the player ball through launching, sliding, dying and finishing. A cannon shot applies an
 * impulse and switches the state to MOVING. While the ball is in one of the four sliding states,
 * each frame casts a short ray toward the surface it is sliding along to look for deadly walls.
 * Outside endless difficulty a deadly hit kills the player and fails the goal; in endless,
 * CheckPowerups decides between using a revive power-up, offering the revive panel or ending the
 * run. Start stores the static instance and then either loads the equipped skin and trail package
 * or, in preview mode, runs the shop preview from a coroutine.
 */
using DG.Tweening;
using SVGImporter;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour {

    public bool is_preview;

    /// <summary>
    /// Assigned in Start, so the Player whose Start ran last is the one other code reaches through
    /// it; DisableSectorBreakMode also clears its flags through this reference.
    /// </summary>
    public static Player p;

    /// <summary>
    /// Layers the sliding raycasts test against; a Wall component is read from whatever collider a
    /// ray hits.
    /// </summary>
    public LayerMask ray_layer_mask;

    public PUHandler powerup_handler;

    public Rigidbody2D rb2d;

    public Animator anim;

    public CircleCollider2D cc2d;

    public Cannon housedCannon;

    public SVGRenderer skin_r;

    public SVGAsset skin;

    public GameObject trailPackage;

    public TrailRenderer trailRen;

    public GameObject particleSys;

    public GameObject visuals;

    public Transform trailPkTransform;

    /// <summary>
    /// The sliding state chooses the ray direction in Update: ABOVE_HORIZONTAL casts down,
    /// BELOW_HORIZONTAL up, RIGHT_VERTICAL left and LEFT_VERTICAL right. MOVING, HOUSED and
    /// FINISHED cast nothing.
    /// </summary>
    public enum State
    {
        HOUSED, MOVING, SLIDING_ABOVE_HORIZONTAL, SLIDING_BELOW_HORIZONTAL, SLIDING_RIGHT_VERTICAL, SLIDING_LEFT_VERTICAL, FINISHED
    }

    public State current_state;

    public AudioClip shotSFX;

    public GameObject releaseFX;

    public GameObject collisionFX;

    public GameObject bounceFX;

    public GameObject deathFX;

    public AudioClip death_sfx;

    #region PlayerModes
    /// <summary>
    /// Set by KillPlayer; every deadly-wall branch in Update requires it to be false.
    /// </summary>
    public bool dead;
    /// <summary>
    /// True from Fire until the Example coroutine clears it after the next fixed update.
    /// </summary>
    public bool waiting_to_fire;
    /// <summary>
    /// Set by EnableSectorBreakMode and CheckPowerups; cleared together with boostMode in
    /// DisableSectorBreakMode.
    /// </summary>
    public bool breakMode;
    public bool boostMode;
    #endregion




    void Start () {
        p = this;
        rb2d = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        cc2d = GetComponent<CircleCollider2D>();


        if (is_preview)//shop is calling this method
        {
            // Waits zero seconds, then shows the stored equipped skin and trail and starts the
            // shop's preview loop.
            StartCoroutine(StartPreview(0));
        }
        else//default
        {
            AttachEquiped();
            // AttachEquiped has to run first because it assigns trailPkTransform to the newly
            // created trail package, which stays hidden here.
            trailPkTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// All four blocks share one check and differ only in the ray direction. The reach is 0.4
    /// units. For example, in SLIDING_ABOVE_HORIZONTAL a deadly wall within 0.4 below the ball,
    /// outside endless difficulty, leads to KillPlayer and then GoalFailed.
    /// </summary>
    void Update()
    {
        if (current_state == State.SLIDING_ABOVE_HORIZONTAL)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 0.4f, ray_layer_mask);
            if (hit)
            {
                if (hit.collider.GetComponent<Wall>().wall_type == Wall.WallType.DEADLY && !dead)
                {
                    // In endless difficulty a deadly contact is not fatal at once; CheckPowerups
                    // chooses revive, the revive panel or ending the run.
                    if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
                    {
                        CheckPowerups(transform.position);
                    }
                    else
                    {
                        KillPlayer(transform.position);
                        ScoreController.sc.GoalFailed();
                    }    
                }
            }
        }

        if (current_state == State.SLIDING_BELOW_HORIZONTAL)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, 0.4f, ray_layer_mask);
            if (hit)
            {
                if (hit.collider.GetComponent<Wall>().wall_type == Wall.WallType.DEADLY && !dead)
                {
                    if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
                    {
                        CheckPowerups(transform.position);
                    }
                    else
                    {
                        KillPlayer(transform.position);
                        ScoreController.sc.GoalFailed();
                    }    
                }
            }
        }

        if (current_state == State.SLIDING_RIGHT_VERTICAL)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.left, 0.4f, ray_layer_mask);
            if (hit)
            {
                if (hit.collider.GetComponent<Wall>().wall_type == Wall.WallType.DEADLY && !dead)
                {
                    if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
                    {
                        CheckPowerups(transform.position);
                    }
                    else
                    {
                        KillPlayer(transform.position);
                        ScoreController.sc.GoalFailed();
                    }    
                }
            }
        }

        if (current_state == State.SLIDING_LEFT_VERTICAL)
        {
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.right, 0.4f, ray_layer_mask);
            if (hit)
            {
                if (hit.collider.GetComponent<Wall>().wall_type == Wall.WallType.DEADLY && !dead)
                {
                    if (Controller.c.current_level.difficulty == Difficulty.ENDLESS)
                    {
                        CheckPowerups(transform.position);
                    }
                    else
                    {
                        KillPlayer(transform.position);
                        ScoreController.sc.GoalFailed();
                    }    
                }
            }
        }
    }

    /// <summary>
    /// The flag is set before StartCoroutine, so it is already true when Fire returns. The
    /// coroutine applies the impulse straight away, because a coroutine runs synchronously up to
    /// its first yield.
    /// </summary>
    public void Fire(float speed, Vector2 dir)
    {
        waiting_to_fire = true;
        StartCoroutine(Example(speed, dir));
    }

    /// <summary>
    /// Same launch as Example, but with no inverted-controls handling and no waiting_to_fire flag.
    /// </summary>
    public void FireStart(float speed, Vector2 dir)
    {
        current_state = State.MOVING;
        rb2d.AddForce(dir * speed, ForceMode2D.Impulse);

        SoundFXController.s.PlaySound(shotSFX);
        Instantiate(releaseFX, transform.position, Quaternion.identity);
        trailRen.enabled = true;
    }

    /// <summary>
    /// Applies the launch impulse and the shot sound only; it spawns no release effect and does not
    /// enable the trail.
    /// </summary>
    public void Teleport(float speed, Vector2 dir)
    {
        current_state = State.MOVING;

        print("Telelport Direction: " + dir);

        rb2d.AddForce(dir * speed, ForceMode2D.Impulse);
        SoundFXController.s.PlaySound(shotSFX);
    }

    /// <summary>
    /// Undoes slow motion, disables Controls and its aim, and stops the trail particles and the
    /// hold effect. It then hides the skin, zeroes velocity and turns off both physics simulation
    /// and the collider, so nothing touches the body afterwards. pos is used only to place deathFX.
    /// </summary>
    public void KillPlayer(Vector3 pos)
    {
        Time.timeScale = 1;
        // fixedDeltaTime follows timeScale; at a timeScale of 1 this gives 0.01 seconds.
        Time.fixedDeltaTime = 0.01f * Time.timeScale;
        dead = true;
        GetComponent<Controls>().aim.SetActive(false);

        TurnOffParticles();
        Controls.c.holdFX.Stop();

        GetComponent<Controls>().enabled = false;
        skin_r.enabled = false;
        rb2d.velocity = Vector2.zero;
        rb2d.simulated = false;
        cc2d.enabled = false;

        Instantiate(deathFX, pos, Quaternion.identity);
        SoundFXController.s.PlaySound(death_sfx);
    }

    /// <summary>
    /// Shares the time reset and control shutdown with KillPlayer, but leaves the rigidbody
    /// simulated and the skin visible. The FINISHED state also ends Update's slide checks.
    /// </summary>
    public void TrackFinished()
    {
        cc2d.enabled = false;
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.01f * Time.timeScale;

        current_state = State.FINISHED;
        GetComponent<Controls>().aim.SetActive(false);
        GetComponent<Controls>().enabled = false;

        TurnOffParticles();
    }

    /// <summary>
    /// Each equipped Ship picks an SVGAsset from Controller.c.skins, and each TrailPackage picks a
    /// prefab from trailPkgs, by matching the object name to pf_item_id; a later match overwrites
    /// an earlier one. When nothing is set, it falls back to "sk001" or "tp001" and marks that id
    /// equipped in stored data only if shipList or trailList contains it. It finally assigns the
    /// skin and creates the trail package under visuals.
    /// </summary>
    public void AttachEquiped()
    {
        List<CosmeticItem> equipped = Storage.st.pd.FindEquipped();

        foreach (CosmeticItem c in equipped)
        {
            if (c is Ship)
            {
                print("shipid: " + c.pf_item_id);

                SVGAsset sk = Controller.c.skins.Find(svg => svg.name == c.pf_item_id );

                if (sk != null)
                {
                    skin = sk;
                }
            }
            else if (c is TrailPackage)
            {
                print("trailid: " + c.pf_item_id);

                GameObject tp = Controller.c.trailPkgs.Find(go => go.name == c.pf_item_id );

                if (tp != null)
                {
                    trailPackage = tp;
                }
            }
        }

        if (skin == null)
        {
            SVGAsset shipDefault = Controller.c.skins.Find(svg => svg.name == "sk001");

            if (Storage.st.pd.shipList.Find(ship => ship.pf_item_id == "sk001") != null)
            {
                Storage.st.pd.SetCosEquipped("sk001");
            }

            if (shipDefault != null)
            {
                skin = shipDefault;
            }
        }
        if (trailPackage == null)
        {
            GameObject trailDefault = Controller.c.trailPkgs.Find(go => go.name == "tp001");

            if (Storage.st.pd.trailList.Find(trail => trail.pf_item_id == "tp001") != null)
            {
                Storage.st.pd.SetCosEquipped("tp001");
            }

            if (trailDefault != null)
            {
                trailPackage = trailDefault;
            }
        }

        print("equipped " + skin.name + " for skin");
        print("equipped " + trailPackage.name + " for tpkg");


        skin_r.vectorGraphics = skin;

        // Passing false keeps the prefab's local position, rotation and scale relative to visuals.
        // The stored TrailRenderer and transform are what the firing code and TurnOffParticles use
        // later.
        GameObject newGO = Instantiate(trailPackage, visuals.transform, false);
        trailRen = newGO.GetComponentInChildren<TrailRenderer>();
        trailPkTransform = newGO.transform;
    }

    /// <summary>
    /// Pack-exclusive and squad-exclusive trails are first looked up in ShopController's
    /// shop_specific list; if that finds nothing, it falls back to the general trailPkgs list.
    /// Unlike AttachEquiped, it does not assign trailPkTransform. The new package's TrailOptions,
    /// if present, is enabled and given Setup values.
    /// </summary>
    public void Preview(CosmeticItem skin, CosmeticItem trail)
    {
        skin_r.vectorGraphics = Controller.c.skins.Find(s => s.name == skin.pf_item_id);

        print(trail.pf_item_id + "(Shop)");

        GameObject trailPack;

        if (trail.is_pack_exclusive || trail.is_squad_exclusive)
        {
            print("exclusive trail");
            trailPack = ShopController.sc.shop_specific.Find(tr => tr.name == trail.pf_item_id);
        }
        else
        {
            print("regular trail");
            trailPack = Controller.c.trailPkgs.Find(t => t.name == trail.pf_item_id);
        }

        if (trailPack == null)
        {
            trailPack = Controller.c.trailPkgs.Find(t => t.name == trail.pf_item_id);
        }

        GameObject newGO = Instantiate(trailPack, visuals.transform, false);
        TrailOptions options = newGO.GetComponent<TrailOptions>();
        if (options != null)
        {
            options.enabled = true;
        }
        if (options != null)
        {
            options.Setup(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0, 0, 5));
        }
        else
        {
            print("trail options script nulll");
        }
        trailRen = newGO.GetComponentInChildren<TrailRenderer>();
    }

    /// <summary>
    /// Clears the skin and destroys the first child of visuals, where the trail package is created.
    /// If visuals has no children, GetChild throws UnityException and the empty catch swallows it,
    /// so only the skin is cleared.
    /// </summary>
    public void RemoveEquipped()
    {
        skin_r.vectorGraphics = null;

        try
        {
            if(visuals.transform.GetChild(0) != null)
            {
                Destroy(visuals.transform.GetChild(0).gameObject);
            }
        }
        catch (UnityException)
        {

        }
        
    }

    IEnumerator StartPreview(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        Preview(Storage.st.pd.equippedSkin, Storage.st.pd.equippedTrailPkg);
        ShopController.sc.PreviewLoop();
    }

    /// <summary>
    /// Changes velocity only; current_state stays as it was.
    /// </summary>
    public void StopPlayer()
    {
        rb2d.velocity = Vector3.zero;//make sure it can't jump elsewhere
    }

    /// <summary>
    /// Switches to MOVING with break mode, disables and releases Controls, and ends slow motion. It
    /// sets a purely vertical velocity, then tweens the skin rotation to zero and the x position to
    /// moveTo over one second, while the aim's Y scale shrinks to 0 in 0.2 seconds.
    /// </summary>
    public void EnableSectorBreakMode(float moveTo, float velocity)
    {
        breakMode = true;
        current_state = State.MOVING;
        Controls.c.disabled = true;
        Controls.c.EndSlowMo();
        Controls.c.held_down = false;

        rb2d.velocity = new Vector2(0, velocity);

        skin_r.transform.DORotate(new Vector3(0, 0, 0), 1);
        gameObject.transform.DOMoveX(moveTo, 1);
        Controls.c.aim.transform.DOScaleY(0, .2f);
    }

    /// <summary>
    /// Reverses break mode: restores collision, re-enables Controls, restarts slow motion with
    /// held_down true, and clears both mode flags.
    /// </summary>
    public void DisableSectorBreakMode()
    {
        EnableCollision();
        Controls.c.disabled = false;
        Controls.c.StartSlowMo();
        Controls.c.held_down = true;
        p.breakMode = false;
        p.boostMode = false;
        
    }

    public void DisableCollision()
    {
        // As a trigger, the collider reports overlaps but gets no physical contact response.
        cc2d.isTrigger = true;
    }

    public void EnableCollision()
    {
        cc2d.isTrigger = false;
    }

    /// <summary>
    /// Stands in for death in endless mode. If no RevivePU is held, the revive panel is offered
    /// only when hasRevived is false and meters is over 75; otherwise the player is killed and the
    /// endless goal is reported. For example, at 80 meters with no prior revive the panel opens,
    /// while at 60 meters the run ends. A held RevivePU is activated, used, and removed from the
    /// list so it cannot be used again.
    /// </summary>
    public void CheckPowerups(Vector3 deathPos)
    {
        current_state = State.MOVING;
        breakMode = true;
        CustomCamera.cc.StopBackwardsShake();

        PowerUp powerToUse = null;

        if (EndlessController.ec.playerInactivePowerups.Count > 0)
        {
            // Loops over a copy of the list; if several RevivePU entries exist, the last one in
            // list order is chosen.
            foreach (PowerUp pu in EndlessController.ec.playerInactivePowerups.ToArray())
            {
                if(pu is RevivePU)
                {
                    powerToUse = pu;
                }
            }
        }

        if (powerToUse == null)
        {
            if(!ScoreController.sc.hasRevived && ScoreController.sc.meters > 75)
            {
                EndlessController.ec.rev_panel.enabled = true;
                EndlessController.ec.rev_panel.Show(deathFX, deathPos, death_sfx);
            }

            else
            {
                KillPlayer(transform.position);
                ScoreController.sc.EndlessGoalReached();
            }
            return;
        }
        powerToUse.gameObject.SetActive(true);
        powerToUse.Use(deathFX, deathPos, death_sfx);
        EndlessController.ec.playerInactivePowerups.Remove(powerToUse);

        
    }

    /// <summary>
    /// Stops every ParticleSystem listed in the current trail package's TrailOptions; a package
    /// without TrailOptions is left untouched.
    /// </summary>
    public void TurnOffParticles()
    {
        TrailOptions options = trailPkTransform.GetComponent<TrailOptions>();
        if (options != null)
        {
            foreach (ParticleSystem ps in options.psList)
            {
                ps.Stop();
            }
        }

    }

    /// <summary>
    /// Inverted controls negate the direction; for example, dir (0,1) with speed 10 gives an
    /// impulse of (0,-10) instead of (0,10).
    /// </summary>
    IEnumerator Example(float speed, Vector2 dir)
    {

        current_state = State.MOVING;

        if (Controls.c.inverted)
        {
            rb2d.AddForce(dir * -1 * speed, ForceMode2D.Impulse);
        }
        else
        {
            rb2d.AddForce(dir * speed, ForceMode2D.Impulse);
        }

        SoundFXController.s.PlaySound(shotSFX);
        Instantiate(releaseFX, transform.position, Quaternion.identity);
        trailRen.enabled = true;

        // The flag is cleared only after a physics step has taken place since the impulse was
        // applied.
        yield return new WaitForFixedUpdate();
        waiting_to_fire = false;
    }

}
