/*
 * Drives a main menu made of panels that are switched on and off. Each public handler plays the
 * "ButtonClick" sound through the shared AudioManager, hides one panel, shows the next and selects
 * a button on it, so keyboard or gamepad navigation has a focus. The flow runs from the menu to
 * the controls panel to the player-count panel, with options and credits branching off the menu
 * and returning to it. Update and OnApplicationFocus restore a selection using the same
 * panel-to-button map as the handlers. The play handlers hand a scene name to
 * SceneTransitionController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Scene names passed to SceneTransitionController by MultiPlayerButton and SinglePlayerButton.
    /// </summary>
    [SerializeField] private string multiPlayerNextScene;
    [SerializeField] private string singlePlayerNextScene;
    [SerializeField] private GameObject menuPanel;
    [SerializeField] private GameObject creditsPanel;
    [SerializeField] private GameObject controlsPanel;
    [SerializeField] private GameObject optionsPanel;
    [SerializeField] private GameObject background;
    [SerializeField] private GameObject playerPanel;
    [SerializeField] private EventSystem eventSystem;
    [SerializeField] private GameObject startButton;
    [SerializeField] private GameObject controlsStartButton;
    [SerializeField] private GameObject controlsBackButton;
    [SerializeField] private GameObject creditsButton;
    [SerializeField] private GameObject quitButton;
    [SerializeField] private GameObject singlePlayerButton;
    [SerializeField] private GameObject multiPlayerButton;
    [SerializeField] private GameObject optionsButton;
    [SerializeField] private GameObject optionsBackButton;
    [SerializeField] private AudioClip click;
    [SerializeField] private AudioClip beep;
    /// <summary>
    /// Taken from AudioManager.instance in Start; every handler plays its sound through it, so the
    /// handlers depend on Start having run.
    /// </summary>
    private AudioManager audioManager;
    private AudioSource audio;
    [SerializeField] float beepVolume;
    [SerializeField] float clickVolume;
    [SerializeField] private OptionsManager options;

    void Start()
    {
        audioManager = AudioManager.instance;
        // Applies the options once when the menu starts; options must be assigned in the
        // Inspector.
        options.ApplyOptionsOnStart();
    }

    private void OnEnable()
    {
        // Shows the pointer every time this component is enabled.
        Cursor.visible = true;
        audio = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // A null selection can happen after a click on empty space, and without a selected button
        // keyboard and gamepad input have nothing to move from. The first active panel in this
        // order wins, so if two panels were active the menu panel's button would take precedence.
        if (eventSystem.currentSelectedGameObject == null)
        {
            if (menuPanel.activeSelf)
            {
                startButton.GetComponent<Button>().Select();
            }
            else if (controlsPanel.activeSelf)
            {
                controlsStartButton.GetComponent<Button>().Select();
            }
            else if (creditsPanel.activeSelf)
            {
                // The credits back button is not a field; it is looked up by the child name
                // "BackButton" directly under creditsPanel, so renaming or moving that child
                // breaks the lookup.
                creditsPanel.GetComponent<Transform>().Find("BackButton").GetComponent<Button>().Select();
            }
            else if (playerPanel.activeSelf)
            {
                multiPlayerButton.GetComponent<Button>().Select();
            }
            else if (optionsPanel.activeSelf)
            {
                optionsBackButton.GetComponent<Button>().Select();
            }
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Regaining window focus reselects the default button of the visible panel even if
        // something was already selected, unlike Update, which acts only on a null selection.
        if (focus)
        {
            if (menuPanel.activeSelf)
            {
                startButton.GetComponent<Button>().Select();
            }
            else if (controlsPanel.activeSelf)
            {
                controlsStartButton.GetComponent<Button>().Select();
            }
            else if (creditsPanel.activeSelf)
            {
                creditsPanel.GetComponent<Transform>().Find("BackButton").GetComponent<Button>().Select();
            }
            else if (playerPanel.activeSelf)
            {
                multiPlayerButton.GetComponent<Button>().Select();
            }
            else if (optionsPanel.activeSelf)
            {
                optionsBackButton.GetComponent<Button>().Select();
            }
        }
    }

    public void OptionsButton()
    {

        audioManager.PlaySound("ButtonClick");
        optionsPanel.SetActive(true);
        menuPanel.SetActive(false);
        // Selecting the back button gives navigation a starting point on the newly shown options
        // panel.
        optionsBackButton.GetComponent<Button>().Select();


    }


    public void OptionsBackButton()
    {

        audioManager.PlaySound("ButtonClick");
        optionsPanel.SetActive(false);
        menuPanel.SetActive(true);
        optionsButton.GetComponent<Button>().Select();


    }


    public void MainStartButton()
    {

        audioManager.PlaySound("ButtonClick");
        // The first step toward play swaps the menu for the controls panel rather than loading a
        // scene.
        menuPanel.SetActive(false);
        controlsPanel.SetActive(true);
        controlsStartButton.GetComponent<Button>().Select();


    }



    public void ControlsBackButton()
    {

        audioManager.PlaySound("ButtonClick");
        controlsPanel.SetActive(false);
        menuPanel.SetActive(true);
        startButton.GetComponent<Button>().Select();


    }


    public void ControlsStartButton()
    {


        audioManager.PlaySound("ButtonClick");
        controlsPanel.SetActive(false);
        // Multiplayer is selected by default, matching what Update picks when the player panel
        // loses its selection.
        playerPanel.SetActive(true);
        multiPlayerButton.GetComponent<Button>().Select();

    }


    public void MultiPlayerButton()
    {


        audioManager.PlaySound("ButtonClick");
        // Loading goes through SceneTransitionController.instance rather than SceneManager
        // directly.
        SceneTransitionController.instance.LoadScene(multiPlayerNextScene);

    }
    public void SinglePlayerButton()
    {


        audioManager.PlaySound("ButtonClick");
        SceneTransitionController.instance.LoadScene(singlePlayerNextScene);
    }


    public void CreditsButton()
    {

        audioManager.PlaySound("ButtonClick");
        menuPanel.SetActive(false);
        creditsPanel.SetActive(true);
        creditsPanel.GetComponent<Transform>().Find("BackButton").GetComponent<Button>().Select();


    }


    public void OpenLink(string link)
    {

        audioManager.PlaySound("ButtonClick");
        // The link argument is passed unchanged to Application.OpenURL.
        Application.OpenURL(link);
    }



    public void BackButton()
    {

        audioManager.PlaySound("ButtonClick");
        // Returns from credits only: it hides creditsPanel and not the controls or options panels,
        // which have their own back handlers.
        menuPanel.SetActive(true);
        creditsPanel.SetActive(false);
        startButton.GetComponent<Button>().Select();


    }


    public void QuitButton()
    {

        audioManager.PlaySound("ButtonClick");
        // Application.Quit has no effect inside the Unity editor; it closes only a built player.
        Application.Quit();

    }


    public void Beep()
    {

        // Plays the "ButtonHover" sound key; unlike the other handlers it changes no panel or
        // selection.
        audioManager.PlaySound("ButtonHover");

    }

}
