using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach this script to your game manager and make sure it is an object that can never be destroyed.
/// Create prefab for this object and drag the prefab into the scene.
/// This script manages slow down time and freeze time.
/// BEST WAY TO FIND TIMESCALE NUMBERS: Go to the unity window and add the
/// line "Time.timeScale = 0;" in Start() so that everything pauses when game starts.
/// Then you can use the slider above the scene window to figure out what number looks best for your effects.
/// </summary>
public class TimeManager : MonoBehaviour
{

    [Tooltip("1 would be realtime and 0 would be stopping the game completely. Around .05 is a safe bet")]
    [SerializeField]
    float slowdownMultiplier;

    [Tooltip("this is how long we do the slow motion including the going back to normal transition. 1.5 is a good ex")]
    [SerializeField]
    float slowdownLength;

    [Tooltip("This will make fixed update draw at a rate that matches our new timescale so it looks smooth .02 is a safe bet")]
    [SerializeField]
    float deltaTimeMultiplier;


    [SerializeField]
    PauseMenuManager pause;

    [SerializeField]
    bool isFrozen;

    [SerializeField]
    float freezeTimeScale;

    [SerializeField]
    float freezeDuration = .04f;

    private void Update()
    {
        if (!PauseMenuManager.isPaused) // while not paused, ease back towards x1 speed
        {
            // Eases back to normal speed in real time: with slowdownLength 1.5, climbing from .05
            // to 1 takes about 1.4 s. Easing is skipped while paused.
            Time.timeScale += (1f / slowdownLength) * Time.unscaledDeltaTime;  // we need unscaledDeltaTime so Time.timeScale will properly change
            Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);
        }

        // Any positive freezeDuration starts one freeze, including the serialized starting value;
        // isFrozen keeps freezes from overlapping.
        if (freezeDuration > 0 && !isFrozen)
        {
            StartCoroutine(DoFreezeLoop());
        }
    }

    public void DoFreeze(float maxFreezeDuration)
    {
        freezeDuration = maxFreezeDuration;
    }

    public void DoSlowMotion()  // we set the Time.timeScale to slowdownMultiplier so everything will slow down
    {
        Time.timeScale = slowdownMultiplier;
    }

    IEnumerator DoFreezeLoop()
    {
        isFrozen = true;
        float originalTimeScale = Time.timeScale;

        Time.timeScale = freezeTimeScale;

        yield return new WaitForSecondsRealtime(freezeDuration);

        // The scale saved before the freeze comes back, undoing any easing during it, and
        // freezeDuration is cleared so the freeze runs once.
        Time.timeScale = originalTimeScale;
        freezeDuration = 0;
        isFrozen = false;
    }

}
