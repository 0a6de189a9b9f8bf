using System;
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

    bool playerIsCloseToBasket;
    GameObject player;

    void Start()
    {
        powerupController = GameObject.FindGameObjectWithTag("PowerupController").GetComponent<PowerupController>();
    }

    void Update()
    {
        if (playerIsCloseToBasket)
        {
            PlayerHasFishManager dropFish = player.GetComponent<PlayerHasFishManager>();
            if (dropFish.playerHasFish && Input.GetButtonDown(player.GetComponent<MovePlayer>().controller.interactButtonName))
            {
                dropFish.playerHasFish = false;
                Score(player.GetComponent<MovePlayer>(), dropFish.fishType);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player") && collision.GetComponent<MovePlayer>().myTeam == basketTeam)
        {
            playerIsCloseToBasket = true;
            player = collision.gameObject;
        }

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
        if (collision.gameObject == player)
        {
            playerIsCloseToBasket = false;
        }
    }

    void Score(MovePlayer scoringPlayer, PlayerHasFishManager.Fish fishType)
    {
        FishScored?.Invoke((int)basketTeam);
        scoreScript.IncreaseScore(1, scoringPlayer, scoringPlayer.myTeam != basketTeam);
        powerupController.Activate(basketTeam, fishType);
    }
}
