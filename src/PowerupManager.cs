/*
 * Per-player state for PowerupController: the player's team, object and HUD, the seconds left on
 * each active powerup, and a key snapshot that the controller rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerupManager
{
    public MovePlayer.Team Team;
    public GameObject Player;
    public HudPowerupManager HudPowerup;
    public Dictionary<Powerup, float> ActivePowerups = new Dictionary<Powerup, float>();
    public List<Powerup> keys = new List<Powerup>();

    public PowerupManager(MovePlayer.Team team, GameObject player, HudPowerupManager hudPowerup)
    {
        Team = team;
        Player = player;
        HudPowerup = hudPowerup;
    }
}
