/*
 * The thrown star blade flies along a flattened elliptical arc, then homes back to the player who
 * threw it and is removed once it comes within catch range. On removal it tells the fish manager
 * that the boomerang is back. Start fixes the facing, the arc's center and the arc radius from the
 * spawn position. Update drives the arc until the angle reaches 180 degrees and then switches for
 * good to the return phase. While it flies, trigger contact strips one ice block from an enemy or
 * stuns them, pushes boulders away, or destroys destructible objects, and each of these plays the
 * hit sound and slash effect.
 */
using UnityEngine;

public class Boomerang : MonoBehaviour, iFish
{
    public MovePlayer PlayerThatThrewFish { get; set; }
    public PlayerHasFishManager fishManager;
    [HideInInspector]
    public bool isFacingRight;
    [HideInInspector]
    public float multiplier;
    AudioManager audioManager;
    bool hitPlayer;
    Vector3 arcCenter;
    bool returning;
    [HideInInspector]
    public bool HasBeenScored { get; set; }

    [SerializeField] float offsetFloat;
    [SerializeField] GameObject slashEffect;
    float maxDistanceBeforeReturning;
    float angle;
    [SerializeField] [Tooltip("Maximum distance from player before player can catch")] float maxDistanceForCatch = 0.5f;
    [SerializeField] public int shurikenDamage = 5;
    [SerializeField] float hitStunTimer = 0.2f;
    [SerializeField] float hitStunDistance = 1f;
    [SerializeField] float hitStop = 0.1f;
    [SerializeField] float bombHitSpeed = 4f;
    [SerializeField] float speed = 15f;
    /// <summary>
    /// The star blade can break targets.
    /// </summary>
    public PlayerHasFishManager.Fish fishType => PlayerHasFishManager.Fish.starFish;

    public bool CanDestroyTargets => true;

    void Start()
    {
        audioManager = AudioManager.instance;
        audioManager.PlaySound("FumaShuriken");
        returning = false;
        // The arc starts at -90 degrees and ends at 180, so the blade sweeps three quarters of an
        // ellipse around arcCenter.
        angle = -90;
        if (isFacingRight)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
            // With a negative offsetFloat the arc center lies to the left of the spawn point, and
            // the sine and cosine offsets flip sign too.
            offsetFloat *= -1;
        }

        maxDistanceBeforeReturning = offsetFloat * 2 - .2f;
        Debug.Log("Max Distance: " + maxDistanceBeforeReturning);
        // At the starting angle of -90 the offset is (-offsetFloat, 0), so the blade begins
        // exactly at its spawn position. For example, with offsetFloat 2 and spawn x 0, the center
        // is at x 2 and the far point of the arc is at x 4.
        arcCenter = new Vector3(transform.position.x + offsetFloat, transform.position.y, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        // Once returning is set, nothing clears it, so the arc never resumes.
        if (angle < 180 && !returning)
        {
            MoveFish();
        }
        else
        {
            returning = true;
        }
        // A catch counts only in the return phase, so the blade is not caught while it is still
        // close to the thrower early in its arc.
        if (Vector2.Distance(transform.position, PlayerThatThrewFish.gameObject.transform.position) < maxDistanceForCatch && returning)
        {
            fishManager.ResetBoomerang();
            Destroy(gameObject);
        }
        else if (returning)
        {
            MoveTowardsPlayer();
        }

    }
    void MoveTowardsPlayer()
    {
        // Moves at most speed × multiplier units per second. For example, 15 × 1 at 60 fps gives
        // 0.25 units per frame, and a multiplier of zero leaves the blade in place.
        transform.position = Vector2.MoveTowards(transform.position, PlayerThatThrewFish.gameObject.transform.position, speed * multiplier * Time.deltaTime);
    }

    void MoveFish()
    {
        if (!hitPlayer)
        {
            // The angle advances speed × 15 degrees per second. With speed 15 that is 225 degrees
            // per second, so the 270-degree sweep from -90 to 180 takes about 1.2 seconds.
            angle += speed * Time.deltaTime * 15;
            Vector2 offset = new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad)) * offsetFloat;
            // Scaling y to 30% flattens the circle into a wide, shallow ellipse.
            offset.y *= .3f;
            transform.position = (Vector2)arcCenter + offset;
        }
    }
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.gameObject.CompareTag("Player"))
        {
            audioManager.PlaySound("ShurikenHitPlayer");
            IceBlockManager iceScript = coll.gameObject.GetComponentInChildren<IceBlockManager>();
            PlayerHealth health = coll.gameObject.GetComponentInChildren<PlayerHealth>();

            bool isOnLeftSide;
            // Tells the knockback which side the hit came from: true when the struck player is
            // left of the blade.
            if(coll.transform.position.x < transform.position.x)
            {
                isOnLeftSide = true;
            } 
            else
            {
                isOnLeftSide = false;
            }
            // A blade with no thrower hits anyone; a teammate of the thrower gets neither damage
            // nor the hit effect.
            if(PlayerThatThrewFish == null || coll.gameObject.GetComponent<MovePlayer>().myTeam != PlayerThatThrewFish.myTeam)
            {
                // Invincible enemies take nothing, but the hit sound and slash effect below still
                // play.
                if (!health.PlayerIsInvincible)
                {
                    // Ice armor absorbs the hit: one block breaks and no stun or damage is
                    // applied.
                    if (iceScript.IceBlocksCreated.Count > 0)
                    {
                        iceScript.ArmorOff(1);
                    }
                    else
                    {
                        coll.GetComponent<PlayerKnockBack>().DoHitStun(hitStunTimer, hitStunDistance, isOnLeftSide, shurikenDamage, PlayerThatThrewFish, hitStop);
                    }
                }
                Hit();
            }
        }
        if (coll.gameObject.CompareTag("Boulder"))
        {
            // Sign gives +1 when the boulder is right of the blade and -1 when it is left, so the
            // boulder is pushed away from the blade.
            float direction = Mathf.Sign(coll.gameObject.transform.position.x - transform.position.x);
            coll.gameObject.GetComponentInChildren<BombEndGame>().BombMoveInDirection(bombHitSpeed, direction, PlayerThatThrewFish);
            Hit();
        }
        if (coll.gameObject.CompareTag("Destructible"))
        {
            Destroy(coll.gameObject);
            Hit();
        }
    }

    void Hit()
    {
        audioManager.PlaySound("ShurikenHitGround");
        Instantiate(slashEffect, transform.position, Quaternion.identity);
    }
}
