/*
 * Tracks one player's health and its on-screen bar, and handles what follows damage, healing and
 * death. DecreaseHealth and AddHealth change currentHealth and sync the HUD. Each snaps one bar
 * image and lets Update slide the other toward it after a delay, while a separate timer fades the
 * whole bar out through FadeHealth. At zero health it either raises the static PlayerIsDead event
 * or handles death locally: respawning after a delay, or removing the player in sudden death.
 * Invincibility and parry flags gate damage, and the blink coroutines swap the sprite material to
 * show them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class PlayerHealth : MonoBehaviour
{
    #region Public Variables
    [SerializeField]
    private ParticleSystem respawnParticles;
    [SerializeField]
    private int secondsToRespawn = 2;
    [SerializeField]
    private SpriteRenderer playerSprite;
    [SerializeField]
    private Material defaultMat, whiteMat;
    [SerializeField]
    private int numOfBlinks = 20;
    [HideInInspector]
    public Transform spawnPoint;
    /// <summary>
    /// Starting and respawn health, and the denominator of GetHealthPercentage; the bar fill
    /// divides by 100 instead.
    /// </summary>
    [SerializeField]
    private int maxHealth = 100;
    [SerializeField]
    private PlayerNumberTimer playerNumberScript;
    [SerializeField]
    private ImageActive playerIconScript;
    /// <summary>
    /// Seconds the bar stays fully shown after a hit or heal before FadeHealth may start.
    /// </summary>
    [SerializeField]
    private float showHealthTime = 0;
    /// <summary>
    /// The remaining fade time is used directly as alpha, so the bar starts fading from an alpha
    /// equal to this value.
    /// </summary>
    [SerializeField]
    private float fadeOutTime = 0;
    /// <summary>
    /// Delay before the trailing bar image starts moving, and the fill it moves per second: at 0.5,
    /// a drop from 0.8 to 0.6 takes 0.4 seconds after the delay.
    /// </summary>
    [SerializeField]
    private float damageShowTime = 0;
    [SerializeField]
    private float damageShowSpeed = 0;
    [SerializeField]
    [Tooltip("All of the images that health UI uses. Background should be 0, healthfill: 1, and damagefill: 2")]
    private Image[] sliderImages;
    [SerializeField]
    private Color healthImageColor;
    [SerializeField]
    private Color damageImageColor;
    [SerializeField]
    private GameObject armorPrefab;
    [SerializeField]
    public HUDHealth HudHealthScript;
    [HideInInspector]
    public IceBlockManager IceManagerScript;
    #endregion

    #region Private Variables
    Image healthImage, damageImage;
    public PlayerKnockBack knockbackScript;
    private MovePlayer moveScript;
    private PlayerSlap attackScript;
    private PlayerHasFishManager hasFishScript;
    private GetFishAtPond getFishScript;
    private KeepPlayerOnScreen keepScreenScript;
    private BoxCollider2D myCollider;
    private Color normalColor;
    /// <summary>
    /// Used by HideHealth; its zero alpha makes the bar images transparent.
    /// </summary>
    Color invisible = new Color(255f, 255f, 255f, 0f);
    private int currentHealth = 100;
    private bool playerIsRespawning = false;

    private bool playerIsInvincible_UseProperty = false;
    private bool playerIsParrying_UseProperty = false;

    private float damageShowTimer;
    private float healthBarFadeTimer;
    private bool coroutineStarted;
    private bool healthIsVisible;
    /// <summary>
    /// Chooses which bar image Update moves: true makes the health image climb toward the damage
    /// image, false makes the damage image fall toward the health image.
    /// </summary>
    private bool isHealing;
    /// <summary>
    /// Makes the sudden-death removal run once, even if more damage arrives during the one-second
    /// destroy delay.
    /// </summary>
    private bool addedDeadPlayer;

    private bool shouldFireEvent = true;

    private AudioManager audioManager;
    #endregion

    /// <summary>
    /// Static, so subscribers hear every player's death. Whether anything is subscribed decides if
    /// CheckIfPlayerIsDead raises it or handles death locally.
    /// </summary>
    public static event System.Action<bool> PlayerIsDead;

    /// <summary>
    /// Both properties only read and write their backing fields, with no side effects.
    /// </summary>
    public bool PlayerIsInvincible
    {
        get
        {
            return playerIsInvincible_UseProperty;
        }
        set
        { 
            playerIsInvincible_UseProperty = value; 
        }
    }
    //used for fish burst
    public bool PlayerIsParrying
    {
        get
        {
            return playerIsParrying_UseProperty;
        }
        set
        {
            playerIsParrying_UseProperty = value;        
        }
    }

    #region Unity Functions
    /// <summary>
    /// True while health is above zero; UpdateSlider clamps negative health to 0 on damage.
    /// </summary>
    public bool PlayerIsAlive()
    {
        if (currentHealth > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        currentHealth = maxHealth;
        // Indices 1 and 2 fix which images are the health and damage fills. The two are synced so
        // no trailing bar shows at start.
        healthImage = sliderImages[1];
        damageImage = sliderImages[2];
        UpdateSlider();
        damageImage.fillAmount = healthImage.fillAmount;

        myCollider = GetComponentInParent<BoxCollider2D>();
        keepScreenScript = GetComponentInParent<KeepPlayerOnScreen>();
        attackScript = GetComponentInParent<PlayerSlap>();
        moveScript = GetComponentInParent<MovePlayer>();
        getFishScript = GetComponentInParent<GetFishAtPond>();
        // The ice block manager is taken from this object, not a parent, and receives the armor
        // prefab before any respawn calls ArmorOn.
        IceManagerScript = GetComponent<IceBlockManager>();
        hasFishScript = GetComponentInParent<PlayerHasFishManager>();
        knockbackScript = GetComponentInParent<PlayerKnockBack>();

        IceManagerScript.iceBlockPrefab = armorPrefab;

        // The serialized defaultMat is replaced by the sprite's current material, so the blink
        // coroutines restore whatever material the sprite started with.
        defaultMat = playerSprite.material;

        HideHealth();

        audioManager = AudioManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        // Both timers keep falling below zero; the checks only look at their sign.
        healthBarFadeTimer -= Time.deltaTime;
        damageShowTimer -= Time.deltaTime;
        if (damageShowTimer < 0)
        {
            if (healthImage.fillAmount < damageImage.fillAmount && isHealing)
            {
                healthImage.fillAmount += damageShowSpeed * Time.deltaTime;
            }
            else if (healthImage.fillAmount < damageImage.fillAmount)
            {
                damageImage.fillAmount -= damageShowSpeed * Time.deltaTime;
            }
            else if (isHealing)
            {
                isHealing = false;
            }
        }
        // coroutineStarted stops a second fade from starting while one is running.
        if(healthBarFadeTimer < 0  && coroutineStarted == false && healthIsVisible == true)
        {
            StartCoroutine(FadeHealth());
        }
    }

    IEnumerator FadeHealth()
    {
        coroutineStarted = true;
        float fadeAmount;
        // fadeAmount doubles as alpha and drops by one frame's deltaTime per outer pass. Each pass
        // yields once per image, so the fade takes longer than fadeOutTime in real time.
        for (fadeAmount = fadeOutTime; fadeAmount > 0; fadeAmount -= Time.deltaTime)
        {
            for (int i = 0; i < sliderImages.Length; i++)
            {
                Color color = sliderImages[i].color;
                color.a = fadeAmount;
                sliderImages[i].color = color;
                yield return new WaitForEndOfFrame();
            }
            // A new hit or heal resets healthBarFadeTimer, so the fade stops and ShowHealth
            // restores full colours.
            if(healthBarFadeTimer > 0)
            {
                ShowHealth();
                break;
            }    

            if (healthIsVisible == false)
            {
                break;
            }    
        }

        // If new damage or healing interrupted the fade, the bar stays marked visible, so Update
        // can fade it again later.
        if (healthBarFadeTimer <= 0)
        {
            healthIsVisible = false;
        }
        coroutineStarted = false;
    }
    #endregion
    #region Hp Functions
    public void HideHealth()
    {
        for (int i = 0; i < sliderImages.Length; i++)
        {
            sliderImages[i].color = invisible;
        }
        healthIsVisible = false;
    }
    void ShowHealth()
    {
        sliderImages[0].color = Color.white;
        sliderImages[1].color = healthImageColor;
        sliderImages[2].color = damageImageColor;
        healthIsVisible = true;
    }

    /// <summary>
    /// The HUD is skipped on the join screen and in single player. UpdateSliderForHeal jumps the
    /// damage image to the new level, and Update later raises the health image to meet it.
    /// </summary>
    public void AddHealth(int value)
    {
        if(GlobalVars.isJoinScreen == false && GlobalVars.isSinglePlayer == false)
        {
            HudHealthScript.AddHealth(value);
        }    
        // Health may briefly exceed maxHealth here; UpdateSliderForHeal clamps it.
        currentHealth += value;
        damageShowTimer = damageShowTime;
        healthBarFadeTimer = showHealthTime;
        isHealing = true;
        UpdateSliderForHeal();
        ShowHealth();
    }
    /// <summary>
    /// Invincible players take only hits above 500; a parrying player takes none and counterattacks
    /// instead. CheckIfPlayerIsDead runs after every branch, including ignored hits.
    /// </summary>
    public void DecreaseHealth(int value)
    {
        if (PlayerIsInvincible == false)
        {
            if (PlayerIsParrying == false)
            {
                if(GlobalVars.isSinglePlayer == false)
                {
                    HudHealthScript.DecreaseHealth(value);
                }    

                damageShowTimer = damageShowTime;
                healthBarFadeTimer = showHealthTime;
                isHealing = false;
                currentHealth -= value;
                attackScript.ResetCombo();
                playerIconScript.TurnInteractImageOff();
                playerNumberScript.TurnOff();
                UpdateSlider();
                ShowHealth();
                // Being hit while attacking or charging costs any fish other than the normal one.
                if (moveScript.IsAttacking() || moveScript.IsCharging())
                {
                    BreakSpecialFish();
                }
            }
            else
            {
                StartCoroutine(attackScript.DoCounterAttack());
            }
        }
        else
        {
            if(value > 500)
            {
                //so spike traps can still kill
                if(GlobalVars.isSinglePlayer == false)
                {
                    HudHealthScript.DecreaseHealth(value);
                }

                damageShowTimer = damageShowTime;
                healthBarFadeTimer = showHealthTime;
                isHealing = false;
                currentHealth -= value;
                attackScript.ResetCombo();
                playerIconScript.TurnInteractImageOff();
                playerNumberScript.TurnOff();
                UpdateSlider();
                ShowHealth();
                if (moveScript.IsAttacking() || moveScript.IsCharging())
                {
                    BreakSpecialFish();
                }
            }
        }
        CheckIfPlayerIsDead();
    }

    void BreakSpecialFish()
    {
        if (hasFishScript.HasKoiFish() == false)
        {
            hasFishScript.LostMyFish();
        }
    }

    /// <summary>
    /// The event branch has no once-only flag, so every call while health is at or below zero
    /// raises PlayerIsDead again unless DisableDeathEvent was called.
    /// </summary>
    void CheckIfPlayerIsDead()
    {
        if (currentHealth <= 0)
        {
            if(PlayerIsDead == null || moveScript.controllable == false)
            {
                if (GlobalVars.suddenDeath == false)
                {
                    if (playerIsRespawning == false)
                    {
                        StartCoroutine(RespawnTime());
                    }
                }
                else
                {
                    if (addedDeadPlayer == false)
                    {
                        addedDeadPlayer = true;
                        // The root MovePlayer object is removed from GlobalVars.players at once
                        // but destroyed one second later.
                        GlobalVars.players.Remove(GetComponentInParent<MovePlayer>().gameObject);
                        Destroy(GetComponentInParent<MovePlayer>().gameObject, 1);
                    }
                }
                   
            }
            else 
            {
                if(shouldFireEvent)
                {
                    PlayerIsDead(true);
                }
                
            }
        }
    }

    public void DisableDeathEvent()
    {
        shouldFireEvent = false;
    }

    /// <summary>
    /// Clamps health at zero and sets the health image to currentHealth over 100, so 65 health
    /// gives a fill of 0.65.
    /// </summary>
    void UpdateSlider()
    {
        if (currentHealth <= 0)
        {
            currentHealth = 0;
        }

        healthImage.fillAmount = currentHealth / 100f;

    }
    /// <summary>
    /// Clamps at maxHealth and moves the damage image, not the health image, to the new level: 90
    /// plus 30 with maxHealth 100 stores 100 and fills 1.0.
    /// </summary>
    void UpdateSliderForHeal()
    {
        if (currentHealth > maxHealth)
        {
            currentHealth = maxHealth;
        }

        damageImage.fillAmount = currentHealth / 100f; 

    }
    #endregion
    #region Respawn Functions
    IEnumerator RespawnTime()
    {
        // Set before waiting, so repeated death checks during the wait start no second respawn.
        playerIsRespawning = true;
        yield return new WaitForSeconds(secondsToRespawn);

        RespawnPlayer();
    }
    /// <summary>
    /// Resets fishing, HUD, collision, powers, health and position, then starts the invincibility
    /// blink. spawnPoint is dereferenced here, so it has to be assigned before a respawn.
    /// </summary>
    void RespawnPlayer()
    {
        getFishScript.PlayerIsInFishingArea = false;
        getFishScript.HideFishingPrompt();
        if(GlobalVars.isSinglePlayer == false)
        {
            HudHealthScript.ResetHealth();
        }    
        myCollider.enabled = true;
        if (keepScreenScript != null)
            keepScreenScript.enabled = true;

        OnRespawnPowers();

        currentHealth = maxHealth;
        UpdateSlider();
        damageImage.fillAmount = healthImage.fillAmount;
        GetComponentInParent<MovePlayer>().gameObject.transform.position = spawnPoint.transform.position;
        GetComponentInParent<MovePlayer>()._currentPlayerState = MovePlayer.PlayerState.normal;
        respawnParticles.Play();
        // Any held fish is discarded on respawn.
        GetComponentInParent<PlayerHasFishManager>().playerHasFish = false;

        playerIsRespawning = false;
        StartCoroutine(InvulBlinkPlayer(numOfBlinks));
    }

    void OnRespawnPowers()
    {
        attackScript.SetBurstDefault();
        IceManagerScript.ArmorOn(IceManagerScript.spawnArmorCount);
    }
    #endregion

    //used for fish recover
    public void RecoveryReset()
    {
        knockbackScript.SetRecoveryToDefault();
    }

    /// <summary>
    /// Sets invincibility with no timer, so it lasts until something clears it, such as the end of
    /// InvulBlinkPlayer.
    /// </summary>
    public void SetPlayerInvincible()
    {
        PlayerIsInvincible = true;
    }

    /// <summary>
    /// Each blink is two 0.1-second waits, so 20 blinks keep the player invincible for about 4
    /// seconds; the parameter hides the numOfBlinks field.
    /// </summary>
    public IEnumerator InvulBlinkPlayer(int numOfBlinks)
    {
        PlayerIsInvincible = true;
        for (int i = 0; i < numOfBlinks; i++)
        {
            playerSprite.material = whiteMat;
            yield return new WaitForSeconds(.1f);
            playerSprite.material = defaultMat;
            yield return new WaitForSeconds(.1f);
        }
        PlayerIsInvincible = false;
    }

    /// <summary>
    /// Alternates materials every 0.05 seconds until PlayerIsParrying becomes false, then leaves
    /// the default material on.
    /// </summary>
    public IEnumerator ParryFlashPlayer()
    {
        while (PlayerIsParrying == true)
        {
            playerSprite.material = defaultMat;
            yield return new WaitForSeconds(.05f);
            playerSprite.material = whiteMat;
            yield return new WaitForSeconds(.05f);
        }
        playerSprite.material = defaultMat;
    }

    /// <summary>
    /// Same flashing as InvulBlinkPlayer, without touching invincibility.
    /// </summary>
    public IEnumerator RecoveryBlinkPlayer(int numOfBlinks)
    {
        for (int i = 0; i < numOfBlinks; i++)
        {
            playerSprite.material = whiteMat;
            yield return new WaitForSeconds(.1f);
            playerSprite.material = defaultMat;
            yield return new WaitForSeconds(.1f);
        }
    }

    /// <summary>
    /// Rounds the share of maxHealth: 37 of 120 is 30.83 percent, returned as 31. It logs the
    /// inputs and the result on each call.
    /// </summary>
    public int GetHealthPercentage()
    {
        Debug.Log("Current Health: " + currentHealth);
        Debug.Log("Max Health: " + maxHealth);
        Debug.Log(Mathf.RoundToInt(100 * ((float)currentHealth / maxHealth)) + "% Health");
        return Mathf.RoundToInt(100 * ((float)currentHealth / maxHealth));
    }
}
