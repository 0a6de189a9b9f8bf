/*
 * Spawns copies of a fish prefab at this transform on a randomised timer while its challenge is
 * active. Spawning runs when there is no activation challenge or when the activation event passes
 * true, and each activation restarts the delayBeforeFirstSpawn wait. A sword fish gets its speed,
 * facing, optional damage and an ignored collision with the tagged player before its BoxCollider2D
 * is enabled.
 */
using UnityEngine;

public class FishSpawner : ChallengeListener
{
    [SerializeField]
    GameObject fishToSpawn;
    [SerializeField]
    float timeBetweenSpawns;
    [SerializeField, Range(0f, 1f), Tooltip("Fish spawns will occur at a random interval of timeBetweenSpawns +/- spawnTimeMargin.")]
    float spawnTimeMargin = 0f;
    [SerializeField]
    float delayBeforeFirstSpawn;
    [SerializeField]
    float swordFishSpeed = 30;
    [SerializeField, Tooltip("Leave at -1 to use base (multiplayer) damage.")]
    int fishDamage = -1;
    [SerializeField]
    bool isFacingRight;
    bool shouldSpawnFish;
    float timeLastSpawned;
    float startingTime;
    float activeSpawnDelay = 0f;
    GameObject player;
    GameObject fishInstance;
    // Start is called before the first frame update
    void Start()
    {
        shouldSpawnFish = activationChallenge == null;
        if (shouldSpawnFish)
        {
            startingTime = Time.time;
        }
        player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // The player may not exist yet in Start, so the lookup is tried again each frame until it
        // is found.
        if(player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
        }
        // Example: activated at t = 10 with delayBeforeFirstSpawn 3, the first spawn comes at t ≥
        // 13, because activeSpawnDelay starts at 0; later spawns follow the random interval.
        if (shouldSpawnFish && Time.time - timeLastSpawned >= activeSpawnDelay && Time.time - delayBeforeFirstSpawn >= startingTime)
        {
            SpawnFish();
        }
    }

    private void SpawnFish()
    {
        fishInstance = Instantiate(fishToSpawn, transform.position, transform.rotation, transform);
        timeLastSpawned = Time.time;
        // Random.Range on floats includes both ends: with 2 s and a margin of 0.5, the next wait
        // lies between 1.5 and 2.5 s.
        activeSpawnDelay = timeBetweenSpawns + Random.Range(-spawnTimeMargin, spawnTimeMargin);
        if(fishInstance.GetComponent<SwordFish>() != null)
        {
            Physics2D.IgnoreCollision(player.GetComponent<BoxCollider2D>(), fishInstance.GetComponent<CircleCollider2D>());
            SwordFish swordFish = fishInstance.GetComponent<SwordFish>();
            swordFish.speed = swordFishSpeed;
            swordFish.isFacingRight = isFacingRight;
            // No thrower is set, and the damage is overridden only for values of 0 and up.
            swordFish.PlayerThatThrewFish = null;
            if(fishDamage > -1)
            {
                swordFish.swordFishDamage = fishDamage;
            }
            fishInstance.GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        shouldSpawnFish = result;
        if (shouldSpawnFish)
        {
            startingTime = Time.time;
        }
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        shouldSpawnFish = false;
    }
}
