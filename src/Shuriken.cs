/*
 * A thrown shuriken that flies straight along its facing direction each physics step at speed
 * times multiplier. On trigger contact it stuns an enemy player or strips one ice block, pushes a
 * Boulder, or destroys a Destructible, and each of these ends in Hit. Floor contact breaks it
 * without a slash effect. A timed destroy set in Start removes it after lifeTime if nothing else
 * does.
 */
using UnityEngine;

public class Shuriken : MonoBehaviour, iFish
{
    [SerializeField]
    public int shurikenDamage = 5;

    [SerializeField]
    private float hitStunTimer = .2f;

    [SerializeField]
    private float hitStunDistance = 1f;

    [SerializeField]
    private float hitStop = .1f;

    [SerializeField]
    private float bombHitSpeed = 1f;

    [SerializeField]
    private float lifeTime = 4;

    [SerializeField]
    private GameObject slashEffect;

    [HideInInspector]
    public bool isFacingRight;

    /// <summary>
    /// Scales speed in MoveFish. It defaults to 0, so a thrower that never sets it gets a shuriken
    /// that does not move.
    /// </summary>
    [HideInInspector]
    public float multiplier;

    [HideInInspector]
    public float speed = 30f;
    /// <summary>
    /// Fully transparent colour, used to hide the sprite while the child break particles keep
    /// playing.
    /// </summary>
    Color invisible = new Color(0, 0, 0, 0);

    SpriteRenderer renderer;

    ParticleSystem breakParticles;

    private AudioManager audioManager;

    [HideInInspector]
    public MovePlayer PlayerThatThrewFish { get; set; }

    public bool CanDestroyTargets
    {
        get { return true; }
    }

    [HideInInspector]
    public bool HasBeenScored { get; set; }

    public PlayerHasFishManager.Fish fishType
    {
        get { return PlayerHasFishManager.Fish.starFish; }
    }

    private bool hasHit;

    void Start()
    {
        HasBeenScored = true;

        audioManager = AudioManager.instance;

        breakParticles = GetComponentInChildren<ParticleSystem>();

        renderer = GetComponent<SpriteRenderer>();

        if (isFacingRight)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        // A fallback, so a shuriken that never hits anything still disappears after lifeTime
        // seconds.
        Destroy(gameObject, lifeTime);
    }

    void FixedUpdate()
    {
        MoveFish();
    }

    void MoveFish()
    {
        if (!hasHit)
        {
            if (isFacingRight)
            {
                // Inside FixedUpdate, Time.deltaTime reports the fixed step. For example, speed
                // 30, multiplier 1 and a .02 step move it .6 units per step.
                transform.Translate(Vector2.right * speed * multiplier * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector2.left * speed * multiplier * Time.deltaTime);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.CompareTag("Player") && !hasHit)
        {
            audioManager.PlaySound("ShurikenHitPlayer");
            MoveFish();

            IceBlockManager icedPlayer = coll.gameObject.GetComponentInChildren<IceBlockManager>();

            PlayerHealth playerHealth = coll.gameObject.GetComponentInChildren<PlayerHealth>();

            bool isOnLeftSide; //var to store which side attacker is on so game can pick which way the victim is flung

            //this code figures out which side attacker is on
            if (coll.transform.position.x < transform.position.x)
            {
                isOnLeftSide = true;
            }
            else
            {
                isOnLeftSide = false;
            }

            // A null thrower counts as no team, so the shuriken hits anyone. Teammates pass
            // through without using up the shuriken.
            if (PlayerThatThrewFish == null || coll.gameObject.GetComponent<MovePlayer>().myTeam != PlayerThatThrewFish.myTeam) //if the hit player is NOT on same team, then knock
                                                                              //means it only hits the hit opponent
            {

                // An invincible enemy takes no effect but still uses up the shuriken, since Hit
                // runs either way.
                if (playerHealth.PlayerIsInvincible == false)
                {
                    // Armor absorbs the whole hit: one ice block is removed and no stun or damage
                    // is applied.
                    if (icedPlayer.IceBlocksCreated.Count > 0)
                    {
                        icedPlayer.ArmorOff(1);
                    }
                    else
                    {
                        coll.GetComponent<PlayerKnockBack>().DoHitStun(hitStunTimer, hitStunDistance, isOnLeftSide, shurikenDamage, PlayerThatThrewFish, hitStop);
                    }
                }

                Hit();
            }

        }

        if (coll.gameObject.CompareTag("Boulder") && !hasHit)
        {
            audioManager.PlaySound("ShurikenHitGround");
            float direction = Mathf.Sign((coll.gameObject.transform.position - transform.position).x);
            // The push direction is the sign of the boulder's x offset from the shuriken, with
            // zero counting as right.
            coll.gameObject.GetComponentInChildren<BombEndGame>().BombMoveInDirection(bombHitSpeed, direction, PlayerThatThrewFish);

            Hit();
        }

        if (coll.gameObject.CompareTag("Destructible") && !hasHit)
        {
            audioManager.PlaySound("ShurikenHitGround");
            Destroy(coll.gameObject);
            Hit();
        }

        // Floor contact breaks the shuriken without spawning slashEffect or setting hasHit.
        // Turning off the collider stops further triggers.
        if (coll.CompareTag("Floor") && !hasHit)
        {
            audioManager.PlaySound("ShurikenHitGround");
            breakParticles.Play();
            renderer.color = invisible;
            gameObject.GetComponent<CircleCollider2D>().enabled = false;
            Destroy(gameObject, 0.5f);

        }
    }

    /// <summary>
    /// hasHit blocks any further trigger handling. The sprite and collider are switched off, but
    /// the object lives 0.5 s more, since destroying it at once would also destroy the child break
    /// particles.
    /// </summary>
    void Hit()
    {
        hasHit = true;

        // slashEffect is spawned as its own object, so it outlives the shuriken.
        Instantiate(slashEffect, transform.position, Quaternion.identity);

        breakParticles.Play();
        renderer.color = invisible;
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        Destroy(gameObject, .5f);
    }
}
