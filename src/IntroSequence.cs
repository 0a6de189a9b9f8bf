/*
 * Plays the opening splash once. About 2.88 s in it triggers the fade, hides the splash, then
 * shows the animated menu objects and the main menu, and finally turns the fade panel off. Any key
 * press, or a splash already shown earlier in the session, stops the sequence and jumps straight
 * to the finished menu state. It then selects the start button, shows the cursor and disables this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntroSequence : MonoBehaviour
{
    [SerializeField]
    private GameObject splashScreen;
    [SerializeField]
    private GameObject fadePanel;
    [SerializeField]
    private GameObject animatedMenuObjects;
    [SerializeField]
    private GameObject mainMenu;
    [SerializeField]
    private Button startButton;

    // Start is called before the first frame update
    void Start()
    {
        // The cursor stays hidden until FinalSetup runs.
        Cursor.visible = false;
        StartCoroutine(RunIntroSequence());
    }

    // Update is called once per frame
    void Update()
    {
        // FinalSetup runs only on a key press or a returning visit, so after a sequence that plays
        // through the cursor stays hidden until a key is pressed.
        if (Input.anyKeyDown || GlobalVars.hasRunSplashScreen == true)
        {
            // Stopping the coroutine first prevents it from toggling objects after FinalSetup has
            // set them.
            StopAllCoroutines();

            FinalSetup();
        }
    }

    private IEnumerator RunIntroSequence()
    {

        yield return new WaitForSeconds(2.88f);

        fadePanel.GetComponent<Animator>().SetTrigger("StartFadeSequence");

        yield return new WaitForSeconds(1f);

        splashScreen.SetActive(false);
        // Reset after a second so that a leftover trigger cannot restart the fade later.
        fadePanel.GetComponent<Animator>().ResetTrigger("StartFadeSequence");

        yield return new WaitForSeconds(1f);

        animatedMenuObjects.SetActive(true);
        mainMenu.SetActive(true);

        yield return new WaitForSeconds(1f);

        fadePanel.SetActive(false);
    }

    private void FinalSetup()
    {
        if(animatedMenuObjects.activeSelf == false)
        {
            animatedMenuObjects.SetActive(true);
        }
        if(mainMenu.activeSelf == false)
        {
            mainMenu.SetActive(true);
        }
        if (GlobalVars.hasRunSplashScreen == false)
        {
            // Recording this makes later loads of the menu skip the splash on their first Update.
            GlobalVars.hasRunSplashScreen = true;
        }

        startButton.Select();
        Cursor.visible = true;
        // Disabling this object ends its Update, so FinalSetup runs only once.
        this.gameObject.SetActive(false);
    }
}
