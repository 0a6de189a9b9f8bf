/*
 * Drives the game through scripted input and checks the match modes (team baskets, the bomb level
 * and timed event levels), the analytics events and the Steam overlay pause. StartMatch carries
 * each test from the main menu through joining and the level select, then returns the players in
 * GlobalVars.players order, so p[0] is player one. Walk, Give and the Press and Click helpers then
 * play the match, and Scores reads each board in that same order. Sent filters the recorded
 * AnalyticsEvent.Events by name, which lets a test count how many of each event a match, a quit or
 * a whole session produced. Other results are read from the static GlobalVars flags that play
 * sets.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Kind = PlayerHasFishManager.Fish;

/// <summary>The match modes (baskets, bomb, event levels) and the analytics and Steam overlay services.</summary>
public class ModeTests : GameTest
{
    // From the menu through joining and the level select into a one-round match on the page's first level.
    static MovePlayer[] StartMatch(int players, string page, bool party = false)
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        // Four joystick names are in place before JoinAndConfirm runs, whether the test joins two
        // players or four.
        Input.SetJoystickNames("pad", "pad", "pad", "pad");
        JoinAndConfirm(players);
        Click(page);
        // The bomb tests pass party, which scrolls the level select one page right before the
        // round count and the level are picked.
        if (party) Click("ScrollRightButton");
        Click("DecrementButton");
        Engine.Run(0.3f);
        // The level is the first interactable Toggle in FindObjectsOfType order; First throws if
        // none is interactable, so a bad page fails here rather than at the start click.
        Object.FindObjectsOfType(typeof(Toggle)).Cast<Toggle>().First(t => t.interactable).isOn = true;
        // One step lets the toggle change take effect before StartButton is clicked.
        Engine.Step();
        Click("StartButton");
        // A second of play loads the level, so the lookup below finds the EventTimer on event
        // levels; elsewhere it returns null and the ?. skips the change.
        Engine.Run(1);
        // A short event round keeps the test quick.
        Object.FindObjectOfType<EventTimer>()?.SetSerialized("maxTime", 8f);
        Engine.Run(5);
        return GlobalVars.players.Select(p => p.GetComponent<MovePlayer>()).ToArray();
    }

    // Walks a keyboard player (player two as well if its axis is held) and lets them come to rest.
    static void Walk(int player, float direction, float seconds)
    {
        // Only player 1 or 2 can walk here, since only those two axes are cleared afterwards; an
        // axis the caller set beforehand, as the bomb cooldown test does for player two, is held
        // for the same time and released too.
        Input.SetAxis("KeyboardHorizontal" + player, direction);
        Engine.Run(seconds);
        Input.SetAxis("KeyboardHorizontal1", 0);
        Input.SetAxis("KeyboardHorizontal2", 0);
        Engine.Run(0.3f);
    }

    // Quits from the pause menu to the main menu.
    static void Quit()
    {
        Press("KeyboardPause");
        Click("QuitButton");
        // The second lets the main menu load, because the quit tests check the active scene
        // straight after.
        Engine.Run(1);
    }

    static int[] Scores(MovePlayer[] players) => players.Select(p => p.Score.Score).ToArray();

    /// <summary>
    /// Where keeps the recording order, so index 0 is the first such event sent.
    /// </summary>
    static List<Dictionary<string, object>> Sent(string name) =>
        AnalyticsEvent.Events.Where(e => e.Key == name).Select(e => e.Value).ToList();

    [Fact]
    public void FishHandedInScoresForTheBasketsTeamWithItsPowerup()
    {
        MovePlayer[] p = StartMatch(2, "TeamButton");
        // Interact is held for two seconds before moving; the later check that player one no
        // longer holds a fish only means something if this gave it one.
        Hold(2, "KeyboardInteract1");
        Walk(1, 1, 1);
        Press("KeyboardInteract1");

        Assert.Equal(new[] { 1, 0 }, Scores(p));
        Assert.False(p[0].GetComponent<PlayerHasFishManager>().playerHasFish);
        // One child under HudPowerup is the single powerup the hand-in started.
        Assert.Equal(1, p[0].HudPowerup.transform.childCount);
    }

    [Theory]
    [InlineData(1, "blue", false)]
    [InlineData(-1, "orange", true)]
    public void FishThrownInScoresForTheBasketsTeamUpToItsWin(float toBasket, string winner, bool selfScore)
    {
        MovePlayer[] p = StartMatch(2, "TeamButton");
        // With toBasket 1, player one walks right and its three throws count for its own board,
        // giving {3, 0} and a blue win. With -1 it walks left and the fish count for player two,
        // giving {0, 3}, isSelfScore, leftTeamWin and an orange win.
        Walk(1, toBasket, 1.5f);
        for (int i = 0; i < 3; i++)
        {
            Give(p[0], Kind.normal);
            Press("KeyboardThrow1");
            // Each throw gets 0.6 s to land before the next Give.
            Engine.Run(0.6f);
        }

        Assert.Equal(selfScore ? new[] { 0, 3 } : new[] { 3, 0 }, Scores(p));
        Assert.Equal(selfScore, GlobalVars.leftTeamWin);
        Assert.Equal(selfScore, GlobalVars.isSelfScore);
        // Three goals send only one match_results, from the goal that reaches the win.
        Dictionary<string, object> match = Assert.Single(Sent("match_results"));
        Assert.Equal(winner, match["winning_team"]);
        Assert.Equal("score", match["win_method"]);
        // The team event name is built from the winner, for example "blue_team_data", and its
        // first entry must count all 3 fish.
        Assert.Equal(3, Sent(winner + "_team_data")[0]["fish_scored"]);
    }

    [Fact]
    public void PairedBoardsIn2v2BothCountAndDeclareOneWin()
    {
        MovePlayer[] p = StartMatch(4, "TeamButton");
        Walk(1, 1, 1.5f);
        for (int i = 0; i < 3; i++)
        {
            Give(p[0], Kind.normal);
            Engine.Step();
            Press("KeyboardInteract1");
            // p[0] and p[3] share a board, so each hand-in raises both: after the second it reads
            // { 2, 0, 0, 2 }.
            Assert.Equal(new[] { i + 1, 0, 0, i + 1 }, Scores(p));
        }

        Assert.True(GlobalVars.rightTeamWin);
        // Both boards reach the win on the same hand-in, yet only one match_results is sent.
        Assert.Single(Sent("match_results"));
    }

    [Fact]
    public void TheHolderHandsInWithATeammateInTheBasketToo()
    {
        MovePlayer[] p = StartMatch(4, "TeamButton");
        Walk(1, 1, 1.5f);
        Give(p[0], Kind.normal);
        // The teammate is set on the holder and 0.1 s passes, so both are in the basket when
        // interact is pressed; each board still rises by only one.
        p[3].transform.position = p[0].transform.position;
        Engine.Run(0.1f);
        Press("KeyboardInteract1");
        Assert.Equal(new[] { 1, 0, 0, 1 }, Scores(p));
    }

    [Fact]
    public void BombHitIsPushedToASideEndingTheRound()
    {
        MovePlayer[] p = StartMatch(2, "TeamButton", party: true);
        Hold(2, "KeyboardInteract1");
        Walk(1, -1, 0.25f);
        Press("KeyboardSlap1");
        BombEndGame bomb = Object.FindObjectOfType<BombEndGame>();
        // The cooldown starts on the frame of the hit.
        Assert.True(bomb.isCooldown);
        Engine.Run(2);

        // Two seconds later the bomb has been pushed to x -6 or beyond, and the right team, blue,
        // wins with the slapper as WinningPlayer.
        Assert.True(bomb.transform.position.x <= -6);
        Assert.True(GlobalVars.rightTeamWin);
        Assert.Same(p[0].gameObject, GlobalVars.WinningPlayer);
        Dictionary<string, object> match = Assert.Single(Sent("match_results"));
        Assert.Equal("blue", match["winning_team"]);
        Assert.Equal("bomb", match["win_method"]);
    }

    [Fact]
    public void BombHitDuringItsCooldownIsIgnored()
    {
        MovePlayer[] p = StartMatch(2, "TeamButton", party: true);
        Hold(2, "KeyboardInteract1", "KeyboardInteract2");
        // Both walk up to the bomb from either side; player two slaps a frame after player one.
        Input.SetAxis("KeyboardHorizontal2", 1);
        Walk(1, -1, 0.25f);
        // Player two must stand at an x between -1.5 and -1.3, beside the bomb, for its slap to be
        // a real second hit.
        Assert.InRange(p[1].transform.position.x, -1.5f, -1.3f);
        Input.SetButton("KeyboardSlap1", true);
        Engine.Step();
        Input.SetButton("KeyboardSlap1", false);
        // Player two's press comes one step after player one's, so it lands inside the cooldown
        // that the first hit started.
        Input.SetButton("KeyboardSlap2", true);
        Engine.Step();
        Input.SetButton("KeyboardSlap2", false);
        Engine.Run(2);

        // The result matches a lone hit by player one, so player two's slap changed nothing.
        Assert.True(GlobalVars.rightTeamWin);
        Assert.Same(p[0].gameObject, GlobalVars.WinningPlayer);
    }

    [Fact]
    public void EventTimeOutGivesTheRoundToTheTopBoard()
    {
        MovePlayer[] p = StartMatch(2, "EventButton");
        EventTimer timer = Object.FindObjectOfType<EventTimer>();
        Assert.True(timer.timeStarted);
        Press("KeyboardSlap1");
        Assert.Equal(new[] { 1, 0 }, Scores(p));
        // The test treats CurrentTime as the seconds left; running a tenth of a second past it
        // lets the timer expire.
        Engine.Run(timer.CurrentTime + 0.1f);

        Assert.False(timer.timeStarted);
        Assert.Equal(MovePlayer.Team.blue, GlobalVars.winningTeamFFA);
        Assert.Equal(1, GameObject.FindGameObjectWithTag("RoundManager").GetComponent<RoundManager>().GetRoundsWon(MovePlayer.Team.blue));
    }

    [Fact]
    public void EventTieGoesToOvertimeWhereATargetScoresTheOvertimeScore()
    {
        MovePlayer[] p = StartMatch(2, "EventButton");
        EventTimer timer = Object.FindObjectOfType<EventTimer>();
        // Targets come back, so each board breaks one directly: a slap could break the new one too.
        EventTarget[] targets = (EventTarget[])Object.FindObjectsOfType(typeof(EventTarget));
        // This needs at least two targets; which one each board gets follows FindObjectsOfType
        // order.
        targets[0].DestroyTarget(p[0]);
        targets[1].DestroyTarget(p[1]);
        Assert.Equal(new[] { 1, 1 }, Scores(p));
        Engine.Run(timer.CurrentTime + 0.1f);

        // In overtime the timer is running again with more than 29 seconds.
        Assert.True(timer.timeStarted && timer.CurrentTime > 29);
        Assert.Equal("OVERTIME", GameObject.Find("OvertimeText").GetComponent<TextMeshProUGUI>().text);
        Assert.False(GlobalVars.startWinState);
        Object.FindObjectOfType<EventTarget>().DestroyTarget(p[0]);
        Engine.Run(0.3f);

        // Player one's board: 1 + 3 capped at MaxScore 3.
        Assert.Equal(new[] { 3, 1 }, Scores(p));
        Assert.Equal(MovePlayer.Team.blue, GlobalVars.winningTeamFFA);
        Dictionary<string, object> match = Assert.Single(Sent("match_results"));
        // Event mode records the winning team as the enum's int value, not as the "blue" string
        // that team mode sends.
        Assert.Equal((int)MovePlayer.Team.blue, match["winning_team"]);
    }

    [Fact]
    public void QuittingAMatchSendsTheMatchRoundAndSessionEvents()
    {
        StartMatch(2, "TeamButton");
        Quit();

        Dictionary<string, object> match = Assert.Single(Sent("match_results"));
        Assert.Equal("N/A", match["winning_team"]);
        Assert.Equal("quit", match["win_method"]);
        Dictionary<string, object> round = Assert.Single(Sent("round_results"));
        Assert.Equal(2, round["player_count"]);
        Assert.Equal(1, round["matches_in_round"]);
        Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        // A jump press comes before the quit click on the main menu. The session event then counts
        // one round played and none finished, because the only round was quit.
        Press("KeyboardJump1");
        Click("QuitButton");
        Dictionary<string, object> session = Assert.Single(Sent("instance_results"));
        Assert.Equal(1, session["rounds_played"]);
        Assert.Equal(0, session["rounds_finished"]);
    }

    [Fact]
    public void AMatchAfterAQuitChallengeSendsOneFinishedRound()
    {
        Load(Scenes.MainMenu);
        Load(Scenes.Lobby);
        Press("KeyboardJump1");
        Load(Scenes.Challenge);
        Quit();
        MovePlayer[] p = StartMatch(2, "TeamButton");
        // Three points at once reach the win, and eight seconds let the match end and send its
        // events.
        p[0].Score.IncreaseScore(3, p[0], false);
        Engine.Run(8);

        // The quit challenge sends its own stage event, and the match after it makes a round of
        // one match, not two.
        Assert.Single(Sent("challenge_stage_results"));
        Assert.Equal("score", Assert.Single(Sent("match_results"))["win_method"]);
        Assert.Equal(1, Assert.Single(Sent("round_results"))["matches_in_round"]);
    }

    [Fact]
    public void TheSpecialFishWaitIsCountedPerMatch()
    {
        MovePlayer[] p = StartMatch(2, "TeamButton");
        Give(p[0], Kind.normal);
        p[0].transform.position = new Vector3(7, -1.5f, 0);
        Engine.Run(0.1f);
        Press("KeyboardInteract1");
        Engine.Run(2.5f);
        Press("KeyboardInteract1");
        Quit();
        StartMatch(2, "TeamButton");
        Quit();

        // One special_fish_data event is sent per match: the first reports a positive
        // average_wait, and the second, with no hand-in, exactly 0f.
        List<Dictionary<string, object>> sent = Sent("special_fish_data");
        // The cast unboxes the value, so it must be stored as a float.
        Assert.True((float)sent[0]["average_wait"] > 0);
        Assert.Equal(0f, sent[1]["average_wait"]);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void SteamOverlayOpeningPausesAndClosingDoesNothing(byte active, bool paused)
    {
        SteamManager.SetRunning(true);
        Load(Scenes.MainMenu);
        Load(Scenes.Join);
        // m_bActive 1 is the overlay opening and 0 is it closing; SetRunning(true) comes first so
        // the raised callback is handled.
        SteamManager.Raise(new GameOverlayActivated_t { m_bActive = active });
        Engine.Step();

        Assert.Equal(paused, PauseMenuManager.isPaused);
        Assert.Equal(paused ? 0 : 1, Time.timeScale);
        // GameObject.Find returns only active objects, so this checks whether the pause panel is
        // showing.
        Assert.Equal(paused, GameObject.Find("PausePanel") != null);
    }

    [Fact]
    public void AScoredFishStartsTheTeamPowerupOnceOnEachTeammate()
    {
        MovePlayer[] p = StartMatch(4, "TeamButton");
        Walk(1, 1, 1.5f);
        Give(p[0], Kind.normal);
        Engine.Step();
        Press("KeyboardInteract1");
        foreach (MovePlayer m in new[] { p[0], p[3] })
        {
            // Assert.Single with a predicate needs exactly one matching effect per player, so a
            // powerup started twice on the same player fails.
            Assert.Single(m.GetComponentsInChildren<ParticleSystem>(), e => e.name.StartsWith("NormalFishPowerupEffect"));
        }
    }
}
