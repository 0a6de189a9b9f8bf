/*
 * A thrown sword fish that flies along its facing direction each physics step until it stops
 * advancing or touches Floor. At that point it splats: its collider goes off, the Splat animation
 * plays, and it is destroyed after the FishTimer lifespan. While flying it knocks back enemy
 * players without armor, strips one ice block from armored ones, pushes Boulders and destroys
 * Destructibles. None of these stop its flight.
 */
using UnityEngine;

public class SwordFish : MonoBehaviour, iFish
{
    [SerializeField]
    public int swordFishDamage = 2;

    [SerializeField]
    private float knockbackTimer = 1f;

    [SerializeField]
    private float knockbackDistance = 11f;

    [SerializeField]
    private float hitStop = .1f;

    [SerializeField]
    private float bombHitSpeed = 4;

    [SerializeField]
    private GameObject slashEffect;

    private Animator animator;

    [HideInInspector]
    public bool isFacingRight;

    /// <summary>
    /// Holds the x position after the previous MoveFish call. An unchanged x after translating
    /// means the fish is blocked or has no speed, and that triggers Splat.
    /// </summary>
    private float prevPos;

    private bool splatted;

    [HideInInspector]
    public float speed;

    private float lifeSpan;

    private FishDetectPickUp fishPickupScript;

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
        get { return PlayerHasFishManager.Fish.swordFish; }
    }

    void Start()
    {
        audioManager = AudioManager.instance;

        // Read once here. It is how long the splatted fish lingers before being destroyed, not its
        // flight time.
        lifeSpan = GetComponent<FishTimer>().LifeSpan;

        animator = GetComponent<Animator>();

        fishPickupScript = GetComponent<FishDetectPickUp>();
        fishPickupScript.canFishBePickedUp = false;
        animator.SetTrigger("Thrown");

        audioManager.PlaySound("SwordToss");

        prevPos = transform.position.x;

        if (isFacingRight)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }

    }

    void FixedUpdate()
    {
        MoveFish();
    }

    void MoveFish()
    {
        if (!splatted)
        {
            if (isFacingRight)
            {
                transform.Translate(Vector2.right * speed * Time.deltaTime);
            }
            else
            {
                transform.Translate(Vector2.left * speed * Time.deltaTime);
            }

            // Uses exact float equality. With speed 0, for example, x never changes and the fish
            // splats on its first step.
            if (transform.position.x == prevPos)
            {
                Splat();
            }

        }

        prevPos = transform.position.x;
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.CompareTag("Player") && !splatted)
        {
            // An extra MoveFish step runs first, and the hit below still resolves even if that
            // step splats the fish.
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

            // Teammates are ignored, and a null thrower lets the fish hit anyone.
            if (PlayerThatThrewFish == null || coll.gameObject.GetComponent<MovePlayer>().myTeam != PlayerThatThrewFish.myTeam) //if the hit player is NOT on same team, then knock
                //means it only hits the hit opponent
            {

                // Invincible players are passed through with no sound, slash effect or knockback.
                if (playerHealth.PlayerIsInvincible == false)
                {
                    if (icedPlayer.IceBlocksCreated.Count > 0)
                    {
                        // Armor absorbs the hit: one ice block goes and there is no knockback or
                        // slash effect.
                        icedPlayer.ArmorOff(1);
                    }
                    else
                    {
                        OnHit();
                        coll.GetComponent<PlayerKnockBack>().DoKnockBack(knockbackTimer, knockbackDistance, isOnLeftSide, swordFishDamage, PlayerThatThrewFish, hitStop);

                    }

                }

            }
        }

        if (coll.gameObject.CompareTag("Boulder") && !splatted)
        {
            audioManager.PlaySound("SwordStab");
            float direction = Mathf.Sign((coll.gameObject.transform.position - transform.position).x);

            // Pushes the boulder along the sign of its x offset, with zero counting as right. The
            // fish keeps flying afterwards.
            coll.gameObject.GetComponentInChildren<BombEndGame>().BombMoveInDirection(bombHitSpeed, direction, PlayerThatThrewFish);
        }

        if (coll.gameObject.CompareTag("Destructible") && !splatted)
        {
            audioManager.PlaySound("SwordStab");
            Destroy(coll.gameObject);

        }
        
        // Floor contact calls Splat whatever the splatted flag says, because Splat itself guards
        // against repeats.
        if (coll.CompareTag("Floor"))
        {
            Splat();
        }
    }

    void Splat()
    {
        if (!splatted)
        {
            splatted = true;

            // Turning off the BoxCollider2D stops further triggers while the splat animation
            // plays.
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
            audioManager.PlaySound("SwordBounce");
            animator.SetTrigger("Splat");

            Destroy(gameObject, lifeSpan);
        }
    }

    /// <summary>
    /// Only called for an unarmored enemy hit, just before the knockback is applied.
    /// </summary>
    void OnHit()
    {
        audioManager.PlaySound("SwordStab");
        Instantiate(slashEffect, transform.position, Quaternion.identity);
    }
}
