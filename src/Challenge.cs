using UnityEngine;

/// <summary>
/// A base class for any object that represents a "challenge" that the player may be required to complete.
/// Must contain an event that other objects can subscribe to. The event should become true when the challenge is satisfied
/// and false when it is no longer satisfied.
/// A derived class may implement any functionality that it wants to record whether or not a challenge is satisfied (or more exotic mechanics).
/// </summary>
[System.Serializable]
public abstract class Challenge : ChallengeListener
{
    /// <summary>
    /// Derived classes that declare their own override event raise that one, and listeners
    /// subscribed through this base type reach it by the override.
    /// </summary>
    public virtual event System.Action<bool> ChallengeResult;
}
