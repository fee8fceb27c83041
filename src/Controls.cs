using DG.Tweening;
using UnityEngine;

/// <summary>
/// The player's aiming controls, on the Player's GameObject. Holding the screen aims in slow
/// motion: the aim turns around the housed ship and the slow-motion meter drains; letting go fires
/// the housed cannon along the aim. A sector break locks them. Contacts with walls set the ship's
/// sliding state.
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

    /// <summary>
    /// The slow-motion meter, 0 to 1: it drains by drain_rate a real second while slowed and fills
    /// by refill_rate a real second while not held.
    /// </summary>
    public float capacity = 1f, drain_rate = 0.5f, refill_rate = 0.25f;

    private void Awake()
    {
        c = this;
    }

    /// <summary>
    /// Reads the newest touch: it holds when it begins and releases when it ends.
    /// </summary>
    private void Update()
    {
        Player player = GetComponent<Player>();
        TouchPhase phase = Input.touchCount > 0 ? Input.GetTouch(Input.touchCount - 1).phase : TouchPhase.Ended;
        bool touching = phase < TouchPhase.Ended;
        if (phase == TouchPhase.Began && !held_down && !disabled && !player.dead)
        {
            held_down = true;
            StartSlowMo();
        }
        else if (held_down && !touching)
        {
            Release(player);
        }
        if (held_down && player.current_state == Player.State.HOUSED)
        {
            // One turn per timePerRevolution of scaled time, so the slow motion slows it.
            aim.transform.Rotate(Vector3.forward, 360f / player.housedCannon.timePerRevolution * Time.deltaTime);
        }
        float rate = !held_down ? refill_rate : Time.timeScale < 1 ? -drain_rate : 0f;
        float left = Mathf.Clamp01(capacity + rate * Time.unscaledDeltaTime);
        if (left != capacity)
        {
            capacity = left;
            ScoreController.sc.SetSlomoBar(capacity);
            if (capacity == 0)
            {
                EndSlowMo();
            }
        }
    }

    /// <summary>
    /// Ends the slow motion and hides the aim; a housed ship is fired along the aim, and the run's
    /// first shot starts its scoring by the level's kind.
    /// </summary>
    private void Release(Player player)
    {
        held_down = false;
        EndSlowMo();
        aim.SetActive(false);
        if (player.current_state != Player.State.HOUSED)
        {
            return;
        }
        if (ScoreController.sc.score_type == ScoreController.SCORE_TYPE.NONE)
        {
            Difficulty kind = Controller.c.current_level.difficulty;
            if (kind == Difficulty.CHALLENGE)
            {
                ScoreController.sc.StartCircuit();
            }
            else if (kind == Difficulty.ENDLESS)
            {
                ScoreController.sc.StartEndless();
            }
            else
            {
                ScoreController.sc.StartRace();
            }
        }
        player.housedCannon.Fire(aim.transform.rotation * Vector3.up);
    }

    /// <summary>
    /// The wall's side of the ship gives the sliding state whose ray Player.Update casts.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.GetComponent<Wall>())
        {
            ContactPoint2D contact = collision.GetContact(0);
            Vector2 n = contact.normal;
            Player player = GetComponent<Player>();
            if (Mathf.Abs(n.y) >= Mathf.Abs(n.x))
            {
                player.current_state = n.y > 0 ? Player.State.SLIDING_ABOVE_HORIZONTAL : Player.State.SLIDING_BELOW_HORIZONTAL;
            }
            else
            {
                player.current_state = n.x > 0 ? Player.State.SLIDING_RIGHT_VERTICAL : Player.State.SLIDING_LEFT_VERTICAL;
            }
            Instantiate(player.collisionFX, contact.point, Quaternion.identity);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        Player player = GetComponent<Player>();
        if (collision.gameObject.GetComponent<Wall>() && player.current_state > Player.State.MOVING && player.current_state < Player.State.FINISHED)
        {
            player.current_state = Player.State.MOVING;
        }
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
