/*
 * Measures elapsed time while started and shows it as minutes and seconds, counting up or down
 * from maxTime. A countdown ends at zero and raises ChallengeResult with the scoreboard's latest
 * result when highScore is set, otherwise with the survival flag. A count-up timer never ends on
 * its own. It starts at once without an activation challenge, or when that challenge reports, and
 * stops on any deactivation challenge.
 */
using UnityEngine;
using TMPro;

public class ChallengeTimer : Challenge
{
    [SerializeField] float maxTime;
    [SerializeField] bool countingUp = true;

    [SerializeField] ChallengeScoreBoard highScore;
    [SerializeField] bool survival;

    bool timeStarted;
    bool scoreThresholdReached;

    /// <summary>
    /// Always holds elapsed seconds; CurrentTime converts it to remaining time when counting down.
    /// For example, maxTime 90 with 30.5 elapsed gives 59.5.
    /// </summary>
    float currentTime_UseProperty;

    TextMeshProUGUI text;

    public float CurrentTime
    {
        get
        {
            if (countingUp)
            {
                return currentTime_UseProperty;
            }
            else
            {
                return maxTime - currentTime_UseProperty;
            }
        }
        private set 
        {
            currentTime_UseProperty = value;
        }
    }

    public override event System.Action<bool> ChallengeResult;

    private void OnEnable()
    {
        //Listen for scoreboard behaviour.
        if (highScore != null)
        {
            highScore.ChallengeResult += HandleHighScore;
        }
        //Listen for start of timer.
        if (activationChallenge != null)
        {
            activationChallenge.ChallengeResult += HandleActivationEvent;
        }
        //Listen for early finish of timer.
        if (deactivationChallenges != null)
        {
            foreach (Challenge c in deactivationChallenges)
            {
                c.ChallengeResult += HandleDeactivationEvent;
            }
        }
    }
    private void OnDisable()
    {
        //Stop listening for scoreboard behaviour.
        if (highScore != null)
        {
            highScore.ChallengeResult -= HandleHighScore;
        }
        //Stop listening for start of timer.
        if (activationChallenge != null)
        {
            activationChallenge.ChallengeResult -= HandleActivationEvent;
        }
        //Stop listening for early finish of timer.
        if (deactivationChallenges != null)
        {
            foreach (Challenge c in deactivationChallenges)
            {
                c.ChallengeResult -= HandleDeactivationEvent;
            }
        }
    }

    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        timeStarted = activationChallenge == null;
    }

    // Update is called once per frame
    void Update()
    {

        if (timeStarted)
        {
            currentTime_UseProperty += Time.deltaTime;

            SetText();

            if (!countingUp)
            {
                CheckEnd();
            }
        }   
    }

    void SetText()
    {
        // The last frame of a countdown can drop below zero, and the clamps show it as 00:00.00.
        double time = System.Math.Round(CurrentTime, 2);
        double seconds = System.Math.Max(0, time % 60);
        string stringTime = string.Format("{0:00}:{1:00.00}", System.Math.Max(0, System.Math.Floor(time / 60)), seconds);

        text.text = stringTime;
    }

    void CheckEnd()
    {
        if (!countingUp && CurrentTime <= 0)
        {
            if (ChallengeResult != null)
            {
                // With a scoreboard the countdown succeeds only if HandleHighScore last received
                // success before time ran out.
                if (highScore != null)
                {
                    ChallengeResult(scoreThresholdReached);
                }
                else
                {
                    ChallengeResult(survival);
                }
            }

            // Stops the timer even with no listeners, so the end is reported at most once.
            timeStarted = false;
        }
    }

    void HandleHighScore(bool success)
    {
        scoreThresholdReached = success;
    }

    protected override void HandleActivationEvent(bool result)
    {
        // A false activation result leaves the timer stopped, or stops it.
        timeStarted = result;
    }
    protected override void HandleDeactivationEvent(bool result)
    {
        timeStarted = false;
    }
}
