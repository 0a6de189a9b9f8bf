/*
 * Keeps match state across scenes. In the level-select scene it lets players pick a round count
 * from RoundSelectables and queue that many levels, shown as sprites in levelQueueImages, and it
 * enables the start button once the queue is full. StartNewRound then pops the front level, raises
 * StartingMatch and loads that level, while SetWinnerOfRound tallies wins per team. When a team
 * has won more than half the chosen rounds, or no rounds remain, StartNewRound raises EndingRound,
 * loads "JoinScene" and destroys this object. queuedLevels and queuedLevelNames are parallel lists
 * and are always changed together.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RoundManager : MonoBehaviour
{
    //For Round Controller
    [HideInInspector]   public int roundsWonRightTeam;
    /// <summary>
    /// Together with roundsWonRightTeam, these are copies of roundsWonByTeam for orange (left) and
    /// blue (right), kept in step by SetWinnerOfRound.
    /// </summary>
    [HideInInspector]   public int roundsWonLeftTeam;
    /// <summary>
    /// Half the chosen round count as a float, so 3 rounds gives 1.5 and 5 gives 2.5; a team with
    /// more wins than this, 2 or 3 respectively, ends the match. It is set only in
    /// SetSelectedRound, so it keeps its value while StartNewRound counts roundSelected down.
    /// </summary>
    float maxNumberOfRoundsToWin;
    [Tooltip("Every selectable number allowed for rounds.")]
    [SerializeField]    private int[] RoundSelectables;
    [SerializeField]    private ToggleLevelSelectManager levelToggle;

    [Tooltip("Should contain the blank icons that need to display what levels are chosen")]
    [SerializeField]    private Image[] levelQueueImages;    
    [SerializeField]    private TextMeshProUGUI roundDisplayText;
    [SerializeField]    private Button startButton;
    [SerializeField]    private Button decrementBtn;
    [SerializeField]    private Button incrementBtn;
    [SerializeField]    private string leftBumper;
    [SerializeField]    private string rightBumper;
    /// <summary>
    /// Index into RoundSelectables; starting at 1 means Start shows the second entry, so
    /// RoundSelectables needs at least two entries and the initial 3 in roundSelected is replaced
    /// there.
    /// </summary>
    private int indexOfRound = 1;
    /// <summary>
    /// Holds the chosen round count during level select, then drops by one for each round
    /// StartNewRound starts.
    /// </summary>
    private int roundSelected=3;
    [HideInInspector]   public int currentRoundNumber = 0;
    [HideInInspector]
    public MovePlayer.Team winningTeam;
    private List<string> queuedLevels; //will be a list of all the scenes to be played
    private List<string> queuedLevelNames; //a list of the names of the levels that will be played, for player information
    /// <summary>
    /// Wins indexed by the team enum cast to int; there are four slots, so team values must lie in
    /// 0 to 3.
    /// </summary>
    private int[] roundsWonByTeam;

    /// <summary>
    /// Raised with the display name of the level about to load, before the scene load is requested.
    /// </summary>
    public static event System.Action<string> StartingMatch;
    public static event System.Action EndingRound;

    private bool hasChosenRounds = false;
    private AudioManager audioManager;
    bool inLevelSelectScene = true;

    private void Start()
    {
        // Persists into the level scenes so the queue and win counts survive scene loads;
        // StartNewRound destroys it when the match ends.
        DontDestroyOnLoad(gameObject);
        queuedLevels = new List<string>();
        queuedLevelNames = new List<string>();
        SetSelectedRound();
        audioManager = AudioManager.instance;
        roundsWonByTeam = new int[4];
    }


    private void Update()
    {
        // Input is handled only until the first scene load from this object, since every
        // StartNewRound path clears this flag.
        if (inLevelSelectScene)
        {
            if (Input.GetButtonDown("Cancel"))
            {
                DeleteLastLevelFromQueue();
            }

            if (startButton != null)
            {
                // Checked every frame: while the queue is full the start button stays enabled and
                // selected; on the first frame it is not full, the button is disabled once and
                // selection moves to the first level toggle.
                if (CanStart())
                {
                    startButton.interactable = true;
                    startButton.Select();
                }
                else if (startButton.interactable)
                {
                    startButton.interactable = false;
                    levelToggle.SelectFirstLevel();
                }
            }

            // The bumpers fire the buttons' onClick rather than calling the round methods
            // directly, so any other listeners on those buttons run too.
            if (Input.GetButtonDown(leftBumper))
            {
                decrementBtn.onClick.Invoke();
            }
            if (Input.GetButtonDown(rightBumper))
            {
                incrementBtn.onClick.Invoke();
            }

        }


    }

    public void IncreaseRound()
    {
        // The sound plays only when the index moves, but SetSelectedRound runs either way and
        // refreshes the text, queue and slot colors.
        if(indexOfRound < RoundSelectables.Length-1)
        {
            audioManager.PlaySound("ButtonBoop");
            indexOfRound++;
        }
        SetSelectedRound();
    }

    public void DecreaseRound()
    {
        if (indexOfRound > 0)
        {
            audioManager.PlaySound("ButtonCancel");

            indexOfRound--;
        }
        SetSelectedRound();
    }

    private void SetSelectedRound()
    {
        roundSelected = RoundSelectables[indexOfRound];
        if(roundDisplayText != null)
        {
            roundDisplayText.text = roundSelected.ToString();
        }
        // Shrinking the round count drops queued levels beyond the new count before the slot
        // colors are redrawn.
        RemoveExtraLevels();
        SetImageColorBasedOnIfShouldBeEnabled();
        maxNumberOfRoundsToWin = (float)roundSelected / 2;

    }

    private void RemoveExtraLevels()
    {
        // Count is re-read on every pass while items are deleted: with 5 queued and roundSelected
        // 3, passes 0 and 1 delete, leaving 3, and pass 2 finds 3 not greater than 3.
        for(int i = 0; i < queuedLevels.Count; i++)
        {
            if (queuedLevels.Count > roundSelected)
            {
                DeleteLastLevelFromQueue();
            }
        }
    }

    private void SetImageColorBasedOnIfShouldBeEnabled()
    {
        for (int i = 0; i < levelQueueImages.Length; i++)
        {
            // Slots within the round count turn white only when empty, so queued sprites keep
            // their color; slots beyond it turn black.
            if (i < roundSelected)
            {
                if(levelQueueImages[i].sprite == null)
                {
                    levelQueueImages[i].color = Color.white;
                }
            }
            else
            {
                levelQueueImages[i].color = Color.black;
            }
        }
    }

    public void DeleteLastLevelFromQueue()
    {
        if (queuedLevels.Count > 0)
        {
            audioManager.PlaySound("ButtonCancel");
            // The last queued level occupies image slot Count - 1, so its sprite is cleared before
            // the lists shrink.
            levelQueueImages[queuedLevels.Count - 1].sprite = null;
            queuedLevels.RemoveAt(queuedLevels.Count - 1);
            queuedLevelNames.RemoveAt(queuedLevelNames.Count - 1);
            SetImageColorBasedOnIfShouldBeEnabled();
        }
    }

    public void ClearQueue()
    {
        foreach(Image queueImage in levelQueueImages)
        {
            queueImage.sprite = null;
        }
        queuedLevelNames = new List<string>();
        queuedLevels = new List<string>();
        SetImageColorBasedOnIfShouldBeEnabled();
    }

    public void AddToQueue(string sceneName, Sprite sprite, string levelName)
    {
        // The lists are created in Start, so a call before then does nothing.
        if (queuedLevels != null)
        {
            // Once the queue holds roundSelected levels, further picks are not added.
            if (roundSelected > queuedLevels.Count)
            {
                queuedLevels.Add(sceneName);
                queuedLevelNames.Add(levelName);
            }

            // Any slot below Count that has no sprite receives this one, so an appended level's
            // icon lands in the slot matching its queue position.
            for (int i = 0; i < queuedLevels.Count; i++)
            {
                if (levelQueueImages[i].sprite == null)
                {
                    levelQueueImages[i].sprite = sprite;
                }
            }
        }
        
    }

    public void SetWinnerOfRound(MovePlayer.Team winner)
    {
        // Tallies by team index; only orange and blue are also copied into the left and right
        // fields used in team mode.
        roundsWonByTeam[(int)winner] += 1;

        switch (winner)
        {
            case MovePlayer.Team.orange:
                roundsWonLeftTeam = roundsWonByTeam[(int)winner];
                break;
            case MovePlayer.Team.blue:
                roundsWonRightTeam = roundsWonByTeam[(int)winner];
                break;
        }
    }

    public int GetRoundsWon(MovePlayer.Team team)
    {
        return roundsWonByTeam[(int)team];
    }

    private bool CanStart()
    {
        // Starting is allowed only when exactly roundSelected levels are queued.
        if(roundSelected == queuedLevels.Count)
        {
            return true;
        }
        else
        {
            return false;
        }
        
    }

    public void StartNewRound()
    {
        if (CanStartANewRound() == true)
        {
            currentRoundNumber += 1;
            roundSelected -= 1;
            GlobalVars.ClearVarsForNewRound();
            inLevelSelectScene = false;
            // Index 0 is read for the event and the load before it is removed, so the removals
            // must come last.
            StartingMatch?.Invoke(queuedLevelNames[0]);
            SceneTransitionController.instance.LoadScene(queuedLevels[0]);
            queuedLevels.RemoveAt(0);
            queuedLevelNames.RemoveAt(0);
        }
        else
        {
            EndingRound?.Invoke();
            // Ends the match: listeners are told, globals are reset, play returns to "JoinScene"
            // and this persistent object is destroyed so it does not carry into the next scene.
            GlobalVars.ClearVarsForNewGame();
            inLevelSelectScene = false;
            SceneTransitionController.instance.LoadScene("JoinScene");
            Destroy(gameObject);
            
        }
    }

    public void StartNewRound(string suddenDeathLevelName)
    {
        // Loads the given level without counting a round, touching the queue or raising
        // StartingMatch.
        GlobalVars.ClearVarsForNewRound();
        inLevelSelectScene = false;
        SceneTransitionController.instance.LoadScene(suddenDeathLevelName);


    }

    public bool CanStartANewRound()
    {
        // Example: with 3 rounds chosen the threshold is 1.5; after orange's second win, 2 > 1.5
        // returns false even though roundSelected is still 1.
        if (System.Array.Exists(roundsWonByTeam, roundsWon => roundsWon > maxNumberOfRoundsToWin))
        {
            return false;
        }
        else
        {
            // Otherwise play continues while rounds remain; once roundSelected reaches 0 it
            // returns false.
            if(roundSelected > 0)
            {
                return true;
            }
        }

        return false;
    }
}
