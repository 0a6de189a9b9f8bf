using UnityEngine;

/// <summary>
/// Reports failure (false) when the player dies while watching is on.
/// </summary>
public class DeathWatch : Challenge
{
    public override event System.Action<bool> ChallengeResult;

    bool checkPlayerDeath_UseProperty = true;

    private bool ShouldCheckPlayerDeath
    {
        get { 
            return checkPlayerDeath_UseProperty;
        }
        set
        {
            // Handlers change only on a real transition, so setting the same value twice never
            // adds or removes a handler twice.
            if(checkPlayerDeath_UseProperty != value) // If the value is changing
            {
                if (!value) // if the value is false
                {
                    PlayerHealth.PlayerIsDead -= CheckPlayerDeath; // then unsubscribe from the event
                }
                else
                {
                    PlayerHealth.PlayerIsDead += CheckPlayerDeath; // else the value is now true, so start listening for the event
                }
            }
            checkPlayerDeath_UseProperty = value;
        }
    }

    private void Start()
    {
        ShouldCheckPlayerDeath = activationChallenge == null; // if we are not waiting for an event to trigger this object, check for death. Else, the value will be changed in HandleActivationEvent (if applicable).
    }

    private void OnEnable()
    {
        // Subscribes only while watching, as the property does, so turning watching on later
        // never adds a second handler.
        if (ShouldCheckPlayerDeath)
        {
            PlayerHealth.PlayerIsDead += CheckPlayerDeath;
        }
        if(activationChallenge != null)
        {
            activationChallenge.ChallengeResult += HandleActivationEvent;
        }
        if (deactivationChallenges != null)
        {
            foreach (var deactivationChallenge in deactivationChallenges)
            {
                deactivationChallenge.ChallengeResult += HandleDeactivationEvent;
            }
        }
    }

    private void OnDisable()
    {
        PlayerHealth.PlayerIsDead -= CheckPlayerDeath;
        if (activationChallenge != null)
        {
            activationChallenge.ChallengeResult -= HandleActivationEvent;
        }
        if (deactivationChallenges != null)
        {
            foreach (var deactivationChallenge in deactivationChallenges)
            {
                deactivationChallenge.ChallengeResult -= HandleDeactivationEvent;
            }
        }
    }

    private void CheckPlayerDeath(bool isPlayerDead)
    {
        // Only a death reports. A false argument is ignored, and with no listener nothing is
        // raised.
        if (isPlayerDead && ChallengeResult != null && ShouldCheckPlayerDeath)
        {
            ChallengeResult(false);
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        // An activation result of false stops watching, just as deactivation does.
        ShouldCheckPlayerDeath = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        ShouldCheckPlayerDeath = false;
    }
}
