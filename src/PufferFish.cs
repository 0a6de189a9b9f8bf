/*
 * A thrown puffer fish that explodes after resting on explodable ground longer than maxGroundTime,
 * or on touching an enemy player or a Target-tagged collider. BlowUp freezes it, plays the Explode
 * animation and waits timeUntilExplosion. It then strips armor from or knocks back players in
 * explosionRadius, pushes bombs and destroys targets, and finally hides and destroys the fish.
 * DoKnockBack lets a hit change the fish's team and fling it after a short hit stop. hasBlownUp
 * stops any second explosion.
 */
using System.Collections;
using UnityEngine;

public class PufferFish : MonoBehaviour, iFish
{
    [SerializeField]
    private int pufferFishDamage = 3;

    [SerializeField]
    private float knockbackTimer = 1f;

    [SerializeField]
    private float knockbackDistance = 11f;

    [SerializeField]
    private float hitStop = .1f;

    [SerializeField]
    private float hitStunTimer = .3f;

    [SerializeField]
    private float hitStunDistance = 1f;

    [SerializeField]
    private float bombHitSpeed = 8f;

    [SerializeField]
    private float explosionRadius = 3f;

    [SerializeField]
    private float timeUntilExplosion = .25f;

    [SerializeField]
    private float maxGroundTime = .3f;

    [HideInInspector]
    public bool isFacingRight;

    [SerializeField]
    private LayerMask areasToExplodeOn;

    [SerializeField]
    private float groundDetectRadius;

    [SerializeField]
    private Transform groundDetectPoint;

    [SerializeField]
    private LayerMask playerLayer;

    [SerializeField]
    private LayerMask bombLayer;

    [SerializeField]
    private LayerMask targetLayer;

    /// <summary>
    /// Copied from the thrower in Start and replaced by the striker's team in DoKnockBack. It is
    /// compared against each player's team both for the contact stun and for the blast knockback.
    /// </summary>
    public MovePlayer.Team teamOfFish;

    private FishDetectPickUp pickUpScript;

    private Rigidbody2D puffRB;

    private Collider2D[] puffColliders;

    private Animator animator;

    private SpriteRenderer renderer;

    /// <summary>
    /// Set at the start of BlowUp and never cleared. It keeps Update and OnTriggerEnter2D from
    /// starting a second BlowUp and makes DoKnockBack ignore later hits.
    /// </summary>
    private bool hasBlownUp = false;

    /// <summary>
    /// Seconds spent continuously touching a layer in areasToExplodeOn; it resets to 0 on any frame
    /// off the ground.
    /// </summary>
    private float groundTimer = 0;

    private AudioManager audioManager;

    [HideInInspector]
    public MovePlayer PlayerThatThrewFish { get; set; }

    public bool CanDestroyTargets
    {
        get { return false; }
    }

    [HideInInspector]
    public bool HasBeenScored { get; set; }

    public PlayerHasFishManager.Fish fishType
    {
        get { return PlayerHasFishManager.Fish.pufferFish; }
    }

    void Start()
    {
        audioManager = AudioManager.instance;

        pickUpScript = GetComponent<FishDetectPickUp>();

        puffRB = GetComponent<Rigidbody2D>();

        puffColliders = GetComponents<Collider2D>();

        animator = GetComponent<Animator>();

        renderer = GetComponent<SpriteRenderer>();

        animator.SetTrigger("Thrown");

        if (isFacingRight)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }

        // PlayerThatThrewFish has to be assigned before this Start runs, since its team is read
        // here with no null check.
        teamOfFish = PlayerThatThrewFish.myTeam;
    }

    private bool isOnGround()
    {
        Collider2D[] hitGround = Physics2D.OverlapCircleAll(groundDetectPoint.position, groundDetectRadius, areasToExplodeOn);

        return hitGround.Length > 0;
    }

    void Update()
    {
        if (isOnGround())
        {
            // The timer is checked before it grows. With maxGroundTime .3, the blast starts on the
            // first grounded frame after more than .3 s has built up, and short bounces never add
            // up because of the reset below.
            if (!hasBlownUp && groundTimer > maxGroundTime)
            {
                StartCoroutine(BlowUp());
            }
            groundTimer += Time.deltaTime;
        }
        else
        {
            groundTimer = 0;
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        bool isOnLeftSide;

        // A collider exactly level in x with the fish counts as being on the right.
        if (coll.transform.position.x < transform.position.x)
        {
            isOnLeftSide = true;
        }
        else
        {
            isOnLeftSide = false;
        }

        if (coll.gameObject.CompareTag("Player"))
        {

            IceBlockManager icedPlayer = coll.gameObject.GetComponentInChildren<IceBlockManager>();

            PlayerHealth playerHealth = coll.gameObject.GetComponentInChildren<PlayerHealth>();

            PlayerKnockBack playerKnockBack = coll.gameObject.GetComponentInParent<PlayerKnockBack>();

            MovePlayer hitPlayer = coll.gameObject.GetComponentInParent<MovePlayer>();

            //this checks to see if ANOTHER team was hit, so no friendly fire
            //and if the player hit doesnt have armor, if they do, its counts as
            //a team hit so no stun.

            if (!hasBlownUp && hitPlayer.myTeam != teamOfFish && playerHealth.PlayerIsInvincible == false && icedPlayer.IceBlocksCreated.Count <= 0)
            {
                // The contact stun deals 0 damage. Any damage comes from the blast BlowUp applies,
                // which also reaches this player if they are still in explosionRadius.
                playerKnockBack.DoHitStun(hitStunTimer, hitStunDistance, isOnLeftSide, 0, PlayerThatThrewFish, hitStop);
                StartCoroutine(BlowUp());
            }
        }

        // Touching a Target sets off the explosion. The target itself is only destroyed through
        // the targetLayer overlap in BlowUp.
        if (coll.gameObject.CompareTag("Target") && !hasBlownUp)
        {
            audioManager.PlaySound("FishSmack");
            StartCoroutine(BlowUp());
        }
    }

    /// <summary>
    /// The striker's team becomes the fish's team, so the later blast spares the striker's side.
    /// The fish is then frozen for hitStop and flung. Once BlowUp has begun, the call does nothing.
    /// </summary>
    public void DoKnockBack(float stunTimer, float knockbackDistance, bool isOnLeftSide, int amount, MovePlayer playerWhoHit, float hitStop)
    {
        if (!hasBlownUp)
        {

            if (playerWhoHit != null)
            {
                teamOfFish = playerWhoHit.myTeam;
            }

            StartCoroutine(HitStopTime(hitStop, stunTimer, knockbackDistance, isOnLeftSide));
        }
    }

    IEnumerator BlowUp()
    {
        // Pickup is disabled and the body frozen first, so the fish stays where it is while the
        // Explode animation runs.
        pickUpScript.canFishBePickedUp = false;
        hasBlownUp = true;
        puffRB.velocity = Vector2.zero;
        puffRB.isKinematic = true;

        animator.SetTrigger("Explode");

        yield return new WaitForSeconds(timeUntilExplosion);

        audioManager.PlaySound("PufferExplosion");

        // All three overlap queries run once, after the delay, so only objects inside
        // explosionRadius at that moment are affected.
        Collider2D[] playersToHurt = Physics2D.OverlapCircleAll(transform.position, explosionRadius, playerLayer);

        Collider2D[] bombsToPush = Physics2D.OverlapCircleAll(transform.position, explosionRadius, bombLayer);

        Collider2D[] targetsToDestroy = Physics2D.OverlapCircleAll(transform.position, explosionRadius, targetLayer);

        foreach (Collider2D player in playersToHurt)
        {
            IceBlockManager icedPlayer = player.gameObject.GetComponentInChildren<IceBlockManager>();

            PlayerHealth playerHealth = player.gameObject.GetComponentInChildren<PlayerHealth>();

            PlayerKnockBack playerKnockBack = player.gameObject.GetComponentInParent<PlayerKnockBack>();

            MovePlayer hitPlayer = player.gameObject.GetComponentInParent<MovePlayer>();

            bool isOnLeftSide; //var to store which side attacker is on so game can pick which way the victim is flung

            //this code figures out which side attacker is on
            if (player.transform.position.x < transform.position.x)
            {
                isOnLeftSide = true;
            }
            else
            {
                isOnLeftSide = false;
            }

            // Armor comes first: a player with any ice block loses one and gets no knockback,
            // whatever their team. Otherwise only players not on teamOfFish are knocked back.
            if (icedPlayer.IceBlocksCreated.Count > 0)
            {
                icedPlayer.ArmorOff(1);
            }
            else if (teamOfFish != hitPlayer.myTeam)
            {
                playerKnockBack.DoKnockBack(knockbackTimer, knockbackDistance, isOnLeftSide, pufferFishDamage, PlayerThatThrewFish, hitStop);
            }
        }

        foreach (Collider2D bomb in bombsToPush)
        {
            if (!bomb.gameObject.GetComponentInChildren<BombEndGame>().isCooldown)
            {
                // Mathf.Sign returns 1 for zero, so a bomb directly above the fish is pushed
                // right.
                float direction = Mathf.Sign((bomb.gameObject.transform.position - transform.position).x);
                bomb.gameObject.GetComponentInChildren<BombEndGame>().BombMoveInDirection(bombHitSpeed, direction, PlayerThatThrewFish);
            }

        }

        foreach (Collider2D target in targetsToDestroy)
        {
            // In single player, every target is treated as a Target. Otherwise an EventTarget is
            // preferred so the thrower is passed along, with Target as the fallback.
            if (GlobalVars.isSinglePlayer)
            {
                target.gameObject.GetComponent<Target>().DestroyTarget();
            }

            else if (target.gameObject.GetComponent<EventTarget>() != null)
            {
                target.gameObject.GetComponent<EventTarget>().DestroyTarget(PlayerThatThrewFish);
            }

            else
            {
                target.gameObject.GetComponent<Target>().DestroyTarget();

            }
        }

        // The fish stays visible 1 s after the blast, is then hidden with its colliders off, and
        // is destroyed 2 s later.
        yield return new WaitForSeconds(1f);

        renderer.enabled = false;

        foreach (Collider2D coll in puffColliders)
        {
            coll.enabled = false;
        }

        yield return new WaitForSeconds(2f);

        Destroy(gameObject);
    }

    IEnumerator HitStopTime(float hitStop, float stunTimer, float knockbackDistance, bool isOnLeftSide)
    {

        // Velocity is saved and the animation paused for hitStop real seconds, which
        // Time.timeScale does not affect. The saved velocity is put back just before KnockBackLoop
        // replaces it.
        Vector2 savedVelocity = puffRB.velocity;

        puffRB.velocity = Vector2.zero;

        animator.speed = 0;

        yield return new WaitForSecondsRealtime(hitStop);

        puffRB.velocity = savedVelocity;

        animator.speed = 1;

        StartCoroutine(KnockBackLoop(knockbackDistance, isOnLeftSide, stunTimer));
    }

    IEnumerator KnockBackLoop(float knockbackDistance, bool isOnLeftSide, float stunTimer)
    {
        if (isOnLeftSide)
        {
            // knockbackDistance acts as a launch speed: 11 gives (-11, 5.5) when isOnLeftSide is
            // true and (11, 5.5) otherwise.
            puffRB.velocity = new Vector2(-knockbackDistance, knockbackDistance / 2);
        }
        else if (!isOnLeftSide)
        {
            puffRB.velocity = new Vector2(knockbackDistance, knockbackDistance / 2);
        }
        yield return new WaitForSecondsRealtime(stunTimer);
    }
}
