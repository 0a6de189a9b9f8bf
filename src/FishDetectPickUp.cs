using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets a loose fish be picked up again: by a swipe, or by a player in its trigger pressing interact.
/// </summary>
public class FishDetectPickUp : MonoBehaviour
{
    [HideInInspector]
    public bool canFishBePickedUp = true;

    // On the join screen only the player with this controller number can pick the fish up.
    [HideInInspector]
    public int joinPlayerNum;

    [HideInInspector]
    public MovePlayer playerWhoThrewFish;

    private List<MovePlayer> playersInRange = new List<MovePlayer>();

    void Update()
    {
        foreach (MovePlayer player in playersInRange)
        {
            if (Input.GetButtonDown(player.controller.interactButtonName) && (!GlobalVars.isJoinScreen || player.controller.playerNum == joinPlayerNum))
            {
                PickUpFish(player.GetComponent<PlayerHasFishManager>());
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A challenge's dummy is tagged Player too, but has no controller to press interact with.
        if (collision.gameObject.CompareTag("Player") && collision.GetComponent<MovePlayer>().controller != null)
        {
            playersInRange.Add(collision.GetComponent<MovePlayer>());
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playersInRange.Remove(collision.GetComponent<MovePlayer>());
        }
    }

    public void PickUpFish(PlayerHasFishManager fishScript)
    {
        if (canFishBePickedUp && !fishScript.playerHasFish)
        {
            canFishBePickedUp = false;
            fishScript.playerHasFish = true;
            fishScript.fishType = GetComponent<iFish>().fishType;
            fishScript.justPickedUpFish = true;
            // Run by the player, as this fish is destroyed at the end of the frame.
            fishScript.StartCoroutine(ClearJustPickedUp(fishScript, fishScript.GetComponent<MovePlayer>().controller.interactButtonName));
            Destroy(gameObject);
        }
    }

    private IEnumerator ClearJustPickedUp(PlayerHasFishManager fishScript, string interactButton)
    {
        while (Input.GetButton(interactButton))
        {
            yield return null;
        }
        fishScript.justPickedUpFish = false;
    }
}
