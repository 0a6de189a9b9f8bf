/*
 * Counts points toward maxScore, shows them as "score/max" every frame, and reports success
 * through ChallengeResult once the count reaches maxScore. Points count only while
 * shouldAcceptScore is set. That is from the start when there is no activation challenge,
 * otherwise from the activation result until a deactivation. Each gain starts a scale pulse on the
 * text's transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class ChallengeScoreBoard : Challenge
{
    [SerializeField] int maxScore;
    [SerializeField] ChallengeTimer constraintTimer;

    TextMeshProUGUI text;
    bool coroutineStarted;
    bool shouldAcceptScore;

    [SerializeField] float maxScale = 2f;
    [SerializeField] float scaleMargin = 0.1f;
    [SerializeField] float effectTime = 0.5f;

    public int Score { get; private set; }

    public override event Action<bool> ChallengeResult;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = "0/" + maxScore.ToString();

        if (activationChallenge == null)
        {
            shouldAcceptScore = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        text.text = Score.ToString() + "/" + maxScore.ToString();        
    }


    public void IncreaseScore(int pointsToAdd)
    {
        if (shouldAcceptScore)
        {
            Score += pointsToAdd;

            // coroutineStarted stays set for the whole pulse, so gains during a pulse do not start
            // another one.
            if (!coroutineStarted)
                StartCoroutine(ScoreEffects());

            if (Score >= maxScore)
            {
                // With a constraint timer the board keeps accepting points past maxScore and
                // raises ChallengeResult again on each later gain. Without one it clamps to
                // maxScore and stops accepting.
                shouldAcceptScore = constraintTimer != null;
                if (!shouldAcceptScore)
                    Score = maxScore;

                ChallengeResult?.Invoke(true);
            }
        }
    }

    protected override void HandleActivationEvent(bool result)
    {
        shouldAcceptScore = result;
    }
    protected override void HandleDeactivationEvent(bool result)
    {
        shouldAcceptScore = false;
    }

    IEnumerator ScoreEffects()
    {
        coroutineStarted = true;
        Vector3 newScale = transform.localScale;

        // Each frame closes the fraction effectTime of the remaining gap, so speed depends on
        // frame rate. For example, from 1 toward 2 at 0.5 the scale goes 1.5, 1.75, 1.875, 1.9375,
        // stops past 1.9 and snaps to 2. The return to 1 works the same way, and only x and y
        // change.
        while (transform.localScale.x < maxScale - scaleMargin || transform.localScale.y < maxScale - scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, maxScale, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, maxScale, effectTime);
            transform.localScale = newScale;
            yield return null;
        }
        newScale.x = maxScale;
        newScale.y = maxScale;
        transform.localScale = newScale;


        while (transform.localScale.x > 1 + scaleMargin || transform.localScale.y > 1 + scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, 1f, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, 1f, effectTime);
            transform.localScale = newScale;
            yield return null;
        }
        newScale.x = 1;
        newScale.y = 1;
        transform.localScale = newScale;

        coroutineStarted = false;
    }
}
