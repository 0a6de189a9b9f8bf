/*
 * Drives whole matches through simulated input and engine time: players join and confirm
 * characters, the level select fills a queue of rounds, a stage spawns players with their HUD, and
 * rounds are won until the match ends or goes to sudden death. The helpers build on each other in
 * order. Join prepares the join scene and both presses, Queue and OfferRounds act on the level
 * select, StartMatch chains them into the first stage, and Win ends a round for one player. Tests
 * read shared state such as GlobalVars and the active scene between steps, so each assertion
 * depends on how much engine time ran before it.
 */
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests : GameTest
{
    const string Xbox = "Controller (XBOX 360 For Windows)";
    /// <summary>
    /// Seconds of engine time run after an action that starts a scene change; the tests run at
    /// least this long before checking which scene is active.
    /// </summary>
    const float Transition = 0.55f;

    /// <summary>
    /// First throws InvalidOperationException when no component of type T has this name, so a
    /// renamed object fails the test at the lookup rather than at a later null.
    /// </summary>
    static T Find<T>(string name) where T : Component =>
        ((T[])Object.FindObjectsOfType(typeof(T))).First(c => c.name == name);

    static string Scene => SceneManager.GetActiveScene().name;

    // Each player joins with its jump button and confirms the character shown with a second press.
    static void Join(int players)
    {
        // The names are set before Load so they are already in place when the join scene starts.
        Input.SetJoystickNames(Xbox, Xbox, Xbox, Xbox);
        Load(Scenes.Join);
        // Two presses per player in round-robin order. With players = 2 the buttons pressed are
        // JoinButtons[0], [1], [0], [1], so every player joins on the first pass and confirms on
        // the second.
        for (int i = 0; i < 2 * players; i++)
        {
            Press(JoinButtons[i % players]);
        }
        // By now every joined player is ready, which the first test shows is what moves the join
        // scene on to the level select.
        Engine.Run(Transition);
    }

    // Picks the page's one level once per round, waiting out the toggles' cooldown between picks.
    static void Queue(int rounds)
    {
        for (int i = 0; i < rounds; i++)
        {
            Press("Submit");
            // A quarter second between picks; Submits pressed with no time between them are not
            // counted on as separate picks.
            Engine.Run(0.25f);
        }
    }

    // The level select offers only the given round count, which the right bumper selects.
    static RoundManager OfferRounds(int rounds)
    {
        // Both entries equal rounds, so whichever choice the KeyboardR1 press lands on gives the
        // requested count. For example, OfferRounds(2) leaves 2 as the only count on offer.
        RoundManager manager = Object.FindObjectOfType<RoundManager>().With("RoundSelectables", new[] { rounds, rounds });
        Press("KeyboardR1");
        // Returned so a test can call SetWinnerOfRound and CanStartANewRound on the same manager
        // directly.
        return manager;
    }

    /// <summary>
    /// Runs the full path from joining to the first stage. Players join, the page button is
    /// clicked, and the round count is changed only when it is not the default 3. Then as many
    /// levels are queued as there are rounds, Submit starts the match and a transition runs. With
    /// the default of 3, three picks are enough to enable Start, as the queue test checks.
    /// </summary>
    static void StartMatch(int players, string page, int rounds = 3)
    {
        Join(players);
        Find<Button>(page).onClick.Invoke();
        if (rounds != 3)
        {
            OfferRounds(rounds);
        }
        Queue(rounds);
        Press("Submit");
        Engine.Run(Transition);
    }

    // The player's board reaches its MaxScore, as a basket or shrine would make it.
    static void Win(MovePlayer player)
    {
        // Adding the whole MaxScore in one call ends the round at once; the Step gives the game
        // one frame to react before the caller asserts.
        player.Score.IncreaseScore(player.Score.MaxScore, player, false);
        Engine.Step();
    }

    [Fact]
    public void JoinedPlayersPickCharactersAndTheLevelSelectLoadsWhenAllAreReady()
    {
        Load(Scenes.Join);
        Press("KeyboardJump1");
        Press("KeyboardJump1");
        // A full second, longer than Transition, proves that one ready player alone does not leave
        // the join scene.
        Engine.Run(1f);
        Assert.Equal(Scenes.Join, Scene);

        // Player 2's first press only joins: it gets playerNum 2, starts in the dying state and
        // stands at the second spawn pair, SpawnXY[2] and SpawnXY[3].
        Press("KeyboardJump2");
        MovePlayer[] players = Players();
        Assert.Equal(new[] { 1, 2 }, players.Select(p => p.controller.playerNum));
        Assert.Equal("KeyboardJump2", players[1].controller.jumpButtonName);
        Assert.Equal(MovePlayer.PlayerState.dying, players[1]._currentPlayerState);
        Assert.Equal(new Vector3(Scenes.SpawnXY[2], Scenes.SpawnXY[3], 0), players[1].transform.position);
        // Pushing the axis right for one step and releasing it for the next browses one character;
        // slot 2 is still not ready after that.
        Input.SetAxis("KeyboardHorizontal2", 1);
        Engine.Step();
        Input.SetAxis("KeyboardHorizontal2", 0);
        Engine.Step();
        // Sorting by name gives a fixed order for the element-wise comparison of readiness flags.
        ReadyText[] ready = ((ReadyText[])Object.FindObjectsOfType(typeof(ReadyText))).OrderBy(r => r.name).ToArray();
        Assert.Equal(new[] { true, false, false, false }, ready.Select(r => r.playerIsReady));

        // The second jump confirms: slot 2 turns ready, player 2 becomes normal, and with both
        // joined players ready the transition to LevelSelect runs.
        Press("KeyboardJump2");
        Assert.Equal(new[] { true, true, false, false }, ready.Select(r => r.playerIsReady));
        Assert.Equal(MovePlayer.PlayerState.normal, players[1]._currentPlayerState);
        Engine.Run(Transition);
        Assert.Equal(Scenes.LevelSelect, Scene);
        Assert.Equal(2, GlobalVars.numOfControllers);
        // Player 1 never browsed and keeps Blank; player 2's one step right landed on Hacky, and
        // these choices are what GlobalVars.cats carries into the match.
        Assert.Equal(new[] { "Blank", "Hacky" }, GlobalVars.cats.Take(2).Select(c => c.controller.name));
    }

    /// <summary>
    /// Reads the five queue slots as strings: the sprite name once a level is queued, otherwise
    /// closed for a black slot and open for any other colour. With 3 rounds the queue starts as
    /// three open and two closed slots.
    /// </summary>
    static string[] QueueImages() =>
        Enumerable.Range(1, 5).Select(i => Find<Image>("QueueImage" + i)).Select(i => i.sprite != null ? i.sprite.name : i.color.Equals(Color.black) ? "closed" : "open").ToArray();

    [Fact]
    public void TeamPicksFillTheQueueAndStartLoadsTheFirstQueuedLevel()
    {
        Join(2);
        Press("Submit");
        // Submit has opened the team pages on the classic panel; its one level is Pond Park, while
        // the party panel's toggle cannot be picked.
        Toggle classic = Find<Transform>("ClassicPanel").GetComponentInChildren<Toggle>();
        Toggle party = Find<Transform>("PartyPanel").GetComponentInChildren<Toggle>();
        Assert.Equal("Pond Park", classic.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.False(party.interactable);
        Assert.Equal(new[] { "open", "open", "open", "closed", "closed" }, QueueImages());

        // Two picks fill two of the three open slots and Start stays disabled; only the third
        // pick, matching the round count, enables it.
        Queue(2);
        Assert.Equal(new[] { "Stage1Preview", "Stage1Preview", "open", "closed", "closed" }, QueueImages());
        Assert.False(Find<Button>("StartButton").interactable);
        Queue(1);
        Assert.True(Find<Button>("StartButton").interactable);
        Press("Submit");
        Engine.Run(Transition);
        Assert.Equal(Scenes.Stage, Scene);
        // Levels from the team pages leave isFreeForAll false, and the stage starts counting at
        // round 1.
        Assert.False(GlobalVars.isFreeForAll);
        Assert.Equal(1, Object.FindObjectOfType<RoundManager>().currentRoundNumber);
    }

    [Fact]
    public void TeamPagesOpenAgainOnTheClassicPageAfterBackFromTheParty()
    {
        Join(2);
        Find<Button>("TeamButton").onClick.Invoke();
        // Scrolling to the party page and backing out must not leave the team pages on party: the
        // next pick queues Stage1Preview, the classic level.
        Find<Button>("ScrollRightButton").onClick.Invoke();
        Find<Button>("BackButton").onClick.Invoke();
        Find<Button>("TeamButton").onClick.Invoke();
        Engine.Run(0.25f);
        Queue(1);
        Assert.Equal("Stage1Preview", QueueImages()[0]);
    }

    [Fact]
    public void StartPressedTwiceInItsTransitionLoadsTheStageOnce()
    {
        Join(2);
        Press("Submit");
        Queue(3);
        int loads = 0;
        // Counts every scene load from here on. Two Submits inside one transition and a run longer
        // than Transition must still give exactly one load.
        SceneManager.sceneLoaded += (scene, mode) => loads++;
        Press("Submit");
        Press("Submit");
        Engine.Run(Transition + 1);
        Assert.Equal(1, loads);
        Assert.Equal(Scenes.Stage, Scene);
    }

    [Fact]
    public void PicksStopAtTheRoundCountAndCancelDropsTheLast()
    {
        Join(2);
        Find<Button>("EventButton").onClick.Invoke();
        Queue(3);
        // Three picks have filled the three open slots, and flipping the toggle once more adds
        // nothing, so slots four and five stay closed.
        Toggle level = Find<Transform>("EventPanel").GetComponentInChildren<Toggle>();
        level.isOn = !level.isOn;
        Engine.Run(0.25f);
        Assert.Equal(new[] { "EventStagePreview", "EventStagePreview", "EventStagePreview", "closed", "closed" }, QueueImages());

        // KeyboardL1 lowers the round count to 1, which trims the queue to one pick and closes the
        // other slots; Cancel then removes that pick, leaving one open slot and Start disabled.
        Press("KeyboardL1");
        Assert.Equal(new[] { "EventStagePreview", "closed", "closed", "closed", "closed" }, QueueImages());
        Press("Cancel");
        Assert.Equal(new[] { "open", "closed", "closed", "closed", "closed" }, QueueImages());
        Assert.False(Find<Button>("StartButton").interactable);
    }

    [Theory]
    [InlineData("KeyboardL1", "1")]
    [InlineData("KeyboardR1", "5")]
    public void TheRoundCountStaysWithinItsChoices(string bumper, string bound)
    {
        Join(2);
        Find<Button>("FFAButton").onClick.Invoke();
        // From the default of 3, three presses go past either end of the range, so L1 stops at 1
        // and R1 stops at 5 rather than wrapping.
        Press(bumper);
        Press(bumper);
        Press(bumper);
        Assert.Equal(bound, Find<TextMeshProUGUI>("RoundText").text);
    }

    static Transform[] HudPanels()
    {
        // The HUD-tagged object's direct children, in sibling order, are the per-player panels.
        Transform hud = GameObject.FindGameObjectWithTag("HUD").transform;
        return Enumerable.Range(0, hud.childCount).Select(hud.GetChild).ToArray();
    }

    /// <summary>
    /// Counts the star children under a panel's RoundStarsManager; the round tests expect one more
    /// after each round the panel's player wins.
    /// </summary>
    static int Stars(Transform panel) => panel.GetComponentInChildren<RoundStarsManager>().transform.childCount;

    static string Portrait(Transform panel) => panel.GetComponentsInChildren<Image>().First(i => i.name == "AvatarImage").sprite.name;

    [Fact]
    public void TheStageSpawnsEachJoinedPlayerWithItsHudAndStartsTheCountdown()
    {
        StartMatch(2, "TeamButton");
        MovePlayer[] players = Players();
        Assert.Equal(new[] { "KeyboardJump1", "KeyboardJump2" }, players.Select(p => p.controller.jumpButtonName));
        // In the default team match P1 spawns at x 3 facing left (scale -1) and P2 at x -3 facing
        // right, and both wait in respawning while the countdown runs.
        Assert.Equal(new[] { 3f, -3f }, players.Select(p => p.transform.position.x));
        Assert.Equal(new[] { -1f, 1f }, players.Select(p => p.transform.localScale.x));
        Assert.Equal(new[] { "Blank", "Nekuro" }, players.Select(p => p.GetComponent<Animator>().runtimeAnimatorController.name));
        Assert.Equal(new[] { "TeamP1", "TeamP2" }, players.Select(p => p.GetComponentInChildren<ImageActive>().playerNumberImage.sprite.name));
        Assert.All(players, p => Assert.Equal(MovePlayer.PlayerState.respawning, p._currentPlayerState));

        // P1's panel is moved last.
        Transform[] panels = HudPanels();
        // Sibling order is therefore reversed against player order: panels[0] shows P2's Nekuro
        // and holds P2's ScoreBoard, and panels[1] belongs to P1.
        Assert.Equal(new[] { "PortraitNekuro", "PortraitBlank" }, panels.Select(Portrait));
        Assert.Equal(players[1].Score, panels[0].GetComponentInChildren<ScoreBoard>());
        Assert.Equal(players[0].Score, panels[1].GetComponentInChildren<ScoreBoard>());
        // P1's board has cyan text, a MaxScore of 3 and no team scoring, and the blue basket
        // scores into it; P2's panel uses the orange star.
        Assert.Equal(Color.cyan, players[0].Score.GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(3, players[0].Score.MaxScore);
        Assert.False(players[0].Score.UseTeamScoring);
        Assert.Equal("OrangeStar", panels[0].GetComponentInChildren<RoundStarsManager>().Prefab.name);
        Assert.Equal(players[0].Score, Find<BasketCatchFish>("blueBasket").scoreScript);

        // A lone HUDManager sets one portrait per player on its own panels.
        GameObject manager = new GameObject("HudManager");
        // The portraits and HUD prefab are handed to the manager directly; after one step its
        // panels show PortraitA and then PortraitB in player order.
        manager.AddComponent<HUDManager>().With("playerPortraits", Art.Sprites("PortraitA", "PortraitB")).With("hudObject", Prefabs.HudPanel());
        Engine.Step();
        Assert.Equal(new[] { "PortraitA", "PortraitB" }, manager.GetComponentsInChildren<ScoreBoard>().Select(b => Portrait(b.transform.parent)));
    }

    [Theory]
    [InlineData("TeamButton", new[] { MovePlayer.Team.blue, MovePlayer.Team.orange, MovePlayer.Team.orange, MovePlayer.Team.blue }, "TeamP1")]
    [InlineData("FFAButton", new[] { MovePlayer.Team.blue, MovePlayer.Team.orange, MovePlayer.Team.orangetwo, MovePlayer.Team.bluetwo }, "FfaP1")]
    public void SlotsGetTheirTeamsAndFourTeamPlayersScoreInPairs(string page, MovePlayer.Team[] teams, string badge)
    {
        StartMatch(4, page);
        MovePlayer[] players = Players();
        // In team play slots 1 to 4 get blue, orange, orange, blue; in free-for-all each slot gets
        // its own team, and the badge sprite shows which mode is running.
        Assert.Equal(teams, players.Select(p => p.myTeam));
        Assert.Equal(badge, players[0].GetComponentInChildren<ImageActive>().playerNumberImage.sprite.name);

        // One point for player 2 (orange) also shows on player 3 in team play because they share
        // the orange team; in free-for-all only player 2's score changes.
        players[1].Score.IncreaseScore(1, players[1], false);
        bool teamPlay = page == "TeamButton";
        Assert.Equal(new[] { 0, 1, teamPlay ? 1 : 0, 0 }, players.Select(p => p.Score.Score));
    }

    [Fact]
    public void TheCountdownShowsTheRoundThenFreesThePlayersAndStartsTheEventTimer()
    {
        StartMatch(2, "EventButton");
        Assert.Equal(Scenes.EventStage, Scene);
        EventTimer timer = Object.FindObjectOfType<EventTimer>();
        // Event stage countdown: RoundNumWord reads 1, and one second in RoundWord sits at the
        // origin. At 3.9 seconds the players still wait and the timer has not started; by 4.4
        // seconds they can move and the timer runs.
        Assert.Equal("1", Find<TextMeshProUGUI>("RoundNumWord").text);
        Engine.Run(1f);
        Assert.Equal(new Vector2(0, 0), Find<RectTransform>("RoundWord").anchoredPosition);
        Engine.Run(2.9f);
        Assert.All(Players(), p => Assert.Equal(MovePlayer.PlayerState.respawning, p._currentPlayerState));
        Assert.False(timer.timeStarted);
        Engine.Run(0.5f);
        Assert.All(Players(), p => Assert.Equal(MovePlayer.PlayerState.normal, p._currentPlayerState));
        Assert.True(timer.timeStarted);
    }

    [Fact]
    public void RoundWinsLoadTheNextLevelUntilATeamHasEnoughThenTheMatchEnds()
    {
        StartMatch(2, "TeamButton");
        // One win ends round 1: nobody can move, the left banner reads BLUE VICTORY with the blue
        // gradient, and P1's panel, panels[1], gets a star.
        Win(Players()[0]);
        Assert.All(Players(), p => Assert.False(p.canMove));
        Assert.Equal("BLUE VICTORY", Find<TextMeshProUGUI>("LeftFight").text);
        Assert.Equal("BlueGradient", Find<TextMeshProUGUI>("LeftFight").colorGradientPreset.name);
        Assert.Equal(new[] { 0, 1 }, HudPanels().Select(Stars));

        // After 3 seconds plus a transition, round 2 loads into the same Stage scene and the stars
        // carry over.
        Engine.Run(3 + Transition);
        Assert.Equal(Scenes.Stage, Scene);
        Assert.Equal("2", Find<TextMeshProUGUI>("RoundNumWord").text);
        Assert.Equal(new[] { 0, 1 }, HudPanels().Select(Stars));

        MovePlayer winner = Players()[0];
        // P1's second win is 2 of 3 rounds, more than half, so no new level loads; within 2.1
        // seconds the win camera, the "Player 1 Wins!" text and the particles appear.
        Win(winner);
        Engine.Run(2.1f);
        Assert.Equal(Scenes.Stage, Scene);
        Assert.True(Find<Transform>("WinCam").gameObject.activeSelf);
        Assert.Equal("Player 1 Wins!", winner.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(Find<ParticleSystem>("WinParticles(Clone)").isPlaying);

        // Once the win sequence finishes the game returns to Join, the RoundManager is gone and
        // the controller count is back to 0.
        Engine.Run(4 + Transition);
        Assert.Equal(Scenes.Join, Scene);
        Assert.Null(Object.FindObjectOfType<RoundManager>());
        Assert.Equal(0, GlobalVars.numOfControllers);
    }

    [Fact]
    public void ASinglePlayerWinSwitchesToTheWinCamera()
    {
        Join(1);
        Load(Scenes.LevelSelect);
        Engine.Step();
        Find<Button>("FFAButton").onClick.Invoke();
        Queue(3);
        Press("Submit");
        // Steps until FfaStage is active instead of waiting a fixed time, so the test does not
        // depend on how long this path's transition takes.
        while (Scene != Scenes.FfaStage)
        {
            Engine.Step();
        }
        // The stage's camera as a single-player scene sets it; the lone player wins at once.
        Object.FindObjectOfType<WinCam>().SetSerialized("isSinglePlayer", true);
        Engine.Run(1);
        Assert.True(Find<Transform>("WinCam").gameObject.activeSelf);
        Assert.Equal("Mission Complete!", Players()[0].GetComponentInChildren<TextMeshProUGUI>().text);
    }

    [Fact]
    public void AFreeForAllMatchEndsWhenPlayerThreeHasEnoughRounds()
    {
        // Player 3 wins two of three free-for-all rounds; the text counts players from 1, so
        // Players()[2] reads "Player 3 Wins!".
        StartMatch(3, "FFAButton");
        Win(Players()[2]);
        Engine.Run(3 + Transition);
        MovePlayer winner = Players()[2];
        Win(winner);
        Engine.Run(2.1f);
        Assert.Equal("Player 3 Wins!", winner.GetComponentInChildren<TextMeshProUGUI>().text);
    }

    [Theory]
    [InlineData(3, 2)]
    [InlineData(4, 3)]
    [InlineData(5, 3)]
    public void ATeamNeedsMoreThanHalfTheRounds(int rounds, int winsNeeded)
    {
        Join(2);
        RoundManager manager = OfferRounds(rounds);
        // The loop runs winsNeeded - 1 times, leaving orange one win short. With 4 rounds, two
        // wins still allow a new round and the third ends the match. The data match rounds / 2 + 1
        // in integer division: 3 gives 2, 4 gives 3, 5 gives 3.
        for (int i = 1; i < winsNeeded; i++)
        {
            manager.SetWinnerOfRound(MovePlayer.Team.orange);
        }
        Assert.True(manager.CanStartANewRound());
        manager.SetWinnerOfRound(MovePlayer.Team.orange);
        Assert.False(manager.CanStartANewRound());
    }

    [Fact]
    public void AFreeForAllTieGoesToSuddenDeathWithOnlyTheTiedPlayers()
    {
        // Two rounds won by different players leave players 1 and 2 tied at one round each. After
        // 2 seconds plus a transition, SuddenDeath loads with only those two, numbered 1 and 2 and
        // each holding a swordfish.
        StartMatch(4, "FFAButton", 2);
        Win(Players()[0]);
        Engine.Run(3 + Transition);
        Win(Players()[1]);
        Engine.Run(2 + Transition);
        Assert.Equal(new[] { true, true, false, false }, GlobalVars.tiedPlayers);
        Assert.Equal(Scenes.SuddenDeath, Scene);
        MovePlayer[] players = Players();
        Assert.Equal(new[] { 1, 2 }, players.Select(p => p.controller.playerNum));
        Assert.All(players, p => Assert.Equal(PlayerHasFishManager.Fish.swordFish, p.GetComponent<PlayerHasFishManager>().fishType));

        // The last player standing wins the match.
        players[1].transform.position = new Vector3(0, -9, 0);
        Engine.Run(2.5f);
        Assert.Equal("Player 1 Wins!", players[0].GetComponentInChildren<TextMeshProUGUI>().text);
    }
}
