/*
 * Measures this object's x distance from where it started and ends the round once that distance
 * reaches endDistance. Hits set the body's x velocity, limited by a cooldown, and remember the
 * hitter. The hitter's team decides self-scores and the free-for-all winner when EndGame writes
 * the outcome to GlobalVars and raises BoulderWin, once per round.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The bomb under a Boulder-tagged object: hits push it along x, and once it has travelled
/// endDistance the side it reached loses the round (left is orange, right is blue).
/// </summary>
public class BombEndGame : MonoBehaviour
{
    public static event Action BoulderWin;

    [HideInInspector]
    public bool isCooldown;

    [SerializeField] private float cooldownTime = 0.5f;
    [SerializeField] private float endDistance = 10f;

    private Rigidbody2D body;
    private float startX;
    private MovePlayer lastHitter;
    private bool gameEnded;

    void Start()
    {
        // GetComponentInParent looks on this object and then its parents, so the bomb may sit
        // under the object that carries the body.
        body = GetComponentInParent<Rigidbody2D>();
        startX = transform.position.x;
    }

    void Update()
    {
        float travelled = transform.position.x - startX;
        if (!gameEnded && Mathf.Abs(travelled) >= endDistance)
        {
            // A negative distance means it went left. With startX 2 and x -8.5 the distance is
            // -10.5, past the default 10, so orange loses.
            EndGame(travelled < 0 ? MovePlayer.Team.orange : MovePlayer.Team.blue);
        }
    }

    public void BombMoveInDirection(float speed, float direction, MovePlayer playerWhoHit)
    {
        if (!isCooldown)
        {
            // Only x is replaced; the current y velocity is kept.
            body.velocity = new Vector2(speed * direction, body.velocity.y);
            lastHitter = playerWhoHit;
            StartCoroutine(Cooldown());
        }
    }

    IEnumerator Cooldown()
    {
        isCooldown = true;
        yield return new WaitForSeconds(cooldownTime);
        isCooldown = false;
    }

    // Declares the win the way ScoreBoard does.
    void EndGame(MovePlayer.Team losingTeam)
    {
        gameEnded = true;
        GlobalVars.startWinState = true;

        if (!GlobalVars.isFreeForAll)
        {
            if (losingTeam == MovePlayer.Team.blue)
            {
                GlobalVars.leftTeamWin = true;
            }
            else
            {
                GlobalVars.rightTeamWin = true;
            }

            if (lastHitter.myTeam == losingTeam)
            {
                GlobalVars.isSelfScore = true;
            }
        }
        else
        {
            GlobalVars.winningTeamFFA = lastHitter.myTeam;
        }

        GlobalVars.WinningPlayer = lastHitter.gameObject;
        BoulderWin?.Invoke();
    }
}
