/*
 * A thrown ice-cream fish that becomes a freeze trap after resting on ground. Update times
 * unbroken contact with a landing layer; past maxGroundTime the fish stops, plays its freeze
 * particles and arms. An armed trap freezes the first non-invincible player of another team that
 * enters or stands in its trigger. The trap then hides, disarms, blocks pickup and asks that
 * player's knockback to freeze them. After freezeTime it plays a break sound and destroys itself.
 * The fish's team is copied from the thrower in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IcecreamFish : MonoBehaviour, iFish
{
    [HideInInspector]
    public bool isFacingRight;

    [SerializeField] float groundDetectRadius;
    [SerializeField] Transform groundDetectPoint;
    [SerializeField] LayerMask areasToLandOn;
    [SerializeField] float maxGroundTime = 0.3f;
    [SerializeField] Sprite frozenSprite;
    [SerializeField] float freezeTime;
    Animator animator;
    public MovePlayer.Team teamOfFish;
    bool armed;
    float groundTimer;
    Rigidbody2D iceCreamRB;
    SpriteRenderer renderer;
    BoxCollider2D coll;
    [SerializeField] ParticleSystem[] freezeParticles;
    [SerializeField] ParticleSystem burstFreeze;
    AudioManager audioManager;
    FishDetectPickUp pickUpScript;
    [HideInInspector]
    public MovePlayer PlayerThatThrewFish { get; set; }
    [HideInInspector]
    public bool HasBeenScored { get; set; }

    public bool CanDestroyTargets => false;

    public PlayerHasFishManager.Fish fishType => PlayerHasFishManager.Fish.icecreamFish;

    // Start is called before the first frame update
    void Start()
    {
        pickUpScript = GetComponent<FishDetectPickUp>();
        audioManager = AudioManager.instance;
        animator = GetComponent<Animator>();
        iceCreamRB = GetComponent<Rigidbody2D>();
        renderer = GetComponent<SpriteRenderer>();
        coll = GetComponent<BoxCollider2D>();
        animator.SetTrigger("Thrown");
        if (isFacingRight)
        {
            transform.localScale = new Vector3(1,1,1);
        }
        else
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        // PlayerThatThrewFish must be assigned before Start runs, since its team is read here.
        teamOfFish = PlayerThatThrewFish.myTeam;
    }

    bool isOnGround()
    {
        // Any collider on the areasToLandOn layers within the radius counts as ground.
        Collider2D[] cols = Physics2D.OverlapCircleAll(groundDetectPoint.position, groundDetectRadius, areasToLandOn);
        return cols.Length > 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (isOnGround())
        {
            // The timer is tested before it grows, so arming happens on the first grounded frame
            // after more than maxGroundTime of unbroken contact, and it happens only once.
            if(!armed && groundTimer > maxGroundTime)
            {
                SetIceCreamArmed();
            }
            groundTimer += Time.deltaTime;
        }
        else
        {
            // Leaving the ground, such as on a bounce, restarts the count, but it does not disarm
            // a trap that is already armed.
            groundTimer = 0;
        }
    }

    void SetIceCreamArmed()
    {
        animator.SetBool("Grounded", true);
        iceCreamRB.velocity = Vector2.zero;
        armed = true;
        PlayParticles();
        audioManager.PlaySound("IceHit");
    }

    void PlayParticles()
    {
        for (int i = 0; i < freezeParticles.Length; i++)
        {
            freezeParticles[i].Play();
        }
    }

    void StopParticles()
    {
        for (int i = 0; i < freezeParticles.Length; i++)
        {
            // Deactivating the particle objects makes them vanish at once instead of letting them
            // play out.
            freezeParticles[i].gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Enter and Stay triggers are both handled; only an armed trap freezes.
        if (collision.tag == "Player")
        {
            MovePlayer playerMove = collision.GetComponentInParent<MovePlayer>();
            PlayerHealth health = collision.GetComponentInChildren<PlayerHealth>();
            if (armed && playerMove.myTeam != teamOfFish && !health.PlayerIsInvincible)
            {
                // A coroutine runs up to its first yield at once, so armed is already false when
                // this returns, and the Stay handler cannot start a second freeze.
                StartCoroutine(FreezePlayer(playerMove));
                collision.GetComponentInParent<PlayerKnockBack>().DoFreeze(freezeTime);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            MovePlayer playerMove = collision.GetComponentInParent<MovePlayer>();
            PlayerHealth health = collision.GetComponentInChildren<PlayerHealth>();
            if (armed && playerMove.myTeam != teamOfFish && !health.PlayerIsInvincible)
            {
                // Catches a player who was already inside the trigger when the trap armed.
                StartCoroutine(FreezePlayer(playerMove));
                collision.GetComponentInParent<PlayerKnockBack>().DoFreeze(freezeTime);
            }
        }
    }


    IEnumerator FreezePlayer(MovePlayer moveScript)
    {
        StopParticles();
        renderer.enabled = false;
        armed = false;
        coll.enabled = false;
        // Keeps the now-hidden fish from being picked up during the freeze.
        pickUpScript.canFishBePickedUp = false;
        burstFreeze.Play();
        // The fish lives exactly as long as the freeze duration given to DoFreeze.
        yield return new WaitForSeconds(freezeTime);
        audioManager.PlaySound("IceBreak");
        burstFreeze.Play();
        Destroy(this.gameObject);
    }
}
