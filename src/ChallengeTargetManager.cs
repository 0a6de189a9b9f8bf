/*
 * Manages breakable targets at the transforms in targetLocations and sends each destroyed target
 * to the scoreboard as a point. With maxTargetsAtOnce at 0 it places one target per location once
 * and raises ChallengeResult(true) when all are gone. Above 0 it keeps refilling random free
 * locations up to that cap, one per frame after a delay. Management starts at once without an
 * activation challenge, otherwise on its activation result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeTargetManager : Challenge
{
    [SerializeField] GameObject targetPrefab;
    [SerializeField, Tooltip("Leave at 0 if the manager isn't spawning new targets.")]
    int maxTargetsAtOnce;
    [SerializeField]
    float targetSpawnDelay = 0.5f;

    [SerializeField] bool fishCanBreakTargets = true;
    [SerializeField] bool playerCanBreakTargets = true;
    [SerializeField] bool targetColliderIsTrigger = true;

    [SerializeField] ChallengeScoreBoard scoreBoard;
    [SerializeField, Tooltip("Fill this list with preset targets or target spawn points.")] List<Transform> targetLocations;

    List<Target> activeTargets;

    bool shouldManageTargets;
    bool activelySpawningTargets;
    float lastSpawnTime;

    public override event System.Action<bool> ChallengeResult;

    // Start is called before the first frame update
    void Start()
    {
        activeTargets = new List<Target>();

        shouldManageTargets = activationChallenge == null;

        if (shouldManageTargets)
        {
            if (maxTargetsAtOnce > 0)
            {
                // The first batch is half the cap; maxTargetsAtOnce / 2 is integer division, so a
                // cap of 5 gives 2.
                StartCoroutine(SpawnTargets(Mathf.RoundToInt(maxTargetsAtOnce / 2)));
            }
            else
            {
                SpawnPresetTargets();
            }
        }

        lastSpawnTime = Time.time;
        
    }

    void SpawnPresetTargets()
    {
        foreach (Transform t in targetLocations)
        {
            Target newTarget = Instantiate(targetPrefab, t.position, t.rotation, transform).GetComponent<Target>();
            newTarget.fishCanBreak = fishCanBreakTargets;
            newTarget.playerCanBreak = playerCanBreakTargets;

            newTarget.GetComponent<Collider2D>().isTrigger = targetColliderIsTrigger;

            activeTargets.Add(newTarget);
        }
    }

    // Update is called once per frame
    void Update()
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

    void CheckPresetTargets()
    {
        int oldTargetCount = activeTargets.Count;

        // Destroyed Unity objects compare equal to null, so the drop in count is the number broken
        // since the last frame.
        activeTargets.RemoveAll(t => t == null);

        if (oldTargetCount > activeTargets.Count)
        {
            scoreBoard.IncreaseScore(oldTargetCount - activeTargets.Count);
        }

        // With no subscriber this check repeats every frame. Once something listens, an empty list
        // raises success and stops management, and empty targetLocations ends it on the first
        // managed frame.
        if (activeTargets.Count <= 0)
        {
            if (ChallengeResult != null)
            {
                shouldManageTargets = false;
                ChallengeResult(true);
            }
        }
    }

    void CheckSpawningTargets()
    {
        int oldTargetCount = activeTargets.Count;

        activeTargets.RemoveAll(t => t == null);

        if (oldTargetCount > activeTargets.Count)
        {
            scoreBoard.IncreaseScore(oldTargetCount - activeTargets.Count);
        }

        // A refill starts only when below the cap, no spawn coroutine is running and
        // targetSpawnDelay has passed since the last batch ended.
        if (activeTargets.Count < maxTargetsAtOnce && !activelySpawningTargets && Time.time - lastSpawnTime >= targetSpawnDelay)
        {

            int numberToSpawn = 0;
            int knownTargetsMissing = maxTargetsAtOnce - activeTargets.Count;

            // Each draw below the remaining missing count adds one spawn and retries the same
            // slot; a miss moves on. For example, cap 4, 3 missing and draws 1, 3, 0: 1 < 3 gives
            // one, 3 is not < 2, 0 < 2 gives two, and the loop ends. A result of 0 still restarts
            // the delay.
            for (int i = 0; i < knownTargetsMissing; i++)
            {

                int randomNumber = UnityEngine.Random.Range(0, maxTargetsAtOnce);
                if (randomNumber < knownTargetsMissing)
                {
                    numberToSpawn++;

                    knownTargetsMissing--;
                    i--;
                }
            }

            StartCoroutine(SpawnTargets(numberToSpawn));
        }
    }

    //Spawn a part of the targets over a couple frames.
    IEnumerator SpawnTargets(int numberToSpawn)
    {
        activelySpawningTargets = true;

        // Clamps the batch so active plus new targets stay within maxTargetsAtOnce.
        if (activeTargets.Count + numberToSpawn > maxTargetsAtOnce)
        {
            numberToSpawn = maxTargetsAtOnce - activeTargets.Count;
        }

        for (int i = 0; i < numberToSpawn; i++)
        {
            yield return null;

            int locationIndex = UnityEngine.Random.Range(0, targetLocations.Count);

            // A location already holding a target is rejected, and the same slot is retried next
            // frame with a new random pick.
            foreach (Target t in activeTargets)
            {
                if (t.transform.position == targetLocations[locationIndex].position)
                {
                    locationIndex = -1;
                    i--;
                    break;
                }
            }

            if (locationIndex == -1)
                continue;


            Target newTarget = Instantiate(targetPrefab, targetLocations[locationIndex].position, targetLocations[locationIndex].rotation, transform).GetComponent<Target>();
            newTarget.fishCanBreak = fishCanBreakTargets;
            newTarget.playerCanBreak = playerCanBreakTargets;

            newTarget.GetComponent<Collider2D>().isTrigger = targetColliderIsTrigger;

            activeTargets.Add(newTarget);

        }

        activelySpawningTargets = false;
        // The delay checked in CheckSpawningTargets counts from the end of this batch.
        lastSpawnTime = Time.time;
    }

    protected override void HandleActivationEvent(bool result)
    {
        shouldManageTargets = result;

        if (shouldManageTargets)
        {
            // In preset mode targets are placed on activation; spawning mode fills through Update
            // once shouldManageTargets is set.
            if (maxTargetsAtOnce == 0)
            {
                SpawnPresetTargets();
            }
        }
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        shouldManageTargets = false;

        // Only stops tracking: the target objects stay in the scene but no longer add points.
        activeTargets.Clear();
    }
}
