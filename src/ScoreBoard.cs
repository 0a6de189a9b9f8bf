/*
 * Holds a score, redraws it every frame and pulses its scale on each gain. When the score reaches
 * MaxScore, it writes win flags to GlobalVars and raises the static ScoreWin event. With
 * UseTeamScoring, IncreaseScore forwards the same points to PairedBoard through
 * IncreasePairedScore, which does not forward again, so the two boards count together without
 * recursing. Either board crossing MaxScore can declare the win.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ScoreBoard : MonoBehaviour
{
    public int Score { get; private set; }
    [HideInInspector]
    public int MaxScore;
    [HideInInspector]
    public bool UseTeamScoring;
    [HideInInspector]
    public ScoreBoard PairedBoard;

    bool winStateStarted;

    [SerializeField]
    float maxScale = 2f, scaleMargin = .1f, effectTime = .5f;

    /// <summary>
    /// Static, so subscribers hear a win from any board.
    /// </summary>
    public static event System.Action ScoreWin;

    TextMeshProUGUI text;

    bool coroutineStarted;

    public MovePlayer.Team scoreBoardTeam;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = "0";
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed from Score every frame, so the "0" set in Start shows only until the first
        // Update.
        text.text = Score.ToString();
    }

    /// <summary>
    /// The paired board is updated before this one. Example: MaxScore 5, both boards at 4, add 2.
    /// The paired board reaches 6, clamps to 5 and declares the win, setting its own
    /// winStateStarted and that of its own PairedBoard. If that PairedBoard points back here, this
    /// board then reaches 6 and stays unclamped without declaring again.
    /// </summary>
    public void IncreaseScore(int pointsToAdd, MovePlayer winningPlayerMoveScript, bool isSelfScore)
    {
        if (UseTeamScoring)
            PairedBoard.IncreasePairedScore(pointsToAdd, winningPlayerMoveScript, isSelfScore);

        Score += pointsToAdd;

        if (!coroutineStarted)
        {
            StartCoroutine(ScoreEffects());
        }
        // The flag is set first so a later crossing on this board cannot declare a second win, and
        // the score is clamped to MaxScore.
        if (Score >= MaxScore && !winStateStarted)
        {
            winStateStarted = true;
            GlobalVars.startWinState = true;
            Score = MaxScore;

            // In team mode, orange sets the left flag and blue sets the right flag; any other team
            // sets neither. Free-for-all records the team instead.
            if (!GlobalVars.isFreeForAll)
            {
                if (scoreBoardTeam == MovePlayer.Team.orange)
                {
                    GlobalVars.leftTeamWin = true;
                }
                else if (scoreBoardTeam == MovePlayer.Team.blue)
                {
                    GlobalVars.rightTeamWin = true; //Oh boy this is a mess...
                }

            }

            else
            {
                GlobalVars.winningTeamFFA = scoreBoardTeam;
            }

            // Written only when true, so a false value never clears an earlier true.
            if (isSelfScore)
            {
                GlobalVars.isSelfScore = isSelfScore;
            }

            // winningPlayerMoveScript must be non-null whenever a gain crosses MaxScore.
            GlobalVars.WinningPlayer = winningPlayerMoveScript.gameObject;
            if (ScoreWin != null)
                ScoreWin();

        }
    }

    public void IncreasePairedScore(int pointsToAdd, MovePlayer winningPlayerMoveScript, bool isSelfScore)
    {
        Score += pointsToAdd;

        if (!coroutineStarted)
        {
            StartCoroutine(ScoreEffects());
        }
        // The pair declares one win between them: whichever board declares marks both.
        if (Score >= MaxScore && !winStateStarted)
        {
            winStateStarted = PairedBoard.winStateStarted = true;
            Score = MaxScore;

            GlobalVars.startWinState = true;

            if (!GlobalVars.isFreeForAll)
            {
                if (scoreBoardTeam == MovePlayer.Team.orange)
                {
                    GlobalVars.leftTeamWin = true;
                }
                else if (scoreBoardTeam == MovePlayer.Team.blue)
                {
                    GlobalVars.rightTeamWin = true; //Oh boy this is a mess...
                }
            }
            else
            {
                GlobalVars.winningTeamFFA = scoreBoardTeam;
            }

            if (isSelfScore)
            {
                GlobalVars.isSelfScore = isSelfScore;
            }

            GlobalVars.WinningPlayer = winningPlayerMoveScript.gameObject;
            if (ScoreWin != null)
                ScoreWin();
        }
    }

    /// <summary>
    /// Each frame, the scale moves a fixed fraction effectTime toward the target until it is within
    /// scaleMargin, then snaps to it. Example with maxScale 2, margin 0.1, effectTime 0.5: 1 → 1.5
    /// → 1.75 → 1.875 → 1.9375, snap to 2. Then 1.5 → 1.25 → 1.125 → 1.0625, snap to 1. Steps are
    /// per frame, so the duration depends on frame rate, and gains during a pulse do not restart
    /// it.
    /// </summary>
    IEnumerator ScoreEffects()
    {
        coroutineStarted = true;
        // Copies the current scale so z keeps its value; only x and y are driven.
        Vector3 newScale = transform.localScale;
        while (this.transform.localScale.x < maxScale - scaleMargin || this.transform.localScale.y < maxScale - scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, maxScale, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, maxScale, effectTime);
            transform.localScale = newScale;
            yield return null;
        }
        newScale.x = maxScale;
        newScale.y = maxScale;
        transform.localScale = newScale;


        while (transform.localScale.x > 1 + scaleMargin || this.transform.localScale.y > 1 + scaleMargin)
        {
            newScale.x = Mathf.Lerp(transform.localScale.x, 1, effectTime);
            newScale.y = Mathf.Lerp(transform.localScale.y, 1, effectTime);
            transform.localScale = newScale;
            yield return null;
        }
        newScale.x = 1;
        newScale.y = 1;
        transform.localScale = newScale;

        coroutineStarted = false;
    }

}
