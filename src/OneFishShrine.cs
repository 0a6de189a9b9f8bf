/*
 * Shrine that shows a fish from time to time, which a player can take by pressing their interact
 * button. While offering is on, Update starts FishOnShrineCooldown once fishCheckTimer seconds
 * have passed since lastGaveFish and no fish is showing. The coroutine picks the fish type, drives
 * the animator and sets SpecialFishIsOnShrine. OnTriggerStay2D records the player standing in
 * range and manages the interact prompt, and Update polls that player's button through
 * CheckIfInteractWithShrine. GivethOneFish hands the fish over and restarts the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OneFishShrine : ChallengeListener
{


    [SerializeField]
    AudioClip gotSuperFishSound;
    [SerializeField]
    float gotSuperFishVolume;

    [SerializeField]
    PlayerHasFishManager.Fish fishTypeOnShrine;
    /// <summary>
    /// Type of the fish now on the shrine, chosen in FishOnShrineCooldown and read by
    /// GivethOneFish; when fishTypeOnShrine is none, a random type is picked each time.
    /// </summary>
    PlayerHasFishManager.Fish activeFishType;
    [SerializeField]
    float fishCheckTimer = 5f;
    float minSliderValue = 5f;

    AudioSource audio;
    PlayerHasFishManager hasFishScript;
    ImageActive iconScript;
    PlayerStateManager stateManager;
    Animator animator;
    GetFishAtPond pondScript;

    bool specialFishIsOnShrine;
    bool playerIsInRange;
    bool shouldOfferFish;
    Collider2D playerInRangeCollider;
    float lastGaveFish;
    ParticleSystem confettiParticles;
    string shrinePlaceButton;
    AudioManager audioManager;

    public bool SpecialFishIsOnShrine
    {
        get
        {
            return specialFishIsOnShrine;
        }
        set
        {
            specialFishIsOnShrine = value;
        }
    }
    
    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance; 
        audio = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();
        confettiParticles = GetComponentInChildren<ParticleSystem>();
        SpecialFishIsOnShrine = false;
        // Without an activation challenge the shrine offers fish from the start; lastGaveFish
        // starts at 0, so the first fish appears once Time.time reaches fishCheckTimer.
        shouldOfferFish = activationChallenge == null;
        animator.SetBool("BypassAnims", true); // bypass bobbing for now
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            hasFishScript = collision.GetComponent<PlayerHasFishManager>();
            ImageActive imageScript = collision.GetComponentInChildren<ImageActive>();
            MovePlayer playerMovement = collision.GetComponent<MovePlayer>();
            pondScript = collision.GetComponent<GetFishAtPond>();

            // Only a player in the normal state is recorded as in range and can see the prompt;
            // any other state hides it.
            if (playerMovement._currentPlayerState == MovePlayer.PlayerState.normal)
            {
                // The prompt shows when the shrine holds a fish and the player has none, and hides
                // when both hold one.
                if (SpecialFishIsOnShrine && !imageScript.ImageIsOn && !hasFishScript.playerHasFish)
                {
                    imageScript.TurnInteractImageOn();
                }
                if(hasFishScript.playerHasFish && SpecialFishIsOnShrine)
                {
                    imageScript.TurnInteractImageOff();
                }
                playerInRangeCollider = collision;
                // The button name comes from the player's own controller, so each player uses
                // their own interact button.
                shrinePlaceButton = playerMovement.controller.interactButtonName;
                playerIsInRange = true;
            }
            if (playerMovement._currentPlayerState != MovePlayer.PlayerState.normal)
            {
                imageScript.TurnInteractImageOff();
            }
        }
    }

    private void Update()
    {
        if (playerIsInRange)
        {
            CheckIfInteractWithShrine(playerInRangeCollider);
        }

        // Example with fishCheckTimer 5: a fish taken at t = 20 starts the next coroutine on the
        // first frame at or after t = 25.
        if (shouldOfferFish && Time.time - lastGaveFish >= fishCheckTimer && !SpecialFishIsOnShrine)
        {
            StartCoroutine(FishOnShrineCooldown());
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
        }

        // Cleared for any collider that leaves the trigger, whatever its tag.
        playerIsInRange = false;
    }

    private void CheckIfInteractWithShrine(Collider2D collision)
    {
        MovePlayer playerMovement = collision.GetComponent<MovePlayer>();
        // GetButtonDown is true only in the frame the button goes down, so one press gives at most
        // one fish.
        if (Input.GetButtonDown(shrinePlaceButton) && playerMovement._currentPlayerState == MovePlayer.PlayerState.normal)
        {
            PlayerHasFishManager playerFishScript = collision.GetComponent<PlayerHasFishManager>();
            if (SpecialFishIsOnShrine && !playerFishScript.playerHasFish)
            {
                // The player's BufferSoNoEat coroutine is started on this shrine just before the
                // fish is handed over.
                StartCoroutine(collision.GetComponent<GetFishAtPond>().BufferSoNoEat());
                GivethOneFish(playerFishScript);
            }
        }
    }

    /// <summary>
    /// Gives the offered fish to the given player and starts the respawn wait from now.
    /// </summary>
    public void GivethOneFish(PlayerHasFishManager fishScript)
    {
        fishScript.fishType = activeFishType;
        fishScript.playerHasFish = true;
        SpecialFishIsOnShrine = false;
        animator.SetBool("FishOnShrine", false);
        lastGaveFish = Time.time;
        audioManager.PlaySound("ButtonClick");
    }

    IEnumerator FishOnShrineCooldown()
    {
        lastGaveFish = Time.time; // so Update starts no second spawn before this one shows its fish
        yield return new WaitForEndOfFrame(); // we need a bit of a framerate gap before we re-spawn
        activeFishType = fishTypeOnShrine;
        if(activeFishType == PlayerHasFishManager.Fish.none) // No fish set, so pick one at random
        {
            activeFishType = GetRandomFishType();
        }
        // A type other than these three sets no animator trigger.
        if (activeFishType == PlayerHasFishManager.Fish.pufferFish)
        {
            animator.SetTrigger("Puffer");
        }
        else if (activeFishType == PlayerHasFishManager.Fish.swordFish)
        {
            animator.SetTrigger("Sword");
        }
        else if (activeFishType == PlayerHasFishManager.Fish.icecreamFish)
        {
            animator.SetTrigger("IceCream");
        }
        // The fish counts as present one frame after the trigger is set, and the confetti plays at
        // the same moment.
        yield return null;
        animator.SetBool("FishOnShrine", true);
        SpecialFishIsOnShrine = true;
        confettiParticles.Play();
    }

    protected override void HandleActivationEvent(bool result)
    {
        shouldOfferFish = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        shouldOfferFish = false;
    }

    PlayerHasFishManager.Fish GetRandomFishType()
    {
        // The int overload leaves out the upper bound, so the result is 0, 1 or 2, one for each
        // case.
        switch (Random.Range(0, 3))
        {
            case 0:
                return PlayerHasFishManager.Fish.swordFish;
            case 1:
                return PlayerHasFishManager.Fish.pufferFish;
            case 2:
                return PlayerHasFishManager.Fish.icecreamFish;
        }
        return PlayerHasFishManager.Fish.pufferFish; // Should never hit this return.
    }


}
