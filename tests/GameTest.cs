using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from an empty world with the example's scenes registered and the game's
/// statics as a fresh run has them.
/// </summary>
public abstract class GameTest : IDisposable
{
    // The scripts fix their save paths once, so one folder serves the whole run.
    static GameTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }

    protected GameTest()
    {
        Engine.Reset();
        foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        {
            File.Delete(file);
        }
        GlobalVars.ClearVarsForNewGame();
        GlobalVars.isJoinScreen = false;
        GlobalVars.hasRunSplashScreen = false;
        GlobalVars.cats.Clear();
        GlobalVars.playerInts.Clear();
        GlobalVars.save = new Save();
        PauseMenuManager.isPaused = false;
        ChallengeParameters.challengeStageRecords.Clear();
        ChallengeParameters.challengeName = null;
        ChallengeParameters.challengeDoorNumber = 0;
        UnityEngine.Random.InitState(1);
        Scenes.RegisterAll();
    }

    // A script's exception is logged and play goes on, as in the engine; a test fails on any.
    public void Dispose()
    {
        string[] thrown = Debug.Logs.Where(line => line.StartsWith("[Exception]")).ToArray();
        Engine.Reset();
        Assert.Empty(thrown);
    }

    /// <summary>Loads a scene as the engine does: it is in place after the frame.</summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    /// <summary>A button or key down for one frame, then released for one.</summary>
    protected static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.Step();
        Input.SetButton(button, false);
        Engine.Step();
    }

    /// <summary>Buttons held together for some seconds, then released for a frame.</summary>
    protected static void Hold(float seconds, params string[] buttons)
    {
        foreach (string b in buttons)
        {
            Input.SetButton(b, true);
        }
        Engine.Run(seconds);
        foreach (string b in buttons)
        {
            Input.SetButton(b, false);
        }
        Engine.Step();
    }

    protected static void Click(string button) => GameObject.Find(button).GetComponent<Button>().onClick.Invoke();

    // The join screen's jump buttons: the two keyboard players, then pads three and four.
    protected static readonly string[] JoinButtons = { "KeyboardJump1", "KeyboardJump2", "XboxJump3", "XboxJump4" };

    /// <summary>On the join screen each player joins with its jump button, then confirms its cat with a second press.</summary>
    protected static void JoinAndConfirm(int players)
    {
        foreach (float wait in new[] { 0.2f, 1 })
        {
            for (int i = 0; i < players; i++)
            {
                Press(JoinButtons[i]);
            }
            Engine.Run(wait);
        }
    }

    /// <summary>The players in the world, by player number.</summary>
    protected static MovePlayer[] Players() =>
        ((MovePlayer[])UnityEngine.Object.FindObjectsOfType(typeof(MovePlayer))).OrderBy(p => p.controller.playerNum).ToArray();

    protected static void Give(MovePlayer player, PlayerHasFishManager.Fish kind)
    {
        PlayerHasFishManager fish = player.GetComponent<PlayerHasFishManager>();
        fish.playerHasFish = true;
        fish.fishType = kind;
    }

    protected static int Health(MovePlayer p) => p.GetComponentInChildren<PlayerHealth>().GetHealthPercentage();
}
