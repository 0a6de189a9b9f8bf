/*
 * A same-team player in the normal state who holds a normal fish can place it with their interact
 * button, and any thrown normal fish that lands in the trigger is also taken. FishOnShrineCooldown
 * then picks the special type, plays its animation, raises the summon events and makes the fish
 * available after two seconds. A same-team player with empty hands takes it through GivethFish,
 * which reports how long it waited. OnTriggerStay2D caches the touching player's components and
 * button each physics step, and Update polls that button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A team shrine turns a normal fish into a random special fish that a teammate can then take.
/// </summary>
public class ShrineDetectFish : MonoBehaviour
{
    /// <summary>
    /// These are static, so listeners hear every shrine. The team event carries the shrine's team
    /// as an int, and the type event carries the fish type as an int.
    /// </summary>
    public static event Action<int> SpecialFishSummonedByTeam;
    public static event Action<int> SpecialFishSummonedByType;

    /// <summary>
    /// Carries the number of seconds a special fish sat on the shrine before it was taken.
    /// </summary>
    public static event Action<float> SpecialFishWaitAtShrine;


    [SerializeField] private MovePlayer.Team shrineTeam;

    PlayerHasFishManager hasFishScript;
    ImageActive iconScript;
    PlayerStateManager stateManager;

    Animator animator;

    GetFishAtPond pondScript;

    private bool specialFishIsOnShrine;
    public bool SpecialFishIsOnShrine { get => specialFishIsOnShrine; set => specialFishIsOnShrine = value; }

    private bool playerIsInRange;
    private bool fishIsBeingSummoned;
    PlayerHasFishManager.Fish fishTypeOnShrine;
    Collider2D playerInRangeCollider;

    /// <summary>
    /// Grows only while a special fish is on the shrine, and resets after each handover.
    /// </summary>
    float fishWaitAtShrine;

    ParticleSystem confettiParticles;

    string shrinePlaceButton;

    AudioManager audioManager;

    public bool PickingFishOffShrine;

    float minSliderValue = 5;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        animator = GetComponent<Animator>();
        confettiParticles = GetComponentInChildren<ParticleSystem>();
        SpecialFishIsOnShrine = false;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {

        //when shrine detects the player enter..
        if (collision.gameObject.tag == "Player")
        {
            // These are cached from whichever player touched the trigger last.
            hasFishScript = collision.GetComponent<PlayerHasFishManager>();
            iconScript = collision.GetComponentInChildren<ImageActive>();
            MovePlayer moveScript = collision.GetComponent<MovePlayer>();
            pondScript = collision.GetComponent<GetFishAtPond>();
            // Only same-team players in the normal state update the collider and button that
            // Update polls.
            if (SameTeam(moveScript) && moveScript._currentPlayerState == MovePlayer.PlayerState.normal)
            {
                //if has frog then frog can go on to shrine.
                if (hasFishScript.playerHasFish && hasFishScript.fishType == PlayerHasFishManager.Fish.normal)
                {
                    if (!iconScript.ImageIsOn)
                    {
                        iconScript.TurnInteractImageOn();
                    }
                    iconScript.CanInteractWithShrine = true;
                }
                else if (SpecialFishIsOnShrine && !hasFishScript.playerHasFish)    // or if it has special fish then can go to shrine and have special fish
                {
                    if (!iconScript.ImageIsOn)
                    {
                        iconScript.TurnInteractImageOn();
                    }
                    iconScript.CanInteractWithShrine = true;
                }
                // Runs after the branches above, so for a player holding a normal fish while a
                // special fish waits, the first branch turns the icon on and this one turns it
                // straight back off.
                if(hasFishScript.playerHasFish && SpecialFishIsOnShrine)
                {
                    iconScript.TurnInteractImageOff();
                }
                playerInRangeCollider = collision;
                shrinePlaceButton = moveScript.controller.interactButtonName;

                playerIsInRange = true;
            }
            //if not then you can't.
            if (SameTeam(moveScript) && moveScript._currentPlayerState != MovePlayer.PlayerState.normal)
            {
                iconScript.TurnInteractImageOff();
            }
        }

        //To give fish to a shrine with any player
        if (collision.gameObject.tag == "Fish" && collision.gameObject.GetComponent<iFish>().fishType == PlayerHasFishManager.Fish.normal && !SpecialFishIsOnShrine && !fishIsBeingSummoned && !collision.GetComponent<iFish>().HasBeenScored)
        {
            //to let the ground(gameObject) know it hit the fish.
            collision.GetComponent<iFish>().HasBeenScored = true;
            //Fish_cooldown for when it gives special fish to shrine.
            StartCoroutine(FishOnShrineCooldown());
            // Marking the fish as scored before this point means a basket or a shrine touching it
            // won't count it again.
            Destroy(collision.gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
    }

    private void Update()
    {
        if (playerIsInRange)
        {
            CheckIfInteractWithShrine(playerInRangeCollider);
        }
        if (SpecialFishIsOnShrine)
        {
            fishWaitAtShrine += Time.deltaTime;
            
        }
    }

    public void PlayFishOnShrineSound()
    {

        audioManager.PlaySound("ShrineFishBite");
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
        }
        playerIsInRange = false;
    }

    #region Additional Functions
    private void CheckIfInteractWithShrine(Collider2D collision)
    {
        MovePlayer moveScript = collision.GetComponent<MovePlayer>();
        // Team and state are checked again at press time because the cached player may have
        // changed since the last stay callback.
        if (Input.GetButtonDown(shrinePlaceButton) && SameTeam(moveScript) && moveScript._currentPlayerState == MovePlayer.PlayerState.normal)
        {
            PlayerHasFishManager fishScript = collision.GetComponent<PlayerHasFishManager>();
            if (fishScript.fishType == PlayerHasFishManager.Fish.normal && fishScript.playerHasFish && !SpecialFishIsOnShrine && !fishIsBeingSummoned && !fishScript.justPickedUpFish)
            {
                // The player's fish is used up here, and the coroutine chooses the shrine's
                // special type later.
                fishScript.playerHasFish = false;
                StartCoroutine(FishOnShrineCooldown());
                collision.GetComponentInChildren<ImageActive>().TurnInteractImageOff();
            }
            else if (SpecialFishIsOnShrine && !fishScript.playerHasFish)
            {
                StartCoroutine(collision.GetComponent<GetFishAtPond>().BufferSoNoEat());
                GivethFish(fishScript);

            }
        }

    }
    
    /// <summary>
    /// Virtual, so a derived shrine can override the team test that every check here uses.
    /// </summary>
    public virtual bool SameTeam(MovePlayer moveScript)
    {
        return moveScript.myTeam == shrineTeam;
    }

    public void GivethFish(PlayerHasFishManager fishScript)
    {
        fishScript.fishType = fishTypeOnShrine;
        fishScript.playerHasFish = true;
        SpecialFishIsOnShrine = false;
        // The wait time is reported before it is reset to zero for the next fish.
        SpecialFishWaitAtShrine?.Invoke(fishWaitAtShrine);
        fishWaitAtShrine = 0;
        animator.SetBool("FishOnShrine", false);
        audioManager.PlaySound("ButtonClick");
    }

    private IEnumerator FishOnShrineCooldown()
    {
        // Stays set for the whole coroutine, so no second fish can be placed or thrown in while
        // one is being summoned.
        fishIsBeingSummoned = true;
        animator.SetBool("FishOnShrine", true);


        // The type is chosen at the end of the frame, after the "FishOnShrine" animator flag has
        // been set.
        yield return new WaitForEndOfFrame();

        // Get what type of fish the shrine is holding. This is the players as well encase they didn't have a var. to keep their old fish.
        fishTypeOnShrine = GetRandomFishType();
        if (fishTypeOnShrine == PlayerHasFishManager.Fish.pufferFish)
        {
            animator.SetTrigger("Puffer");
        }
        else if (fishTypeOnShrine == PlayerHasFishManager.Fish.swordFish)
        {
            animator.SetTrigger("Sword");
        }
        else if (fishTypeOnShrine == PlayerHasFishManager.Fish.icecreamFish)
        {
            animator.SetTrigger("IceCream");
        }
        else if (fishTypeOnShrine == PlayerHasFishManager.Fish.eel)
        {
            animator.SetTrigger("Eel");
        }
        else if (fishTypeOnShrine == PlayerHasFishManager.Fish.starFish)
        {
            animator.SetTrigger("Star");
        }

        // The summon events fire as soon as the type is known, two seconds before the fish can be
        // taken.
        SpecialFishSummonedByTeam?.Invoke((int)shrineTeam);
        SpecialFishSummonedByType?.Invoke((int)fishTypeOnShrine);

        yield return new WaitForSeconds(2f);

        fishIsBeingSummoned = false;
        // Only from this point can a player take the fish, and the wait timer in Update starts
        // counting.
        SpecialFishIsOnShrine = true;
        confettiParticles.Play();
    }


    PlayerHasFishManager.Fish GetRandomFishType()
    {
        // The int overload of Random.Range excludes its maximum, so index is 0 to 4, each with a
        // one-in-five chance. For example, 3 gives an eel, and the default case is not reached.
        int index = UnityEngine.Random.Range(0, 5);
        switch (index)
        {
            case 0:
                return PlayerHasFishManager.Fish.swordFish;
            case 1:
                return PlayerHasFishManager.Fish.pufferFish;
            case 2:
                return PlayerHasFishManager.Fish.icecreamFish;
            case 3:
                return PlayerHasFishManager.Fish.eel;
            case 4:
                return PlayerHasFishManager.Fish.starFish;
            default:
                return PlayerHasFishManager.Fish.pufferFish;
        }
    }
    #endregion



}
