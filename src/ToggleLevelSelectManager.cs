/*
 * Runs a level-select menu with three modes: team matches, free-for-all and events. A mode button
 * hides the choice panel and fills that mode's grid panels with toggles built from the Inspector
 * lists. Team mode builds a classic page and a party page, and only one of them is interactable at
 * a time. Picking a level queues its scene, preview and name on the RoundManager, and the start
 * action begins a round only if a toggle in the active list is on. The back action clears the
 * queue and destroys the toggles. The flags freeForAll, events and classicPageActive, checked in
 * that order, decide which toggle list each handler reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleLevelSelectManager : MonoBehaviour
{
    [Header("Audio Fields")]

    [SerializeField]
    private AudioClip beep;

    [SerializeField]
    private AudioClip click;

    [SerializeField]
    private float beepVolume;

    [SerializeField]
    private float clickVolume;

    AudioSource audio;

    /// <summary>
    /// Created once in Start and added to every toggle's EventTrigger, so all toggles share these
    /// two entries. Both the hover entry and the select entry play the hover sound.
    /// </summary>
    EventTrigger.Entry mouseover;

    EventTrigger.Entry selected;

    /// <summary>
    /// For each mode, the preview, name and scene lists are matched by index. SetToggleData builds
    /// only as many toggles as the shortest of the three.
    /// </summary>
    [Header("Classic Data")]

    [SerializeField]
    [Tooltip("Button images for classic levels.")]
    private List<Sprite> classicLevelPreviews;

    [SerializeField]
    [Tooltip("Button text for classic levels.")]
    private List<string> classicLevelNames;

    [SerializeField]
    [Tooltip("Classic level scenes to load.")]
    private List<string> classicSceneNames;

    [Header("Party Data")]

    [SerializeField]
    [Tooltip("Button images for party levels.")]
    private List<Sprite> partyLevelPreviews;

    [SerializeField]
    [Tooltip("Button text for party levels.")]
    private List<string> partyLevelNames;

    [SerializeField]
    [Tooltip("Party level scenes to load.")]
    private List<string> partySceneNames;

    [Header("Free-For-All Data")]

    [SerializeField]
    [Tooltip("Button images for free-for-all levels.")]
    private List<Sprite> ffaLevelPreviews;

    [SerializeField]
    [Tooltip("Button text for free-for-all levels.")]
    private List<string> ffaLevelNames;

    [SerializeField]
    [Tooltip("Free-for-all level scenes to load.")]
    private List<string> ffaSceneNames;

    [Header("Event Data")]

    [SerializeField]
    [Tooltip("Button images for event levels.")]
    private List<Sprite> eventLevelPreviews;

    [SerializeField]
    [Tooltip("Button text for event levels.")]
    private List<string> eventLevelNames;

    [SerializeField]
    [Tooltip("Event level scenes to load.")]
    private List<string> eventSceneNames;

    [Header("Organization")]

    [SerializeField]
    [Tooltip("Background object for classic levels with grid layout.")]
    GameObject classicBackgroundPanel;

    [SerializeField]
    [Tooltip("Background object for party levels with grid layout.")]
    GameObject partyBackgroundPanel;

    [SerializeField]
    [Tooltip("Background object for free-for-all levels with grid layout.")]
    GameObject ffaBackgroundPanel;

    [SerializeField]
    [Tooltip("Background object for event levels with grid layout.")]
    GameObject eventBackgroundPanel;

    [SerializeField]
    [Tooltip("Toggle prefab.")]
    GameObject togglePrefab;

    [SerializeField]
    [Tooltip("The parent panel to the entire level select.")]
    GameObject levelSelectPanel;

    [SerializeField]
    [Tooltip("The panel for choosing free-for-all or team levels.")]
    GameObject choicePanel;

    [SerializeField]
    [Tooltip("The panel with the ScrollRect for team levels.")]
    GameObject teamPanel;

    [SerializeField]
    [Tooltip("Reference to the round script in the scene")]
    RoundManager roundScript;

    [SerializeField]
    [Tooltip("The button to select team matches.")]
    Button teamButton;

    /// <summary>
    /// Scratch state that SetToggleData sets and InstantiateToggles reads right after. It points at
    /// whichever mode's lists and panel were set up last.
    /// </summary>
    private GameObject parentPanel;
    private List<Sprite> levelPreviews;
    private List<string> levelNames;

    /// <summary>
    /// A toggle's position in its list matches its index into that mode's scene, preview and name
    /// lists. BackButton sets the active lists to null.
    /// </summary>
    List<Toggle> classicLevelToggles = new List<Toggle>();
    List<Toggle> partyLevelToggles = new List<Toggle>();
    List<Toggle> ffaLevelToggles = new List<Toggle>();
    List<Toggle> eventLevelToggles = new List<Toggle>();


    /// <summary>
    /// True for 0.2 s after LevelSelectCooldown starts. While it is set, SelectedALevel ignores
    /// toggle changes.
    /// </summary>
    private bool coroutineStarted;
    /// <summary>
    /// In team mode, this chooses the classic page over the party page. freeForAll and events take
    /// priority over it wherever the three are checked.
    /// </summary>
    bool classicPageActive = true;
    bool freeForAll;
    bool events;

    private AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = AudioManager.instance;
        audio = GetComponent<AudioSource>();

        mouseover = new EventTrigger.Entry();
        mouseover.eventID = EventTriggerType.PointerEnter;
        mouseover.callback.AddListener(MousedOverAButton);

        selected = new EventTrigger.Entry();
        selected.eventID = EventTriggerType.Select;
        selected.callback.AddListener(MousedOverAButton);

        // Team matches are offered only for an even number of controllers; with 3 controllers, for
        // example, the button is disabled.
        if (GlobalVars.numOfControllers % 2 != 0)
        {
            teamButton.interactable = false;
        }

        choicePanel.GetComponentInChildren<Button>().Select();
    }

    public void TeamButton()
    {
        freeForAll = false;
        events = false;
        classicPageActive = true;
        choicePanel.SetActive(false);
        levelSelectPanel.SetActive(true);
        teamPanel.SetActive(true);
        // Both pages are built at once, and the party toggles stay non-interactable until
        // ScrollRightButton. Selecting classicLevelToggles[0] needs at least one classic toggle.
        classicLevelToggles = InstantiateToggles(0);
        partyLevelToggles = InstantiateToggles(1);
        foreach (Toggle toggle in partyLevelToggles)
        {
            toggle.interactable = false;
        }
        classicLevelToggles[0].Select();
    }

    public void FFAButton()
    {
        freeForAll = true;
        events = false;
        choicePanel.SetActive(false);
        levelSelectPanel.SetActive(true);
        ffaBackgroundPanel.SetActive(true);
        ffaLevelToggles = InstantiateToggles(2);
        ffaLevelToggles[0].Select();
    }

    public void EventButton()
    {
        events = true;
        freeForAll = false;
        choicePanel.SetActive(false);
        levelSelectPanel.SetActive(true);
        eventBackgroundPanel.SetActive(true);
        eventLevelToggles = InstantiateToggles(3);
        eventLevelToggles[0].Select();
    }

    public void BackButton()
    {
        // Empties the RoundManager queue before the teardown, so levels picked in this mode are
        // not kept.
        roundScript.ClearQueue();
        if (freeForAll)
        {
            // GetComponentsInChildren returns the panel's whole subtree, so only objects carrying
            // a Toggle are destroyed and other children stay.
            foreach (Transform child in ffaBackgroundPanel.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.GetComponent<Toggle>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            ffaLevelToggles = null;

            ffaBackgroundPanel.SetActive(false);
        }
        else if (events)
        {
            foreach (Transform child in eventBackgroundPanel.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.GetComponent<Toggle>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            eventLevelToggles = null;

            eventBackgroundPanel.SetActive(false);
        }
        else
        {
            // Team mode built two panels, so both the classic and the party toggles are removed
            // here.
            foreach (Transform child in classicBackgroundPanel.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.GetComponent<Toggle>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            classicLevelToggles = null;

            foreach (Transform child in partyBackgroundPanel.GetComponentsInChildren<Transform>())
            {
                if (child.gameObject.GetComponent<Toggle>() != null)
                {
                    Destroy(child.gameObject);
                }
            }

            partyLevelToggles = null;

            teamPanel.SetActive(false);
        }
        levelSelectPanel.SetActive(false);
        choicePanel.SetActive(true);
        choicePanel.GetComponentInChildren<Button>().Select();

    }

    private List<Toggle> InstantiateToggles(int levelType)
    {
        List<Toggle> toggles = new List<Toggle>();
        // SetToggleData has to run before the loop, because it points levelPreviews, levelNames
        // and parentPanel at this mode's data. For example, 5 previews, 4 names and 6 scenes give
        // 4 toggles, so index i is valid in all three lists.
        int toggleCount = SetToggleData(levelType);
        for (int i = 0; i < toggleCount; i++)
        {
            var toggle = Instantiate(togglePrefab, parentPanel.transform);
            toggle.GetComponent<LevelSelectToggle>().SetAttributes(levelPreviews[i], levelNames[i]);
            // Each toggle reports to SelectedALevel on any value change, when it turns off as well
            // as on.
            toggle.GetComponent<Toggle>().onValueChanged.AddListener(SelectedALevel);
            toggle.GetComponent<EventTrigger>().triggers.Add(mouseover);
            toggle.GetComponent<EventTrigger>().triggers.Add(selected);
            toggles.Add(toggle.GetComponent<Toggle>());
        }
        return toggles;
    }

    private int SetToggleData(int levelType)
    {
        int previewCount = 0;
        int nameCount = 0;
        int sceneCount = 0;
        // levelType 0 is classic, 1 party, 2 free-for-all and 3 events. Any other value leaves the
        // counts at 0 and the scratch fields unchanged, so no toggles are built.
        switch (levelType)
        {
            case 0:
                previewCount = classicLevelPreviews.Count;
                nameCount = classicLevelNames.Count;
                sceneCount = classicSceneNames.Count;
                levelPreviews = classicLevelPreviews;
                levelNames = classicLevelNames;
                parentPanel = classicBackgroundPanel;
                break;
            case 1:
                previewCount = partyLevelPreviews.Count;
                nameCount = partyLevelNames.Count;
                sceneCount = partySceneNames.Count;
                levelPreviews = partyLevelPreviews;
                levelNames = partyLevelNames;
                parentPanel = partyBackgroundPanel;
                break;
            case 2:
                previewCount = ffaLevelPreviews.Count;
                nameCount = ffaLevelNames.Count;
                sceneCount = ffaSceneNames.Count;
                levelPreviews = ffaLevelPreviews;
                levelNames = ffaLevelNames;
                parentPanel = ffaBackgroundPanel;
                break;
            case 3:
                previewCount = eventLevelPreviews.Count;
                nameCount = eventLevelNames.Count;
                sceneCount = eventSceneNames.Count;
                levelPreviews = eventLevelPreviews;
                levelNames = eventLevelNames;
                parentPanel = eventBackgroundPanel;
                break;
        }
        return Mathf.Min(previewCount, nameCount, sceneCount);
    }

    public void MousedOverAButton()
    {
        audioManager.PlaySound("ButtonHover");
    }

    /// <summary>
    /// Matches the UnityAction&lt;BaseEventData&gt; signature that the EventTrigger entries need,
    /// and forwards to the parameterless handler.
    /// </summary>
    void MousedOverAButton(BaseEventData eventData)
    {
        MousedOverAButton();
    }

   public void SelectedALevel(bool isOn)
   {
        // During the cooldown every change is ignored, so a burst of value-change events adds at
        // most one level to the queue.
        if(!coroutineStarted)
        {
            audioManager.PlaySound("ButtonClick");
            // Queues the first toggle that is on in the active list. The isOn argument is not
            // read, so a toggle turning off still triggers a scan that queues whichever toggle
            // remains on, if any.
            if(freeForAll)
            {
                for (int i = 0; i < ffaLevelToggles.Count; i++)
                {
                    if (ffaLevelToggles[i].isOn)
                    {
                        roundScript.AddToQueue(ffaSceneNames[i], ffaLevelPreviews[i], ffaLevelNames[i]);
                        break;
                    }
                }
            }
            else if (events)
            {
                for (int i = 0; i < eventLevelToggles.Count; i++)
                {
                    if (eventLevelToggles[i].isOn)
                    {
                        roundScript.AddToQueue(eventSceneNames[i], eventLevelPreviews[i], eventLevelNames[i]);
                        break;
                    }
                }
            }
            else if (classicPageActive)
            {
                for (int i = 0; i < classicLevelToggles.Count; i++)
                {
                    if (classicLevelToggles[i].isOn)
                    {
                        roundScript.AddToQueue(classicSceneNames[i], classicLevelPreviews[i], classicLevelNames[i]);
                        break;
                    }
                }
            }

            else
            {
                for (int i = 0; i < partyLevelToggles.Count; i++)
                {
                    if (partyLevelToggles[i].isOn)
                    {
                        roundScript.AddToQueue(partySceneNames[i], partyLevelPreviews[i], partyLevelNames[i]);
                        break;
                    }
                }
            }
            // The cooldown starts even when no toggle was on and nothing was queued.
            StartCoroutine(LevelSelectCooldown());

        }
       
   }


    IEnumerator LevelSelectCooldown()
    {
        coroutineStarted = true;
        yield return new WaitForSeconds(.2f);
        coroutineStarted = false;
    }

    public void OnStartSelect()
    {
        audioManager.PlaySound("ButtonClick");
        // For GlobalVars, event levels count as free-for-all too.
        GlobalVars.isFreeForAll = freeForAll || events;
        // A round starts only if some toggle in the active list is on. With none on, only the
        // click sound plays.
        if (freeForAll)
        {
            for (int i = 0; i < ffaLevelToggles.Count; i++)
            {
                if (ffaLevelToggles[i].isOn)
                {
                    roundScript.StartNewRound();
                    break;
                }
            }
        }
        else if (events)
        {
            for (int i = 0; i < eventLevelToggles.Count; i++)
            {
                if (eventLevelToggles[i].isOn)
                {
                    roundScript.StartNewRound();
                    break;
                }
            }
        }
        else if (classicPageActive)
        {
            for (int i = 0; i < classicLevelToggles.Count; i++)
            {
                if (classicLevelToggles[i].isOn)
                {
                    roundScript.StartNewRound();
                    break;
                }
            }
        }

        else
        {
            for (int i = 0; i < partyLevelToggles.Count; i++)
            {
                if (partyLevelToggles[i].isOn)

                {
                    roundScript.StartNewRound();
                    break;
                }
            }
        }
    }

    public void SelectFirstLevel()
    {
        // The count checks skip empty lists. If no earlier case matches, the party list is tried.
        if (freeForAll && ffaLevelToggles.Count > 0)
        {
            ffaLevelToggles[0].Select();
        }
        else if (events && eventLevelToggles.Count > 0)
        {
            eventLevelToggles[0].Select();
        }
        else if(classicPageActive && classicLevelToggles.Count > 0)
        {
            classicLevelToggles[0].Select();
        }
        else if (partyLevelToggles.Count > 0)
        {
            partyLevelToggles[0].Select();
        }
    }

    public void ScrollRightButton()
    {
        // StartCoroutine runs LevelSelectCooldown up to its first yield at once, so
        // coroutineStarted is already true when the classic toggles are turned off below. Their
        // change events are then ignored by SelectedALevel, so switching pages queues nothing. A
        // cooldown that is already running is left as it is.
        if(!coroutineStarted)
        {
            StartCoroutine(LevelSelectCooldown());
        }
        classicPageActive = false;
        foreach (Toggle toggle in classicLevelToggles)
        {
            toggle.interactable = false;
            toggle.isOn = false;
        }
        foreach (Toggle toggle in partyLevelToggles)
        {
            toggle.interactable = true;
        }
        

    }

    public void ScrollLeftButton()
    {
        if (!coroutineStarted)
        {
            StartCoroutine(LevelSelectCooldown());
        }
        // Works like ScrollRightButton with the pages swapped: the party page is disabled and
        // cleared, and the classic page becomes interactable again. The classic toggles are still
        // off from when that page was left.
        classicPageActive = true;
        foreach (Toggle toggle in classicLevelToggles)
        {
            toggle.interactable = true;
        }
        foreach (Toggle toggle in partyLevelToggles)
        {
            toggle.interactable = false;
            toggle.isOn = false;
        }
    }

}
