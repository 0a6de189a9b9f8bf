/*
 * Runs timed powerups for each player. A PowerupManager per player holds the seconds left on each
 * active powerup. Activation maps a fish type to a configured powerup by name, runs its start
 * action and adds a HUD sprite. Update counts the timers down and runs the end action when one
 * runs out. Before calling a powerup's Start or End, the controller loads the target player into
 * PowerupActions.PlayersToAffect, which is how the action knows whom to affect.
 */
using UnityEngine;
using System.Collections.Generic;


public class PowerupController : MonoBehaviour
{
    public List<Powerup> powerups;
    List<PowerupManager> managers;

    PowerupActions actions;

    // Start is called before the first frame update
    void Start()
    {
        managers = new List<PowerupManager>();
        actions = GetComponent<PowerupActions>();
        AddPowerupManagersForEveryPlayer();
    }

    private void AddPowerupManagersForEveryPlayer()
    {
        GameObject[] playerArray = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in playerArray)
        {
            // Each player needs a MovePlayer, and its team and HUD are captured once here.
            HudPowerupManager hudPowerup = player.GetComponent<MovePlayer>().HudPowerup;

            PowerupManager manager = new PowerupManager(player.GetComponent<MovePlayer>().myTeam, player, hudPowerup);
            managers.Add(manager);
        }
    }
    
    #region gameplay functions

    // Update is called once per frame
    void Update()
    {
        // Managers are built on the first frame that finds a Player-tagged object, and until then
        // no timers run.
        if (managers.Count == 0)
        {
            AddPowerupManagersForEveryPlayer();
        }
        else
        {
            HandleActivePowerups();
        }
    }

    public void HandleActivePowerups()
    {
        foreach (PowerupManager manager in managers)
        {
            bool removed = false;
            if (manager.ActivePowerups.Count > 0)
            {
                // Loops over the keys snapshot rather than the dictionary, so timers can be
                // changed and entries removed inside the loop. The snapshot is rebuilt afterwards
                // if anything was removed.
                foreach (Powerup powerup in manager.keys)
                {
                    // A timer is removed on the first frame it is at or below zero. For example,
                    // 0.01 left with a 0.02 frame step becomes -0.01, and the entry is removed on
                    // the next frame.
                    if (manager.ActivePowerups[powerup] > 0)
                    {
                        manager.ActivePowerups[powerup] -= Time.deltaTime;
                    }
                    else
                    {
                        removed = true;
                        manager.ActivePowerups.Remove(powerup);
                        manager.HudPowerup.RemovePowerup(powerup.sprite);
                        // End runs once per expiry, even when the powerup was stacked several
                        // times.
                        actions.PlayersToAffect.Clear();
                        actions.PlayersToAffect.Add(manager.Player);
                        powerup.End();
                    }
                }
            }
            if (removed)
                manager.keys = new List<Powerup>(manager.ActivePowerups.Keys);

        }

    }

    #endregion

    #region activation functions
    

    public void ActivatePowerupForTeam(Powerup powerup, MovePlayer.Team team)
    {
        foreach (PowerupManager manager in managers)
        {
            if (manager.Team == team)
            {
                // Cleared for each teammate so the start action below only reaches that player.
                actions.PlayersToAffect.Clear();
                if (!manager.ActivePowerups.ContainsKey(powerup))
                {
                    actions.PlayersToAffect.Add(manager.Player);
                    powerup.Start();
                    manager.ActivePowerups.Add(powerup, powerup.duration);
                    manager.HudPowerup.AddPowerup(powerup.sprite);
                }
                else {
                    if (powerup.Type == Powerup.PowerupType.stacking)
                    {
                        actions.PlayersToAffect.Add(manager.Player);
                        powerup.Start();
                        manager.HudPowerup.AddPowerup(powerup.sprite);
                    }
                    // A repeat pickup always restarts the timer at the full duration, whether or
                    // not the powerup stacks.
                    manager.ActivePowerups[powerup] = powerup.duration;
                }
                // Rebuilt after each activation so the countdown loop sees the new key.
                manager.keys = new List<Powerup>(manager.ActivePowerups.Keys);
            }
        }
    }
    
    public void ActivatePowerupForPlayer(Powerup powerup, GameObject player)
    {
        // Cleared once here, since only the matching manager adds to it.
        actions.PlayersToAffect.Clear();

        foreach (PowerupManager manager in managers)
        {
            if (manager.Player == player)
            {
                if (!manager.ActivePowerups.ContainsKey(powerup))
                {
                    actions.PlayersToAffect.Add(manager.Player);
                    powerup.Start();
                    manager.ActivePowerups.Add(powerup, powerup.duration);
                    manager.HudPowerup.AddPowerup(powerup.sprite);
                }
                else
                {
                    if (powerup.Type == Powerup.PowerupType.stacking)
                    {
                        actions.PlayersToAffect.Add(manager.Player);
                        powerup.Start();
                        manager.HudPowerup.AddPowerup(powerup.sprite);
                    }
                    manager.ActivePowerups[powerup] = powerup.duration;
                }
                manager.keys = new List<Powerup>(manager.ActivePowerups.Keys);
            }
        }
    } 

    #endregion

    internal void Activate(MovePlayer.Team basketTeam, PlayerHasFishManager.Fish fishType)
    {
        ActivatePowerupForTeam(FishToPowerup(fishType), basketTeam);
    }
    internal void Activate(GameObject player, PlayerHasFishManager.Fish fishType)
    {
        ActivatePowerupForPlayer(FishToPowerup(fishType), player);
    }

    Powerup FishToPowerup(PlayerHasFishManager.Fish fish)
    {
        foreach (Powerup powerup in powerups)
        {
            // The name must exactly equal the enum value's ToString, so Fish.eel matches a powerup
            // named "eel".
            if (powerup.name == fish.ToString())
            {
                return powerup;
            }
        }
        Debug.LogError("No powerups found. Choosing default 1st in list");
        // Falls back to the first configured powerup, so the list needs at least one entry.
        return powerups[0];
    }
}
