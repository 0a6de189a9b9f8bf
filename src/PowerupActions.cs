/*
 * Holds the start and end actions for each fish type, which the powerup UnityEvents call. Each
 * action applies its effect to every player in PlayersToAffect. PowerupController clears and
 * refills that list just before it calls a powerup's Start or End, so the list decides who is
 * affected. Start actions also play a sound and attach a visual prefab to each player.
 */
using System.Collections.Generic;
using UnityEngine;


public class PowerupActions : MonoBehaviour
{
    /// <summary>
    /// Filled by the caller before each action, and only read by the actions here.
    /// </summary>
    [HideInInspector]
    public List<GameObject> PlayersToAffect;
    GameObject[] players;

    /// <summary>
    /// The start actions index this array from 0 through 5 in the order they appear here, so it
    /// needs at least six prefabs.
    /// </summary>
    [SerializeField]
    GameObject[] globalPrefabs;

    AudioManager audioManager;

    private void Start()
    {
        PlayersToAffect = new List<GameObject>();
        players = GameObject.FindGameObjectsWithTag("Player");
        audioManager = AudioManager.instance;
    }

    #region Powerup Functions

    public void NormalFishStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponent<GetFishAtPond>().IncreaseFishingSpeed(.25f);
            PowerUpEffect(0, player);
        }
    }
    public void NormalFishEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            // The end action resets the fishing speed instead of subtracting the .25 added at
            // start.
            player.GetComponent<GetFishAtPond>().ResetFishingSpeed();
        }
    }

    public void SwordFishStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponent<PlayerHasFishManager>().IncreaseForceMultiplier(.1f);
            PowerUpEffect(1, player);
        }
    }
    public void SwordFishEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponent<PlayerHasFishManager>().ResetForceMultiplier();
        }
    }

    public void PufferFishStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponent<PlayerSlap>().AddBursts(1);
            PowerUpEffect(2, player);
        }
    }
    public void PufferFishEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            // Unlike the reset-style end actions, the puffer fish and ice cream actions undo their
            // start by adding the opposite amount, one step per call.
            player.GetComponent<PlayerSlap>().AddBursts(-1);
        }
    }
    public void IceCreamStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<IceBlockManager>().IncrementSpawnArmor(1);
            PowerUpEffect(3, player);
        }
    }
    public void IceCreamEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<IceBlockManager>().IncrementSpawnArmor(-1);
        }
    }
    public void EelStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<MovePlayer>().IncreaseDash(5);
            PowerUpEffect(4, player);
        }
    }
    public void EelEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<MovePlayer>().ResetDash();
        }
    }
    public void StarFishStartAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<PlayerKnockBack>().AddMoreStarfishDamage(5);
            PowerUpEffect(5, player);
        }
    }
    public void StarFishEndAction()
    {
        foreach (GameObject player in PlayersToAffect)
        {
            player.GetComponentInChildren<PlayerKnockBack>().ResetStarfishDamage();
        }
    }
    #endregion

    /// <summary>
    /// Runs once for each affected player, so a team-wide start plays the sound once per teammate.
    /// </summary>
    public void PowerUpEffect(int index, GameObject player)
    {
        audioManager.PlaySound("PowerUp"); 
        GlobalPrefab(index, player);
    }

    void GlobalPrefab(int index, GameObject player)
    {
        // The prefab is parented to the player at the player's position and rotation, then given
        // the player's local scale so it matches the player's size.
        var go = Instantiate(globalPrefabs[index], player.transform.position, player.transform.rotation, player.transform);
        go.transform.localScale = player.transform.localScale;
    }
}
