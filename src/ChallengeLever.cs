/*
 * A hittable lever that toggles on each hit while its activation challenge allows it, and reports
 * the new state through ChallengeResult to listeners such as gates. A short cooldown stops one
 * swing from toggling it more than once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChallengeLever : Challenge
{
    private bool canBeActivated;

    private bool isCurrentlyActivated;

    private bool isFlipping;

    [SerializeField]
    private float flipCooldown = .1f;
    [SerializeField]
    private float hitstopDuration = .1f;

    private Animator leverAnimator;

    AudioManager audioManager;

    /// <summary>
    /// Overrides the base virtual event, so listeners that subscribe through a Challenge reference
    /// are added to this event, and LeverFlipping raises it.
    /// </summary>
    public override event Action<bool> ChallengeResult;


    #region Event Handlers
    protected override void HandleActivationEvent(bool result)
    {
        // A false result from the activation challenge disables the lever again.
        canBeActivated = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        canBeActivated = false;
    }

    private void Start()
    {
        // With no activation challenge the lever starts usable; otherwise it waits for its
        // activation challenge.
        canBeActivated = activationChallenge == null;
        leverAnimator = GetComponent<Animator>();
        audioManager = AudioManager.instance;

    }
    #endregion

    #region Function to Flip Lever
    public void FlipLever(MovePlayer playerWhoHit)
    {
        if (!isFlipping && canBeActivated)
        {
            StartCoroutine(LeverFlipping());
            // Hitstop is applied to the hitting player only when a flip actually starts.
            playerWhoHit.DoHitStop(hitstopDuration);
        }
    }
    #endregion

    #region Collider Function
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == 15)
        {
            if (collision.GetComponent<HitBoxKnockBack>() != null)
            {
                FlipLever(collision.GetComponentInParent<MovePlayer>());
            }
            else
            {
                audioManager.PlaySound("HitBombEmpty");
            }
        }
    }
    #endregion

    #region Flipping Coroutine

    private IEnumerator LeverFlipping()
    {
        isFlipping = true;
        isCurrentlyActivated = !isCurrentlyActivated;

        // The event fires before the animation and sound, carrying the state after the toggle, so
        // the first flip reports true.
        ChallengeResult?.Invoke(isCurrentlyActivated);

        leverAnimator.SetBool("Active", isCurrentlyActivated);
        audioManager.PlaySound("TargetBreak0");
        yield return new WaitForSeconds(flipCooldown);
        isFlipping = false;
    }
    #endregion
}
