/*
 * Turns the throw button into fish throws for one player. Each frame Update reads the button, and
 * when throwing is allowed and the player is in the normal state, it either throws the held fish
 * or does an empty throw, then starts a cooldown. ThrowFish picks a spawn routine by fishType.
 * Each routine instantiates a prefab at the player, records who threw it, stops it colliding with
 * tracked players, and launches it scaled by fishThrowMultiplier. Throws put the player into the
 * attacking state, and the cooldown coroutine or ResetBoomerang returns it to normal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHasFishManager : MonoBehaviour
{
    //-----------NEW THROW STUFF------------/
    [HideInInspector]
    public enum Fish
    {
        normal,
        swordFish,
        pufferFish,
        icecreamFish,
        eel,
        starFish,
        none
    }

    //-----------NEW THROW STUFF------------/
    #region public vars
    [HideInInspector]
    public bool playerHasFish = false;

    /// <summary>
    /// Cleared for the length of ThrowCoolDown, and Update ignores the throw button while it is
    /// false.
    /// </summary>
    [HideInInspector]
    public bool canPlayerThrow = true;

    [HideInInspector]
    public bool justPickedUpFish = false;

    /// <summary>
    /// Taken from the sign of localScale.x in Start and copied into every thrown fish to choose
    /// left or right; this class writes it only in Start.
    /// </summary>
    [HideInInspector]
    public bool isFacingRight = true;

    [HideInInspector]
    public Fish fishType;

    /// <summary>
    /// Set when a starfish is thrown and cleared by ResetBoomerang; while it is set, further
    /// starfish throws spawn nothing.
    /// </summary>
    [HideInInspector]
    public bool BoomerangThrown = false;
    #endregion

    #region private variables
    private Animator animator;
    private string interactButton;
    private string throwButton;
    private bool isThrowButtonDown;
    private bool isThrowing = false;

    [Header("Throwing Values")]
    [SerializeField] private float throwCoolDownNum = 0;

    /// <summary>
    /// Impulse sizes for thrown fish, both multiplied by fishThrowMultiplier: with 5 up, 8 sideways
    /// and a multiplier of 1.5, the fish gets 7.5 upward and 12 sideways.
    /// </summary>
    [SerializeField] float fishUpForce = 5;
    [SerializeField] float fishHorizontalForce = 8;

    /// <summary>
    /// Added to by IncreaseForceMultiplier and set back to defaultThrowMultiplier by
    /// ResetForceMultiplier, which Start calls.
    /// </summary>
    private float fishThrowMultiplier = 1;
    private float defaultThrowMultiplier = 1;

    /// <summary>
    /// Holds only the most recently spawned fish; each throw overwrites it, as it does
    /// fishRigidbody.
    /// </summary>
    private GameObject fishInstance;
    /// <summary>
    /// Tagged players are found once in Start, so players added later are not in this array and
    /// thrown fish do not ignore their colliders.
    /// </summary>
    private GameObject[] players;
    
    //-----------NEW THROW STUFF------------/
    [Header("Fish Values")]
    [SerializeField] private GameObject normalFishPrefab, pufferFishPrefab, swordFishPrefab, icecreamFishPrefab, eelPrefab, boomerangPrefab;
    /// <summary>
    /// Base speed handed to a thrown swordfish, multiplied by fishThrowMultiplier; swordfish get no
    /// rigidbody impulse here.
    /// </summary>
    [SerializeField] private float swordFishSpeed = 0;

    private PlayerStateManager stateManager;
    private Rigidbody2D fishRigidbody;
    private MovePlayer move;
    private PlayerSlap slap;

    private AudioManager audioManager;
    #endregion

    public ParticleSystem splashParticles;
    public ParticleSystem fishingParticles;
    public ParticleSystem eatingParticles;


    /// <summary>
    /// True only for Fish.normal; it reads fishType alone, so it can return true while
    /// playerHasFish is false.
    /// </summary>
    public bool HasKoiFish()
    {
        if(fishType == Fish.normal)
        { 
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool HasEelFish()
    {
        if (fishType == Fish.eel)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Caches sibling components. Button names are read only for controllable players, and Update
    /// skips non-controllable players, so theirs are never needed.
    /// </summary>
    void Start()
    {
        stateManager = GetComponent<PlayerStateManager>();
        move = GetComponent<MovePlayer>();
        slap = GetComponent<PlayerSlap>();

        if (move.controllable == true)
        {
            interactButton = move.controller.interactButtonName;
            throwButton = move.controller.throwButtonName;
        }
        animator = GetComponent<Animator>();
        players = GameObject.FindGameObjectsWithTag("Player");
        // A positive x scale counts as facing right; zero or negative counts as facing left.
        isFacingRight = transform.localScale.x > 0;

        audioManager = AudioManager.instance;

        ResetForceMultiplier();
    }

    /// <summary>
    /// Builds a new list on every call from the players array, skipping any player without a
    /// BoxCollider2D.
    /// </summary>
    public List<BoxCollider2D> getCollidersOfAllPlayers()
    {
        List<BoxCollider2D> playerColliders = new List<BoxCollider2D>();
        for(int i = 0; i < players.Length; i++)
        {
            if(players[i].GetComponent<BoxCollider2D>() != null)
            {
                playerColliders.Add(players[i].GetComponent<BoxCollider2D>());
            }
        }

        return playerColliders;
    }

    /// <summary>
    /// The fish needs a CircleCollider2D. Ignoring each player collider pair lets the fish pass
    /// through every tracked player, including the thrower, while still hitting other colliders.
    /// </summary>
    void IgnoreCollidersBetweenFishAndPlayers(GameObject fishInstance)
    {
        foreach (BoxCollider2D currPlayerCollider in getCollidersOfAllPlayers())
            Physics2D.IgnoreCollision(currPlayerCollider, fishInstance.GetComponent<CircleCollider2D>());
    }

    void Update()
    {
        if (move.controllable == true)
        {
            // GetButtonDown is true only on the frame the button goes down, so holding it does not
            // repeat throws.
            isThrowButtonDown = Input.GetButtonDown(throwButton);
            //thrown
            if (isThrowButtonDown == true && canPlayerThrow)
            {
                // Throws are accepted only from the normal state, and the cooldown starts after
                // both real and empty throws.
                if(move._currentPlayerState == MovePlayer.PlayerState.normal)
                {
                    if (playerHasFish)
                    {
                        ThrowFish();
                    }
                    else
                    {
                        EmptyThrow();
                    }

                    StartCoroutine(ThrowCoolDown());
                }
            }
        }
    }

    /// <summary>
    /// Swings without a fish: it puts the player into the attacking state, which ThrowCoolDown
    /// later clears, and gives PlayerSlap a half-second animation timer.
    /// </summary>
    void EmptyThrow()
    {
        move._currentPlayerState = MovePlayer.PlayerState.attacking;
        stateManager.AnimationState = PlayerStateManager.State.unarmedAttacking;
        animator.SetTrigger("EmptyThrow");
        slap.SetAnimTimer(0.5f);
    }

    /// <summary>
    /// Public, so it can be called without the playerHasFish and cooldown checks that Update makes.
    /// The state change after the switch happens even when no fish was spawned, such as a starfish
    /// whose boomerang is still out.
    /// </summary>
    public void ThrowFish()
    {
        animator.Play("Throw");

        switch (fishType)
        {
            case Fish.normal:
                ThrowNormalFish();
                break;
            case Fish.pufferFish:
                ThrowPufferFish();
                break;
            case Fish.swordFish:
                ThrowSwordFish();
                break;
            case Fish.icecreamFish:
                ThrowIcecreamFish();
                break;
            case Fish.eel:
                ThrowEel();
                break;
            case Fish.starFish:
                if (BoomerangThrown == false)
                {
                    ThrowStarfish();
                }
                break;
        }

        move._currentPlayerState = MovePlayer.PlayerState.attacking;
        stateManager.AnimationState = PlayerStateManager.State.unarmedAttacking;
    }

    /// <summary>
    /// Unlike the other throws, it leaves playerHasFish set and ignores collision with the thrower
    /// only. The boomerang receives this manager, the thrower, the multiplier and the facing.
    /// </summary>
    void ThrowStarfish()
    {
        BoomerangThrown = true;
        GameObject boomerangInstance = Instantiate(boomerangPrefab, transform.position, transform.rotation);
        Physics2D.IgnoreCollision(boomerangInstance.GetComponent<Collider2D>(), move.GetComponent<Collider2D>());
        Boomerang thisBoomerang = boomerangInstance.GetComponent<Boomerang>();
        thisBoomerang.PlayerThatThrewFish = move;
        thisBoomerang.fishManager = this;
        thisBoomerang.multiplier = fishThrowMultiplier;
        thisBoomerang.isFacingRight = isFacingRight;
    }

    void ThrowNormalFish()
    {
        slap.SetAnimTimer(0.5f);
        fishInstance = Instantiate(normalFishPrefab, transform.position, transform.rotation);
        playerHasFish = false;

        audioManager.PlaySound("ThrowFish");
        // On the join screen a normal fish records the controller's player number instead of a
        // thrower reference.
        if (GlobalVars.isJoinScreen)
        {
            fishInstance.GetComponent<FishDetectPickUp>().joinPlayerNum = GetComponent<MovePlayer>().controller.playerNum;
        }
        else
        {
            fishInstance.GetComponent<iFish>().PlayerThatThrewFish = GetComponent<MovePlayer>();
        }

        IgnoreCollidersBetweenFishAndPlayers(fishInstance);
        
        fishRigidbody = fishInstance.GetComponent<Rigidbody2D>();

        // Impulse applies the whole launch at once, with the horizontal and vertical parts added
        // separately: facing left with multiplier 1 gives (-8, 5) for the default forces.
        if (isFacingRight == true)
        {
            fishRigidbody.AddForce(Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }
        else if (isFacingRight == false)
        {
            fishRigidbody.AddForce(-Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }

        fishRigidbody.AddForce(Vector2.up * fishUpForce * fishThrowMultiplier, ForceMode2D.Impulse);
    }

    void ThrowEel()
    {
        slap.SetAnimTimer(0.5f);
        fishInstance = Instantiate(eelPrefab, transform.position, transform.rotation);
        fishInstance.GetComponent<iFish>().PlayerThatThrewFish = GetComponent<MovePlayer>();
        playerHasFish = false;

        audioManager.PlaySound("ThrowFish");

        IgnoreCollidersBetweenFishAndPlayers(fishInstance);

        // With one controller, the fish's KeepPlayerOnScreen component is destroyed; the puffer,
        // sword and ice cream throws make the same check, but the normal throw does not.
        if (GlobalVars.numOfControllers == 1 && fishInstance.GetComponent<KeepPlayerOnScreen>() != null)
        {
            Destroy(fishInstance.GetComponent<KeepPlayerOnScreen>());
        }

        fishRigidbody = fishInstance.GetComponent<Rigidbody2D>();

        if (isFacingRight == true)
        {
            fishRigidbody.AddForce(Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }
        else if (isFacingRight == false)
        {
            fishRigidbody.AddForce(-Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }

        fishRigidbody.AddForce(Vector2.up * fishUpForce * fishThrowMultiplier, ForceMode2D.Impulse);
    }

    void ThrowPufferFish()
    {
        fishInstance = Instantiate(pufferFishPrefab, transform.position, transform.rotation);
        fishInstance.GetComponent<iFish>().PlayerThatThrewFish = GetComponent<MovePlayer>();
        // The puffer fish is told its direction as well as being pushed in it.
        fishInstance.GetComponent<PufferFish>().isFacingRight = isFacingRight;
        playerHasFish = false;

        IgnoreCollidersBetweenFishAndPlayers(fishInstance);

        audioManager.PlaySound("ThrowFish");
        
        if (GlobalVars.numOfControllers == 1 && fishInstance.GetComponent<KeepPlayerOnScreen>() != null)
        {
            Destroy(fishInstance.GetComponent<KeepPlayerOnScreen>());
        }
 
        fishRigidbody = fishInstance.GetComponent<Rigidbody2D>();

        if (isFacingRight == true)
        {
            fishRigidbody.AddForce(Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }
        else if (isFacingRight == false)
        {
            fishRigidbody.AddForce(-Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }

        fishRigidbody.AddForce(Vector2.up * fishUpForce * fishThrowMultiplier, ForceMode2D.Impulse);
    }

    void ThrowSwordFish()
    {
        fishInstance = Instantiate(swordFishPrefab, transform.position, transform.rotation);
        IgnoreCollidersBetweenFishAndPlayers(fishInstance);
        SwordFish swordFishScript = fishInstance.GetComponent<SwordFish>();
        fishInstance.GetComponent<iFish>().PlayerThatThrewFish = GetComponent<MovePlayer>();
        if (GlobalVars.numOfControllers == 1 && fishInstance.GetComponent<KeepPlayerOnScreen>() != null)
        {
            Destroy(fishInstance.GetComponent<KeepPlayerOnScreen>());
        }

        swordFishScript.isFacingRight = isFacingRight;
        swordFishScript.speed = swordFishSpeed * fishThrowMultiplier;
        playerHasFish = false;

        audioManager.PlaySound("ThrowFish");
    }

    void ThrowIcecreamFish()
    {
        fishInstance = Instantiate(icecreamFishPrefab, transform.position, transform.rotation);
        IgnoreCollidersBetweenFishAndPlayers(fishInstance);
        IcecreamFish iceCreamFishScript = fishInstance.GetComponent<IcecreamFish>();
        if (GlobalVars.numOfControllers == 1 && fishInstance.GetComponent<KeepPlayerOnScreen>() != null)
        {
            Destroy(fishInstance.GetComponent<KeepPlayerOnScreen>());
        }
        
        fishInstance.GetComponent<iFish>().PlayerThatThrewFish = GetComponent<MovePlayer>();
        iceCreamFishScript.isFacingRight = isFacingRight;
        // The ice cream fish stores its thrower twice, on iFish and on FishDetectPickUp.
        fishInstance.GetComponent<FishDetectPickUp>().playerWhoThrewFish = GetComponent<MovePlayer>();

        playerHasFish = false;

        audioManager.PlaySound("ThrowFish");

        fishRigidbody = fishInstance.GetComponent<Rigidbody2D>();

        if (isFacingRight == true)
        {
            fishRigidbody.AddForce(Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }
        else if (isFacingRight == false)
        {
            fishRigidbody.AddForce(-Vector2.right * fishHorizontalForce * fishThrowMultiplier, ForceMode2D.Impulse);
        }

        fishRigidbody.AddForce(Vector2.up * fishUpForce * fishThrowMultiplier, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Does nothing during sudden death, so the fish is kept. Outside it, losing an eel is also
    /// reported to PlayerSlap before the flag is cleared.
    /// </summary>
    public void LostMyFish()
    {   
        if (GlobalVars.suddenDeath == false)
        {
            if (fishType == Fish.eel)
            {
                slap.ILostMyEel();
            }

            playerHasFish = false;
        }
    }

    /// <summary>
    /// Additive with no upper bound: two calls of 0.25 from the default 1 give 1.5.
    /// </summary>
    public void IncreaseForceMultiplier(float amount)
    {
        fishThrowMultiplier += amount;
    }

    public float GetThrowMultiplier()
    {
        return fishThrowMultiplier;
    }

    public void ResetForceMultiplier()
    {
        fishThrowMultiplier = defaultThrowMultiplier;
    }

    /// <summary>
    /// Clears the starfish lock and forces the normal state, even if ThrowCoolDown is still
    /// running.
    /// </summary>
    public void ResetBoomerang()
    {
        BoomerangThrown = false;
        move._currentPlayerState = MovePlayer.PlayerState.normal;
    }

    /// <summary>
    /// Runs after every throw. It ends the attacking state only if nothing moved the player to
    /// another state in the meantime.
    /// </summary>
    IEnumerator ThrowCoolDown()
    {
        stateManager.AnimationState = PlayerStateManager.State.unarmedAttacking;

        canPlayerThrow = false;
        
        yield return new WaitForSeconds(throwCoolDownNum);
        
        canPlayerThrow = true;
        
        if(move._currentPlayerState == MovePlayer.PlayerState.attacking)
        {
            move._currentPlayerState = MovePlayer.PlayerState.normal;
        }
    }
}
