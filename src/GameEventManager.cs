/*
 * Gathers gameplay statistics from static events raised by other classes and reports them as Unity
 * Analytics custom events, logging each send result. Player, fish and shrine events fill per-match
 * counters, while scene loads and unloads set the flags that let Update time the join scene and
 * the active match. A multiplayer bomb or score win, or a quit, sends four match events and clears
 * the counters. A round end sends player count, join time and match count, and challenge
 * completion or quit sends one challenge event. Application quit sends session round totals, and
 * the object survives scene loads so these totals span the session.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameEventManager : MonoBehaviour
{
    /// <summary>
    /// Which way the match ended; SendEndMatchEvent checks them in the order score, bomb, quit, and
    /// ResetMatchVariables clears them.
    /// </summary>
    private bool bombWin;
    private bool scoreWin;
    /// <summary>
    /// True only while a level scene outside single player is loaded and the match has not ended;
    /// it gates match timing and quit handling.
    /// </summary>
    private bool activeMatch;
    private bool quitMatch;
    private bool joinScene;
    private bool singlePlayer;
    /// <summary>
    /// Guards that only the first summon of a match records its time.
    /// </summary>
    private bool hasFirstSpecialFishBeenSummoned;
    
    private float matchTime;
    private float firstSpecialFishSummonTime;
    private float totalSpecialFishWaitTime;
    private float averageSpecialFishWaitTime;
    private float joinSceneTime;

    /// <summary>
    /// Player arrays are indexed by player number minus one (players 1 to 4), team arrays directly
    /// by team number, where index 0 is reported as orange and 1 as blue; Start allocates them, so
    /// every handler relies on Start having run.
    /// </summary>
    private int[] playerKOs;
    private int[] teamFishScored;
    private int[] specialFishSummoned;
    private int[] attacksLanded;
    private int[] fishCaught;
    private int[] fishStolen;
    /// <summary>
    /// Indexed by fish type minus one; slots 0 to 3 are reported as swordfish, pufferfish,
    /// icecreamfish and eel.
    /// </summary>
    private int[] specialFishOfType;
    private int totalKOs;
    private int roundsPlayed;
    private int roundsFinished;
    private int numberOfPlayers;
    /// <summary>
    /// Matches ended since the last round reset, reported in the round event.
    /// </summary>
    private int matchesInRound;

    private string stageName;
    /// <summary>
    /// Each dictionary is filled by one send and then replaced, because Dictionary.Add throws on a
    /// key already present, so a second send into an unreplaced dictionary would fail.
    /// </summary>
    private Dictionary<string, object> endMatchParameters = new Dictionary<string, object>();
    private Dictionary<string, object> endRoundParameters = new Dictionary<string, object>();
    private Dictionary<string, object> instanceParameters = new Dictionary<string, object>();
    private Dictionary<string, object> blueTeamParameters = new Dictionary<string, object>();
    private Dictionary<string, object> orangeTeamParameters = new Dictionary<string, object>();
    private Dictionary<string, object> specialFishParameters = new Dictionary<string, object>();
    private Dictionary<string, object> challengeModeParameters = new Dictionary<string, object>();

    /// <summary>
    /// These must match the build order: any index at or past firstLevelIndex counts as a level
    /// unless it is the join or single player index.
    /// </summary>
    [Header("Scene Indices in Build Settings")]
    [SerializeField] private int joinSceneIndex = 1;
    [SerializeField] private int firstLevelIndex = 3;
    [SerializeField] private int singlePlayerIndex = 8;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static events from calling this
    /// component while it is disabled.
    /// </summary>
    void OnEnable()
    {
        BombEndGame.BoulderWin += CheckBomb;
        ScoreBoard.ScoreWin += CheckScore;
        PlayerKnockBack.KnockedOut += UpdateKOs;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnloaded;
        PauseMenuManager.QuitButtonPressed += CheckQuit;
        ChallengeManager.PrepareAnalyticData += CheckFinishedChallenge;
        RoundManager.StartingMatch += SetStageName;
        HitBoxKnockBack.PlayerAttackLanded += UpdateAttacks;
        GetFishAtPond.PlayerCaughtFish += UpdateFishCaught;
        UnarmedAttackDetect.PlayerStoleFish += UpdateFishStolen;
        BasketCatchFish.FishScored += UpdateFishScored;
        ShrineDetectFish.SpecialFishSummonedByTeam += UpdateSpecialFishSummoned;
        ShrineDetectFish.SpecialFishSummonedByType += UpdateSpecialFishByType;
        ShrineDetectFish.SpecialFishWaitAtShrine += UpdateSpecialFishAverageWait;
        RoundManager.EndingRound += SendEndRoundEvent;
        // Runs when the application asks to quit; its return value decides whether the quit goes
        // ahead.
        Application.wantsToQuit += SendInstanceEvent;
    }

    void OnDisable()
    {
        BombEndGame.BoulderWin -= CheckBomb;
        ScoreBoard.ScoreWin -= CheckScore;
        PlayerKnockBack.KnockedOut -= UpdateKOs;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
        PauseMenuManager.QuitButtonPressed -= CheckQuit;
        ChallengeManager.PrepareAnalyticData -= CheckFinishedChallenge;
        RoundManager.StartingMatch -= SetStageName;
        HitBoxKnockBack.PlayerAttackLanded -= UpdateAttacks;
        GetFishAtPond.PlayerCaughtFish -= UpdateFishCaught;
        UnarmedAttackDetect.PlayerStoleFish -= UpdateFishStolen;
        BasketCatchFish.FishScored -= UpdateFishScored;
        ShrineDetectFish.SpecialFishSummonedByTeam -= UpdateSpecialFishSummoned;
        ShrineDetectFish.SpecialFishSummonedByType -= UpdateSpecialFishByType;
        ShrineDetectFish.SpecialFishWaitAtShrine -= UpdateSpecialFishAverageWait;
        RoundManager.EndingRound -= SendEndRoundEvent;
        Application.wantsToQuit -= SendInstanceEvent;
    }

    private void Awake()
    {
        // Keeps the counters and subscriptions alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        playerKOs = new int[4];
        attacksLanded = new int[4];
        fishCaught = new int[5];
        fishStolen = new int[5];
        teamFishScored = new int[2];
        specialFishSummoned = new int[2];
        specialFishOfType = new int[5];
    }

    // Update is called once per frame
    void Update()
    {
        // Per-frame deltas add up to seconds; two seconds at 60 frames per second adds about 120
        // deltas of 0.0167.
        if (joinScene) joinSceneTime += Time.deltaTime;
        if (activeMatch) matchTime += Time.deltaTime;
    }

    /// <summary>
    /// Clears only per-match state; round counts, player count and session totals survive.
    /// </summary>
    private void ResetMatchVariables()
    {
        totalKOs = 0;
        matchTime = 0;
        firstSpecialFishSummonTime = 0;
        totalSpecialFishWaitTime = 0;
        averageSpecialFishWaitTime = 0;

        scoreWin = false;
        bombWin = false;
        quitMatch = false;

        hasFirstSpecialFishBeenSummoned = false;

        // Only player slots 0 to 3 are cleared, one per player number 1 to 4.
        for (int j = 0; j < 2; j++)
        {
            teamFishScored[j] = 0;
            specialFishSummoned[j] = 0;
        }

        for (int k = 0; k < specialFishOfType.Length; k++)
            specialFishOfType[k] = 0;

        for (int i = 0; i < 4; i++)
        {
            playerKOs[i] = 0;
            attacksLanded[i] = 0;
            fishCaught[i] = 0;
            fishStolen[i] = 0;
        }

        // New dictionaries let the next match Add the same keys again.
        endMatchParameters = new Dictionary<string, object>();
        orangeTeamParameters = new Dictionary<string, object>();
        blueTeamParameters = new Dictionary<string, object>();
        specialFishParameters = new Dictionary<string, object>();
    }

    private void ResetRoundVariables()
    {
        // numberOfPlayers is not cleared because it is reread the next time the join scene
        // unloads.
        joinSceneTime = 0;
        matchesInRound = 0;
        endRoundParameters = new Dictionary<string, object>();
    }

    private void ResetSinglePlayerVariables()
    {
        challengeModeParameters = new Dictionary<string, object>();
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        int sceneBuildIndex = scene.buildIndex;

        // Checked in order with the defaults: index 1 sets joinScene, 8 sets singlePlayer, and 3
        // to 7 or 9 and up set activeMatch only while singlePlayer is false; index 2 changes
        // nothing.
        if (sceneBuildIndex == joinSceneIndex)
            joinScene = true;
        else if (sceneBuildIndex == singlePlayerIndex)
            singlePlayer = true;
        else if (sceneBuildIndex >= firstLevelIndex && !singlePlayer)
            activeMatch = true;
    }

    private void OnSceneUnloaded(Scene scene)
    {
        int sceneBuildIndex = scene.buildIndex;

        if (sceneBuildIndex == joinSceneIndex)
        {
            joinScene = false;
            // The player count is taken as the controller count at the moment the join scene is
            // left.
            numberOfPlayers = GlobalVars.numOfControllers;
        }
    }

    private void CheckBomb()
    {
        // Wins with a single controller send no match event.
        if (GlobalVars.numOfControllers > 1)
        {
            bombWin = true;
            SendEndMatchEvent();
        }
    }

    private void CheckScore()
    {
        if (GlobalVars.numOfControllers > 1)
        {
            scoreWin = true;
            SendEndMatchEvent();
        }
    }

    private void CheckQuit()
    {
        // A single player quit is reported as a failed challenge with record -1; a multiplayer
        // quit reports only during an active match, otherwise nothing is sent.
        if (singlePlayer) SendChallengeModeEvent(ChallengeParameters.challengeName, ChallengeParameters.challengeType,
                                                 -1, false);
        else if (activeMatch)
        {
            // Set only for the match it ends, which clears it, so no later match reads it.
            quitMatch = true;
            SendEndMatchEvent();
        }
    }

    private void CheckFinishedChallenge(float record, bool success)
    {
        SendChallengeModeEvent(ChallengeParameters.challengeName, ChallengeParameters.challengeType,
                               record, success);
    }

    private void SetStageName(string stage)
    {
        stageName = stage;
    }

    private void UpdateKOs(int playerNumber)
    {
        playerKOs[playerNumber-1]++;

        // The total is recomputed from all four slots; KOs of 2, 0, 1, 0 give 3.
        totalKOs = playerKOs[0] + playerKOs[1] + playerKOs[2] + playerKOs[3];
    }

    private void UpdateAttacks(int playerNumber)
    {
        attacksLanded[playerNumber - 1]++;
    }

    private void UpdateFishCaught(int playerNumber)
    {
        fishCaught[playerNumber - 1]++;
    }

    private void UpdateFishStolen(int playerNumber)
    {
        fishStolen[playerNumber - 1]++;
    }

    private void UpdateFishScored(int teamNumber)
    {
        teamFishScored[teamNumber]++;
    }

    private void UpdateSpecialFishSummoned(int teamNumber)
    {
        specialFishSummoned[teamNumber]++;

        // Stamps the match time of the first summon; later summons leave it unchanged.
        if (!hasFirstSpecialFishBeenSummoned)
        {
            firstSpecialFishSummonTime = matchTime;
            hasFirstSpecialFishBeenSummoned = true;
        }
    }

    private void UpdateSpecialFishByType(int fishType)
    {
        specialFishOfType[fishType - 1]++;
    }

    private void UpdateSpecialFishAverageWait(float wait)
    {
        totalSpecialFishWaitTime += wait;
        // Divides by the summons counted so far across both teams; waits of 4 and 6 seconds with 2
        // summons give 5.
        averageSpecialFishWaitTime = totalSpecialFishWaitTime / 
                                     (specialFishSummoned[0] + specialFishSummoned[1]);
    }

    private void SendEndMatchEvent()
    {
        // Stops the timer so matchTime is not advanced any further after the match ends.
        activeMatch = false;
        matchesInRound++;

        endMatchParameters.Add("chosen_stage", stageName);
        endMatchParameters.Add("round_length", matchTime);

        // Left team is reported as orange and right as blue; in free for all the winner is sent as
        // an integer, otherwise "N/A".
        if (GlobalVars.leftTeamWin) endMatchParameters.Add("winning_team", "orange");
        else if (GlobalVars.rightTeamWin) endMatchParameters.Add("winning_team", "blue");
        else if (GlobalVars.isFreeForAll) endMatchParameters.Add("winning_team", (int)GlobalVars.winningTeamFFA);
        else endMatchParameters.Add("winning_team", "N/A");

        if (scoreWin) endMatchParameters.Add("win_method", "score");
        else if (bombWin) endMatchParameters.Add("win_method", "bomb");
        else if (quitMatch) endMatchParameters.Add("win_method", "quit");
        else endMatchParameters.Add("win_method", "unknown");

        endMatchParameters.Add("total_kos", totalKOs);

        // Players 1 and 4 form blue and players 2 and 3 orange, while team scores and summons come
        // from team slots 1 and 0.
        blueTeamParameters.Add("attacks_landed", attacksLanded[0] + attacksLanded[3]);
        blueTeamParameters.Add("kos_scored", playerKOs[0] + playerKOs[3]);
        blueTeamParameters.Add("fish_caught", fishCaught[0] + fishCaught[3]);
        blueTeamParameters.Add("fish_stolen", fishStolen[0] + fishStolen[3]);        
        blueTeamParameters.Add("fish_scored", teamFishScored[1]);
        blueTeamParameters.Add("special_fish_summoned", specialFishSummoned[1]);

        orangeTeamParameters.Add("attacks_landed", attacksLanded[1] + attacksLanded[2]);
        orangeTeamParameters.Add("kos_scored", playerKOs[1] + playerKOs[2]);
        orangeTeamParameters.Add("fish_caught", fishCaught[1] + fishCaught[2]);
        orangeTeamParameters.Add("fish_stolen", fishStolen[1] + fishStolen[2]);
        orangeTeamParameters.Add("fish_scored", teamFishScored[0]);
        orangeTeamParameters.Add("special_fish_summoned", specialFishSummoned[0]);

        specialFishParameters.Add("total_fish_summoned", specialFishSummoned[0] + specialFishSummoned[1]);
        specialFishParameters.Add("swordfish_summoned", specialFishOfType[0]);
        specialFishParameters.Add("pufferfish_summoned", specialFishOfType[1]);
        specialFishParameters.Add("icecreamfish_summoned", specialFishOfType[2]);
        specialFishParameters.Add("eel_summoned", specialFishOfType[3]);
        specialFishParameters.Add("average_wait", averageSpecialFishWaitTime);
        specialFishParameters.Add("initial_summon", firstSpecialFishSummonTime);

        // Each Custom call returns a result, and that result is what gets logged.
        Debug.Log(AnalyticsEvent.Custom("match_results", endMatchParameters));
        Debug.Log(AnalyticsEvent.Custom("blue_team_data", blueTeamParameters));
        Debug.Log(AnalyticsEvent.Custom("orange_team_data", orangeTeamParameters));
        Debug.Log(AnalyticsEvent.Custom("special_fish_data", specialFishParameters));

        // A quit also ends the round; this runs before the reset so quitMatch is still true and
        // the round is not counted as finished.
        if (quitMatch) SendEndRoundEvent();

        ResetMatchVariables();
    }

    private void SendEndRoundEvent()
    {
        // Reached from RoundManager.EndingRound or from a quit match.
        endRoundParameters.Add("player_count", numberOfPlayers);
        endRoundParameters.Add("join_scene_time", joinSceneTime);
        endRoundParameters.Add("matches_in_round", matchesInRound);

        Debug.Log(AnalyticsEvent.Custom("round_results", endRoundParameters));

        roundsPlayed++;

        // Rounds ended by a quit count as played but not finished.
        if (!quitMatch) roundsFinished++;

        ResetRoundVariables();
    }

    private void SendChallengeModeEvent(string stage, ChallengeManager.ChallengeType type, 
                                        float record, bool success)
    {
        // Clearing this lets later level loads start multiplayer match timing again.
        singlePlayer = false;

        challengeModeParameters.Add("stage_name", stage);
        challengeModeParameters.Add("challenge_type", type);

        // Score and survival records are sent as whole numbers, so 87.6 becomes 87; any other type
        // sends the raw float as time_taken.
        if (type == ChallengeManager.ChallengeType.Score) 
            challengeModeParameters.Add("score_achieved", (int)record);
        else if (type == ChallengeManager.ChallengeType.Survival) 
            challengeModeParameters.Add("ending_health", (int)record);
        else challengeModeParameters.Add("time_taken", record);

        challengeModeParameters.Add("success", success);

        Debug.Log(AnalyticsEvent.Custom("challenge_stage_results", challengeModeParameters));

        ResetSinglePlayerVariables();
    }

    private bool SendInstanceEvent()
    {
        instanceParameters.Add("build_id", Application.version);
        instanceParameters.Add("rounds_played", roundsPlayed);
        instanceParameters.Add("rounds_finished", roundsFinished);

        Debug.Log(AnalyticsEvent.Custom("instance_results", instanceParameters));

        // Returning true lets the application quit proceed.
        return true;
    }
}
