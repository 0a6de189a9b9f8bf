/*
 * Runs a match clock that adds frame time to an elapsed counter while timeStarted is set, and
 * writes it to this object's text as minutes and seconds. In countdown mode, reaching zero
 * compares the scoreboards passed to SetScoreBoards. A single leader sets the global win flags and
 * win state. A tie for top score restarts the clock as overtime and raises OvertimeStarted.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class EventTimer : MonoBehaviour
{

    [SerializeField] private float maxTime;

    [SerializeField] private bool countingUp = true;

    [SerializeField] private float overTimeDuration = 30f;

    [SerializeField] private bool survival;

    [SerializeField] private OvertimeText overtimeText;

    [HideInInspector]
    public bool timeStarted;

    [HideInInspector]
    public bool scoreTied;

    private float currentTime_UseProperty;
    /// <summary>
    /// The backing field always holds elapsed time, so when counting down with maxTime 120 and 45
    /// elapsed, this reads as 75.
    /// </summary>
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

    public static event Action OvertimeStarted;

    private TextMeshProUGUI text;

    private List<ScoreBoard> scores;
    private AudioManager audioManager;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        audioManager = AudioManager.instance;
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

    public void SetScoreBoards(List<ScoreBoard> scoreBoards)
    {
        scores = scoreBoards;
    }

    private void SetText()
    {
        // With CurrentTime 75.456 this gives 75.46, then 15.46 seconds and 1 minute, shown as
        // 01:15.46. The Max calls keep an overshoot below zero on the last frame from showing as
        // negative.
        double rounded = Math.Round(CurrentTime, 2);
        double seconds = Math.Max(0, rounded % 60);

        string time = string.Format("{0:00}:{1:00.00}", Math.Max(0, Math.Floor(rounded / 60)), seconds);

        text.text = time;
    }

    private void CheckEnd()
    {
        if (!countingUp && CurrentTime <= 0)
        {
            timeStarted = false;

            FindWinner();
        }
    }

    private void FindWinner()
    {
        // Starting at 0 means a board scoring 0 counts as a tie, so if every board is at 0 the
        // match goes to overtime. A later higher score clears the tie, so 3, 3, 5 ends untied, and
        // 5, 3, 3 is never flagged because only ties with the current leader count.
        int highScore = 0;
        MovePlayer.Team winningTeam = MovePlayer.Team.orangetwo;


        foreach (ScoreBoard board in scores)
        {
            if (board.Score > highScore)
            {
                highScore = board.Score;
                winningTeam = board.scoreBoardTeam;
                scoreTied = false;
            }

            else if (board.Score == highScore)
            {
                scoreTied = true;
            }
        }

        // if highest score is not tied
        if (!scoreTied )
        {
            if (!GlobalVars.isFreeForAll)
            {
                if (winningTeam == MovePlayer.Team.orange)
                {
                    GlobalVars.leftTeamWin = true;
                }

                else if (winningTeam == MovePlayer.Team.blue)
                {
                    GlobalVars.rightTeamWin = true;
                }
            }

            else
            {
                GlobalVars.winningTeamFFA = winningTeam;
            }

            GlobalVars.startWinState = true;
        }

        // if the highest score is tied
        else
        {
            // Setting elapsed to 0 and maxTime to overTimeDuration restarts the countdown from
            // that length, 30 by default.
            CurrentTime = 0;
            maxTime = overTimeDuration;
            timeStarted = true;
            OvertimeStarted?.Invoke();
            overtimeText.DisplayOvertimeText();
            scoreTied = false;
            audioManager.PlaySound("ScoreSound");
        }
    }
}
