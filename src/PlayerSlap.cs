/*
 * Reads one player's attack buttons and turns them into attacks that depend on the fish being
 * held. Update buffers a slap press in inputMemory and spends it once the current animation is
 * nearly over. It dispatches to Slap when armed, Scratch when unarmed, or a burst attack while
 * stunned. It also counts down the combo, input and launch-recovery timers and holds the attacking
 * state while animationTimer runs. Slap chooses a koi or sword combo step, ice armour, an eel
 * charge-and-launch, or a shuriken burst, and throws any other fish; EelActions drives eel
 * charging each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSlap : MonoBehaviour
{
    [Tooltip("Names of all the combo attack animations for koi attack")]
    [SerializeField] private string[] koiAnims;
    [Tooltip("Names of all the combo attack animations for sword attack")]
    [SerializeField] private string[] swordAnims;
    /// <summary>
    /// Indexed with koiAnims by comboIndex, so it needs at least as many entries. DoCounterAttack
    /// and DoBurstAttack also read entries 2 and 1.
    /// </summary>
    [Tooltip("How long each of these animations are")]
    [SerializeField] private float[] koiAnimTimes;
    [Tooltip("How long each of these animations are")]
    [SerializeField] private float[] swordAnimTimes;
    [Tooltip("How long does the steal anim last")]
    [SerializeField] private float stealAnimTime = 0.333f;
    [SerializeField] private float throwAnimTime = 0.5f;
    
    [Tooltip("How much does the player move forward at each combo")]
    [SerializeField] private float[] launchForces = {3, 3, 6};
    [Tooltip("How far is player launched with eel")]
    [SerializeField] private float[] eelLaunchForces = {50, 100, 150};
    [Tooltip("Time between attacks before the combo reverts.")]
    [SerializeField] private float maxComboTime = 3f;
    [Tooltip("This is as long as the system can remember the button's been pressed")]
    [SerializeField] private float maxInputMemory = 0.4f;
    
    [SerializeField] private string parryReadyName = "ParryReady";
    [SerializeField] private string parryAttackName = "ParryAttack";


    [SerializeField] private string chargingEelSound = "StaticLoop";
    [SerializeField] private string burstAnimName = "BurstAttack";
    [SerializeField] private float parryStopTime = 0.2f;

    [SerializeField] private float parryWindowDuration = 0.35f;
    [SerializeField] private float parryRecoveryTime = 0.6f;
    [SerializeField] private float launchRecoveryTime = 2;

    [Space]
    [Header("Shuriken Stats")]
    [SerializeField] private float shurikenAmount = 3;
    [Tooltip("This is the time to wait until spawning another shuriken")]
    [SerializeField] private float shurikenWaitTime = .15f;
    [Tooltip("This is the time before another shuriken burst is allowed")]
    [SerializeField] private float shurikenCooldownTime = .7f;

    [Space]
    [Header("Parry Stats")]
    [SerializeField] private ParticleSystem parryParticle;

    [Space]
    [Header("Powerup Stats")]
    public int burstLimit, activeBurstCount;

    [Tooltip("Shuriken GameObject")]
    [SerializeField] private GameObject shurikenObject;

    private PlayerStateManager stateManager;
    private PlayerHasFishManager hasFishScript;
    private Animator animator;
    private Rigidbody2D catRB;
    private MovePlayer move;
    private IceBlockManager iceManager;
    private PlayerHealth health;
    private AudioManager audioManager;
    private DirectionalUI dirUI;

    private float comboTimer;
    private float animationTimer;
    private float inputMemory;
    private float chargeTimer;
    /// <summary>
    /// Counts down after an eel launch ends. Slap compares it to exactly 0, which works because
    /// Update clamps it there.
    /// </summary>
    private float launchRecoveryTimer;
    private string slapButton;
    private string parryButton;
    private int comboIndex;
    private bool coroutineStarted;

    [HideInInspector] public bool charging;
    [HideInInspector] public int launchesLeft;
    [HideInInspector] public bool launched;

    public float ChargeTimer
    {
        get => chargeTimer;
        set => chargeTimer = value;
    }

    private float launchForce;

    [HideInInspector] public bool IsCurrentlyLaunching;
    
    /// <summary>
    /// Set by StartLaunch for charges of at least 1 second and passed on to
    /// MovePlayer.LaunchPlayer.
    /// </summary>
    private bool isFullLaunch;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        animator = GetComponent<Animator>();
        catRB = GetComponent<Rigidbody2D>();
        stateManager = GetComponent<PlayerStateManager>();
        hasFishScript = GetComponent<PlayerHasFishManager>();
        move = GetComponent<MovePlayer>();
        iceManager = GetComponentInChildren<IceBlockManager>();
        health = GetComponentInChildren<PlayerHealth>();
        dirUI = GetComponentInChildren<DirectionalUI>();
        
        // Non-controllable players get no button names, and Update reads no buttons for them.
        if (move.controllable)
        {
            slapButton = move.controller.slapButtonName;
            parryButton = move.controller.lBumperButtonName;
        }

        comboIndex = 0;
    }

    void Update()
    {
        if (move.controllable)
        {
            // A parry can only start from the normal state; Parry also requires an empty paw.
            if (Input.GetButtonDown(parryButton) && move._currentPlayerState == MovePlayer.PlayerState.normal)
            {
                Parry();
            }

            if (Input.GetButtonDown(slapButton))
            {
                inputMemory = maxInputMemory;
            }
        }

        // The buffered press is spent only when at most 0.2 s of the current animation remain, so
        // a press during a swing queues the next step instead of cutting the swing short. With 0.4
        // s of memory, a press made with 0.7 s left expires at 0.3 s left and is lost.
        if (inputMemory > 0 && animationTimer <= 0.2f)
        {
            if (move._currentPlayerState == MovePlayer.PlayerState.attacking ||
                move._currentPlayerState == MovePlayer.PlayerState.normal)
            {
                if (hasFishScript.playerHasFish)
                    Slap();
                else
                    Scratch();
                inputMemory = 0;
            }
            else if(move._currentPlayerState == MovePlayer.PlayerState.stunned && activeBurstCount > 0)
            {
                Debug.Log("Burst OK");
                StartCoroutine(DoBurstAttack());
                activeBurstCount--;
                health.RecoveryReset();
                inputMemory = 0;
            }
        }
        

        // The timers count down after the input check, so a press recorded this frame can be spent
        // on the same frame.
        if (comboTimer > 0)
        {
            comboTimer -= Time.deltaTime;
        }
        else
        {
            comboTimer = 0;
        }

        if (inputMemory > 0)
        {
            inputMemory -= Time.deltaTime;
        }
        else
        {
            inputMemory = 0;
        }

        if (launchRecoveryTimer > 0)
        {
            launchRecoveryTimer -= Time.deltaTime;
        }
        else
        {
            launchRecoveryTimer = 0;
        }

        // While animationTimer runs, the state is forced to attacking each frame. At zero, only an
        // attacking state goes back to normal, so a stun, parry or freeze set elsewhere is kept.
        if (animationTimer > 0)
        {
            move._currentPlayerState = MovePlayer.PlayerState.attacking;

            animationTimer -= Time.deltaTime;
        }
        else
        {
            if(move._currentPlayerState == MovePlayer.PlayerState.attacking)
                move._currentPlayerState = MovePlayer.PlayerState.normal;
            animationTimer = 0;
        }

        if (hasFishScript.HasEelFish())
        {
            EelActions();
        }
    }
    
    /// <summary>
    /// Every branch falls through to reset comboTimer to maxComboTime, so the next armed slap
    /// within that time continues the combo.
    /// </summary>
    void Slap()
    {
        stateManager.AnimationState = PlayerStateManager.State.slappingWithFish;
        switch (hasFishScript.fishType)
        {
            case PlayerHasFishManager.Fish.normal:
                // With three koi animations, presses within maxComboTime give indices 0, 1, 2, and
                // a fourth press wraps to 0; a gap longer than maxComboTime also restarts at 0.
                if (comboTimer > 0 && comboIndex < koiAnims.Length - 1)
                {
                    comboIndex++;
                }
                else
                {
                    comboIndex = 0;
                }

                move.LaunchPlayer(launchForces[comboIndex], koiAnimTimes[comboIndex]);

                animator.Play(koiAnims[comboIndex]);

                animationTimer = koiAnimTimes[comboIndex];
                break;
            case PlayerHasFishManager.Fish.swordFish:
                if (comboTimer > 0 && comboIndex < swordAnims.Length - 1)
                {
                    comboIndex++;
                }
                else
                {
                    comboIndex = 0;
                }

                move.LaunchPlayer(launchForces[comboIndex], swordAnimTimes[comboIndex]);

                animator.Play(swordAnims[comboIndex]);

                animationTimer = swordAnimTimes[comboIndex];
                break;

            // The ice cream fish is used up: armour goes on and the fish flag is cleared, with no
            // animation timer set.
            case PlayerHasFishManager.Fish.icecreamFish:
                iceManager.ArmorOn(3);
                hasFishScript.playerHasFish = false;
                break;

            case PlayerHasFishManager.Fish.eel:
                // The first press starts charging if the player is neither launched nor airborne.
                // Later presses after a launch relaunch, unless the player is still charging or
                // already mid-launch.
                if (launchRecoveryTimer == 0)
                {
                    if (!launched && !move.LaunchedAndInAir)
                    {
                        BeginCharge();
                    }
                    else if (launched && !charging && !IsCurrentlyLaunching)
                    {
                        IsCurrentlyLaunching = true;
                        LaunchPlayer();
                    }
                }
                break;

            case PlayerHasFishManager.Fish.starFish :
                // coroutineStarted blocks a new burst until the cooldown at the end of
                // ThrowShurikens has passed.
                if(!coroutineStarted && !hasFishScript.BoomerangThrown)
                    StartCoroutine(ThrowShurikens());
                break;
            
            // Any other fish type, pufferFish included, is thrown.
            default: hasFishScript.ThrowFish();
                break;
        }

        comboTimer = maxComboTime;
    }

    /// <summary>
    /// With the defaults, three shurikens spawn 0.15 s apart, then a 0.15 s wait follows the last
    /// one, then the 0.7 s cooldown, so another burst is allowed about 1.15 s after the first.
    /// </summary>
    IEnumerator ThrowShurikens()
    {
        move._currentPlayerState = MovePlayer.PlayerState.attacking;
        
        move.SlowDownPlayer();
        
        coroutineStarted = true;
        
        Quaternion throwRot = Quaternion.identity;
        Vector3 offset = new Vector3(.5f, 0, 0);

        animator.Play("Throw");
        
        animationTimer = throwAnimTime;

        move.SlowDownPlayer();

        // In the air, shurikens are rotated by -45° when facing right and 45° when facing left; on
        // the ground they keep no rotation. The 0.5 spawn offset is flipped to the left whenever
        // the player faces left.
        if (!move.IsOnGround)
        {
            if (hasFishScript.isFacingRight)
            {
                throwRot = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(-1, 1) * Mathf.Rad2Deg));
            }

            else if (!hasFishScript.isFacingRight)
            {
                throwRot = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(1, 1) * Mathf.Rad2Deg));
                offset *= -1;
            }
        }
        else if (!hasFishScript.isFacingRight)
        {
            offset *= -1;
        }

        for (int i = 0; i < shurikenAmount; i++)
        {
            audioManager.PlaySound("Shurikens");

            GameObject instance = Instantiate(shurikenObject, transform.position + offset, throwRot);

            // Stops each shuriken from colliding with its thrower.
            Physics2D.IgnoreCollision(instance.GetComponent<Collider2D>(), GetComponent<MovePlayer>().GetComponent<Collider2D>());

            Shuriken shuriken = instance.GetComponent<Shuriken>();

            shuriken.multiplier = hasFishScript.GetThrowMultiplier();

            shuriken.isFacingRight = hasFishScript.isFacingRight;
            shuriken.PlayerThatThrewFish = move;

            yield return new WaitForSeconds(shurikenWaitTime);
        }

        move.ReturnToDefaultGravity();
        move._currentPlayerState = MovePlayer.PlayerState.normal;
        yield return new WaitForSeconds(shurikenCooldownTime);

        coroutineStarted = false;
    }
    
    private void BeginCharge()
    {
        charging = true;
        animator.SetBool("Charging", charging);
        animator.SetTrigger("Charge");
        dirUI.ShowArrow();
        audioManager.PlaySound(chargingEelSound);
    }


    /// <summary>
    /// Runs every frame while an eel is held. Holding the slap button adds to chargeTimer, and
    /// releasing it launches. Landing after an airborne launch ends the launch. While launching,
    /// the DrawLines child checks overlaps against the player's team every frame.
    /// </summary>
    void EelActions()
    {
        if (charging)
        {
            if (Input.GetButton(slapButton))
            {
                chargeTimer += Time.deltaTime;
                move._currentPlayerState = MovePlayer.PlayerState.charging;
            }
            else
            {
                StartLaunch();
                BreakCharge();
                move._currentPlayerState = MovePlayer.PlayerState.attacking;
            }
        }
        
        if (move.LaunchedAndInAir && move.IsOnGround)
        {
            move.LaunchedAndInAir = false;
            BreakLaunch();
        }

        if (IsCurrentlyLaunching)
        {
            GetComponentInChildren<DrawLines>().OverlapForDamage(move.myTeam);
        }
    }

    public void BreakCharge()
    {
        charging = false;
        chargeTimer = 0;
        animator.SetBool("Charging", charging);
        audioManager.StopSound(chargingEelSound);
    }

    private void StartLaunch()
    {
        // Charge bands: 1–2 s gives launchesLeft 0 and runs BreakLaunch before launching, which
        // starts launchRecoveryTimer; 2–3 s gives 1, and 3 s or more gives 2. Exact boundaries
        // fall into the earlier band, so 2.0 s gives 0. Below 1 s no branch runs.
        if (chargeTimer >= 1 && chargeTimer <= 2)
        {
            launchesLeft = 0;
            isFullLaunch = true;
            BreakLaunch();
        }
        else if (chargeTimer >= 2 && chargeTimer <= 3)
        {
            launchesLeft = 1;
            isFullLaunch = true;
        }
        else if (chargeTimer >= 3)
        {
            launchesLeft = 2;
            isFullLaunch = true;
        }

        // The force is the same for every charge length; the charge only decides launchesLeft.
        launchForce = eelLaunchForces[2];
        launched = true;
        IsCurrentlyLaunching = true;
        LaunchPlayer();
    }

    /// <summary>
    /// The direction comes from the DirectionalUI arrow that BeginCharge shows.
    /// </summary>
    void LaunchPlayer()
    {
        Vector2 launchDirection = dirUI.Dir;
        
        GetComponentInChildren<DrawLines>().ClearEnemyList();

        move.LaunchPlayer(launchDirection, launchForce, 0.3f, isFullLaunch);
    }

    /// <summary>
    /// Ends charging and launching, starts launchRecoveryTimer so eel slaps are ignored until it
    /// runs out, and makes the player blink 8 times.
    /// </summary>
    public void BreakLaunch()
    {
        launched = false;
        charging = false;
        
        StartCoroutine(health.RecoveryBlinkPlayer(8));

        launchRecoveryTimer = launchRecoveryTime;

        launchesLeft = 0;

        dirUI.HideArrow();

        BreakCharge();
        move._currentPlayerState = MovePlayer.PlayerState.normal;
    }

    /// <summary>
    /// Full reset for losing the eel. It also clears the airborne-launch flag and restores default
    /// gravity.
    /// </summary>
    public void ILostMyEel()
    {
        launchesLeft = 0;
        chargeTimer = 0;
        charging = false;
        move.LaunchedAndInAir = false;
        BreakLaunch();
        BreakCharge();
        dirUI.HideArrow();
        move.ReturnToDefaultGravity();
    }
    
    private void Parry()
    {
        if (!hasFishScript.playerHasFish)
            StartCoroutine(DoParry());
    }

    /// <summary>
    /// The next slap restarts the combo from the first animation.
    /// </summary>
    public void ResetCombo()
    {
        comboIndex = 0;
        comboTimer = 0;
    }

    /// <summary>
    /// Unarmed swipe that launches with zero force for stealAnimTime, which also holds the
    /// attacking state for that long.
    /// </summary>
    private void Scratch()
    {
        stateManager.AnimationState = PlayerStateManager.State.unarmedAttacking;
        audioManager.PlaySound("Swipe");
        animator.SetTrigger("Attack");
        animationTimer = stealAnimTime;
        move.LaunchPlayer(0, stealAnimTime);
    }


    public void SetAnimTimer(float newAnimTime)
    {
        animationTimer = newAnimTime;
    }

    /// <summary>
    /// With the defaults there are two phases: 0.35 s with PlayerHealth.PlayerIsParrying true, then
    /// 0.6 s of recovery. The step forward uses half the current horizontal speed.
    /// </summary>
    public IEnumerator DoParry()
    {
       

        stateManager.AnimationState = PlayerStateManager.State.unarmedAttacking;
        move._currentPlayerState = MovePlayer.PlayerState.parrying;
        health.PlayerIsParrying = true;
        parryParticle.Play();
        animator.Play(parryReadyName);
        audioManager.PlaySound("CatMeowTwo");
        StartCoroutine(health.ParryFlashPlayer());
        StartCoroutine(move.AttackStep(Mathf.Abs(catRB.velocity.x / 2), parryRecoveryTime));
       

        yield return new WaitForSeconds(parryWindowDuration);
        health.PlayerIsParrying = false;
        yield return new WaitForSeconds(parryRecoveryTime);

        // The player returns to normal only if nothing changed the state during the parry, such as
        // a counter attack that set attacking.
        if(move._currentPlayerState == MovePlayer.PlayerState.parrying)
            move._currentPlayerState = MovePlayer.PlayerState.normal;
    }

    /// <summary>
    /// Makes the player invincible and pauses via hit stop for parryStopTime. It then plays the
    /// counter for the third koi animation's duration, carrying half the horizontal velocity if
    /// airborne. Invincibility ends after parryRecoveryTime.
    /// </summary>
    public IEnumerator DoCounterAttack()
    {
        audioManager.PlaySound("ButtonClick");

        health.PlayerIsInvincible = true;
        health.PlayerIsParrying = false;
        move.DoHitStop(parryStopTime);
        yield return new WaitForSeconds(parryStopTime);
        
        move._currentPlayerState = MovePlayer.PlayerState.attacking;
        audioManager.PlaySound("CounterAttackHit");
        animator.Play(parryAttackName);
        animationTimer = koiAnimTimes[2];

        if (move.IsOnGround)
        {
            move.LaunchPlayer(0, parryRecoveryTime);
        }
        else
        {
            move.LaunchPlayer(catRB.velocity.x / 2, parryRecoveryTime);
        }

        yield return new WaitForSeconds(parryRecoveryTime);

        health.PlayerIsInvincible = false;
    }
    
    /// <summary>
    /// Same sequence as DoCounterAttack, using the burst animation, the parry particle and the
    /// second koi animation's duration.
    /// </summary>
    public IEnumerator DoBurstAttack()
    {
        audioManager.PlaySound("ButtonClick");

        health.PlayerIsInvincible = true;
        health.PlayerIsParrying = false;
        move.DoHitStop(parryStopTime);
        
        yield return new WaitForSeconds(parryStopTime);
        
        parryParticle.Play();

        move._currentPlayerState = MovePlayer.PlayerState.attacking;
        audioManager.PlaySound("PlayerBurst");
        animator.Play(burstAnimName);
        animationTimer = koiAnimTimes[1];

        if (move.IsOnGround)
        {
            move.LaunchPlayer(0, parryRecoveryTime);
        }
        else
        {
            move.LaunchPlayer(catRB.velocity.x / 2, parryRecoveryTime);
        }

        yield return new WaitForSeconds(parryRecoveryTime);

        health.PlayerIsInvincible = false;
    }

    /// <summary>
    /// Raises both the cap and the current count, so a gained burst can be used right away;
    /// negative values lower both.
    /// </summary>
    public void AddBursts(int burstsToChange)
    {
        burstLimit += burstsToChange;
        activeBurstCount += burstsToChange;
    }

    public void SetBurstDefault()
    {
        activeBurstCount = burstLimit;
    }
}
