/*
 * Runs one single-player challenge scene. It spawns and sets up the player, releases them when the
 * countdown reports, and waits for the first result from any ending challenge. That result is
 * ranked against the trophy goals by CheckTrophyType, stored through ChallengeParameters as a
 * possible new record, sent to PrepareAnalyticData listeners and shown on the result panel. While
 * the run lasts, Update keeps a live trophy preview on the active trophy panel. The ranked value
 * comes from the timer, the scoreboard or the player's health depending on challengeType, so the
 * matching reference must be assigned.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class ChallengeManager : MonoBehaviour
{
    [SerializeField] List<Challenge> endingChallenges;

    /// <summary>
    /// Score and Survival treat higher values as better, while Time and Target treat lower times as
    /// better, both here in CheckTrophyType and in ChallengeParameters.CompareRecords.
    /// </summary>
    public enum ChallengeType
    {
        Time,
        Score,
        Target,
        Survival
    }
    [SerializeField] ChallengeType challengeType;

    [SerializeField, Tooltip("Assign this when challengeType is Time or Target.")]
    ChallengeTimer bestTimeTimer;
    [SerializeField, Tooltip("Assign this when challengeType is Score.")]
    ChallengeScoreBoard highScoreBoard;

    [Header("Player Information")]
    [SerializeField] Transform playerSpawnPoint;

    [SerializeField] GameObject playerPrefab;
    [SerializeField] RuntimeAnimatorController[] playerAnimatorControllers;
    [SerializeField] Sprite ps4Icon;
    [SerializeField] Sprite xboxIcon;
    [SerializeField] Sprite keyboardOneIcon;
    [SerializeField] Sprite keyboardTwoIcon;
    [SerializeField] Sprite playerNumberSprite;

    GameObject playerInstance;

    [Header("Setup")]
    [SerializeField] List<CinemachineVirtualCamera> movingCinemachineCameras;
    [SerializeField] GameObject audioPrefab;
    [SerializeField] SinglePlayerCountdown countdown;

    [Header("Lobby Information")]
    [SerializeField] string lobbySceneName;
    [SerializeField, Tooltip("Which door is used to enter this challenge?\nUsed to spawn the player at the door afterward.")]
    int lobbyDoorNumber;

    [Header("Result Data")]
    [SerializeField, Tooltip("The list of goals to reach each trophy\nBronze, silver, then gold.")]
    List<float> trophyGoals;
    [SerializeField, Tooltip("The trophy sprites. Bronze, silver, then gold.")]
    List<Sprite> trophySprites;

    [SerializeField] GameObject resultPanel;
    [SerializeField] GameObject resultTrophyPanel;
    [SerializeField] GameObject nextResultPanel;
    [SerializeField] TextMeshProUGUI nextResultText;

    [SerializeField] GameObject activeTrophyPanel;

    Image resultTrophyImage;
    Image previewTrophyImage;
    Image activeTrophyImage;
    MovePlayer moveScript;

    TextMeshProUGUI resultText;
    TextMeshProUGUI resultTrophyText;
    TextMeshProUGUI activeTrophyText;

    /// <summary>
    /// Set once by HandleResult, it blocks later results, freezes the player in Update and hides
    /// the live preview.
    /// </summary>
    bool challengeDone;
    EventSystem eventSystem;
    float lastSelectedTime;
    [SerializeField] float autoSelectTiming = 0.5f;

    /// <summary>
    /// Trophy index from CheckTrophyType: -1 for none or failure, 0 bronze, 1 silver, 2 gold; kept
    /// as a float and cast to int for list lookups.
    /// </summary>
    float resultTrophy;
    float currentScore;

    [SerializeField, Tooltip("This needs to be exactly five bombs\nBronze, Silver 1, Silver 2, Gold 1, Gold2")]
    List<Animator> newRecordBombs;
    /// <summary>
    /// Only assigned on success, so it stays false after a failed run.
    /// </summary>
    bool newRecord;

    PlayerHealth playerHealth;

    /// <summary>
    /// Raised once per finished challenge with the raw value (targets, health percentage or time)
    /// and whether the challenge succeeded.
    /// </summary>
    public static event System.Action<float, bool> PrepareAnalyticData;

    private void OnEnable()
    {
        if (endingChallenges != null)
        {
            foreach (Challenge c in endingChallenges)
            {
                c.ChallengeResult += HandleResult;
            }
        }

        // The countdown uses the same result event as a Challenge; whatever it reports releases
        // the player through LetPlayerMove.
        countdown.ChallengeResult += LetPlayerMove;
    }

    private void OnDisable()
    {
        if (endingChallenges != null)
        {
            foreach (Challenge c in endingChallenges)
            {
                c.ChallengeResult -= HandleResult;
            }
        }

        countdown.ChallengeResult -= LetPlayerMove;
    }

    void Start()
    {
        // Stored statically so the lobby and ChallengeParameters.CompareRecords, which picks its
        // comparison by challengeType, can read them later.
        ChallengeParameters.challengeDoorNumber = lobbyDoorNumber;
        ChallengeParameters.challengeType = challengeType;

        // SpawnPlayer sets moveScript and playerHealth, which Update, HandleResult and
        // CheckTrophyType dereference.
        SpawnPlayer();

        // GetComponentInChildren returns the first matching component, so each panel's intended
        // text and image must be the first of their type under it.
        resultText = resultPanel.GetComponentInChildren<TextMeshProUGUI>();
        resultTrophyImage = resultTrophyPanel.GetComponentInChildren<Image>();
        resultTrophyText = resultTrophyPanel.GetComponentInChildren<TextMeshProUGUI>();
        previewTrophyImage = nextResultPanel.GetComponentInChildren<Image>();

        activeTrophyImage = activeTrophyPanel.GetComponentInChildren<Image>();
        activeTrophyText = activeTrophyPanel.GetComponentInChildren<TextMeshProUGUI>();

        if (resultPanel.activeSelf)
        {
            resultPanel.SetActive(false);
        }

        eventSystem = FindObjectOfType<EventSystem>();
    }

    void Update()
    {
        if (challengeDone)
        {
            // Re-applied every frame after the result, so nothing can return the player to normal
            // movement while the result panel is shown.
            moveScript._currentPlayerState = MovePlayer.PlayerState.respawning;
            // A mouse click can leave the EventSystem with nothing selected; re-selecting the
            // panel's first button keeps keyboard and gamepad navigation working.
            if (Input.GetMouseButtonDown(0))
            {
                resultPanel.GetComponentInChildren<Button>().Select();
            }
        }

        // The preview refreshes only while its panel is active, so once UpdateTrophyPreview hides
        // it, it stays hidden.
        if (activeTrophyPanel.activeSelf)
        {
            UpdateTrophyPreview();
        }
    }

    void UpdateTrophyPreview()
    {
        if (challengeDone)
        {
            activeTrophyPanel.SetActive(false);
            return;
        }

        // Success is passed as true so the current value is ranked as if the run ended now;
        // currentScore is refreshed as a side effect.
        float previewTrophy = CheckTrophyType(true, out currentScore);
        // For Score the index is the trophy already reached, so one is added to preview the next
        // goal. For example, goals 5, 10, 15 and 7 targets give index 0, shown as silver with "10
        // Targets". For Time and Target a rising time lowers the index, so the raw index already
        // shows the best trophy still reachable.
        if (challengeType == ChallengeType.Score && previewTrophy < 2)
        { 
            previewTrophy += 1;
        }

        // Score has been raised to at least 0, so only the other types reach -1 here, meaning no
        // trophy is left.
        if (previewTrophy == -1)
        {
            activeTrophyPanel.SetActive(false);
        }
        else
        {
            activeTrophyImage.sprite = trophySprites[(int)previewTrophy];

            activeTrophyText.text = FormatScoreText(trophyGoals[(int)previewTrophy]);
        }

    }

    /// <summary>
    /// Times are rounded to hundredths and split into minutes and seconds. For example, 75.456
    /// becomes 75.46; floor(75.46 / 60) is 1 and 75.46 % 60 is 15.46, giving "01:15.46". Negative
    /// times clamp both parts to zero.
    /// </summary>
    string FormatScoreText(float score)
    {
        switch (challengeType)
        {
            case ChallengeType.Score:
                return score + " Targets";
            case ChallengeType.Survival:
                return score + "% Health";
            case ChallengeType.Time:
            case ChallengeType.Target:
                double time = System.Math.Round(score, 2);
                double seconds = System.Math.Max(0, time % 60);
                return string.Format("{0:00}:{1:00.00}", System.Math.Max(0, System.Math.Floor(time / 60)), seconds);
            default:
                return "Error";
        }
    }

    /// <summary>
    /// Uses the first entries of GlobalVars.cats and GlobalVars.playerControllers, and leaves the
    /// player in the respawning state until the countdown calls LetPlayerMove.
    /// </summary>
    void SpawnPlayer()
    {
        //Spawn the player.
        playerInstance = Instantiate(playerPrefab, playerSpawnPoint.transform.position
            , playerPrefab.transform.rotation);
        playerInstance.GetComponentInChildren<ImageActive>().playerNumberImage.sprite = playerNumberSprite;
        playerInstance.GetComponent<Animator>().runtimeAnimatorController = GlobalVars.cats[0].controller;
        playerInstance.GetComponentInChildren<PlayerHealth>().spawnPoint = playerSpawnPoint;

        //Set the input scheme for this player.
        moveScript = playerInstance.GetComponent<MovePlayer>();
        moveScript.myTeam = MovePlayer.Team.blue;
        moveScript.controller = GlobalVars.playerControllers[0];
        // The shared controller's fishing icon is pointed at this player's ImageActive image
        // before SetInteractIcon runs.
        moveScript.controller.fishingIcon = playerInstance.GetComponentInChildren<ImageActive>().GetComponent<Image>();
        moveScript.controller.SetInteractIcon();
        moveScript._currentPlayerState = MovePlayer.PlayerState.respawning;

        playerHealth = playerInstance.GetComponentInChildren<PlayerHealth>();

        if (movingCinemachineCameras != null)
        {
            //Have movingCinemachineCameras cameras follow them.
            foreach (CinemachineVirtualCamera vCam in movingCinemachineCameras)
            {
                if (vCam != null)
                {
                    vCam.Follow = playerInstance.transform;
                }
            }
        }

        Destroy(playerInstance.GetComponent<KeepPlayerOnScreen>());

    }

    /// <summary>
    /// The result is ignored, so any countdown result releases the player.
    /// </summary>
    void LetPlayerMove(bool result)
    {
        moveScript._currentPlayerState = MovePlayer.PlayerState.normal;
    }

    //Clean after a challenge, then open a result screen.
    void HandleResult(bool success)
    {
        // Several ending challenges may report; only the first is handled, and later ones return
        // here.
        if (challengeDone)
        {
            return;
        }
        challengeDone = true;
        moveScript._currentPlayerState = MovePlayer.PlayerState.respawning;

        // A failed run always gets -1, even when its value would have crossed a goal.
        resultTrophy = CheckTrophyType(success, out currentScore);

        // Each branch compares the same value that CheckTrophyType ranked; CompareRecords also
        // stores the trophy index under the challenge name.
        switch (challengeType)
        {
            case ChallengeType.Score:
                if (success)
                {
                    newRecord = ChallengeParameters.CompareRecords(highScoreBoard.Score, resultTrophy);
                }
                PrepareAnalyticData?.Invoke(highScoreBoard.Score, success);
                break;
            case ChallengeType.Survival:
                if (success)
                {
                    newRecord = ChallengeParameters.CompareRecords(playerHealth.GetHealthPercentage(), resultTrophy);
                }
                PrepareAnalyticData?.Invoke(playerHealth.GetHealthPercentage(), success);
                break;
            case ChallengeType.Time:
            case ChallengeType.Target:
                if (success)
                {
                    newRecord = ChallengeParameters.CompareRecords(bestTimeTimer.CurrentTime, resultTrophy);
                }
                PrepareAnalyticData?.Invoke(bestTimeTimer.CurrentTime, success);
                break;
        }

        // Records reach disk only when a successful run set a new best score; a trophy-only
        // improvement stays in memory until the next save.
        if (newRecord && success)
        {
            resultText.text = "New Record!";
            ChallengeParameters.SaveRecordsToFile();
        }
        else if (success)
        {
            resultText.text = "Challenge Complete!";
        }
        else
        {
            resultText.text = "Challenge Failed...";
        }

        resultPanel.SetActive(true);

        DisplayResultData();

        // Selects the first button so keyboard or gamepad input can act on it at once.
        resultPanel.GetComponentInChildren<Button>().Select();
    }

    /// <summary>
    /// Builds the trophy and next-trophy areas from resultTrophy and currentScore, which
    /// HandleResult sets just before calling this.
    /// </summary>
    void DisplayResultData()
    {
        if (resultTrophy >= 0)
        {
            // Bomb indices follow the tooltip order: gold fires 0, 3 and 4, silver fires 1 and 2,
            // and bronze fires 0.
            resultTrophyImage.sprite = trophySprites[(int)resultTrophy];

            if (resultTrophy == 2)
            {
                resultTrophyText.text = "You Got\nthe Gold!";
                if (newRecord)
                {
                    newRecordBombs[0].SetTrigger("Kablam");
                    newRecordBombs[3].SetTrigger("Kablam");
                    newRecordBombs[4].SetTrigger("Kablam");
                }
            }
            else if (resultTrophy == 1)
            {
                resultTrophyText.text = "You Snagged\nthe Silver!";
                if (newRecord)
                {
                    newRecordBombs[1].SetTrigger("Kablam");
                    newRecordBombs[2].SetTrigger("Kablam");
                }
            }
            else
            {
                resultTrophyText.text = "You Bagged\nthe Bronze!";
                if (newRecord)
                {
                    newRecordBombs[0].SetTrigger("Kablam");
                }
            }
        }
        else
        {
            resultTrophyPanel.SetActive(false);
        }

        if (resultTrophy < 2)
        {
            // With no trophy (-1) this previews bronze at index 0; at gold nothing is higher, so
            // the panel is hidden.
            previewTrophyImage.sprite = trophySprites[(int)resultTrophy + 1];

            //Format how close the player got to the next trophy with currentScore & trophyGoal.
            //Display as two forms of time OR time and numeric value.

            if (challengeType == ChallengeType.Score || challengeType == ChallengeType.Survival)
            {
                // Distance is goal minus score. For example, goals 5, 10, 15 and 7 targets give
                // bronze and "3 Targets" left to silver.
                nextResultText.text = FormatScoreText(trophyGoals[(int)resultTrophy + 1] - currentScore);
            }
            else
            {
                // Distance is time minus goal. For example, goals 60, 45, 30 and a time of 50 give
                // bronze and "00:05.00" over the silver time.
                nextResultText.text = FormatScoreText(currentScore - trophyGoals[(int)resultTrophy + 1]);
            }
        }
        else
        {
            nextResultPanel.SetActive(false);
        }
    }

    //Return the index of the trophy goal the challenge crossed for the player.
    float CheckTrophyType(bool success, out float score)
    {
        // Starts at -1 and adds one per goal met, so the index matches the sprites only when goals
        // are listed bronze, silver, gold. For example, Score goals 5, 10, 15 and a score of 12
        // meet two goals, giving 1.
        float trophyIndex = -1;
        
        score = -1;

        switch (challengeType)
        {
            case ChallengeType.Score:
                score = highScoreBoard.Score;
                foreach (float goal in trophyGoals)
                {
                    if (score >= goal)
                    {
                        trophyIndex++;
                    }
                }

                break;

            case ChallengeType.Survival:
                score = playerHealth.GetHealthPercentage();
                foreach (float goal in trophyGoals)
                {
                    if (score >= goal)
                    {
                        trophyIndex++;
                    }
                }
                break;

            case ChallengeType.Time:
            case ChallengeType.Target:
                score = bestTimeTimer.CurrentTime;
                foreach (float goal in trophyGoals)
                {
                    // Goals are upper time limits with a 0.01 allowance, so 45.005 still meets 45.
                    // For example, goals 60, 45, 30 and a time of 40 meet two goals, giving 1.
                    if (score < goal + 0.01f)
                    {
                        trophyIndex++;
                    }
                }
                break;

        }

        // The out score is still set on failure, so callers get the real value alongside -1.
        if (!success)
            return -1;

        return trophyIndex;
    }

    public void RetryButton()
    {
        // Reloads the active scene through SceneTransitionController, which restarts the challenge
        // from Start.
        SceneTransitionController.instance.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void QuitButton()
    {
        SceneTransitionController.instance.LoadScene(lobbySceneName);
    }
}
