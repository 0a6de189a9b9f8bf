/*
 * Applies the effects of being hit to one player: damage, stun, knockback, freezing and knockouts.
 * DoKnockBack and DoHitStun subtract health first. When health runs out they start DeathLoop;
 * otherwise, unless the player is invincible, they set recoveryTimer and run KnockbackMovement.
 * Update reads recoveryTimer each frame and holds the stunned state until UpdateRecoveryDuration
 * counts it down and returns control. The attacker's StarfishBuffDamage is added to damage, and a
 * knockout raises KnockedOut and scores the attacker a point when more than one controller is
 * connected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerKnockBack : MonoBehaviour
{
    /// <summary>
    /// Static, so subscribers hear the knockouts of every player; the argument is the knocked-out
    /// player's controller number.
    /// </summary>
    public static event Action<int> KnockedOut;

    [SerializeField] private int numOfBlinks = 8;
    /// <summary>
    /// Multiplies deathLoopDistance in DeathLoop; with the defaults, 15 × 3 gives a launch velocity
    /// of 45 on both axes.
    /// </summary>
    [SerializeField] private float knockBackDeathNumber = 3;
    [SerializeField] private float deathLoopDistance = 15;
    /// <summary>
    /// Seconds of stun left; while it is above zero, Update keeps the player stunned every frame.
    /// </summary>
    [SerializeField] private float recoveryTimer;
    [SerializeField] private ParticleSystem launchParticles;
    [SerializeField] private int starfishBuffDamage;
    [SerializeField] private int maxStarfishBuffDamage = 30;
    
    private Rigidbody2D rigidbody;   
    private TimeManager timeManager;
    private PlayerHealth healthManager;
    private ConnectControllers controller;
    private MovePlayer victimPlayer;
    private Animator victimAnim;
    private PlayerHasFishManager hasFishScript;
    private AudioManager audioManager;
    
    public ScoreBoard freeForAllScoreboard;
    
    public int StarfishBuffDamage {
        get { return starfishBuffDamage; }
        set { starfishBuffDamage = value; }
    }

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        healthManager = GetComponentInChildren<PlayerHealth>();
        victimPlayer = GetComponent<MovePlayer>();
        controller = victimPlayer.controller;
        rigidbody = GetComponent<Rigidbody2D>();
        victimAnim = GetComponent<Animator>();
        hasFishScript = GetComponent<PlayerHasFishManager>();
    }
    
    /// <summary>
    /// FindGameObjectWithTag returns null when no object has the tag, so GetComponent throws and
    /// the catch swallows it; the field then keeps whatever an earlier call found.
    /// </summary>
    bool sceneHasTimeManager()
    {
        try
        {
            timeManager = GameObject.FindGameObjectWithTag("TimeController").GetComponent<TimeManager>();
        }
        catch (NullReferenceException)
        {}

        if (timeManager == null)
        {
            return false;
        }

        return true;
    }
    

    // Update is called once per frame
    void Update()
    {
        // Applied again every frame, so any other state set while the timer runs is overwritten on
        // the next frame.
        if (recoveryTimer > 0)
        {
            if (!launchParticles.isPlaying)
                launchParticles.Play();    

            victimPlayer._currentPlayerState = MovePlayer.PlayerState.stunned;
            GetComponent<PlayerStateManager>().AnimationState = PlayerStateManager.State.beingSlappedByFish;
            UpdateRecoveryDuration();
        }
    }

    private void UpdateRecoveryDuration()
    {
        recoveryTimer -= Time.deltaTime;
        // Because of the state check, a timer that ends while the player is frozen or in another
        // non-stunned state leaves that state and canMove untouched.
        if (recoveryTimer <= 0 && victimPlayer._currentPlayerState == MovePlayer.PlayerState.stunned)
        {
            if (launchParticles.isPlaying)
                launchParticles.Stop();   
            
            recoveryTimer = 0;
            victimPlayer._currentPlayerState = MovePlayer.PlayerState.normal;        
            victimPlayer.canMove = true;
        }
    }

    public void DoKnockBack(float stunTimer, float knockbackDistance, bool isOnLeftSide, int damageAmount, MovePlayer playerWhoHit, float hitStop)
    {
        // A null attacker adds no starfish bonus. Damage is applied before the death and
        // invincibility checks below.
        if (playerWhoHit != null)
        {
            healthManager.DecreaseHealth(damageAmount + playerWhoHit.KnockBack.StarfishBuffDamage);
        }
        else
        {
            healthManager.DecreaseHealth(damageAmount);
        }
        
        audioManager.PlaySound("FishSmack");


        // Health is checked after the damage, so the blow that empties it takes the death path. An
        // invincible player who survives gets no stun or knockback.
        if (!healthManager.PlayerIsAlive())
        {
            StartCoroutine(DeathLoop(deathLoopDistance, isOnLeftSide, playerWhoHit));
            if(sceneHasTimeManager())
                timeManager.DoSlowMotion();
        }

        else if (!healthManager.PlayerIsInvincible)
        {
            recoveryTimer = stunTimer;
            StartCoroutine(KnockbackMovement(hitStop, playerWhoHit, stunTimer, knockbackDistance, isOnLeftSide));
            StartCoroutine(healthManager.InvulBlinkPlayer(numOfBlinks));
        }
            
    }

    /// <summary>
    /// Same flow as DoKnockBack but without the invulnerability blink. It always reads the
    /// attacker's buff, so playerWhoHit has to be non-null here.
    /// </summary>
    public void DoHitStun(float stunTimer, float hitStunDistance, bool isOnLeftSide, int damageAmount, MovePlayer playerWhoHit, float hitStop)
    {
        healthManager.DecreaseHealth(damageAmount + playerWhoHit.KnockBack.StarfishBuffDamage);
        audioManager.PlaySound("FishSmack");

        if (!healthManager.PlayerIsAlive())
        {
            StartCoroutine(DeathLoop(deathLoopDistance, isOnLeftSide, playerWhoHit));

            if(sceneHasTimeManager())
                timeManager.DoSlowMotion();
        }

        else if (!healthManager.PlayerIsInvincible)
        {
            recoveryTimer = stunTimer;
            StartCoroutine(KnockbackMovement(hitStop, playerWhoHit, stunTimer, hitStunDistance, isOnLeftSide));

        }
    }

    public void DoFreeze(float freezeTime)
    {
        audioManager.PlaySound("IceFreeze");
        victimPlayer._currentPlayerState = MovePlayer.PlayerState.frozen;
        StartCoroutine(FreezeDuration(freezeTime));
    }

    void AddPointForKnockOut(MovePlayer playerWhoDidKnockout)
    {
        playerWhoDidKnockout.Score.IncreaseScore(1, playerWhoDidKnockout, false);
    }

    /// <summary>
    /// Returns the player to normal after freezeTime scaled seconds, whatever state was set in
    /// between.
    /// </summary>
    IEnumerator FreezeDuration(float freezeTime)
    {
        yield return new WaitForSeconds(freezeTime);
        victimPlayer._currentPlayerState = MovePlayer.PlayerState.normal;
    }

    /// <summary>
    /// Stops the victim and its animation, puts the attacker into hit stop, waits hitStop real
    /// seconds and then launches the victim diagonally. Realtime waits are not stretched by
    /// Time.timeScale.
    /// </summary>
    IEnumerator KnockbackMovement(float hitStop, MovePlayer bullyPlayer, float stunTimer, float knockbackDistance, bool isOnLeftSide)
    {
        if(hasFishScript.BoomerangThrown) // if hit midway through launch, return fish HERE
        {
            hasFishScript.LostMyFish();
        }

        rigidbody.velocity = Vector2.zero;
        victimAnim.speed = 0;
        if (bullyPlayer != null)
        {
            bullyPlayer.DoHitStop(hitStop);
        }

        yield return new WaitForSecondsRealtime(hitStop);
        
        victimAnim.speed = 1;

        // Set again after the pause so the stun counts from the launch rather than the hit; Update
        // has been draining it during hitStop.
        recoveryTimer = stunTimer;

        if (isOnLeftSide)
        {
            // Equal x and y magnitudes give a 45° launch; knockbackDistance acts as a speed, so 5
            // gives (-5, 5).
            rigidbody.velocity = new Vector2(-knockbackDistance, knockbackDistance);
        }
        else if (!isOnLeftSide)
        {
            rigidbody.velocity = new Vector2(knockbackDistance, knockbackDistance);
        }

        // Nothing follows this wait, so it only delays the end of the coroutine.
        yield return new WaitForSecondsRealtime(stunTimer);
    }

    IEnumerator DeathLoop(float knockbackDistance, bool isOnLeftSide, MovePlayer playerWhoHit)
    {
        // Two seconds of recoveryTimer keep Update forcing the stunned state. Disabling
        // KeepPlayerOnScreen and the BoxCollider2D lets the launched body leave the screen without
        // that box colliding.
        recoveryTimer = 2f;

        if (isOnLeftSide)
        {
            rigidbody.velocity = new Vector2(-knockbackDistance * knockBackDeathNumber, knockbackDistance * knockBackDeathNumber);
        }
        else if (!isOnLeftSide)
        {
            rigidbody.velocity = new Vector2(knockbackDistance * knockBackDeathNumber, knockbackDistance * knockBackDeathNumber);
        }

        if (GetComponent<KeepPlayerOnScreen>() != null)
        {
            GetComponent<KeepPlayerOnScreen>().enabled = false;
        }

        GetComponent<BoxCollider2D>().enabled = false;
        
        audioManager.PlaySound("DeathFishSmack");

        // The knockout event and the point happen only when more than one controller is connected;
        // with one controller the player still dies, but this method notifies no one.
        if (GlobalVars.numOfControllers > 1)
        {
            KnockedOut?.Invoke(controller.playerNum);
        
            if (playerWhoHit != null)
            {
                AddPointForKnockOut(playerWhoHit);
            }
        }
                

        yield return null;
    }

    public void SetRecoveryToDefault()
    {
        recoveryTimer = 0;
    }

    /// <summary>
    /// Clamped to 0..maxStarfishBuffDamage, so 25 + 10 with the default cap of 30 ends at 30. A
    /// negative amount can lower the value but never below 0.
    /// </summary>
    public void AddMoreStarfishDamage(int amount)
    {
        StarfishBuffDamage += amount;
        StarfishBuffDamage = Mathf.Clamp(StarfishBuffDamage, 0, maxStarfishBuffDamage);
    }

    public void ResetStarfishDamage()
    {
        StarfishBuffDamage = 0;
    }
}
