/*
 * Marks a plain thrown fish for the fish system: it cannot break targets and it carries its
 * thrower and scored flag.
 */
using UnityEngine;

public class Fish : MonoBehaviour, iFish
{
    public bool HasBeenScored { get; set; }

    public bool CanDestroyTargets => false;

    public PlayerHasFishManager.Fish fishType => PlayerHasFishManager.Fish.normal;

    public MovePlayer PlayerThatThrewFish { get; set; }
}
