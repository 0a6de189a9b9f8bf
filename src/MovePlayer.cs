/*
 * Drives one player's 2D platformer character. It reads that player's axes and buttons through the
 * names held by its ConnectControllers, moves a Rigidbody2D with damped horizontal speed, and
 * handles jumping with coyote time and a buffered press, facing-based dashes, launches and
 * hitstop. Update runs the per-state logic and then reads input, so most state logic sees the
 * previous frame's input, while FixedUpdate applies movement and jump physics and picks animation
 * states through PlayerStateManager. _currentPlayerState is the shared switch for both loops, and
 * the timed coroutines flip canMove, isDashing and hasDashed and set the state back to normal.
 * Start must cache the components before the first frame, because Update and FixedUpdate
 * dereference them on every step.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MovePlayer : MonoBehaviour
{
    /// <summary>
    /// Update acts only on normal, frozen, dying and charging, and FixedUpdate acts only on normal,
    /// stunned and attacking. The other states just suspend that per-step logic.
    /// </summary>
    public enum PlayerState { normal, respawning, stunned, hitstop, launched, grabbed, dying, frozen, attacking, parrying, charging }

    /// <summary>
    /// SetParticleColors treats orange and orangetwo alike, and blue and bluetwo alike.
    /// </summary>
    public enum Team { orange, blue, bluetwo, orangetwo }

    /// <summary>
    /// Within this class it is set back to normal by CharacterSelect on a confirm, and by
    /// LaunchWait and HitStopAttacker when their timers end.
    /// </summary>
    public PlayerState _currentPlayerState;

    [HideInInspector] public ConnectControllers controller;
    [HideInInspector] public ScoreBoard Score;
    [HideInInspector] public HudPowerupManager HudPowerup;

    public Team myTeam;

    /// <summary>
    /// Move never reads this flag. Here it only gates the idle branch of UpdateMovingState.
    /// </summary>
    public bool canMove;

    [Header("Movement Vars"), SerializeField]
    float speed = 13f;
    [SerializeField, Range(0, 1)]
    float horiDamping = 0.25f;
    [SerializeField, Range(0, 1)]
    float turnDamping = 0.75f;
    [SerializeField, Range(0, 1)]
    float brakeDamping = 0.65f;
    /// <summary>
    /// UpdateJumpVelocity multiplies the rising speed by this when jump is released. With 0.25, a
    /// rise of 12 becomes 3.
    /// </summary>
    [SerializeField, Range(-1, 1)]
    float fallAccelMultiplier = 0.25f;

    bool isFacingRight = true;
    /// <summary>
    /// Facing sign (±1) that AttackStep multiplies by to lunge forward.
    /// </summary>
    int dir = 1;

    [Space, Header("Jump Variables"), SerializeField]
    private float jumpStrength;
    /// <summary>
    /// True only in the frame the jump button is released. It is read in the next frame's Update,
    /// because UpdateJumpVelocity runs before UpdateJumpInput.
    /// </summary>
    bool cutJumpHeight;
    [SerializeField]
    private float fallMultiplier, normalGravityMultiplier, lowJumpMultiplier;

    [Space, Header("Ground Detection"), SerializeField]
    LayerMask ground;
    [SerializeField]
    private float groundDetectRadius;
    [SerializeField]
    private Transform groundDetectPoint;
    /// <summary>
    /// Updated only for gamepads. It is true when the alternate vertical stick is pushed down
    /// further than the primary one.
    /// </summary>
    [HideInInspector] public bool useAltJumpDown;
    /// <summary>
    /// Last frame's ground result, so CheckLanding reacts only to the air-to-ground transition.
    /// </summary>
    bool wasOnGround;
    /// <summary>
    /// The setter discards its value. Each read runs a fresh OverlapCircleAll against the ground
    /// mask, so every call is a physics query.
    /// </summary>
    public bool IsOnGround
    {
        set { }
        get
        {
            Collider2D[] groundColliders = Physics2D.OverlapCircleAll(groundDetectPoint.position, groundDetectRadius, ground);

            // Reading the property also hands the colliders under the feet to
            // FallThroughPlatforms.
            fall.groundObjects = groundColliders;

            if (groundColliders.Length > 0)
            {
                return true;
            }
            return false;
        }
    }

    bool isJumpButtonDown;
    bool shouldJump;

    [SerializeField]
    private bool useGravityJump;
    /// <summary>
    /// A jump fires only while both timers are positive. For example, a press 0.1 s before landing
    /// with a 0.2 s memory still has 0.1 s left at touchdown, so the jump fires on the next physics
    /// step.
    /// </summary>
    [SerializeField]
    private float maxCoyoteTime = 0.2f;
    float coyoteTimer;
    [SerializeField]
    private float maxJumpInputMemory = 0.2f;
    float jumpInputMemory;

    [Space, Header("Dashing"), SerializeField]
    bool isDashing;
    [SerializeField]
    int dashCounter;
    [SerializeField]
    int extraDashCOunter;

    bool isDashKeyDown;
    [SerializeField]
    float airDashTime = 0.3f;
    [SerializeField]
    float groundDashTime = 0.15f;
    [SerializeField]
    float dashSpeed = 30f;
    /// <summary>
    /// IncreaseDash checks the limit before adding, so it can overshoot by one step. At 78 with an
    /// amount of 5, the speed becomes 83.
    /// </summary>
    [SerializeField]
    float maxDashSpeed = 80f;
    [SerializeField]
    float startingDashSpeed = 30f;
    float dashTimer;
    /// <summary>
    /// Vertical part of the dash direction. Dash normalizes (±1, 0.25) to about (0.97, 0.24), which
    /// is roughly 14° above horizontal.
    /// </summary>
    [SerializeField]
    float pounceheight = 0.25f;
    [SerializeField]
    int maxDashCounter = 1;
    /// <summary>
    /// Blocks further dashes until GroundTouch or GroundDash clears it.
    /// </summary>
    public bool hasDashed;
    bool dashLeftPressed;
    bool dashRightPressed;

    [SerializeField]
    Color orangeTeam = new Color32(255, 145, 102, 255);
    [SerializeField]
    Color blueTeam = new Color32(68, 72, 131, 255);
    bool coroutineStarted;
    [Space, Header("Polish and Particles"), SerializeField]
    Color dashColor;
    [SerializeField]
    private string jumpingSound = "Jump";
    [SerializeField]
    private string dashingSound = "Dash";
    [SerializeField]
    private string landingAudio = "CatLand";

    [SerializeField]
    ParticleSystem landingParticles,dashParticles, lightningDashParticles, chargeParticles, pulseParticles;

    float horizontalAxisValue;
    float verticalAxisValue;
    float jumpButtonValue;

    Animator catAnim;
    Vector2 jumpForce;
    /// <summary>
    /// Returned by GetMoveDir while the stick is neutral.
    /// </summary>
    Vector2 lastMoveDir = Vector2.right;
    /// <summary>
    /// Launch start point, used as the start of the damage cast in LaunchWait.
    /// </summary>
    Vector2 lastPos;

    Rigidbody2D catRB;
    RaycastHit2D rayHit;

    PlayerStateManager stateManager;
    PlayerHasFishManager hasFishScript;
    PlayerHealth playerHealth;
    Button[] buttons;
    FallThroughPlatforms fall;
    PlayerSlap slap;
    PlayerKnockBack knockBackScript;
    DrawLines draw;

    public ImageActive imgActive;
    Image playerFishIcon, playerNumberIcon;
    GameObject healthSlider;

    public PlayerKnockBack KnockBack
    {
        get { return knockBackScript; }
        set { knockBackScript = value; }
    }

    AudioManager audioManager;
    [HideInInspector] public bool LaunchedAndInAir;

    public int curCharIndex;
    /// <summary>
    /// While false, Update skips all input reads, so the axis values and dash flags keep their last
    /// values.
    /// </summary>
    [HideInInspector] public bool controllable = true;

    bool selectionStepped = false;
    public bool IsAttacking()
    {
        return _currentPlayerState == PlayerState.attacking;
    }
    public bool IsCharging()
    {
        return _currentPlayerState == PlayerState.charging;
    }
    /// <summary>
    /// Snaps input to one of eight directions by sign alone. (0.3, -0.8) gives (1, -1), and
    /// diagonals are not normalized, so they have length √2. Keyboards read the vertical axis here
    /// through the smoothed GetAxis instead of the cached verticalAxisValue.
    /// </summary>
    public Vector2 GetMoveDir()
    {
        Vector2 moveInput;
        if (controller.myController == ConnectControllers.ControllerList.keyboard1 ||
            controller.myController == ConnectControllers.ControllerList.keyboard2)
        {
            moveInput = new Vector2(horizontalAxisValue, -Input.GetAxis(controller.verticalAxisName));
        }
        else
        {
            moveInput = new Vector2(horizontalAxisValue, verticalAxisValue);
        }

        // Only an exact zero vector keeps the previous direction.
        if (moveInput == Vector2.zero)
        {
            return lastMoveDir;
        }
        else
        {
            if (moveInput.y == 0)
            {
                if (moveInput.x < 0)
                    lastMoveDir = new Vector2(-1, 0);
                else
                    lastMoveDir = new Vector2(1, 0);

            }
            else if (moveInput.x == 0)
            {
                if (moveInput.y < 0)
                    lastMoveDir = new Vector2(0, -1);
                else
                    lastMoveDir = new Vector2(0, 1);
            }
            else if (moveInput.y < 0)
            {
                // x is nonzero in both diagonal branches, because the x == 0 case is handled
                // above.
                if (moveInput.x < 0 )
                    lastMoveDir = new Vector2(-1, -1);
                if (moveInput.x > 0)
                    lastMoveDir = new Vector2(1, -1);
            }
            else
            {
                if (moveInput.x < 0)
                    lastMoveDir = new Vector2(-1, 1);
                if (moveInput.x > 0)
                    lastMoveDir = new Vector2(1, 1);
            }

        }
        return lastMoveDir;
    }

    /// <summary>
    /// Ground-only attack lunge. Facing is refreshed first so the lunge goes where the stick
    /// points. In the air nothing happens.
    /// </summary>
    public void LaunchPlayer(float force, float time)
    {
        UpdatePlayerDirection();
        if (IsOnGround)
        {
            StartCoroutine(DisableMovement(time));
            StartCoroutine(AttackStep(force, time));
        }
    }

    //Methods
    void Start()
    {
        InitializeComponents();
        canMove = true;
        // GameManager turns a player at a right-side spawn to face left before its Start.
        dir = transform.localScale.x > 0 ? 1 : -1;

        // Needs myTeam and dashParticles set before Start.
        SetParticleColors();
        audioManager = AudioManager.instance;
    }

    /// <summary>
    /// imgActive must exist among the children, because its image fields are read right away.
    /// </summary>
    void InitializeComponents()
    {
        #region Get Components
        fall = GetComponent<FallThroughPlatforms>();
        buttons = GetComponentsInChildren<Button>();

        catRB = GetComponent<Rigidbody2D>();
        stateManager = GetComponent<PlayerStateManager>();
        hasFishScript = GetComponent<PlayerHasFishManager>();
        playerHealth = GetComponentInChildren<PlayerHealth>();
        knockBackScript = GetComponent<PlayerKnockBack>();
        slap = GetComponent<PlayerSlap>();
        // Captured once, so later changes to jumpStrength do not reach jumpForce. Jump uses
        // jumpStrength directly.
        jumpForce = new Vector2(0, jumpStrength);
        catAnim = GetComponent<Animator>();
        imgActive = GetComponentInChildren<ImageActive>();
        playerNumberIcon = imgActive.playerNumberImage;
        playerFishIcon = imgActive.GetComponent<Image>();

        // controller may still be null here, but it must be assigned before the first Update reads
        // its axis names.
        if (controller != null)
            imgActive.buttons = controller.buttonIcons;

        draw = GetComponentInChildren<DrawLines>();
        #endregion

        // The health slider is looked up only outside the join screen, and only if nothing
        // assigned it already.
        if (!GlobalVars.isJoinScreen && healthSlider == null)
            healthSlider = GetComponentInChildren<PlayerHealth>().gameObject;
    }

    private void SetParticleColors()
    {
        switch (myTeam)
        {
            case Team.orange:
            case Team.orangetwo:
                dashColor = orangeTeam;
                break;
            case Team.blue:
            case Team.bluetwo:
                dashColor = blueTeam;
                break;
            // Applies only to values outside the four declared teams.
            default:
                dashColor = new Color32(90, 38, 94, 255);
                break;
        }

        // main is a module struct, but assigning through this copy still changes the particle
        // system.
        var main = dashParticles.main;
        main.startColor = dashColor;
    }

    void Update()
    {
        switch (_currentPlayerState) {
            case MovePlayer.PlayerState.normal:
                UpdateJumpVelocity();
                UpdatePlayerDirection();
                // A dash is taken only if none has happened since the last reset. The flag
                // matching the current facing is consumed.
                if (!hasDashed)
                {
                    if (dashLeftPressed)
                    {
                        Dash(-1, pounceheight);
                        dashLeftPressed = false;
                    }
                    else if (dashRightPressed)
                    {
                        Dash(1, pounceheight);
                        dashRightPressed = false;
                    }
                }
                break;

            case MovePlayer.PlayerState.frozen:
                // Only horizontal speed is stopped, so gravity still acts. The trigger is set
                // again every frame.
                catRB.velocity = new Vector2(0, catRB.velocity.y);
                catAnim.SetTrigger("Frozen");
                break;
            case MovePlayer.PlayerState.respawning:
                break;

            case MovePlayer.PlayerState.stunned:
                break;

            case MovePlayer.PlayerState.hitstop:
                break;

            case MovePlayer.PlayerState.launched:
                break;

            case MovePlayer.PlayerState.grabbed:
                break;

            case MovePlayer.PlayerState.dying:
                // The dying state doubles as the character-select mode until the player confirms.
                CharacterSelect();
                break;

            case MovePlayer.PlayerState.parrying:
                break;

            case MovePlayer.PlayerState.charging:
                // Hovering in place, with gravity left at 0 until something such as
                // ReturnToDefaultGravity restores it.
                catRB.velocity = Vector2.zero;
                catRB.gravityScale = 0;
                break;
            default:
                break;
        }

        if (controllable)
        {
            CheckWhichHorizontalInput();
            
            UpdateJumpInput();
            UpdateJumpInputMemory();
            CheckDashInput();
        }
        // Landing is checked even when input is disabled, so the dash reset still happens.
        CheckLanding();
    }

    /// <summary>
    /// Cycles through the shared GlobalVars.Cats list of animator controllers. A confirm removes
    /// the pick from that list and stores it at playerNum - 1, so playerNum is 1-based.
    /// </summary>
    private void CharacterSelect()
    {
        imgActive.TurnJumpImageOn();
        // A controller missing from the list, such as one another player has already confirmed,
        // sends the selection back to index 0.
        if (!GlobalVars.Cats.Contains(catAnim.runtimeAnimatorController))
        {

            curCharIndex = 0;
            catAnim.runtimeAnimatorController = GlobalVars.Cats[curCharIndex];
        }
        // The selectionStepped latch lets one push of the stick step the selection once. It is
        // cleared only when the axis returns to exactly 0, and the exact ±1 compare relies on the
        // raw axis values.
        if (!selectionStepped && horizontalAxisValue == 1)
        {
            // Wraps around. With 4 cats, index 3 goes to 0.
            if (curCharIndex >= GlobalVars.Cats.Count - 1)
            {
                curCharIndex = 0;
            }
            else
            {
                curCharIndex += 1;
            }
            catAnim.runtimeAnimatorController = GlobalVars.Cats[curCharIndex];

            audioManager.PlaySound("ButtonClick");
            selectionStepped = true;
        }
        if (!selectionStepped && horizontalAxisValue == -1)
        {


            Debug.Log("Pre-Decrement Size: " + GlobalVars.Cats.Count + " current Index: " + curCharIndex);
            
            // Also pulls an index that is out of range after the list shrank. With a count of 3,
            // index 3 goes to 2.
            if (curCharIndex <= 0 || curCharIndex > GlobalVars.Cats.Count - 1)
            {
                curCharIndex = GlobalVars.Cats.Count - 1;
            }
            else
            {
                curCharIndex -= 1;
            }
            Debug.Log("Post-Decrement Size: " + GlobalVars.Cats.Count + " current Index: " + curCharIndex);

            catAnim.runtimeAnimatorController = GlobalVars.Cats[curCharIndex];

            audioManager.PlaySound("ButtonClick");
            selectionStepped = true;
        }
        else if(horizontalAxisValue == 0)
        {
            selectionStepped = false;
        }
        
        // The state becomes normal on this press, so CharacterSelect stops running from the next
        // frame.
        if (Input.GetButtonDown(controller.jumpButtonName))
        {
            GlobalVars.Cats.Remove(catAnim.runtimeAnimatorController);
            _currentPlayerState = PlayerState.normal;

            //Take the cat name out
            GlobalVars.cats[controller.playerNum - 1].controller = catAnim.runtimeAnimatorController ;
            imgActive.TurnInteractImageOff();
            audioManager.PlaySound("GotFish");

        }
    }

    #region Update Methods
    /// <summary>
    /// Picks whichever of the primary and alternate axes has the larger smoothed magnitude, then
    /// stores that axis's raw value. On a tie the primary axis wins.
    /// </summary>
    void CheckWhichHorizontalInput()
    {
        if (Mathf.Abs(Input.GetAxis(controller.horizontalAxisName)) < Mathf.Abs(Input.GetAxis(controller.altHorizontalAxisName)))
        {
            horizontalAxisValue = Input.GetAxisRaw(controller.altHorizontalAxisName);
        }
        else
        {
            horizontalAxisValue = Input.GetAxisRaw(controller.horizontalAxisName);
        }

        if (Mathf.Abs(Input.GetAxis(controller.verticalAxisName)) < Mathf.Abs(Input.GetAxis(controller.altVerticalAxisName)))
        {
            verticalAxisValue = Input.GetAxisRaw(controller.altVerticalAxisName);
        }
        else
        {
            // Only the primary vertical axis is negated. The alternate one is used as read.
            verticalAxisValue = -Input.GetAxisRaw(controller.verticalAxisName);
        }

        if (controller.myController != ConnectControllers.ControllerList.keyboard1 &&
            controller.myController != ConnectControllers.ControllerList.keyboard2)
        {
            if (Mathf.Abs(Input.GetAxisRaw(controller.verticalAxisName)) < Mathf.Abs(Input.GetAxis(controller.altVerticalAxisName)) &&
                Input.GetAxisRaw(controller.altVerticalAxisName) < 0)
            {
                useAltJumpDown = true;
            }
            else
            {
                useAltJumpDown = false;
            }
        }
    }
    void UpdateJumpInput()
    {
        cutJumpHeight = Input.GetButtonUp(controller.jumpButtonName);

        if (Input.GetButtonDown(controller.jumpButtonName))
        {
            jumpInputMemory = maxJumpInputMemory;
        }
    }
    /// <summary>
    /// Consumes the buffered press and the coyote window together, so shouldJump is true for a
    /// single physics step. The timer is decremented before the ground refresh, so it stays at its
    /// maximum while grounded. With 0.2 s and a 0.02 s step, the window lasts 10 steps after
    /// leaving the ground.
    /// </summary>
    void FixedUpdateJumpMemory()
    {
        if (jumpInputMemory > 0 && coyoteTimer > 0)
        {
            jumpInputMemory = 0;
            coyoteTimer = 0;
            shouldJump = true;
        }
        else
        {
            shouldJump = false;
        }

        coyoteTimer -= Time.deltaTime;
        if (IsOnGround)
        {
            coyoteTimer = maxCoyoteTime;
        }
    }
    void UpdateJumpInputMemory()
    {
        if (jumpInputMemory > 0) { jumpInputMemory -= Time.deltaTime; }
    }
    /// <summary>
    /// Both flags read the same bumper press, and facing decides which one is set, so at most one
    /// is true.
    /// </summary>
    void CheckDashInput()
    {
        dashRightPressed = Input.GetButtonDown(controller.rBumperButtonName) && isFacingRight;

        dashLeftPressed = Input.GetButtonDown(controller.rBumperButtonName) && !isFacingRight;
    }
    #endregion

    #region FixedUpdate Methods
    /// <summary>
    /// In the attacking state, jumps still fire but Move does not. UpdateMovingState runs in every
    /// state.
    /// </summary>
    void FixedUpdate()
    {
        switch (_currentPlayerState)
        {
            case MovePlayer.PlayerState.normal:
                FixedUpdateJumpMemory();
                Move();
                Jump();
                break;
            case MovePlayer.PlayerState.respawning:
                break;

            case MovePlayer.PlayerState.stunned:
                canMove = false;
                break;

            case MovePlayer.PlayerState.hitstop:
                break;

            case MovePlayer.PlayerState.launched:
                break;

            case MovePlayer.PlayerState.grabbed:
                break;

            case MovePlayer.PlayerState.attacking:
                FixedUpdateJumpMemory();
                Jump();
                break;

            case MovePlayer.PlayerState.parrying:
                break;
            default:
                break;
        }

        if (!IsOnGround)
        {
            // Attacking, parrying and launched keep their own animation while airborne.
            if (_currentPlayerState != MovePlayer.PlayerState.attacking && _currentPlayerState != MovePlayer.PlayerState.parrying && _currentPlayerState != MovePlayer.PlayerState.launched)
            {
                UpdateJumpingState();
            }
        }
        UpdateMovingState();
    }

    /// <summary>
    /// Each step adds the axis value to the velocity, then multiplies by (1 - damping)^(deltaTime ·
    /// speed). The damping used is brake when there is no input, turn when the input opposes the
    /// motion, and horizontal otherwise. With horiDamping 0.25, speed 13 and a 0.02 s step, the
    /// factor is about 0.928, so holding the stick settles near 0.928 / 0.072 ≈ 12.9 units/s.
    /// </summary>
    void Move()
    {
        float xVelocity = catRB.velocity.x;
        xVelocity += horizontalAxisValue;
        if (Mathf.Abs(horizontalAxisValue) < 0.01f)
        {
            xVelocity *= Mathf.Pow(1 - brakeDamping, Time.deltaTime * speed);
        }
        else if (Mathf.Sign(horizontalAxisValue) != Mathf.Sign(xVelocity))
        {
            xVelocity *= Mathf.Pow(1 - turnDamping, Time.deltaTime * speed);
        }
        else
        {
            xVelocity *= Mathf.Pow(1 - horiDamping, Time.deltaTime * speed);
        }
        catRB.velocity = new Vector2(xVelocity, catRB.velocity.y);
    }

    /// <summary>
    /// The idle states are set only while canMove is true, so during DisableMovement the animation
    /// is left as it was.
    /// </summary>
    void UpdateMovingState()
    {
        if (horizontalAxisValue != 0 && IsOnGround)
        {
            if (hasFishScript.playerHasFish)
                stateManager.AnimationState = PlayerStateManager.State.holdingFishRunning;
            else if (!hasFishScript.playerHasFish)
                stateManager.AnimationState = PlayerStateManager.State.running;

        }
        else if (horizontalAxisValue == 0 && IsOnGround && canMove)
        {
            if (hasFishScript.playerHasFish)
                stateManager.AnimationState = PlayerStateManager.State.holdingFishIdle;
            else if (!hasFishScript.playerHasFish)
                stateManager.AnimationState = PlayerStateManager.State.idle;
        }
    }
    /// <summary>
    /// Replaces the velocity rather than adding to it. With a dashSpeed of 30, a right dash is
    /// about (29.1, 7.3).
    /// </summary>
    void Dash(float x, float y)
    {
        hasDashed = true;
        StartCoroutine(DisableMovement(airDashTime));
        catRB.velocity = Vector2.zero;
        catRB.velocity += new Vector2(x, y).normalized * dashSpeed;
        StartCoroutine(DashWait());
    }

    /// <summary>
    /// The parameter dir hides the facing field, which stays unchanged. The vertical part is halved
    /// after normalizing, so (1, 1) at force 20 gives about (14.1, 7.1). Platforms stay off until
    /// LaunchWait turns them back on.
    /// </summary>
    public void LaunchPlayer(Vector2 dir, float force, float recoveryTime, bool isFullLaunch)
    {
        //prepare for launch
        catRB.velocity = Vector2.zero;

        dir = dir.normalized;
        dir.y *= 0.5f;

        catRB.velocity += dir * force;
        lastPos = transform.position;
        fall.TurnOffAllPlatforms();
        StartCoroutine(LaunchWait(isFullLaunch, recoveryTime));
    }

    /// <summary>
    /// Setter used by the DOVirtual drag tween in LaunchWait.
    /// </summary>
    void SetRigidbodyDrag(float drag)
    {
        catRB.drag = drag;
    }
    /// <summary>
    /// Sets the vertical speed rather than adding to it, so the jump height does not depend on how
    /// fast the player was falling. landingParticles doubles as the jump puff.
    /// </summary>
    void Jump()
    {
        if (shouldJump)
        {
            catRB.velocity = new Vector2(catRB.velocity.x, jumpStrength);
            jumpInputMemory = 0;
            coyoteTimer = 0;
            landingParticles.Play();
            audioManager.PlaySound(jumpingSound);
        }
    }
    /// <summary>
    /// Leaves the two attack animations untouched. A vertical speed of exactly 0, as at the apex,
    /// counts as falling.
    /// </summary>
    void UpdateJumpingState()
    {
        if (stateManager.AnimationState != PlayerStateManager.State.unarmedAttacking &&
            stateManager.AnimationState != PlayerStateManager.State.slappingWithFish)
        {
            if (catRB.velocity.y <= 0)
            {
                if (hasFishScript.playerHasFish)
                    stateManager.AnimationState = PlayerStateManager.State.holdingFishFalling;
                else if (!hasFishScript.playerHasFish)
                    stateManager.AnimationState = PlayerStateManager.State.falling;
            }
            else
            {
                if (hasFishScript.playerHasFish)
                    stateManager.AnimationState = PlayerStateManager.State.holdingFishJumping;
                else if (!hasFishScript.playerHasFish)
                    stateManager.AnimationState = PlayerStateManager.State.jumping;
            }
        }
    }
    /// <summary>
    /// Picks the fall gravity when descending, the low-jump gravity when rising without jump held,
    /// and the normal gravity otherwise.
    /// </summary>
    void UpdateJumpGravityScale()
    {
        if (catRB.velocity.y < 0)
        {
            catRB.gravityScale = fallMultiplier;
        }
        else if (catRB.velocity.y > 0 && !Input.GetButton(controller.jumpButtonName))
        {
            catRB.gravityScale = lowJumpMultiplier;
        }
        else
        {
            catRB.gravityScale = normalGravityMultiplier;
        }
    }
    void UpdateJumpVelocity()
    {
        if (cutJumpHeight && catRB.velocity.y > 0)
        {
            catRB.velocity = new Vector2(catRB.velocity.x, catRB.velocity.y * fallAccelMultiplier);
        }
    }
    /// <summary>
    /// A zero axis keeps the current facing. The whole transform is flipped through x scale, and y
    /// and z are reset to 1. Giving the icons, health slider and buttons the same scale cancels the
    /// flip for a direct child, since -1 × -1 = +1, so they are not mirrored.
    /// </summary>
    void UpdatePlayerDirection()
    {
        if (horizontalAxisValue > 0)
        {
            transform.localScale = new Vector3(1, 1, 1);
            GetComponent<PlayerHasFishManager>().isFacingRight = true;
            dir = 1;
        }
        if (horizontalAxisValue < 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
            GetComponent<PlayerHasFishManager>().isFacingRight = false;
            dir = -1;
        }
        isFacingRight = GetComponent<PlayerHasFishManager>().isFacingRight;
        playerFishIcon.gameObject.transform.localScale = transform.localScale;
        playerNumberIcon.gameObject.transform.localScale = transform.localScale;
        if (!GlobalVars.isJoinScreen && healthSlider != null)
        {
            healthSlider.transform.localScale = transform.localScale;
        }
        foreach (Button but in buttons)
        {
            but.gameObject.transform.localScale = transform.localScale;
        }
    }
    /// <summary>
    /// Fires GroundTouch only on the first grounded frame after being airborne.
    /// </summary>
    void CheckLanding()
    {
        if (!wasOnGround && IsOnGround)
        {
            GroundTouch();
        }

        wasOnGround = IsOnGround;
    }
    /// <summary>
    /// Restores the dash allowance after a landing, with particles and sound.
    /// </summary>
    void GroundTouch()
    {
        hasDashed = false;
        isDashing = false;

        dashCounter = maxDashCounter;

        landingParticles.Play();
        audioManager.PlaySound(landingAudio);
    }

    public void DoHitStop(float hitStop)
    {
        StartCoroutine(HitStopAttacker(hitStop));
    }

    /// <summary>
    /// Gravity stays at 0 after this until it is restored elsewhere.
    /// </summary>
    public void SlowDownPlayer()
    {
        catRB.gravityScale = 0;
        catRB.velocity = Vector2.zero;
    }

    /// <summary>
    /// Lunges for only half of timeMoving, then stops horizontally. With 0.4 s the lunge lasts 0.2
    /// s, while DisableMovement still runs the full 0.4 s.
    /// </summary>
    public IEnumerator AttackStep(float distance, float timeMoving)
    {
        catRB.velocity = new Vector2(dir * distance, catRB.velocity.y);
        yield return new WaitForSeconds(timeMoving / 2);
        catRB.velocity = new Vector2(0, catRB.velocity.y);
    }
    #endregion

    #region Coroutines

    /// <summary>
    /// Several of these can run at once, and canMove turns true when any one of them ends.
    /// </summary>
    IEnumerator DisableMovement(float time)
    {
        canMove = false;
        yield return new WaitForSeconds(time);
        canMove = true;
    }

    /// <summary>
    /// Starts the launch effects and, after recoveryTime, restores platforms and gravity and sets
    /// the state to normal. Each recovery spends one of slap.launchesLeft, and at zero it calls
    /// BreakLaunch.
    /// </summary>
    IEnumerator LaunchWait(bool isFullLaunch, float recoveryTime)
    {
        // Drag eases from 14 to 0 over 0.8 s, which outlasts the eel's 0.3 s recovery. The
        // launched player keeps slowing after control returns.
        DOVirtual.Float(14, 0, 0.8f, SetRigidbodyDrag);

        StartCoroutine(GroundDash());
        audioManager.PlaySound("Thunderclap");
        isDashing = true;
        if (isFullLaunch)
        {
            lightningDashParticles.Play();
        }

        // With fewer than two launches left, the charge effect is swapped for the pulse effect.
        if(slap.launchesLeft < 2)
        {
            chargeParticles.Stop();
            pulseParticles.Play();
        }

        yield return new WaitForSeconds(recoveryTime);

        slap.IsCurrentlyLaunching = false;
        if (isFullLaunch)
        {
            lightningDashParticles.Stop();
        }
        isDashing = false;
        fall.TurnOnAllPlatforms();

        // True if recovery ended while still airborne.
        LaunchedAndInAir = !IsOnGround;

        if (slap.launchesLeft > 0)
        {
            slap.launchesLeft--;
            chargeParticles.Play();
        }
        else
        {
            chargeParticles.Stop();
            slap.BreakLaunch();
        }
        ReturnToDefaultGravity();
        _currentPlayerState = PlayerState.normal;
        // Damage is cast along the path from the launch start stored in lastPos through the
        // current position.
        draw.CastForDamage(lastPos, myTeam);
    }

    public void ReturnToDefaultGravity()
    {
        catRB.gravityScale = normalGravityMultiplier;
    }

    public void IncreaseDash(float amount)
    {
        if(dashSpeed < maxDashSpeed)
        {
            dashSpeed += amount;
        }
    }
    public void ResetDash()
    {
        dashSpeed = startingDashSpeed;
    }

    /// <summary>
    /// coroutineStarted and isDashing are true only for the airDashTime window.
    /// </summary>
    IEnumerator DashWait()
    {
        coroutineStarted = true;
        StartCoroutine(GroundDash());
        audioManager.PlaySound(dashingSound);
        dashParticles.Play();

        isDashing = true;
        yield return new WaitForSeconds(airDashTime);

        dashParticles.Stop();
        isDashing = false;
        coroutineStarted = false;
    }

    /// <summary>
    /// A dash started on the ground produces no landing transition, so this clears hasDashed once
    /// groundDashTime has passed while the player is still grounded.
    /// </summary>
    IEnumerator GroundDash()
    {
        yield return new WaitForSeconds(groundDashTime);
        if (IsOnGround)
        {
            hasDashed = false;
        }
    }

    /// <summary>
    /// Freezes the animator and saves the velocity. WaitForSecondsRealtime makes the pause ignore
    /// timeScale. Afterwards the saved velocity overwrites whatever gravity added, and the state
    /// becomes normal whatever it was before.
    /// </summary>
    IEnumerator HitStopAttacker(float hitStop)
    {

        Vector2 playerSpeed = catRB.velocity;

        catRB.velocity = Vector2.zero;
        catAnim.speed = 0;
        _currentPlayerState = PlayerState.hitstop;
        canMove = false;

        yield return new WaitForSecondsRealtime(hitStop);
        catRB.velocity = playerSpeed;
        catAnim.speed = 1;
        canMove = true;
        _currentPlayerState = PlayerState.normal;
    }
    #endregion
}
