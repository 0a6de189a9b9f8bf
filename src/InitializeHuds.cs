/*
 * Builds one HUD panel per entry in GlobalVars.players under the object tagged HUD. It wires each
 * panel's scoreboard, powerup display, health display and round stars to that player and to the
 * matching team baskets. After the loop, four-player team games link teammates' boards. The
 * collected scoreboards then go to the event timer and target manager when those are assigned.
 * Initialize must run after GlobalVars.players is filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class InitializeHuds : MonoBehaviour
{
    [SerializeField]
    private GameObject hudPrefab;
    [SerializeField]
    [Tooltip("In Order Of Blank, Nekuro, Hacky, Napoleon")]
    private Sprite[] portraits;
    [SerializeField] [Tooltip("In order of p1, p2, p3, p4 for each color of the score")]
    private Color[] scoreColors;
    [SerializeField] [Tooltip("In order of p1, p2, p3, p4 for each color of the score")]
    private Color[] ffaScoreColors;
    [SerializeField]
    private GameObject blueStarPrefab;
    [SerializeField]
    private GameObject orangeStarPrefab;
    [SerializeField]
    private GameObject neutralStarPrefab;
    [SerializeField]
    private float[] spacingOptions;
    [SerializeField]
    private EventTimer eventTimer;
    [SerializeField]
    private EventTargetManager targetManager;

    private Image hudImage;
    private GameObject hudInstance;
    private Transform playerOneTransform;

    [SerializeField]
    private int maxScoreToWin = 7;

    List<ScoreBoard> scores = new List<ScoreBoard>();

    public void Initialize()
    {
        Debug.Log("Num of players" + GlobalVars.players.Count);
        for (int i = 0; i < GlobalVars.players.Count; i++)
        {
            hudInstance = Instantiate(hudPrefab, FindHud().transform);
            hudImage = FindPortrait();

            // The portrait is chosen by the animator controller's name, so portraits needs four
            // entries. A name matching none of the four keeps the prefab's sprite.
            if (GlobalVars.players[i].GetComponent<Animator>().runtimeAnimatorController.name == "Blank")
            {
                hudImage.sprite = portraits[0];
            }
            if (GlobalVars.players[i].GetComponent<Animator>().runtimeAnimatorController.name == "Nekuro")
            {
                hudImage.sprite = portraits[1];
            }
            if (GlobalVars.players[i].GetComponent<Animator>().runtimeAnimatorController.name == "Hacky")
            {
                hudImage.sprite = portraits[2];
            }
            if (GlobalVars.players[i].GetComponent<Animator>().runtimeAnimatorController.name == "Napoleon")
            {
                hudImage.sprite = portraits[3];
            }

            ScoreBoard scoreBoardScript = hudInstance.GetComponentInChildren<ScoreBoard>();
            HudPowerupManager hudPowerupScript = hudInstance.GetComponentInChildren<HudPowerupManager>();
            MovePlayer.Team team = GlobalVars.players[i].GetComponent<MovePlayer>().myTeam;

            scoreBoardScript.scoreBoardTeam = team;
            scoreBoardScript.MaxScore = maxScoreToWin;

            // Spacing depends only on player count, so every iteration writes the same value to
            // the shared grid.
            hudInstance.GetComponentInParent<GridLayoutGroup>().spacing = new Vector2(GetXSpacing(), 0);

            hudInstance.GetComponentInChildren<TextMeshProUGUI>().overrideColorTags = true;

            // Colour arrays are indexed by player position, so each needs as many entries as there
            // are players.
            if (!GlobalVars.isFreeForAll)
            {
                hudInstance.GetComponentInChildren<TextMeshProUGUI>().color = scoreColors[i];
            }

            else
            {
                hudInstance.GetComponentInChildren<TextMeshProUGUI>().color = ffaScoreColors[i];
            }

            GlobalVars.players[i].GetComponent<MovePlayer>().Score = scoreBoardScript;
            GlobalVars.players[i].GetComponent<MovePlayer>().HudPowerup = hudPowerupScript;

            GameObject[] baskets = GameObject.FindGameObjectsWithTag("Basket");

            foreach(GameObject basket in baskets)
            {
                BasketCatchFish basketScript = basket.GetComponent<BasketCatchFish>();

                // Only baskets of this player's team that already reference a scoreboard are
                // repointed to this one. A basket whose reference is null is left alone.
                if (basketScript.basketTeam == team)
                {
                    if(basketScript.scoreScript != null)
                    {
                        basketScript.scoreScript = scoreBoardScript;
                    }
                }
            }

            RoundStarsManager starsScript = hudInstance.GetComponentInChildren<RoundStarsManager>();

            starsScript.team = team;

            // In team games, a team other than the two orange and two blue values leaves Prefab as
            // the HUD prefab had it.
            if (!GlobalVars.isFreeForAll)
            {
                if (team == MovePlayer.Team.orange || team == MovePlayer.Team.orangetwo)
                {
                    starsScript.Prefab = orangeStarPrefab;
                }

                else if (team == MovePlayer.Team.blue || team == MovePlayer.Team.bluetwo)
                {
                    starsScript.Prefab = blueStarPrefab;
                }
            }

            else
            {
                starsScript.Prefab = neutralStarPrefab;
            }


            // Each stars object is added to the WinCam on the main camera, which must carry one.
            Camera.main.GetComponent<WinCam>().RoundStarsObjects.Add(starsScript.gameObject);

            // Team scoring applies only with three or four players outside free-for-all, so two
            // players score individually.
            if (GlobalVars.players.Count > 2 && !GlobalVars.isFreeForAll)
            {
                scoreBoardScript.UseTeamScoring = true;
            }

            else
            {
                scoreBoardScript.UseTeamScoring = false;
            }


            scores.Add(scoreBoardScript);

            HUDHealth playerHealthScript = hudInstance.GetComponentInChildren<HUDHealth>();
            GlobalVars.players[i].GetComponentInChildren<PlayerHealth>().HudHealthScript = playerHealthScript;

            if (GlobalVars.isFreeForAll)
            {
                GlobalVars.players[i].GetComponent<PlayerKnockBack>().freeForAllScoreboard = scoreBoardScript;
            }

            // Player one's panel is moved to the end after each later panel is made. With three
            // players the order goes [p1], then [p2, p1], then [p2, p3, p1], leaving player one
            // last in the grid.
            if (i == 0)
            {
                playerOneTransform = hudInstance.transform;
            }
            else
            {
                playerOneTransform.SetAsLastSibling();
            }
        }

        if (GlobalVars.players.Count == 4 && !GlobalVars.isFreeForAll)
        {
            FindPairs();
        }

        if (eventTimer != null)
        {
            eventTimer.SetScoreBoards(scores);
        }

        if (targetManager != null)
        {
            targetManager.SetScoreBoards(scores);
        }
    }

    private void FindPairs()
    {
        // Each board is linked to every other board of its team. With two players per team this
        // makes a mutual pair; with more, the last match in list order wins.
        foreach (ScoreBoard s in scores)
        {
            foreach (ScoreBoard p in scores)
            {
                if (p.scoreBoardTeam == s.scoreBoardTeam && p != s)
                {
                    p.PairedBoard = s;
                    s.PairedBoard = p;
                }
            }
        }

    }

    private float GetXSpacing()
    {
        // Player counts 1 to 4 pick spacingOptions 0 to 3, so that array needs four entries. Any
        // other count gives no spacing.
        switch (GlobalVars.players.Count)
        {
            case 1:
                return spacingOptions[0];
            case 2:
                return spacingOptions[1];
            case 3:
                return spacingOptions[2];
            case 4:
                return spacingOptions[3];
            default:
                return 0;
        }
    }

    GameObject FindHud()
    {

        return GameObject.FindGameObjectWithTag("HUD");

    }

    Image FindPortrait()
    {
        // Returns the first child image named AvatarImage, or null when none has that name.
        Image[] childImages = hudInstance.GetComponentsInChildren<Image>();

        foreach (Image image in childImages)
        {
            if (image.name == "AvatarImage")
            {
                return image;
            }
        }
        return null;
    }
}
