/*
 * Keeps a set of breakable targets in play and awards points when one breaks. When
 * maxTargetsAtOnce is above zero it spawns prefab copies at random points from targetLocations and
 * tops the count back up after a delay. When it is zero it places one target on every listed
 * location once, and stops checking when all are gone. Broken targets are found because a
 * destroyed Unity object compares equal to null, so they are pruned from activeTargets every
 * Update. Points flow from the static EventTarget.targetBroken event to the boards given to
 * SetScoreBoards, and the overtime event raises the points per target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventTargetManager : MonoBehaviour
{
    [SerializeField]
    private float targetSpawnDelay = .5f;
    [SerializeField]
    private GameObject targetPrefab;
    [SerializeField]
    [Tooltip("Leave at 0 if the manager isn't spawning new targets.")]
    private int maxTargetsAtOnce;
    [SerializeField]
    private bool fishCanBreakTargets = true;
    [SerializeField]
    private bool playerCanBreakTargets = true;
    [SerializeField]
    private bool targetColliderIsTrigger = true;
    [SerializeField]
    [Tooltip("Fill this list with preset targets or target spawn points.")]
    private List<Transform> targetLocations;
    /// <summary>
    /// Copied into targetScore once EventTimer.OvertimeStarted fires, so every target broken after
    /// that is worth this much.
    /// </summary>
    [SerializeField]
    private int overtimeTargetScore = 3; //Note: do not use this when scoring a paired team score board

    /// <summary>
    /// Targets created by this manager; an entry reads as null after its object is destroyed, and
    /// the Check methods strip those entries.
    /// </summary>
    private List<EventTarget> activeTargets;
    private List<ScoreBoard> scores;
    /// <summary>
    /// True while a SpawnTargets coroutine runs, so CheckSpawningTargets never starts a second
    /// batch on top of it.
    /// </summary>
    private bool activelySpawningTargets;
    /// <summary>
    /// Time the last spawn batch finished; targetSpawnDelay is measured from here.
    /// </summary>
    private float lastSpawnTime;
    /// <summary>
    /// Points per broken target; 1 until overtime starts.
    /// </summary>
    private int targetScore = 1;
    /// <summary>
    /// Cleared when every preset target is gone, which turns Update into a no-op for the rest of
    /// the scene.
    /// </summary>
    private bool shouldManageTargets = true;

    private void Start()
    {
        activeTargets = new List<EventTarget>();

        if (maxTargetsAtOnce > 0)
        {
            // The division is integer division before rounding, so maxTargetsAtOnce 5 gives 5 / 2
            // = 2 starting targets and 1 gives 0.
            StartCoroutine(SpawnTargets(Mathf.RoundToInt(maxTargetsAtOnce / 2)));
        }
        else
        {
            SpawnPresetTargets();
        }

        // The first spawn coroutine finishes over later frames and sets lastSpawnTime again, so
        // this value only matters until that batch is done.
        lastSpawnTime = Time.time;
    }

    private void OnEnable()
    {
        // Subscribing here and removing the handlers in OnDisable keeps the static events from
        // calling a disabled or destroyed manager.
        EventTarget.targetBroken += HandleTargetBroken;
        EventTimer.OvertimeStarted += HandleOvertimeStart;
    }

    private void OnDisable()
    {
        EventTarget.targetBroken -= HandleTargetBroken;
        EventTimer.OvertimeStarted -= HandleOvertimeStart;
    }

    private void HandleOvertimeStart()
    {
        targetScore = overtimeTargetScore;
    }

    private void SpawnPresetTargets()
    {
        foreach (Transform location in targetLocations)
        {
            // Each target is parented to this manager and gets the same break and trigger settings
            // as spawned targets.
            EventTarget newTarget = Instantiate(targetPrefab, location.position, location.rotation, transform).GetComponent<EventTarget>();
            newTarget.fishCanBreak = fishCanBreakTargets;
            newTarget.playerCanBreak = playerCanBreakTargets;
            newTarget.GetComponent<Collider2D>().isTrigger = targetColliderIsTrigger;
            activeTargets.Add(newTarget);
        }
    }

    private void Update()
    {
        if (shouldManageTargets)
        {
            if (maxTargetsAtOnce > 0)
            {
                CheckSpawningTargets();
            }
            else
            {
                CheckPresetTargets();
            }
        }
    }

    private void CheckPresetTargets()
    {
        // Destroyed targets compare equal to null, so this drops every target broken since the
        // last frame.
        activeTargets.RemoveAll(t => t == null);
        if (activeTargets.Count <= 0) //all targets are destroyed
        {
            shouldManageTargets = false;
        }
    }

    private void CheckSpawningTargets()
    {
        activeTargets.RemoveAll(t => t == null);
        // A top-up starts only when below the cap, no batch is running, and targetSpawnDelay has
        // passed since the last batch ended.
        if (activeTargets.Count < maxTargetsAtOnce && !activelySpawningTargets && (Time.time - lastSpawnTime) >= targetSpawnDelay)
        {
            int targetsToSpawn = 0;
            int missingTargets = maxTargetsAtOnce - activeTargets.Count;
            for (int i = 0; i < missingTargets; i++) //for however many targets short the active targets are
            {
                // Example with a cap of 4 and 2 active: the first roll succeeds with odds 2/4. On
                // success missingTargets drops to 1 and i steps back, so the next roll has odds
                // 1/4. A failed roll advances i, and the loop ends once i reaches the shrinking
                // missingTargets. The result can be 0, which still runs a coroutine that spawns
                // nothing but restarts the delay.
                int randomValue = Random.Range(0, maxTargetsAtOnce);
                if (randomValue < missingTargets) //the smaller the number of missing targets, the less likely a target will be spawned - so that targets don't spawn immediately
                {
                    targetsToSpawn++;
                    missingTargets--;
                    i--;
                }
            }
            StartCoroutine(SpawnTargets(targetsToSpawn));
        }
    }

    //in case the manager doesn't have enough
    // time to spawn a target, dont count it and just check on the next Update
    private IEnumerator SpawnTargets(int numberToSpawn)
    {
        activelySpawningTargets = true;

        // Clamps the batch so that adding it cannot push the active count past the cap.
        if (activeTargets.Count + numberToSpawn > maxTargetsAtOnce)
        {
            numberToSpawn = maxTargetsAtOnce - activeTargets.Count;
        }

        for (int i = 0; i < numberToSpawn; i++)
        {
            // Waits one frame before every placement attempt, so a batch of n targets takes at
            // least n frames.
            yield return null;
            int locationIndex = Random.Range(0, targetLocations.Count);

            foreach (EventTarget target in activeTargets)
            {

                // A location already holding an active target, by exact position, is rejected.
                // Stepping i back makes the same slot retry with a fresh random index on the next
                // frame.
                if (target.transform.position == targetLocations[locationIndex].position)
                {
                    locationIndex = -1;
                    i--;
                    break;
                }
            }

            if (locationIndex == -1)
            {
                continue;
            }

            EventTarget newTarget = Instantiate(targetPrefab, targetLocations[locationIndex].position, targetLocations[locationIndex].rotation, transform).GetComponent<EventTarget>();
            newTarget.fishCanBreak = fishCanBreakTargets;
            newTarget.playerCanBreak = playerCanBreakTargets;
            newTarget.GetComponent<Collider2D>().isTrigger = targetColliderIsTrigger;
            activeTargets.Add(newTarget);
        }

        activelySpawningTargets = false;
        // The spawn delay counts from the end of the batch, not from its start.
        lastSpawnTime = Time.time;
    }

    /// <summary>
    /// Must be called before any target breaks, since HandleTargetBroken walks this list.
    /// </summary>
    public void SetScoreBoards(List<ScoreBoard> scoreBoards)
    {
        scores = scoreBoards;
    }

    private void HandleTargetBroken(MovePlayer playerWhoBroke)
    {
        // Only the first board whose team matches the breaker's team scores. A team-scoring board
        // gets the paired score, and any other board gets a plain increase; if no board matches,
        // no points are given.
        foreach (ScoreBoard board in scores)
        {
            if (board.UseTeamScoring && board.scoreBoardTeam == playerWhoBroke.myTeam)
            {
                board.IncreasePairedScore(targetScore, playerWhoBroke, false);
                break;
            }
            else if(board.scoreBoardTeam == playerWhoBroke.myTeam)
            {
                board.IncreaseScore(targetScore, playerWhoBroke, false);
                break;
            }
        }
    }
}
