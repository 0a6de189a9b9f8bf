/*
 * Places a scripted, uncontrollable copy of the player prefab at this spawner. SpawnDummy builds
 * it once in Start, recolours it, hides its sprite and puts it into the configured animation
 * state. The activation and deactivation handlers only flip ShouldSpawnDummy. Update uses that
 * flag to make the sprite visible, and forces dummyState back whenever the dummy has left it and
 * at least resetStateTimer seconds have passed since the state was last set.
 */
using UnityEngine;
using ActionCode.ColorPalettes;

public class DummySpawner : ChallengeListener
{
    [SerializeField]
    GameObject dummyPrefab;
    [SerializeField]
    RuntimeAnimatorController dummyAnimatorController;
    [SerializeField]
    ColorPalette nekuroPalette;
    [SerializeField]
    ColorPalette dummyPalette;
    [SerializeField]
    PlayerStateManager.State dummyState;
    [SerializeField]
    PlayerHasFishManager.Fish fishType;
    [SerializeField]
    bool isFacingRight;
    [SerializeField]
    Sprite dummyIcon;
    [SerializeField]
    float resetStateTimer = 1f;
    GameObject dummyInstance;
    float lastStateChangeTime;
    ColorPaletteSwapper dummyPaletteSwapper;

    bool shouldSpawnDummy_UseProperty;

    private bool ShouldSpawnDummy
    {
        get 
        { 
            return shouldSpawnDummy_UseProperty;
        }
        set 
        {
            shouldSpawnDummy_UseProperty = value;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // True only when there is no activation challenge; otherwise the dummy stays hidden until
        // the activation event passes true.
        ShouldSpawnDummy = activationChallenge == null;
        SpawnDummy();
    }

    private void Update()
    {
        if (ShouldSpawnDummy && !dummyInstance.GetComponent<SpriteRenderer>().enabled) // Temporary fix for sprite renderer staying on after death until all challenges are done
        {
            dummyInstance.GetComponent<SpriteRenderer>().enabled = true;
        }
        // Example with resetStateTimer 1: the state is last set at t = 3.0 and other code changes
        // it at 3.2, so it is set back on the first frame at or after 4.0.
        if (dummyInstance != null && dummyInstance.GetComponent<PlayerStateManager>().AnimationState != dummyState && Time.time - lastStateChangeTime >= resetStateTimer) // Temporary fix for state not staying for more than one frame
        {
            SetDummyState();
        }
    }

    private void SpawnDummy()
    {
        if(dummyInstance == null)
        {
            dummyInstance = Instantiate(dummyPrefab, transform.position, transform.rotation, transform);
            // The copy loses KeepPlayerOnScreen, becomes non-controllable, has its death event
            // disabled and uses this spawner's transform as its spawn point.
            Destroy(dummyInstance.GetComponent<KeepPlayerOnScreen>());
            dummyInstance.GetComponent<MovePlayer>().controllable = false;
            dummyInstance.GetComponentInChildren<PlayerHealth>().DisableDeathEvent();
            dummyInstance.GetComponentInChildren<PlayerHealth>().spawnPoint = this.transform;
            if (!isFacingRight)
            {
                // A negative x scale mirrors the whole dummy, children included, so it faces left.
                dummyInstance.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            dummyInstance.GetComponentInChildren<ImageActive>().playerNumberImage.sprite = dummyIcon;
            dummyInstance.GetComponent<Animator>().runtimeAnimatorController = dummyAnimatorController;
            // Recolor
            dummyPaletteSwapper = dummyInstance.AddComponent<ColorPaletteSwapper>();
            // The renderer and default palette are assigned before InitializeValues is called, and
            // the dummy palette is switched in only after that.
            dummyPaletteSwapper._spriteRenderer = dummyInstance.GetComponent<SpriteRenderer>();
            dummyPaletteSwapper.defaultPalette = nekuroPalette;
            dummyPaletteSwapper.InitializeValues();
            dummyPaletteSwapper.SwitchPalette(dummyPalette);
            dummyInstance.GetComponent<SpriteRenderer>().enabled = false; // So we can have the sprite spawn but still be invisible until we're ready
            SetDummyState();
        }
    }

    private void SetDummyState()
    {
        // Recording the time lets Update wait resetStateTimer seconds before forcing the state
        // again.
        lastStateChangeTime = Time.time;
        dummyInstance.GetComponent<PlayerStateManager>().AnimationState = dummyState;
        switch (dummyState)
        {
            // Only the holding-fish state needs more setup, the fish flag and type; every other
            // state just sets AnimationState.
            case PlayerStateManager.State.holdingFishIdle:
                dummyInstance.GetComponent<PlayerHasFishManager>().playerHasFish = true;
                dummyInstance.GetComponent<PlayerHasFishManager>().fishType = fishType;
                break;
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        ShouldSpawnDummy = result;
    }

    protected override void HandleDeactivationEvent(bool result)
    {
        ShouldSpawnDummy = false;
    }
}
