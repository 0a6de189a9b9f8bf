/*
 * Hides a player number image once the game has spent TimeBeforeFade seconds outside the join
 * screen, fading its alpha out over fadeTime. Once the fade has begun, TurnOn no longer
 * reactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerNumberTimer : MonoBehaviour
{
    [SerializeField]
    float TimeBeforeFade;

    [SerializeField]
    float fadeTime;

    Image playerNumberImage;

    //Fade out
    float currentTime;
    bool coroutineStarted;

    void Start()
    {
        playerNumberImage = GetComponent<Image>();
    }

    void Update()
    {
        if (!GlobalVars.isJoinScreen)
        {
            RunFadeTimer();
        }
    }

    void RunFadeTimer()
    {
        if (currentTime >= TimeBeforeFade)
        {
            if (!coroutineStarted)
                StartCoroutine(FadeOut());
        }
        ////Increment time
        else
        {
            currentTime += Time.deltaTime;
        }
    }

    #region Effects
    /// <summary>
    /// Alpha is set to the seconds remaining. With fadeTime above 1, the alpha stays at or above 1
    /// until the final second.
    /// </summary>
    IEnumerator FadeOut()
    {
        coroutineStarted = true;
        ////Slowly disappear over 'fadeTime' time seconds..
        for (float f = fadeTime; f > 0; f -= Time.deltaTime)
        {
            Color c = playerNumberImage.color;
            c.a = f;
            playerNumberImage.color = c;
            yield return new WaitForEndOfFrame();
        }
        // The loop stops with f just above zero, so alpha is forced to exactly 0 here.
        Color faded = playerNumberImage.color;
        faded.a = 0;
        playerNumberImage.color = faded;
    }
    public void TurnOn()
    {
        // coroutineStarted is never cleared, so after the fade this call does nothing.
        if (!coroutineStarted)
        {
            gameObject.SetActive(true);
        }
    }
    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
