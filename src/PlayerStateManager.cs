/*
 * Copies player state into Animator parameters every frame. Update reads MovePlayer's state and
 * ground flag, the AnimationState other scripts write, the held fish from PlayerHasFishManager and
 * the Rigidbody2D velocity. It sets the matching bools and floats for the animator controller. All
 * components are fetched in Start from this GameObject or its children, so they must be present
 * there before Update runs.
 */
using UnityEngine;

public class PlayerStateManager : MonoBehaviour
{
    private Animator animator;
    private Rigidbody2D rigidbody;
    private PlayerHasFishManager hasFishScript;
    private PlayerSlap slapScript;
    
    private MovePlayer moveScript;
    
    private float attackTimer = 0;
    private bool attacking = false;

    public State AnimationState;

    // Start is called before the first frame update
    void Start()
    {
        AnimationState = State.idle;
        moveScript = GetComponent<MovePlayer>();
        slapScript = GetComponent<PlayerSlap>();
        animator = GetComponent<Animator>();
        rigidbody = GetComponent<Rigidbody2D>();
        hasFishScript = GetComponent<PlayerHasFishManager>();
    }

    // Update is called once per frame
    private void Update()
    {
        UpdateAnimator();
    }

    void UpdateAnimator()
    {
        // Ground state
        animator.SetBool("Grounded", moveScript.IsOnGround);

        // For the animator, parrying counts as attacking.
        if (moveScript._currentPlayerState == MovePlayer.PlayerState.attacking ||
            moveScript._currentPlayerState == MovePlayer.PlayerState.parrying)
        {
            animator.SetBool("Attacking", true);
        }
        else
        {
            animator.SetBool("Attacking", false);
        }

        // Of the State values, only fishing is read here.
        animator.SetBool("Fishing", AnimationState == State.fishing);
        animator.SetBool("Hurt", moveScript._currentPlayerState == MovePlayer.PlayerState.stunned);


        // For each listed fish type exactly one Has… bool is true. A type with no case leaves the
        // bools from the previous frame unchanged. The names must match the controller exactly,
        // including the lower-case hasStarfish.
        if (hasFishScript.playerHasFish)
        {
            switch (hasFishScript.fishType)
            {
                case PlayerHasFishManager.Fish.normal:
                        animator.SetBool("HasNormalFish",true);
                        animator.SetBool("HasPufferFish",false);
                        animator.SetBool("HasSwordFish", false);
                        animator.SetBool("HasIceCream", false);
                        animator.SetBool("HasEel", false);
                        animator.SetBool("hasStarfish", false);
                        break;
                case PlayerHasFishManager.Fish.pufferFish:
                        animator.SetBool("HasPufferFish",true);
                        animator.SetBool("HasNormalFish",false);
                        animator.SetBool("HasSwordFish", false);
                        animator.SetBool("HasIceCream", false);
                        animator.SetBool("HasEel", false);
                        animator.SetBool("hasStarfish", false);
                        break;
                case PlayerHasFishManager.Fish.swordFish:
                    animator.SetBool("HasSwordFish",true);
                    animator.SetBool("HasNormalFish",false);
                    animator.SetBool("HasPufferFish",false);
                    animator.SetBool("HasIceCream", false);
                    animator.SetBool("HasEel", false);
                    animator.SetBool("hasStarfish", false);
                    break;
                case PlayerHasFishManager.Fish.icecreamFish:
                    animator.SetBool("HasIceCream",true);
                    animator.SetBool("HasSwordFish",false);
                    animator.SetBool("HasNormalFish",false);
                    animator.SetBool("HasPufferFish",false);
                    animator.SetBool("HasEel", false);
                    animator.SetBool("hasStarfish", false);
                    break;
                case PlayerHasFishManager.Fish.eel:
                    animator.SetBool("HasEel",true);
                    animator.SetBool("HasIceCream",false);
                    animator.SetBool("HasSwordFish",false);
                    animator.SetBool("HasNormalFish",false);
                    animator.SetBool("HasPufferFish",false);
                    animator.SetBool("hasStarfish", false);
                    break;
                case PlayerHasFishManager.Fish.starFish :
                    animator.SetBool("HasEel", false);
                    animator.SetBool("HasIceCream",false);
                    animator.SetBool("HasSwordFish",false);
                    animator.SetBool("HasNormalFish",false);
                    animator.SetBool("HasPufferFish",false);
                    animator.SetBool("hasStarfish", true);
                    break;
            }
        }
        else
        {
            // With no fish, every Has… bool is cleared even though fishType keeps its last value.
            animator.SetBool("HasNormalFish",false);
            animator.SetBool("HasPufferFish",false);
            animator.SetBool("HasSwordFish", false);
            animator.SetBool("HasIceCream", false);
            animator.SetBool("HasEel", false);
            animator.SetBool("hasStarfish", false);
        }

        // Speed has no sign, so running left and right look the same to the animator; vSpeed keeps
        // its sign and is positive while rising.
        animator.SetFloat("Speed", Mathf.Abs(rigidbody.velocity.x));
        animator.SetFloat("vSpeed", rigidbody.velocity.y);
        
        // Sent as a float of the enum's underlying integer, even when no fish is held.
        animator.SetFloat("ThrowEnum", (float)hasFishScript.fishType);
    }

    /// <summary>
    /// Written by PlayerSlap and PlayerKnockBack; in this class only the fishing value changes the
    /// animator.
    /// </summary>
    public enum State
    {
        idle,
        running,
        jumping,
        falling,
        fishing,
        pickingUpFish,
        holdingFishIdle,
        holdingFishRunning,
        holdingFishJumping,
        holdingFishFalling,
        slappingWithFish,
        unarmedAttacking,
        beingSlappedByFish
    }


}
