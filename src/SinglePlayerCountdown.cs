/*
 * Runs a 3, 2, 1, Go! countdown as soon as the scene starts and reports success when Go! appears.
 * Each step sets the text, starts its animation from this object and plays the same sound, half a
 * second apart. ChallengeResult(true) therefore fires about 1.5 s after Start, and the text hides
 * 0.5 s later. The activation and deactivation handlers are empty, so the countdown starts whether
 * or not other challenges are linked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SinglePlayerCountdown : Challenge
{
    public override event System.Action<bool> ChallengeResult;

    [SerializeField]
    TextMeshProUGUI countDownText;

    AnimateCountdown animateScript;
    AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        animateScript = countDownText.GetComponent<AnimateCountdown>();
        audioManager = AudioManager.instance;
        StartCoroutine(RunCountdown());
    }

    private IEnumerator RunCountdown()
    {
        countDownText.gameObject.SetActive(true);
        countDownText.text = "3";
        StartCoroutine(animateScript.AnimateCountdownText());
        audioManager.PlaySound("EndCountDown");
        yield return new WaitForSeconds(.5f);
        countDownText.text = "2";
        StartCoroutine(animateScript.AnimateCountdownText());
        audioManager.PlaySound("EndCountDown");
        yield return new WaitForSeconds(.5f);
        countDownText.text = "1";
        StartCoroutine(animateScript.AnimateCountdownText());
        audioManager.PlaySound("EndCountDown");
        yield return new WaitForSeconds(.5f);
        countDownText.text = "Go!";
        StartCoroutine(animateScript.AnimateCountdownText());
        audioManager.PlaySound("EndCountDown");
        // Only handlers subscribed by this moment receive the result; with none, the countdown
        // still runs to the end.
        if (ChallengeResult != null)
        {
            ChallengeResult(true);
        }
        yield return new WaitForSeconds(.5f);
        countDownText.gameObject.SetActive(false);
    }

    protected override void HandleActivationEvent(bool result)
    {

    }

    protected override void HandleDeactivationEvent(bool result)
    {

    }
}
