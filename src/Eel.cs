/*
 * Marks a thrown eel for the fish system: it cannot break targets and it carries its thrower and
 * scored flag.
 */
using UnityEngine;

public class Eel : MonoBehaviour, iFish
{
    public bool HasBeenScored { get; set; }
    public bool CanDestroyTargets => false;
    public PlayerHasFishManager.Fish fishType => PlayerHasFishManager.Fish.eel;
    public MovePlayer PlayerThatThrewFish { get; set; }
}
