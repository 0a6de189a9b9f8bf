using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A base class that represents any in-game object that can listen to a number of challenge events.
/// This object can register to a number of events that "activate" it and a number that "deactivate".
/// For most derived classes, activation means being "switched on" and deactivation means being "switched off," but some derived classes may have unique mechanics.
/// </summary>
[System.Serializable]
public abstract class ChallengeListener : MonoBehaviour
{
    /// <summary>
    /// One challenge that switches this object on, and any number in the list that switch it off.
    /// </summary>
    [SerializeField]
    protected Challenge activationChallenge;

    [SerializeField]
    protected System.Collections.Generic.List<Challenge> deactivationChallenges;

    protected abstract void HandleActivationEvent(bool result);

    protected abstract void HandleDeactivationEvent(bool result);

    // Subscribes methods to the corresponding challenged definded in the inspector.
    protected void OnEnable()
    {
        if (activationChallenge != null)
        {
            activationChallenge.ChallengeResult += HandleActivationEvent;
        }
        if (deactivationChallenges != null)
        {
            // Throws if a list entry is left empty in the inspector.
            foreach (Challenge c in deactivationChallenges)
            {
                c.ChallengeResult += HandleDeactivationEvent;
            }
        }
    }

    // Unsubscribes methods to the corresponding challenged definded in the inspector.
    protected void OnDisable()
    {
        if (activationChallenge != null)
        {
            activationChallenge.ChallengeResult -= HandleActivationEvent;
        }
        if (deactivationChallenges != null)
        {
            foreach (Challenge c in deactivationChallenges)
            {
                c.ChallengeResult -= HandleDeactivationEvent;
            }
        }
    }
}
