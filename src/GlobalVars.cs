using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

//can hold multiple arguments being passed to it when subscribing to events
public class CatPlayer
{
    public CatPlayer(string newName, RuntimeAnimatorController newController)
    {
        Name = newName;
        controller = newController;
    }

    public string Name { get; set; }
    public RuntimeAnimatorController controller { get; set; }
}

/// <summary>
/// Static state that outlives scene loads. It is only reset by the two Clear methods below.
/// </summary>
public static class GlobalVars
{
    public static int numOfControllers = 0;
    public static bool startWinState = false;
    //maybe not 100% neccesary, but for readability
    public static GameObject WinningPlayer = null;
    public static bool isSelfScore = false;
    public static bool leftTeamWin = false;
    public static bool rightTeamWin = false;
    public static bool isJoinScreen = false;
    public static bool hasRunSplashScreen = false;
    public static bool isFreeForAll = false;
    public static bool isSinglePlayer = false;
    public static MovePlayer.Team winningTeamFFA = MovePlayer.Team.orange;

    public static void SaveOptions(bool fullscreen, int resWidth, int resHeight, float musicMultiplier, float sfxMultiplier)
    {
        // The saved object is replaced by the one CreateSaveGameObject returns.
        save = save.CreateSaveGameObject(fullscreen, resWidth, resHeight, musicMultiplier, sfxMultiplier);
        save.SaveOptions(save);
    }

    public static void LoadOptions()
    {
        save.LoadOptions();
    }

    public static bool suddenDeath = false;

    /// <summary>
    /// There is one flag per player slot, indexed by the same slot number GameManager spawns with.
    /// </summary>
    public static bool[] tiedPlayers = new bool[4];

    //a list of all players that may play that is made in and used by JoinScreen
    public static List<int> playerInts = new List<int>();

    public static List<CatPlayer> cats = new List<CatPlayer>();

    public static List<RuntimeAnimatorController> Cats = new List<RuntimeAnimatorController>();

    //use this list in LevelCreation to spawn in the players 
    public static List<GameObject> players = new List<GameObject>();

    //a list af all player controllers used during the most recently played game.
    //used in PlayerWinState to reinstantiate prefabs
    public static List<ConnectControllers> playerControllers = new List<ConnectControllers>();

    public static Save save = new Save();

    /// <summary>
    /// This leaves hasRunSplashScreen alone, so the intro is skipped after the first time. It also
    /// leaves isJoinScreen, cats and playerInts as they are.
    /// </summary>
    public static void ClearVarsForNewGame()
    {
        numOfControllers = 0;
        startWinState = false;
        isSelfScore = false;
        WinningPlayer = null;
        rightTeamWin = false;
        leftTeamWin = false;
        isFreeForAll = false;
        isSinglePlayer = false;
        winningTeamFFA = MovePlayer.Team.orange;
        tiedPlayers = new bool[4];
        suddenDeath = false;

        Cats.Clear();
        players.Clear();
        playerControllers.Clear();
    }

    /// <summary>
    /// This keeps the controllers, mode flags and sudden death state, so the next round spawns the
    /// same players. Only win state and spawned players are reset.
    /// </summary>
    public static void ClearVarsForNewRound()
    {
        startWinState = false;
        isSelfScore = false;
        WinningPlayer = null;
        rightTeamWin = false;
        leftTeamWin = false;
        winningTeamFFA = MovePlayer.Team.orange;

        // GameManager adds to this list every spawn and declares a winner when it holds one
        // player, so it must be empty before respawning.
        players.Clear();
    }
}
