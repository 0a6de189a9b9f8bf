/*
 * Drives a player's fishing and eating at a pond through one fill slider. Update only latches
 * interact presses into canPlayerFish and canPlayerEat, and FixedUpdate does the work. In the
 * fishing area without a fish, holding interact fills the slider at fishingSpeed and grants a
 * normal fish when it is full. While holding a fish on the ground, holding interact fills it at
 * eatingSpeed, heals by the fish's value and, when buffs are on, activates a powerup. Releasing
 * early resets the slider, and PlayerCaughtFish announces each catch with the catcher's controller
 * number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetFishAtPond : MonoBehaviour
{
    [HideInInspector]
    public bool PlayerIsInFishingArea { private get; set; }

    private bool promptTurnedOn = false;
    private bool isPlayerInvul = false;
    private bool eatingSoundPlaying = false;
    /// <summary>
    /// Set for half a second by BufferSoNoEat, so the press that picked up a fish does not also
    /// start eating it.
    /// </summary>
    private bool pickingFishOffShrine = false;
    private bool canPlayerEat = false;
    private bool canPlayerFish = false;

    private PlayerHasFishManager hasFishScript;
    private ImageActive iconScript;
    private MovePlayer movePlayer;
    private Rigidbody2D rigidbody;
    private PlayerStateManager stateManager;
    private PlayerHealth healthManager;
    private SliderManager sliderManager;
    private PowerupController powerupController;
    private AudioManager audioManager;

    /// <summary>
    /// Raised on each completed catch with the catcher's controller playerNum.
    /// </summary>
    public static event System.Action<int> PlayerCaughtFish;

    [SerializeField] private Image playerNumberIcon;
    [SerializeField] private Image sliderImage;
    [SerializeField] private float startingFishingSpeed = 1.25f;
    [SerializeField] private float maxFishingSpeed = 5;
    [SerializeField] private float startingEatingSpeed = 1.5f;
    [SerializeField] private bool useBuffs = true;
    [Tooltip("in order of fish enum. Normal, sword, puffer, ice cream, eel star")]
    [SerializeField] private int[] fishValues = { 20, 15, 25, 30, 25, 10 };

    /// <summary>
    /// The slider is reset to this value rather than to zero.
    /// </summary>
    private float minSliderValue = .05f;
    private float maxValue = 1f;
    /// <summary>
    /// This value is overwritten with startingFishingSpeed in Start.
    /// </summary>
    private float fishingSpeed = 1.25f;
    private float eatingSpeed = 1.5f;

    void Start()
    {
        audioManager = AudioManager.instance;

        //cache components
        iconScript = GetComponentInChildren<ImageActive>();
        movePlayer = GetComponent<MovePlayer>();
        rigidbody = GetComponent<Rigidbody2D>();
        stateManager = GetComponent<PlayerStateManager>();
        hasFishScript = GetComponent<PlayerHasFishManager>();
        healthManager = GetComponentInChildren<PlayerHealth>();
        sliderManager = sliderImage.gameObject.GetComponentInParent<SliderManager>();

        //initialize variables
        fishingSpeed = startingFishingSpeed;
        eatingSpeed = startingEatingSpeed;

        if(GlobalVars.isSinglePlayer)
        {
            // In single player the powerup controller is never looked up, and no powerup is
            // activated.
            useBuffs = false;
        }

        if(useBuffs)
        {
            try
            {
                // If no object carries the tag, the lookup yields null, and calling GetComponent
                // on it throws the exception caught below.
                powerupController = GameObject.FindGameObjectWithTag("PowerupController").GetComponent<PowerupController>();
            }
            catch (System.NullReferenceException) { Debug.LogError("Can't find a powerup controller in this scene"); }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (healthManager != null)
        {
            // Mirrored every frame so that FixedUpdate and the release branches can read it.
            isPlayerInvul = healthManager.PlayerIsInvincible;
        }
        // Presses are only recorded while the player is controllable.
        if (movePlayer.controllable)
        {
            //player pressed interact while holding a fish
            if (Input.GetButtonDown(movePlayer.controller.interactButtonName) && hasFishScript.playerHasFish && !pickingFishOffShrine)
            {
                // This flag stays set until eating completes, is released, or is cleared by the
                // reset branch of UpdateSliderBasedOnButtons.
                canPlayerEat = true;
            }
            //player pressed interact without a fish
            if (Input.GetButtonDown(movePlayer.controller.interactButtonName) && !hasFishScript.playerHasFish)
            {
                canPlayerFish = true;
            }
        }
    }

    void FixedUpdate()
    {
        // Fishing checks are skipped while invincible or right after a dash.
        if (!isPlayerInvul && !movePlayer.hasDashed)
        {
            CheckIfPlayerIsAtPond();
        }
        //Normal level
        if (movePlayer.IsOnGround && canPlayerEat && !GlobalVars.isJoinScreen)
        {
            EatingFishSlider();
        }
        //player is on solar panel
        else if (!movePlayer.IsOnGround && canPlayerEat)
        {
            HideFishingPrompt();
        }
        else if (canPlayerEat && stateManager.AnimationState == PlayerStateManager.State.slappingWithFish)
        {
            HideFishingPrompt();
        }
    }

    public IEnumerator BufferSoNoEat()
    {
        pickingFishOffShrine = true;
        // Half-second window during which a fresh press is not treated as a request to eat.
        yield return new WaitForSeconds(.5f);
        pickingFishOffShrine = false;
    }

    private void CheckIfPlayerIsAtPond()
    {
        //player is in fishing area and is not currently doing an action
        if (PlayerIsInFishingArea && movePlayer._currentPlayerState == MovePlayer.PlayerState.normal)
        {
            //dont run InvokeingMethods if he already has a fish
            if (!hasFishScript.playerHasFish)
            {
                ShowFishingPrompt();
                //start filling the slider
                UpdateSliderBasedOnButtons();
            }
        }
        //player is not in fishing area
        else
        {
            if (!hasFishScript.playerHasFish)
            {
                //stop function
                if (promptTurnedOn)
                {
                    HideFishingPrompt();
                }

                // Movement is handed back on every physics step while the player is away from the
                // pond and has no fish.
                movePlayer.canMove = true;
            }
        }
    }

    private void EatingFishSlider()
    {
        //player is still pressing a
        if (Input.GetButton(movePlayer.controller.interactButtonName) && movePlayer._currentPlayerState == MovePlayer.PlayerState.normal)
        {
            if (!promptTurnedOn)
            {
                ShowFishingPrompt();
            }
            if (!eatingSoundPlaying)
            {
                audioManager.PlaySound("Chew");
                eatingSoundPlaying = true;
            }

            sliderManager.TurnNormalEatingColor();
            // At eatingSpeed 1.5 the fill rises by 0.015 per physics step, so going from 0.05 to 1
            // takes 64 steps, about 1.3 s at a 0.02 s fixed step.
            if (sliderImage.fillAmount < maxValue)
            {
                if (!hasFishScript.eatingParticles.isPlaying)
                {
                    hasFishScript.eatingParticles.Play();
                }

                // The player is frozen horizontally while eating, but vertical velocity is kept.
                movePlayer.canMove = false;
                rigidbody.velocity = new Vector2(0, rigidbody.velocity.y);
                stateManager.AnimationState = PlayerStateManager.State.fishing;

                sliderImage.fillAmount += eatingSpeed / 100;
            }
            //slider is done
            else if (sliderImage.fillAmount >= maxValue)
            {
                sliderImage.color = Color.green;
                movePlayer.canMove = true;

                //make player eat fish
                EatFish();
            }
        }

        ///player released a early
        else
        {
            if (hasFishScript.eatingParticles.isPlaying)
            {
                hasFishScript.eatingParticles.Stop();
            }

            // Releasing early discards all progress; the next attempt starts again from
            // minSliderValue.
            sliderImage.fillAmount = minSliderValue;
            HideFishingPrompt();
            canPlayerEat = false;
            // Movement stays locked while invincible.
            if (!isPlayerInvul)
            {
                movePlayer.canMove = true;
            }
        }
    }

    private void EatFish()
    {
        // Cleared first so that the next FixedUpdate does not re-enter the eating branch.
        canPlayerEat = false;
        
        audioManager.StopSound("Chew");
        eatingSoundPlaying = false;
        audioManager.PlaySound("Swallow");

        //add health to player depending on which fish was consumed
        int healthAdded = fishValues[(int)hasFishScript.fishType];

        //after eating fish call heal function
        healthManager.AddHealth(healthAdded);

        if (useBuffs)
        {
            powerupController.Activate(gameObject, hasFishScript.fishType);
        }

        // Dropping the fish lets the next interact press start fishing again.
        hasFishScript.playerHasFish = false;

        //play splash particles
        hasFishScript.splashParticles.Play();

        //turn function back on
        HideFishingPrompt();
    }

    private void UpdateSliderBasedOnButtons()
    {
        if (Input.GetButton(movePlayer.controller.interactButtonName) && canPlayerFish)
        {
            sliderManager.TurnNormalFishingColor();
            //add more to the slider
            if (sliderImage.fillAmount < maxValue)
            {
                if (!hasFishScript.fishingParticles.isPlaying)
                {
                    hasFishScript.fishingParticles.Play();
                }

                movePlayer.canMove = false;
                rigidbody.velocity = new Vector2(0, rigidbody.velocity.y);
                stateManager.AnimationState = PlayerStateManager.State.fishing;

                // At fishingSpeed 1.25 the fill rises by 0.0125 per step, so a catch from 0.05
                // takes 76 steps. IncreaseFishingSpeed raises this rate.
                sliderImage.fillAmount += fishingSpeed / 100;
            }
            //slider is done
            else if (sliderImage.fillAmount >= maxValue)
            {
                sliderImage.color = Color.green;
                movePlayer.canMove = true;
                // Clearing this means another catch needs a new press. The release branch below
                // leaves it set, though, so holding again later resumes filling.
                canPlayerFish = false;

                AcquireFish();
            }
        }
        //no button is pressed -> reset
        else
        {
            sliderImage.fillAmount = minSliderValue;
            // This branch clears only canPlayerEat; canPlayerFish is left as it was.
            canPlayerEat = false;
            if (hasFishScript.fishingParticles.isPlaying)
            {
                hasFishScript.fishingParticles.Stop();
            }
            if (!isPlayerInvul)
            {
                movePlayer.canMove = true;
            }
        }
    }

    private void AcquireFish()
    {
        audioManager.PlaySound("GotFish");
        canPlayerEat = false;

        hasFishScript.playerHasFish = true;

        hasFishScript.splashParticles.Play();

        // Every catch from the pond is a normal fish; other types must be set elsewhere.
        hasFishScript.fishType = PlayerHasFishManager.Fish.normal;

        // Raised only when at least one handler is subscribed.
        if (PlayerCaughtFish != null)
        {
            PlayerCaughtFish(movePlayer.controller.playerNum);
        }

        HideFishingPrompt();
    }

    //enables image
    public void ShowFishingPrompt()
    {
        // The player number icon is hidden while the prompt shows and is re-enabled in
        // HideFishingPrompt.
        playerNumberIcon.enabled = false;
        if (healthManager != null)
        {
            healthManager.HideHealth();
        }

        //change image color to white
        iconScript.TurnInteractImageOn();

        //set slider's color back
        sliderManager.TurnNormalFishingColor();

        //Play player sound
        if (!promptTurnedOn && !hasFishScript.playerHasFish)
        {
            audioManager.PlaySound("Fishing");
        }

        promptTurnedOn = true;
    }

    //disables image
    public void HideFishingPrompt()
    {
        playerNumberIcon.enabled = true;

        iconScript.TurnInteractImageOff();

        sliderManager.TurnInvisible();

        // The chew sound is stopped only if this script started it.
        if (eatingSoundPlaying)
        {
            eatingSoundPlaying = false;
            audioManager.StopSound("Chew");
        }

        //turn off both particle systems
        if (hasFishScript.fishingParticles.isPlaying)
        {
            hasFishScript.fishingParticles.Stop();
        }
        if (hasFishScript.eatingParticles.isPlaying)
        {
            hasFishScript.eatingParticles.Stop();
        }

        //reset slider
        sliderImage.fillAmount = minSliderValue;

        promptTurnedOn = false;
    }

    /// <summary>
    /// Increase fishing speed
    /// </summary>
    /// <param name="amount"> float of the amount of speed to add </param>
    public void IncreaseFishingSpeed(float amount)
    {
        // The cap is checked before adding, so the speed can end above maxFishingSpeed (4.5 plus 1
        // gives 5.5), after which further calls do nothing.
        if (fishingSpeed < maxFishingSpeed)
        {
            fishingSpeed += amount;
        }
    }

    /// <summary>
    /// Reset the fishing speed to its initial value
    /// </summary>
    public void ResetFishingSpeed()
    {
        // Puts back the Inspector's starting value and drops every increase made so far.
        fishingSpeed = startingFishingSpeed;
    }
}
