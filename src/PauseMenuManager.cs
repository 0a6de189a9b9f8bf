/*
 * Runs the in-game pause menu: a pause button toggles a panel, freezes or restores Time.timeScale
 * and cursor visibility, and resets the UI selection a frame later. The static isPaused flag is
 * shared state that Awake clears while hiding the panel. Quitting raises QuitButtonPressed, resets
 * game state, destroys the tagged round manager if there is one, and loads the main menu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PauseMenuManager : MonoBehaviour
{
    [SerializeField] AudioClip buttonClick;
    [SerializeField] AudioClip buttonHover;
    [SerializeField] float buttonClickVolume;
    [SerializeField] float buttonHoverVolume;
    [SerializeField] GameObject pausePanel;

    EventSystem eventSystem;
    AudioSource audio;

    public static event Action QuitButtonPressed;

    public static bool isPaused;
    AudioManager audioManager;
    private void Awake()
    {
        eventSystem = GetComponentInChildren<EventSystem>();
        audio = GetComponent<AudioSource>();

        pausePanel.gameObject.SetActive(false);
        isPaused = false;
    }

    /// <summary>
    /// Clears the selection, then a frame later selects the EventSystem's first selected object, so
    /// the default button is highlighted again on every toggle.
    /// </summary>
    IEnumerator SelectContinueButtonLater()
    {
        //deselect with a reset
        eventSystem.SetSelectedGameObject(null);
        //wait till next frame
        yield return null;
        //reassign the default button as selected
        eventSystem.SetSelectedGameObject(eventSystem.firstSelectedGameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        // TogglePauseScreen checks this for null, but ButtonHover and QuitPressed call it
        // directly, so they need it set.
        audioManager = AudioManager.instance;
    }

    // Update is called once per frame
    void Update()
    {
        //if a pause button is pressed, toggle the pause screen
        if (Input.GetButtonDown("KeyboardPause") || Input.GetButtonDown("ControllerPause"))
        {
            TogglePauseScreen();
        }
    } //end update

    public void TogglePauseScreen()
    {
        if (audioManager != null)
        {
            audioManager.PlaySound("ButtonClick");
        }
        
        // Started before timeScale changes; the coroutine's one-frame wait still completes while
        // timeScale is 0.
        StartCoroutine(SelectContinueButtonLater());

        if (!isPaused)
        {
            Cursor.visible = true;
            Time.timeScale = 0;
            pausePanel.gameObject.SetActive(true);
            isPaused = true;
        }
        else if (isPaused)
        {
            Cursor.visible = false;
            pausePanel.gameObject.SetActive(false);
            Time.timeScale = 1;
            isPaused = false;
        }
    }

    public void ButtonHover()
    {
        audioManager.PlaySound("ButtonHover");
    }

    public void ResumeClicked()
    {
        TogglePauseScreen();
    }

    public void QuitPressed()
    {

        if(QuitButtonPressed != null)
        {
            QuitButtonPressed();
        }

        audioManager.PlaySound("ButtonClick");

        GlobalVars.ClearVarsForNewGame();
        ChallengeParameters.Reset();

        try
        {
            // FindGameObjectWithTag returns null when no object has the tag, so reading
            // .gameObject throws the NullReferenceException caught below.
            GameObject roundManagerObject = GameObject.FindGameObjectWithTag("RoundManager").gameObject;
            Destroy(roundManagerObject);
        }
        catch (NullReferenceException)
        {
            Debug.Log("This is probably the join scene, and I couldn't find a round manager to destroy");
        }

        SceneTransitionController.instance.LoadScene("MainMenu");

        // Quitting from the pause screen would otherwise leave timeScale at 0.
        Time.timeScale = 1;
    }
}
