using UnityEngine;

/// <summary>
/// A challenge mechanic that the player may be required to activate in order to complete some objective - typically, this will be a
/// gate that has a chance to block the player while things are activating it (like the target challenge), or only be movable with a lever,
/// and cannot be moved once activated (typically used for tutorial).
/// Derived classes may, however, implement different functionality, and these characteristics are not required.
/// Currently, it is assumed that the gate can only move within one dimension (left-right or up-down, not both,) as well as will only move
/// between two locations.
/// </summary>
[System.Serializable]
public class ChallengeGate : ChallengeListener
{
    // The second location that the gate can move to from its starting location.
    [SerializeField]
    private Transform secondLocation;

    // Whether or not the gate can move between its two points, or is permanent once activated.
    [SerializeField]
    private bool movementReversible = true;

    /// <summary>
    /// Any of these challenges also moves the gate, alongside the inherited activationChallenge.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<Challenge> additionalActivationChallenges;

    private bool canMove = true;

    private Vector3 startingLocation;

    // Subscribes to the challenges this gate should activate to.
    private void OnEnable()
    {
        if (additionalActivationChallenges.Count > 0)
        {
            foreach (Challenge c in additionalActivationChallenges)
            {
                c.ChallengeResult += HandleActivationEvent;
            }
        }
        // These OnEnable and OnDisable hide the base methods, so they must call them for the
        // inherited subscriptions to happen.
        base.OnEnable();
    }

    // Unsubscribes to challenges when the object is about to be destroyed.
    private void OnDisable()
    {
        if (additionalActivationChallenges.Count > 0)
        {
            foreach (Challenge c in additionalActivationChallenges)
            {
                c.ChallengeResult -= HandleActivationEvent;
            }
        }
        base.OnDisable();
    }

    // Moves the gate to the other of its two points.
    protected override void HandleActivationEvent(bool result)
    {
        // Each event toggles the position whatever the result, so a true and a false both move the
        // gate; a deactivated gate stays where it is, and one that isn't reversible stays at its
        // second location.
        if (!canMove)
        {
            return;
        }
        if (transform.position == startingLocation)
        {
            transform.position = secondLocation.position;
        }
        else if (movementReversible)
        {
            transform.position = startingLocation;
        }
    }

    // Stops movement if challenge is failed.
    protected override void HandleDeactivationEvent(bool result)
    {
        // The gate stays where it is from now on.
        canMove = false;
    }

    // Initialize gate position
    private void Start()
    {
        // The starting spot is saved in Start, so the gate must not move before then; toggling
        // compares exact positions.
        startingLocation = transform.position;
    }
}
