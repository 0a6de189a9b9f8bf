/*
 * Drives the example game's lobby and challenge scenes with simulated key presses, clicks and
 * timed engine runs, then checks scene objects, UI texts and the static records held by
 * ChallengeParameters. The helpers chain together: `At` places the player and lets physics react,
 * `Enter` joins in the lobby and goes through a door, and `Hit` swings and then steps away.
 * Records live in one static dictionary and one file under the persistent data path. Tests such as
 * the failed run assert both are empty, so each test is expected to start with no records and no
 * file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActionCode.ColorPalettes;
using Cinemachine;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The single-player lobby and its doors, a challenge run to its result and record, and the
/// challenge parts, each from its start in the example's lobby and challenge scenes.
/// </summary>
public class SinglePlayerTests : GameTest
{
    /// <summary>
    /// Tests check whether this file exists, delete it, or cut bytes off its end to probe loading.
    /// </summary>
    static readonly string RecordsFile = Application.persistentDataPath + "/records.save";
    /// <summary>
    /// A property rather than a cached reference, so after the dictionary is replaced it returns
    /// the new instance.
    /// </summary>
    static Dictionary<string, float> Records => ChallengeParameters.challengeStageRecords;

    /// <summary>
    /// The score challenge also holds a non-controllable dummy, so the filter picks the keyboard
    /// player; `First` throws if nobody has joined yet.
    /// </summary>
    static MovePlayer Player => All<MovePlayer>().First(m => m.controllable);

    /// <summary>
    /// Finds only active loaded objects; the cast keeps the caller's type.
    /// </summary>
    static IEnumerable<T> All<T>() where T : Object => Object.FindObjectsOfType(typeof(T)).Cast<T>();

    /// <summary>
    /// `GameObject.Find` skips inactive objects, so a hidden text makes this throw instead of
    /// returning stale text.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Throws if the lobby has no door for the scene.
    /// </summary>
    static ChallengeDoor Door(string scene) => All<ChallengeDoor>().First(d => d.ChallengeSceneName == scene);

    // Places the player and runs a physics step.
    static void At(float x, float y = -1.5f)
    {
        // The default y of -1.5 is the lobby ground height that the join and return positions
        // assert.
        Player.transform.position = new Vector3(x, y, 0);
        // 0.04 s is enough for triggers and door visibility to respond to the new position.
        Engine.Run(0.04f);
    }

    // Joins in the lobby with the keyboard, interacts at the scene's door and waits out the countdown.
    static void Enter(string scene, bool countdown = true)
    {
        Load(Scenes.Lobby);
        Press("KeyboardJump1");
        At(Door(scene).transform.position.x);
        Press("KeyboardInteract1");
        // 0.6 s covers the scene load alone; 2.2 s also covers the challenge countdown. With no
        // countdown, the parts are still hidden, and running 1.6 s more makes the same 0.6 + 1.6 =
        // 2.2.
        Engine.Run(countdown ? 2.2f : 0.6f);
    }

    // A slap (or a scratch, without a fish) from x; the player then steps away so the buffered
    // follow-up swings miss.
    static void Hit(float x)
    {
        At(x);
        Press("KeyboardSlap1");
        // Lets the first swing land before the player is moved away.
        Engine.Run(0.04f);
        At(-8);
        Engine.Run(0.5f);
    }

    static void ClickAndWait(string button)
    {
        Click(button);
        // The same 0.6 s a door needs to load a scene.
        Engine.Run(0.6f);
    }

    [Fact]
    public void Lobby_JoinAndInteractAtADoor_LoadsItsChallenge()
    {
        Load(Scenes.Lobby);
        Press("KeyboardJump1");
        // A keyboard join spawns the player at (-4, -1.5) and hides the join panel.
        Assert.Equal(new Vector3(-4, -1.5f, 0), Player.transform.position);
        Assert.Null(GameObject.Find("JoinPanel"));
        Assert.Same(Player.transform, Object.FindObjectOfType<CinemachineVirtualCamera>().Follow);

        At(Door(Scenes.Challenge).transform.position.x);
        // The door reports visible only once the player stands at it.
        Assert.True(Door(Scenes.Challenge).GetComponentInChildren<Animator>().GetBool("Visible"));
        Press("KeyboardInteract1");
        Engine.Run(0.6f);
        Assert.Equal(Scenes.Challenge, SceneManager.GetActiveScene().name);
        Assert.Equal(Scenes.Challenge, ChallengeParameters.challengeName);
    }

    [Fact]
    public void Challenge_RunForGoldThenRetryFailAndQuit_BackAtTheDoorWithTheRecord()
    {
        Enter(Scenes.Challenge);
        Assert.Equal(MovePlayer.PlayerState.normal, Player._currentPlayerState);
        Assert.Equal("GoldTrophy", GameObject.Find("ActiveTrophy").GetComponent<Image>().sprite.name);
        Assert.Equal("00:15.00", Text("ActiveTrophyText"));
        // The three target x positions; 0.2 s per slap lets each target break before the next.
        foreach (float x in new[] { -1.7f, 1.3f, 4.3f })
        {
            At(x);
            Press("KeyboardSlap1");
            Engine.Run(0.2f);
        }
        Assert.Equal("New Record!", Text("ResultText"));
        Assert.Equal("You Got\nthe Gold!", Text("TrophyText"));
        // Kept to check the lobby's formatted record after quitting.
        float time = Records[Scenes.Challenge];
        Assert.True(File.Exists(RecordsFile));

        ClickAndWait("RetryButton");
        // After the 0.6 s reload, 1.6 s more completes the 2.2 s countdown.
        Engine.Run(1.6f);
        // y = -9 is below the stage, so the fall fails the run.
        At(0, -9);
        Assert.Equal("Challenge Failed...", Text("ResultText"));

        ClickAndWait("QuitButton");
        // One more frame lets the lobby put the player back at the door just left.
        Engine.Step();
        Assert.Equal(Scenes.Lobby, SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(Door(Scenes.Challenge).transform.position.x, -1.5f, 0), Player.transform.position);
        // For example, time 4.567 rounds to 4.57 and "{0:00.00}" pads it to "00:04.57".
        Assert.Equal(string.Format("00:{0:00.00}", System.Math.Round(time, 2)), Text("Record"));
    }

    [Fact]
    public void ChallengeParts_SwitchMoveSpawnAndScoreOnTheirEvents()
    {
        Enter(Scenes.ScoreChallenge, false);
        MovePlayer dummy = All<MovePlayer>().First(m => !m.controllable);
        Renderer[] shown = { dummy.GetComponent<SpriteRenderer>(), GameObject.Find("Obstacle").GetComponent<SpriteRenderer>() };
        // Before the countdown ends, the dummy and obstacle are hidden and the basket collider is
        // off.
        Assert.All(shown, r => Assert.False(r.enabled));
        Assert.False(GameObject.Find("Basket").GetComponent<Collider2D>().enabled);
        Engine.Run(1.6f);
        Assert.All(shown, r => Assert.True(r.enabled));
        Assert.Equal("Dummy", dummy.GetComponent<ColorPaletteSwapper>().CurrentPalette.name);

        // Slapping at x = 1.3 gives the player a fish.
        Hit(1.3f);
        Assert.True(Player.GetComponent<PlayerHasFishManager>().playerHasFish);
        // Hitting the lever at x = -3 raises the gate and the obstacle; the obstacle's y is
        // compared to two decimal places.
        Hit(-3);
        Assert.Equal(new Vector3(6, 2, 0), GameObject.Find("Gate").transform.position);
        Assert.Equal(2, GameObject.Find("Obstacle").transform.position.y, 2);

        At(10);
        // At the basket (x = 10), interacting drops the fish and scores 1.
        Press("KeyboardInteract1");
        Assert.Equal(1, Object.FindObjectOfType<ChallengeScoreBoard>().Score);
        Assert.False(Player.GetComponent<PlayerHasFishManager>().playerHasFish);

        Engine.Run(1);
        // After a second, the spawner has a sword fish and the teleporting platform has moved to
        // (4, 2).
        Assert.NotNull(GameObject.Find("FishSpawner").GetComponentInChildren<SwordFish>());
        Assert.Equal(new Vector3(4, 2, 0), GameObject.Find("TeleportingPlatform").transform.position);
        At(0, -9);
        Assert.Equal("Challenge Failed...", Text("ResultText"));
    }

    // Time: lower is better, within 0.01 s of a goal still counts; score and health: higher is
    // better. The target run ends on its last target, the score run at its goal, the survival run
    // when its time is up.
    [Theory]
    [InlineData(Scenes.Challenge, 14f, 2)]
    [InlineData(Scenes.Challenge, 15.009f, 2)]
    [InlineData(Scenes.Challenge, 15.011f, 1)]
    [InlineData(Scenes.Challenge, 45f, 0)]
    [InlineData(Scenes.Challenge, 61f, -1)]
    [InlineData(Scenes.ScoreChallenge, 0f, -1)]
    [InlineData(Scenes.ScoreChallenge, 2f, 1)]
    [InlineData(Scenes.ScoreChallenge, 3f, 2)]
    [InlineData(Scenes.SurvivalChallenge, 0f, 2)]
    [InlineData(Scenes.SurvivalChallenge, 51f, 0)]
    [InlineData(Scenes.SurvivalChallenge, 80f, -1)]
    public void Trophy_FollowsTheGoalsForTimeScoreAndHealth(string scene, float value, int trophy)
    {
        Enter(scene);
        ChallengeTimer timer = Object.FindObjectOfType<ChallengeTimer>();
        if (scene == Scenes.Challenge)
        {
            // Sets the serialized field directly, so the finishing time is exactly `value`.
            timer.SetSerialized("currentTime_UseProperty", value);
            foreach (Target target in All<Target>())
            {
                target.DestroyTarget();
            }
            // Zero-length steps let the target removals and the run's end be handled without
            // advancing the timer.
            Engine.Step(0);
            Engine.Step(0);
        }
        else if (scene == Scenes.ScoreChallenge)
        {
            // Trophy values are -1 for none and 0 to 2 for bronze to gold. Here 2 gives silver and
            // 3 gives gold, and the run ends once the player reaches the goal.
            Object.FindObjectOfType<ChallengeScoreBoard>().IncreaseScore((int)value);
            At(GameObject.Find("Goal").transform.position.x);
        }
        else
        {
            // Lost health sets the trophy: 0 gives gold, 51 gives bronze and 80 gives none.
            Player.GetComponentInChildren<PlayerHealth>().DecreaseHealth((int)value);
            // Setting the timer to 30 s and stepping once ends the survival run.
            timer.SetSerialized("currentTime_UseProperty", 30f);
            Engine.Step();
        }
        Assert.Equal(trophy, Records[scene + "_Trophy"]);
        // The result trophy object exists only when a trophy is earned.
        Assert.Equal(trophy >= 0, GameObject.Find("ResultTrophy") != null);
    }

    [Fact]
    public void FailedRun_GivesNoTrophyAndNoRecord()
    {
        Enter(Scenes.Challenge);
        At(0, -9);
        Assert.Equal("Challenge Failed...", Text("ResultText"));
        Assert.Null(GameObject.Find("ResultTrophy"));
        // A failed run writes nothing, either in memory or on disk.
        Assert.Empty(Records);
        Assert.False(File.Exists(RecordsFile));
    }

    [Fact]
    public void FirstResultStands_AFallAfterTheGoalChangesNothing()
    {
        Enter(Scenes.ScoreChallenge);
        Object.FindObjectOfType<ChallengeScoreBoard>().IncreaseScore(3);
        At(GameObject.Find("Goal").transform.position.x);
        At(0, -9);
        // Reaching the goal with score 3 ends the run with gold; the later fall changes neither
        // the text nor the trophy.
        Assert.Equal("New Record!", Text("ResultText"));
        Assert.Equal(2, Records[Scenes.ScoreChallenge + "_Trophy"]);
    }

    [Theory]
    [InlineData(ChallengeManager.ChallengeType.Time, 20f, 19f, true)]
    [InlineData(ChallengeManager.ChallengeType.Time, 20f, 20f, false)]
    [InlineData(ChallengeManager.ChallengeType.Target, 20f, 21f, false)]
    [InlineData(ChallengeManager.ChallengeType.Score, 2f, 3f, true)]
    [InlineData(ChallengeManager.ChallengeType.Score, 3f, 3f, false)]
    [InlineData(ChallengeManager.ChallengeType.Survival, 50f, 40f, false)]
    public void Record_IsBeatenOnlyByABetterValue(ChallengeManager.ChallengeType type, float first, float second, bool beaten)
    {
        ChallengeParameters.challengeName = Scenes.Challenge;
        ChallengeParameters.challengeType = type;
        // With no saved record, the first value always counts as a record.
        Assert.True(ChallengeParameters.CompareRecords(first, 2));
        Assert.Equal(beaten, ChallengeParameters.CompareRecords(second, 1));
        // Time and target runs keep the lower value, so 20 against 20 or 21 is kept. Score keeps
        // the higher value, and survival keeps 50 over 40.
        Assert.Equal(beaten ? second : first, Records[Scenes.Challenge]);
        // The trophy stays 2 even when the second call, carrying trophy 1, sets a new value.
        Assert.Equal(2, Records[Scenes.Challenge + "_Trophy"]);
    }

    // cut: bytes cut off the end of the file, or -1 for no file at all.
    [Theory]
    [InlineData(0)]
    [InlineData(-1)]
    [InlineData(3)]
    public void RecordsFile_IsReadBack_WhileAMissingOrCutFileKeepsTheRecords(int cut)
    {
        Records[Scenes.Challenge] = 12.5f;
        Records[Scenes.Challenge + "_Trophy"] = 1;
        ChallengeParameters.SaveRecordsToFile();
        if (cut < 0)
        {
            File.Delete(RecordsFile);
        }
        else
        {
            using FileStream file = File.OpenWrite(RecordsFile);
            file.SetLength(file.Length - cut);
        }
        // A marker entry that shows a failed load leaves the current dictionary untouched.
        ChallengeParameters.challengeStageRecords = new Dictionary<string, float> { ["Old"] = 1 };
        ChallengeParameters.LoadRecordsFromFile();
        // Only the whole file restores both keys; a missing file or one cut by 3 bytes leaves just
        // the marker.
        Assert.Equal(cut == 0 ? new[] { Scenes.Challenge, Scenes.Challenge + "_Trophy" } : new[] { "Old" }, Records.Keys);
        Assert.Equal(cut == 0 ? 12.5f : 1, Records.Values.First());
    }

    // trophy: the best trophy saved with the record, or -1 for no record.
    [Theory]
    [InlineData(Scenes.Challenge, 125.456f, 1, "02:05.46")]
    [InlineData(Scenes.ScoreChallenge, 2f, 0, "2 Targets")]
    [InlineData(Scenes.SurvivalChallenge, 75f, 2, "75% Health")]
    [InlineData(Scenes.Challenge, 0f, -1, "00:00.00")]
    public void Door_ShowsTheSavedRecordAndGreysUnearnedTrophies(string scene, float record, int trophy, string text)
    {
        if (trophy >= 0)
        {
            Records[scene] = record;
            Records[scene + "_Trophy"] = trophy;
            ChallengeParameters.SaveRecordsToFile();
            // Clearing memory makes the doors read their records from the file.
            Records.Clear();
        }
        Load(Scenes.Lobby);
        // One frame lets the doors fill in their texts and trophies.
        Engine.Step();
        ChallengeDoor door = Door(scene);
        // For example, 125.456 s is 2 minutes and 5.456 s, shown as "02:05.46". Score and survival
        // records show counts and percentages instead.
        Assert.Equal(text, door.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "Record").text);
        // Also requires exactly three images. Image i is black when i > trophy, so trophy 1 leaves
        // gold black, and -1 leaves all three black.
        Assert.Equal(new[] { 0, 1, 2 }.Select(i => i > trophy), door.GetComponentsInChildren<Image>().Select(i => i.color.Equals(Color.black)));
        Transform placed = door.transform.Find("PlacedTrophy");
        Assert.Equal(trophy >= 0 ? new[] { "BronzeTrophy", "SilverTrophy", "GoldTrophy" }[trophy] : null, placed.GetComponent<SpriteRenderer>().sprite?.name);
        // Silver and gold place one child under the trophy; bronze and none place none.
        Assert.Equal(trophy > 0 ? 1 : 0, placed.childCount);
    }

    [Fact]
    public void Lever_ReportsTrueThenFalse_AndTheGateMovesOnEachReportUnlessNotReversible()
    {
        Enter(Scenes.ScoreChallenge);
        List<bool> reports = new List<bool>();
        Object.FindObjectOfType<ChallengeLever>().ChallengeResult += reports.Add;
        Transform gate = GameObject.Find("Gate").transform;
        Hit(1.3f);
        Hit(-3);
        // The first lever hit reports true and raises the gate to y = 2.
        Assert.Equal(new[] { true }, reports);
        Assert.Equal(new Vector3(6, 2, 0), gate.position);
        Hit(-3);
        Assert.Equal(new[] { true, false }, reports);
        // The second hit reports false and brings the gate back to y = -1.
        Assert.Equal(new Vector3(6, -1, 0), gate.position);
        gate.GetComponent<ChallengeGate>().SetSerialized("movementReversible", false);
        Hit(-3);
        Hit(-3);
        // Once not reversible, the next hit raises the gate again and the one after leaves it up.
        Assert.Equal(new Vector3(6, 2, 0), gate.position);
    }

    // The lock lever keeps the gate where it stands; a full basket locks the lever.
    [Fact]
    public void LockedLeverAndGate_StayAsTheyAre()
    {
        Enter(Scenes.ScoreChallenge);
        List<bool> reports = new List<bool>();
        Object.FindObjectOfType<ChallengeLever>().ChallengeResult += reports.Add;
        Hit(1.3f);
        // Hitting at x = -13 works the lock lever. Afterwards, the gate lever still reports true
        // but the gate stays at y = -1.
        Hit(-13);
        Hit(-3);
        Assert.Equal(new[] { true }, reports);
        Assert.Equal(new Vector3(6, -1, 0), GameObject.Find("Gate").transform.position);
        Object.FindObjectOfType<ChallengeScoreBoard>().IncreaseScore(3);
        // With score 3 the basket is full, and the lever no longer reports.
        Hit(-3);
        Assert.Equal(new[] { true }, reports);
    }

    [Fact]
    public void TargetManager_ReportsSuccessOnceItsPresetTargetsAreGone()
    {
        Enter(Scenes.Challenge);
        List<bool> reports = new List<bool>();
        Object.FindObjectOfType<ChallengeTargetManager>().ChallengeResult += reports.Add;
        Target[] targets = All<Target>().ToArray();
        Assert.Equal(3, targets.Length);
        targets[0].DestroyTarget();
        targets[1].DestroyTarget();
        Engine.Run(0.1f);
        // Two of three targets gone scores 2 but reports nothing.
        Assert.Empty(reports);
        Assert.Equal(2, Object.FindObjectOfType<ChallengeScoreBoard>().Score);
        targets[2].DestroyTarget();
        Engine.Run(0.1f);
        // The third target brings a single true report and score 3.
        Assert.Equal(new[] { true }, reports);
        Assert.Equal(3, Object.FindObjectOfType<ChallengeScoreBoard>().Score);
    }
}
