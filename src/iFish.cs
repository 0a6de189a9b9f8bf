/*
 * Contract for thrown fish: scored state, fish type, thrower, target destruction.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public interface iFish
{
    bool HasBeenScored { get; set;}
    PlayerHasFishManager.Fish fishType {get;}
    MovePlayer PlayerThatThrewFish {get; set;}

    bool CanDestroyTargets {get;}
}
