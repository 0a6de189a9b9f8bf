/*
 * Runs the end-of-round and end-of-game sequence once GlobalVars.startWinState is raised. In
 * multiplayer, Update records the round winner with the RoundManager, then starts either
 * StartNewRound (star animation, frozen players, next round after three seconds) or StartWinState.
 * StartWinState picks the winning players and, unless a free-for-all ends tied, sets
 * startWinCamera. From then on Update reapplies the winner text, hidden scoreboard and zoomed win
 * camera every frame, and spawns the win particles once. A free-for-all tie instead loads the
 * sudden-death level.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement; 
using UnityEngine.U2D;
using UnityEngine.UI;

public class WinCam : MonoBehaviour
{
    [SerializeField] CinemachineBrain myBrain;
    [SerializeField]
    CinemachineVirtualCamera currentCam;
    [SerializeField]
    CinemachineVirtualCamera winCam;
    PixelPerfectCamera ppuCam;
    /// <summary>
    /// Orthographic size is half the visible height, so 81/16 = 5.0625 gives 10.125 units tall;
    /// against the 162-pixel reference height that works out to 162 / 10.125 = 16 pixels per unit.
    /// </summary>
    float wcSize = 81f/16f;
    /// <summary>
    /// Reference resolution handed to the PixelPerfectCamera when the win camera takes over; 288 by
    /// 162 keeps a 16:9 ratio.
    /// </summary>
    Vector2 wcResolution = new Vector2(288,162);
    [SerializeField]
    private List<Image> allPanels = new List<Image>();
    [SerializeField]
    TextMeshProUGUI[] scores;
    [SerializeField]
    GameObject winParticles;
    [SerializeField]
    bool isSinglePlayer;
    TextMeshProUGUI winText;
    [SerializeField]
    TMP_ColorGradient orangeGradient;
    [SerializeField]
    TMP_ColorGradient blueGradient;
    /// <summary>
    /// Child PlayerCam that plays the round victory celebration; it is only looked up in
    /// multiplayer, and the single-player path never reaches the code that uses it.
    /// </summary>
    PlayerCam declareNewRoundCam;
    /// <summary>
    /// Camera of the first winning player, set by SetGameWinner and used to slow that player's
    /// movement when the win camera starts.
    /// </summary>
    PlayerCam playerCam;
    private RoundStarsManager starScript;
    [HideInInspector]
    [Tooltip("Each score has this gameobject as a child that can spawn stars")]
    public List<GameObject> RoundStarsObjects = new List<GameObject>();
    private RoundManager roundManager;
    /// <summary>
    /// Scene name passed to RoundManager.StartNewRound when a free-for-all game ends tied.
    /// </summary>
    private string suddenDeathLevelName = "SuddenDeathLevel";
    /// <summary>
    /// Filled by SetGameWinner; element 0 is the player the win camera follows and whose text
    /// announces the win.
    /// </summary>
    private List<GameObject> winningPlayers = new List<GameObject>();
    /// <summary>
    /// Set once StartWinState finishes without a tie; Update then reapplies the win presentation
    /// every frame.
    /// </summary>
    private bool startWinCamera;
    /// <summary>
    /// Guards the particle spawn so only one instance is created while startWinCamera stays true.
    /// </summary>
    private bool particlesPlaying;
    /// <summary>
    /// Only FindWinningTeam writes this, so it stays false outside free-for-all games.
    /// </summary>
    bool tie;
    AudioManager audioManager;

    // Start is called before the first frame update
    private void Start()
    {
        audioManager = AudioManager.instance;
        if(!isSinglePlayer){
            roundManager = GameObject.FindGameObjectWithTag("RoundManager").GetComponent<RoundManager>();
            declareNewRoundCam = GetComponentInChildren<PlayerCam>();
            declareNewRoundCam.roundManager = roundManager;
            // In multiplayer the gradients come from the child PlayerCam, replacing whatever was
            // set in the inspector.
            orangeGradient = declareNewRoundCam.orangeGradient;
            blueGradient = declareNewRoundCam.blueGradient;
        }
        ppuCam = GetComponent<PixelPerfectCamera>();

    }

    // Update is called once per frame
    void Update()
    {
        // The flag is consumed in a single frame: it is cleared right after the coroutine starts,
        // so each round or game end is handled once.
        if(GlobalVars.startWinState){
            if(!isSinglePlayer){
                SetRoundWinner();
                // SetRoundWinner has already recorded this round, so CanStartANewRound can decide
                // between another round and the final win.
                if(roundManager.CanStartANewRound()){
                    StartCoroutine(StartNewRound());
                }else{
                    StartCoroutine(StartWinState());
                }

            }else{
                StartCoroutine(StartWinState());
            }
            GlobalVars.startWinState = false;
        }

        if(startWinCamera){
            SetTextToDeclareWinner();
            // Scores stay visible during sudden death.
            if(scores != null && !GlobalVars.suddenDeath){
               MakeScoreInvisible();
            }
            StartMoveCamera();
            if(!particlesPlaying){
                GameObject particles = Instantiate(winParticles);
                particles.transform.position = transform.position;
                // FollowTarget keeps the particles on this object as the camera moves.
                particles.GetComponent<FollowTarget>().Target = transform;
                particles.GetComponent<ParticleSystem>().Play();
                particlesPlaying = true;
            }
        }
    }

    IEnumerator StartNewRound(){
        declareNewRoundCam.gameObject.SetActive(true);
        GetStarScriptBasedOnWhoWon();
        starScript.AnimateNewStarIn();
        // Players are frozen during the three-second celebration, before RoundManager starts the
        // next round.
        StopMove();
        audioManager.PlaySound("VictorySound");
        yield return new WaitForSeconds(3f);
        if(roundManager != null){
            roundManager.StartNewRound();
        }
        
    }
    private void StopMove(){
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach(GameObject player in players){
            player.gameObject.GetComponent<MovePlayer>().canMove = false;
        }
    }

    IEnumerator StartWinState(){
        audioManager.PlaySound("VictorySound");
        SetGameWinner();
        if(!isSinglePlayer){
            GetStarScriptBasedOnWhoWon();
            if(starScript != null){
                starScript.AnimateNewStarIn();
            }
            // The two-second wait lets the new round star animate before the win camera or sudden
            // death begins.
            yield return new WaitForSeconds(2);
        }
        if(!tie){
            startWinCamera = true;
            // The slowdown coroutine runs on the winner's PlayerCam, not on this object.
            playerCam.StartCoroutine(playerCam.SlowDownMove());
            GlobalVars.startWinState = false;
        }else{
            roundManager.StartNewRound(suddenDeathLevelName);
        }
    }
    /// <summary>
    /// Gets the star script of the star object based on which team won the round.
    /// </summary>
    private void GetStarScriptBasedOnWhoWon(){
        // The left team maps to orange and the right team to blue, as in SetRoundWinner. If
        // several star objects match, the last one in RoundStarsObjects is kept; if none match,
        // starScript keeps its previous value.
        if(!GlobalVars.isFreeForAll){
            if(GlobalVars.leftTeamWin){
                StartCoroutine(declareNewRoundCam.RoundVictory("ORANGE")); //Starts the victory celebration for the orange team
                foreach(GameObject star in RoundStarsObjects){
                    if(star.GetComponent<RoundStarsManager>().team == MovePlayer.Team.orange){
                        starScript = star.GetComponent<RoundStarsManager>();
                    }
                }
            }else if(GlobalVars.rightTeamWin){
                StartCoroutine(declareNewRoundCam.RoundVictory("BLUE")); //Starts the victory celebration for the blue team
                foreach(GameObject star in RoundStarsObjects){
                    if(star.GetComponent<RoundStarsManager>().team == MovePlayer.Team.blue){
                        starScript = star.GetComponent<RoundStarsManager>();
                    }
                }
            }
        }else{
            foreach(GameObject star in RoundStarsObjects){
                // Null entries are skipped only in free-for-all mode.
                if(star != null && star.GetComponent<RoundStarsManager>().team ==GlobalVars.winningTeamFFA){
                    starScript = star.GetComponent<RoundStarsManager>();
                }
            }
        }
        
        
    }

    private void StartMoveCamera(){
        winCam.gameObject.SetActive(true);
        currentCam.gameObject.SetActive(false);
        winCam.Follow = winningPlayers[0].transform;
        // The main camera size is set as well as the virtual camera lens, so both agree with the
        // pixel-perfect reference resolution.
        ppuCam.refResolutionX = (int)wcResolution.x;
        ppuCam.refResolutionY = (int)wcResolution.y;
        Camera.main.orthographicSize = wcSize;
        winCam.m_Lens.OrthographicSize = wcSize;
        // A single-player win has no star, so no star canvas to switch.
        if(starScript != null){
            starScript.GetComponentInParent<Canvas>().renderMode = RenderMode.WorldSpace;
        }
    }
    /// <summary>
    /// Sets the text  for the winning player and changes the color. 
    /// </summary>
    private void SetTextToDeclareWinner(){
        // Uses the first TextMeshProUGUI found under the winning player.
        winText = winningPlayers[0].gameObject.GetComponentInChildren<TextMeshProUGUI>();
        winText.color = Color.white;
        // The assignments run in order and later ones win. Two controllers or free-for-all give
        // "Player N Wins!", four-controller team games give a team name, and one controller always
        // ends on "Mission Complete!".
        if(GlobalVars.numOfControllers == 2 || GlobalVars.isFreeForAll){
            winText.text = "Player " + winningPlayers[0].gameObject.GetComponent<MovePlayer>().controller.playerNum + " Wins!";
        }
        if(winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.orange ||winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.orangetwo){
            winText.colorGradientPreset = orangeGradient;
        }else if(winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.blue ||winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.bluetwo){
            winText.colorGradientPreset =blueGradient;
        }
        // Players on orangetwo or bluetwo get a gradient above but no team text here, so their
        // text keeps its earlier value.
        if(GlobalVars.numOfControllers == 4 && !GlobalVars.isFreeForAll){
            if(winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.orange){
                winText.text ="Orange Team Wins!";
            }else if(winningPlayers[0].gameObject.GetComponent<MovePlayer>().myTeam == MovePlayer.Team.blue){
                winText.text = "Blue Team Wins!";
            }
        }
        
        if(GlobalVars.numOfControllers == 1){
            winText.text = "Mission Complete!";
        }
    }
    /// <summary>
    /// The score object will have two parents - the text and the panel. This gets the panel object of the text and disables it and the text. 
    /// </summary>
    private void MakeScoreInvisible(){
        for (int i = 0; i < scores.Length; i++){
            if(scores[i]!=null){
                // GetComponentInParent returns the nearest Image on the score or its ancestors;
                // that panel is disabled along with the text.
                Image panel = scores[i].GetComponentInParent<Image>();
                if(panel != null){
                    allPanels.Add(panel);
                }           
            }
        }
        foreach(TextMeshProUGUI score in scores){
           score.enabled = false;
        }
        if(allPanels.Count != 0){
            foreach (Image p in allPanels){
                p.enabled = false;
            }
        }
        // Round star objects are deactivated too; StartMoveCamera separately switches the winning
        // star's canvas to world space.
        if(RoundStarsObjects != null){
            foreach(GameObject obj in RoundStarsObjects){
                if(obj != null){
                    obj.SetActive(false);
                }
            }
        }
    }
    private void SetRoundWinner(){
        if(!GlobalVars.isFreeForAll){
            // Both flags are checked on their own, so if both were set, the blue call would come
            // last.
            if(GlobalVars.leftTeamWin){
                roundManager.SetWinnerOfRound(MovePlayer.Team.orange);
            }
            if(GlobalVars.rightTeamWin){
                roundManager.SetWinnerOfRound(MovePlayer.Team.blue);
            }
        }else{
                roundManager.SetWinnerOfRound(GlobalVars.winningTeamFFA);
        }
    }

    private void SetGameWinner(){ 
        if(!isSinglePlayer){
            if(!GlobalVars.isFreeForAll){
                // Equal round counts match neither branch and add no player.
                if(roundManager.roundsWonLeftTeam > roundManager.roundsWonRightTeam){
                    if(GlobalVars.numOfControllers == 2){
                        // With two controllers the left team's winner is players[1] and the right
                        // team's is players[0].
                        winningPlayers.Add(GlobalVars.players[1].gameObject);
                    }
                    if(GlobalVars.numOfControllers ==4){
                        // Outside self-score games, GlobalVars.WinningPlayer goes in first and so
                        // becomes the camera and text target; with self-score, players[1] is
                        // first.
                        if(!GlobalVars.isSelfScore){
                            winningPlayers.Add(GlobalVars.WinningPlayer.gameObject);
                        }
                        winningPlayers.Add(GlobalVars.players[1].gameObject);
                        winningPlayers.Add(GlobalVars.players[2].gameObject);
                    }
                }else if(roundManager.roundsWonRightTeam > roundManager.roundsWonLeftTeam){
                    if(GlobalVars.numOfControllers == 2){
                        winningPlayers.Add(GlobalVars.players[0].gameObject);
                    }
                    if(GlobalVars.numOfControllers == 4){
                        if(!GlobalVars.isSelfScore){
                            winningPlayers.Add(GlobalVars.WinningPlayer.gameObject);
                        }
                        winningPlayers.Add(GlobalVars.players[0].gameObject);
                        winningPlayers.Add(GlobalVars.players[3].gameObject);
                    }
                }
            
            }else{
                // Called for its effect on tie and GlobalVars.tiedPlayers; the player itself is
                // chosen from GlobalVars.winningTeamFFA.
                FindWinningTeam();
                if(!tie){
                    //Adds the first player of the winning team to the player list 
                    foreach(GameObject player in GlobalVars.players){
                        if(player.GetComponent<MovePlayer>().myTeam == GlobalVars.winningTeamFFA){
                            winningPlayers.Add(player);
                            break;
                        }
                    }
                }else{
                    Debug.Log("Tie.");
                    GlobalVars.suddenDeath = true;
                }
                
            }
        }else{
            // Single-player always shows players[0] as the winner.
            winningPlayers.Add(GlobalVars.players[0].gameObject);
        }
        if(!tie){
            playerCam = winningPlayers[0].GetComponentInChildren<PlayerCam>();
            if(!isSinglePlayer){
                playerCam.roundManager = roundManager;
            }  
        }
        
    }
    private MovePlayer.Team FindWinningTeam(){
       // Teams 0 to 3 are read as MovePlayer.Team values. Because mostWins starts at 0, a team with
       // no wins can only count as tied, and if nobody has won, tie ends true.
       MovePlayer.Team winningTeam = MovePlayer.Team.orange;
       int mostWins = 0;
       for (int i = 0; i < 4; i++){
            int wins =  roundManager.GetRoundsWon((MovePlayer.Team)i);
            // A strict new maximum clears every flag and marks only the leader; an equal count
            // adds a flag and sets tie. Example with wins 2,3,3,1: team 0 leads, team 1 overtakes
            // and clears, team 2 ties, and team 3 changes nothing. The result is team 1, with tie
            // true and slots 0 and 3 flagged.
            if(wins > mostWins){
                mostWins = wins;
                tie = false;
                winningTeam = (MovePlayer.Team)i;
                //Clears all tied flags
                for (int b = 0; b < 4; b++){
                    GlobalVars.tiedPlayers[b] = false;
                }
                // Team index maps to a player slot by swapping pairs: 0→1, 1→0, 2→3, 3→2.
                switch(i){
                    case 0:
                        GlobalVars.tiedPlayers[1] = true;
                        break;
                    case 1:
                        GlobalVars.tiedPlayers[0] = true;
                        break;
                    case 2:
                        GlobalVars.tiedPlayers[3] = true;
                        break;
                    case 3:
                        GlobalVars.tiedPlayers[2] = true;
                        break;
                    default:
                        break;
                }
            }else if(wins == mostWins){
                switch(i){
                    case 0:
                        GlobalVars.tiedPlayers[1] = true;
                        break;
                    case 1:
                        GlobalVars.tiedPlayers[0] = true;
                        break;
                    case 2:
                        GlobalVars.tiedPlayers[3] = true;
                        break;
                    case 3:
                        GlobalVars.tiedPlayers[2] = true;
                        break;
                    default:
                        break;
                }
                tie = true;
            }
        }
        // Returns the first team to reach the top count, or orange when no team has won.
        return winningTeam;
    }
}
