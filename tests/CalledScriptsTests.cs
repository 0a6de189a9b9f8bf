/*
 * Drives the game through simulated input and stepped frames to check scripts that other scripts
 * call into, from saving options to particles that follow a camera. Each test builds its state
 * through a chain of helpers: Menu loads the main menu, JoinTwo goes on to the join screen, and
 * Play goes through level select into a running round. The helpers' Engine.Run waits therefore
 * decide how much game time has passed before a test's first assertion. Tests that subscribe to
 * static events remove their handler in a finally block, so a failing assertion still leaves the
 * event clean for the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The options save, sounds, scene transition, join screen, pond, fish pick-up, baskets, bomb,
/// event targets, free-for-all shrine and win particles, each run from the scripts that call it.
/// </summary>
public class CalledScriptsTests : GameTest
{
    /// <summary>
    /// Unity returns null when no object of T exists, and it does not say which one comes back when
    /// there are several, so this suits types a scene holds once.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// First throws when no player has that number, so this only works once the join screen has
    /// spawned the players.
    /// </summary>
    static MovePlayer Player(int number) =>
        Object.FindObjectsOfType(typeof(MovePlayer)).Cast<MovePlayer>().First(p => p.controller.playerNum == number);

    /// <summary>
    /// The one extra step after the axis returns to zero lets the player read the release before
    /// the caller checks its position.
    /// </summary>
    static void Walk(int player, float direction, float seconds)
    {
        // The axis name carries the player number, so player 1 reads "KeyboardHorizontal1".
        Input.SetAxis("KeyboardHorizontal" + player, direction);
        Engine.Run(seconds);
        Input.SetAxis("KeyboardHorizontal" + player, 0);
        Engine.Step();
    }

    // The main menu with its intro skipped by a key.
    static void Menu()
    {
        Load(Scenes.MainMenu);
        // Load has already stepped one frame, and this press skips the intro so the menu's buttons
        // can act.
        Press("Submit");
    }

    static void OpenOptions()
    {
        Menu();
        Find<MenuManager>().OptionsButton();
        Engine.Step();
    }

    // From the menu to the join screen, where two keyboard players join and confirm their cats.
    static void JoinTwo()
    {
        Menu();
        Find<MenuManager>().MultiPlayerButton();
        // The one-second run covers the transition, which the scene transition test shows loads
        // the join scene between 0.4 and 0.6 s after the button.
        Engine.Run(1);
        JoinAndConfirm(2);
    }

    // Then one round of the level the page opens, through the level select, until the fight starts.
    static void Play(Action<ToggleLevelSelectManager> page)
    {
        JoinTwo();
        // The callback chooses the page or mode on the level select before L1 and the two Submits
        // queue and start the round.
        page(Find<ToggleLevelSelectManager>());
        Press("KeyboardL1");
        Engine.Run(0.3f);
        Press("Submit");
        Engine.Run(0.3f);
        Press("Submit");
        // Five seconds cover the scene load and the stage's countdown, so a test starts with the
        // fight under way.
        Engine.Run(5);
    }

    [Fact]
    public void SavedOptionsAreReadBackByAFreshSave()
    {
        OpenOptions();
        Assert.Equal(1, AudioManager.instance.GetMultiplier());
        Assert.Equal(1, GlobalVars.save.MusicMultiplier);
        // Three steps down take the sound multiplier from 1 to the 0.7 asserted after the reload,
        // so each step is 0.1.
        for (int i = 0; i < 3; i++)
        {
            Click("SfxDown");
        }
        Click("MusicDown");
        Click("ResolutionUp");
        GameObject.Find("FullScreenToggle").GetComponent<Toggle>().isOn = false;
        Click("ApplyButton");

        // The world is reset and GlobalVars.save replaced, so the values asserted after Menu can
        // only come from what Apply stored.
        Engine.Reset();
        // The base constructor registers scenes after its own Engine.Reset, so they are registered
        // again here before Menu loads one.
        Scenes.RegisterAll();
        GlobalVars.save = new Save();
        Menu();

        Assert.Equal(0.7f, AudioManager.instance.GetMultiplier(), 4);
        Assert.Equal(0.9f, GlobalVars.save.MusicMultiplier, 4);
        // One step up from the starting resolution gives 2560 x 1440, and the toggle's false
        // carries through to Screen.fullScreen.
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void SoundsPlayAtTheSfxMultiplierAndAnUnknownOneOnlyWarns()
    {
        OpenOptions();
        for (int i = 0; i < 5; i++)
        {
            Click("SfxDown");
        }
        Click("ResolutionUp");
        AudioSource click = AudioManager.instance.GetComponents<AudioSource>().Single(s => s.clip.name == "ButtonClick");
        Assert.True(click.isPlaying);
        // Five steps down leave the multiplier at 0.5, so the expected 0.4 is the click's volume
        // of 0.8 scaled by it.
        Assert.Equal(0.8f * 0.5f, click.volume, 4);

        // The count taken before the call shows that an unknown name starts no source and only
        // logs a warning.
        int playing = AudioManager.instance.GetComponents<AudioSource>().Count(s => s.isPlaying);
        AudioManager.instance.PlaySound("NoSuchSound");
        Assert.Contains(Debug.Logs, l => l.StartsWith("[Warning]") && l.Contains("NoSuchSound"));
        Assert.Equal(playing, AudioManager.instance.GetComponents<AudioSource>().Count(s => s.isPlaying));

        // A second manager is added, and one frame later only one is left.
        Object.Instantiate(Prefabs.AudioManager());
        Engine.Step();
        Assert.Single(Object.FindObjectsOfType(typeof(AudioManager)));
    }

    [Theory]
    [InlineData(1f)]
    [InlineData(0f)]
    public void TheSceneLoadsAfterTheTransitionsRealTimeWait(float timeScale)
    {
        Menu();
        // With a time scale of 0, scaled time stands still, so the same timings passing in both
        // rows show that the wait runs in real time.
        Time.timeScale = timeScale;
        Find<MenuManager>().MultiPlayerButton();
        Engine.Run(0.4f);
        // By 0.4 s the Start trigger has fired once but the menu is still active. By 0.6 s the
        // join scene is in place.
        Assert.Equal(1, SceneTransitionController.instance.GetComponentInChildren<Animator>().TriggerCount("Start"));
        Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        Engine.Run(0.2f);
        Assert.Equal(Scenes.Join, SceneManager.GetActiveScene().name);
        Assert.Single(Object.FindObjectsOfType(typeof(SceneTransitionController)));
    }

    [Fact]
    public void TwoKeyboardPlayersJoinAndTheLevelSelectLoads()
    {
        Menu();
        Find<MenuManager>().MultiPlayerButton();
        Engine.Run(1);
        Press("KeyboardJump1");
        Press("KeyboardJump2");
        Assert.True(GlobalVars.isJoinScreen);
        Assert.Equal(2, GlobalVars.numOfControllers);
        Assert.Equal(new[] { 1, 2 }, GlobalVars.playerControllers.Select(c => c.playerNum));
        Assert.Equal(new[] { ConnectControllers.ControllerList.keyboard1, ConnectControllers.ControllerList.keyboard2 },
            GlobalVars.playerControllers.Select(c => c.myController));
        // Player 2 is asserted to be in the dying state right after joining.
        Assert.Equal(MovePlayer.PlayerState.dying, Player(2)._currentPlayerState);
        ReadyText[] ready = Object.FindObjectsOfType(typeof(ReadyText)).Cast<ReadyText>().OrderBy(r => r.name).ToArray();
        // The four ready texts are ordered by name, so the first two slots belong to the two
        // keyboard players who joined.
        Assert.Equal(new[] { true, true, false, false }, ready.Select(r => r.playerHasJoined));

        Engine.Run(0.2f);
        Press("KeyboardJump1");
        // One confirmed player is not enough, and the join scene stays active until the second
        // confirms.
        Assert.True(ready[0].playerIsReady);
        Assert.Equal(Scenes.Join, SceneManager.GetActiveScene().name);
        Press("KeyboardJump2");
        Engine.Run(1);
        Assert.Equal(Scenes.LevelSelect, SceneManager.GetActiveScene().name);
    }

    // In the pond a player with no fish is shown the fishing prompt.
    [Fact]
    public void FishingAreaTellsWhetherAPlayerStandsInThePond()
    {
        Play(l => l.TeamButton());
        ImageActive prompt = Player(1).GetComponentInChildren<ImageActive>();
        // Player 1 starts in the pond with no fish, so the prompt is on. Half a second walking
        // right takes it out, and walking back brings it in again.
        Assert.True(prompt.ImageIsOn);
        Walk(1, 1, 0.5f);
        Assert.False(prompt.ImageIsOn);
        Walk(1, -1, 0.5f);
        Assert.True(prompt.ImageIsOn);
    }

    [Fact]
    public void AThrownFishIsPickedUpByInteractInItsTrigger()
    {
        Play(l => l.TeamButton());
        Give(Player(1), PlayerHasFishManager.Fish.normal);
        Press("KeyboardThrow1");
        PlayerHasFishManager fish = Player(1).GetComponent<PlayerHasFishManager>();
        FishDetectPickUp loose = Find<FishDetectPickUp>();
        Assert.False(fish.playerHasFish);

        // The interact button is held for a single frame while the thrown fish is still within
        // reach of the thrower.
        Input.SetButton("KeyboardInteract1", true);
        Engine.Step();
        // Unity's == returns true for a destroyed object, so this shows that picking the fish up
        // removed the loose one.
        Assert.True(loose == null);
        Assert.True(fish.playerHasFish && fish.justPickedUpFish);
        Assert.Equal(PlayerHasFishManager.Fish.normal, fish.fishType);
        Input.SetButton("KeyboardInteract1", false);
        Engine.Step();
        // Releasing interact clears justPickedUpFish, while the fish stays in the player's hand.
        Assert.False(fish.justPickedUpFish);
    }

    [Fact]
    public void HandedAndThrownFishScoreToMaxScore()
    {
        List<int> scored = new List<int>();
        Action<int> count = scored.Add;
        BasketCatchFish.FishScored += count;
        try
        {
            Play(l => l.TeamButton());
            // Walking right for 0.7 s brings player 1 to its basket, where a fish can be handed in
            // with interact or thrown in.
            Walk(1, 1, 0.7f);
            for (int i = 0; i < 2; i++)
            {
                Give(Player(1), PlayerHasFishManager.Fish.normal);
                Press("KeyboardInteract1");
            }
            Give(Player(1), PlayerHasFishManager.Fish.normal);
            Press("KeyboardThrow1");
            Assert.Equal(new[] { 1, 1, 1 }, scored);
            ScoreBoard board = Player(1).Score;
            // Three single points reach a MaxScore of 3, which ends the round with the right team
            // as winner and player 1 as WinningPlayer.
            Assert.Equal((3, 3), (board.Score, board.MaxScore));
            Assert.True(GlobalVars.rightTeamWin && !GlobalVars.leftTeamWin && !GlobalVars.isSelfScore);
            Assert.Equal(Player(1).gameObject, GlobalVars.WinningPlayer);
        }
        finally
        {
            BasketCatchFish.FishScored -= count;
        }
    }

    // Blue (P1) stands right of the bomb and orange (P2) left: each pushes it to the other side.
    [Theory]
    [InlineData(1, -1, false)]
    [InlineData(2, 1, true)]
    public void ABombPushedToASideEndsTheRound(int player, float towards, bool leftWins)
    {
        int wins = 0;
        Action win = () => wins++;
        BombEndGame.BoulderWin += win;
        try
        {
            // The bomb level is the first level on the page after scrolling right in team mode.
            Play(l => { l.TeamButton(); l.ScrollRightButton(); l.SelectFirstLevel(); });
            Walk(player, towards, 0.2f);
            Give(Player(player), PlayerHasFishManager.Fish.normal);
            // Slapping with a fish pushes the bomb. In the first row player 1 pushes it left, and
            // the right team wins, so leftWins is false.
            Press("KeyboardSlap" + player);
            Assert.True(Find<BombEndGame>().isCooldown);
            // The cooldown starts at once, and within two seconds BoulderWin fires exactly once.
            Engine.Run(2);
            Assert.Equal(1, wins);
            Assert.Equal((leftWins, !leftWins, false), (GlobalVars.leftTeamWin, GlobalVars.rightTeamWin, GlobalVars.isSelfScore));
            Assert.Equal(Player(player).gameObject, GlobalVars.WinningPlayer);
        }
        finally
        {
            BombEndGame.BoulderWin -= win;
        }
    }

    [Fact]
    public void ATargetBrokenByAThrownFishCreditsTheThrowersTeam()
    {
        Play(l => l.EventButton());
        Assert.Equal(3, Object.FindObjectsOfType(typeof(EventTarget)).Length);
        // Two of the six locations lie behind player two, so one of the three targets is in the throw's way.
        Give(Player(2), PlayerHasFishManager.Fish.swordFish);
        Press("KeyboardThrow2");
        // After 0.6 s of flight only the thrower's side has gained score.
        Engine.Run(0.6f);
        Assert.Equal(0, Player(1).Score.Score);
        Assert.True(Player(2).Score.Score > 0);
    }

    [Fact]
    public void AnyTeamPlacesAFishOnTheFreeForAllShrineAndTakesTheSpecialFish()
    {
        Play(l => l.FFAButton());
        FFAShrine shrine = Find<FFAShrine>();
        // One second walking left brings player 1 to the shrine.
        Walk(1, -1, 1f);
        Give(Player(1), PlayerHasFishManager.Fish.normal);
        Press("KeyboardInteract1");
        PlayerHasFishManager fish = Player(1).GetComponent<PlayerHasFishManager>();
        Assert.False(fish.playerHasFish);
        // After 2.1 s the special fish has appeared, and one interact takes it, leaving a fish
        // other than normal in the hand.
        Engine.Run(2.1f);
        Assert.True(shrine.SpecialFishIsOnShrine);
        Press("KeyboardInteract1");
        Assert.False(shrine.SpecialFishIsOnShrine);
        Assert.True(fish.playerHasFish);
        Assert.NotEqual(PlayerHasFishManager.Fish.normal, fish.fishType);
    }

    [Fact]
    public void TheWinParticlesFollowTheirTarget()
    {
        FollowTarget particles = Object.Instantiate(Prefabs.WinParticles()).GetComponent<FollowTarget>();
        particles.Target = new GameObject("WinCam").transform;
        Engine.Step();
        // The target moves after the first frame, and after one more frame the particles sit
        // exactly at its new position.
        particles.Target.position = new Vector3(4, 2, -10);
        Engine.Step();
        Assert.Equal(particles.Target.position, particles.transform.position);
    }
}
