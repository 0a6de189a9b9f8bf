using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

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

    public void Dispose()
    {
        Engine.Reset();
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
}
