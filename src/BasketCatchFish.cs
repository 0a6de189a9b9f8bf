/*
 * Scores fish for the team set in basketTeam by two routes. One is a same-team player inside the
 * trigger who holds a fish and presses interact; the other is a fish object on layer 9 entering
 * the trigger. Both routes end in Score, which raises FishScored, updates the ScoreBoard and
 * activates the powerup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match basket: a teammate hands a held fish in with interact, and a thrown fish landing in
/// it scores too. Each score adds 1 to its team's board and starts the fish's team powerup.
/// </summary>
public class BasketCatchFish : MonoBehaviour
{
    public static event Action<int> FishScored;

    public MovePlayer.Team basketTeam;
    public ScoreBoard scoreScript;

    PowerupController powerupController;

    private List<MovePlayer> playersInRange = new List<MovePlayer>();

    void Start()
    {
        powerupController = GameObject.FindGameObjectWithTag("PowerupController").GetComponent<PowerupController>();
    }

    void Update()
    {
        foreach (MovePlayer player in playersInRange)
        {
            PlayerHasFishManager hasFishScript = player.GetComponent<PlayerHasFishManager>();
            if (hasFishScript.playerHasFish && Input.GetButtonDown(player.controller.interactButtonName))
            {
                hasFishScript.playerHasFish = false;
                Score(player, hasFishScript.fishType);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the basket's own team is added, while exit removes any player; Remove of one not in
        // the list does nothing.
        if (collision.gameObject.CompareTag("Player") && collision.GetComponent<MovePlayer>().myTeam == basketTeam)
        {
            playersInRange.Add(collision.GetComponent<MovePlayer>());
        }

        // HasBeenScored stops a second trigger in the same frame from counting the fish again
        // before Destroy takes effect at frame end.
        if (collision.gameObject.layer == 9 && !collision.GetComponent<iFish>().HasBeenScored)
        {
            iFish fish = collision.GetComponent<iFish>();
            fish.HasBeenScored = true;
            Destroy(collision.gameObject);
            Score(fish.PlayerThatThrewFish, fish.fishType);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playersInRange.Remove(collision.GetComponent<MovePlayer>());
        }
    }

    void Score(MovePlayer scoringPlayer, PlayerHasFishManager.Fish fishType)
    {
        FishScored?.Invoke((int)basketTeam);
        // The third argument is true when the scorer is on the other team, as when an orange
        // thrower lands a fish in blue's basket.
        scoreScript.IncreaseScore(1, scoringPlayer, scoringPlayer.myTeam != basketTeam);
        powerupController.Activate(basketTeam, fishType);
    }
}
