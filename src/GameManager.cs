/*
 * Builds a fight scene on load. It creates the audio manager if none exists, spawns a player for
 * each joined controller (only the tied players in sudden death), and sets each player's number
 * sprite, animator, team, facing, controller and spawn point. It then makes all players ignore
 * each other's box colliders and starts the camera's fight countdown. Every frame it watches
 * GlobalVars.players, and when the list holds exactly one player it records that player as the
 * winner, raises startWinState and removes the death plane.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
   [SerializeField]
   private GameObject playerPrefab;
   [SerializeField]
   private Transform[] playerSpawnPoints;
   [SerializeField]
   private Sprite[] teamNumberSprites;
   [SerializeField]
   private Sprite[] ffaNumberSprites;
   [SerializeField]
   private Sprite ps4Icon;
   [SerializeField]
   private Sprite xboxIcon;
   [Tooltip("Blank, then Nekuro, then Hacky, then Napoleon")]
   [SerializeField]
   private RuntimeAnimatorController[] animatorControllers;

   private PlayerCam playerCamScript;

   [SerializeField]
   private GameObject levelLeafParticles;
   [SerializeField]
   private GameObject audioPrefab;
   [SerializeField]
   private int maxScoreToWin;

   private bool pleaseDontMakeInfiniteStars;

   private GameObject playerInstance;
   private Image image;
   private MovePlayer moveScript;
   private int sdPlayers;
   private ImageActive imageActive;
   private InitializeHuds hud;
   private int numOfControllersJoined;

   private void Awake()
   {
     //Instantiate audio manager if there isn't one in the scene yet.
     if(AudioManager.instance== null)
     {
        Instantiate(audioPrefab);
     }

      // Camera.main must exist and carry a PlayerCam somewhere among its children.
      playerCamScript = Camera.main.GetComponentInChildren<PlayerCam>();
      GlobalVars.isJoinScreen = false;
      // For every spawned index p below this count, playerSpawnPoints, the number sprite arrays
      // and GlobalVars.cats must have an entry at p.
      numOfControllersJoined = GlobalVars.numOfControllers;
      
      //Set up things.
      SpawnPlayers();
      // Runs after SpawnPlayers because it iterates GlobalVars.players, which SpawnPlayers fills.
      IgnoreCollisions();
      hud = GetComponent<InitializeHuds>();
      // Initialized after the players exist, and before the countdown starts.
      hud.Initialize();

      //Start counting down for round start.
      StartCoroutine(playerCamScript.StartFightCountDown());
   }

   private void SpawnPlayers()
   {
        for(int p = 0; p < numOfControllersJoined; p++)
        {
            // In sudden death, only the indices flagged in tiedPlayers get a player; the spawn
            // point for each is still chosen by index.
            if (!GlobalVars.suddenDeath || GlobalVars.tiedPlayers[p])
            {
                playerInstance = Instantiate(playerPrefab, playerSpawnPoints[p].transform.position, playerPrefab.transform.rotation);
                imageActive = playerInstance.GetComponentInChildren<ImageActive>();

                //Apply team player number to instantiated player.
                if (!GlobalVars.isFreeForAll) imageActive.playerNumberImage.sprite =
                        teamNumberSprites[p];
                else imageActive.playerNumberImage.sprite = ffaNumberSprites[p];

                //Apply correct player model.
                playerInstance.GetComponent<Animator>().runtimeAnimatorController = GlobalVars.cats[p].controller;

                //Apply player team.
                moveScript = playerInstance.GetComponent<MovePlayer>();
                // Team mode pairs the indices: 0 and 3 are blue, and 1 and 2 are orange.
                if (!GlobalVars.isFreeForAll)
                {
                    if (p == 1 || p == 2)
                        moveScript.myTeam = MovePlayer.Team.orange;
                    else if (p == 0 || p == 3)
                        moveScript.myTeam = MovePlayer.Team.blue;
                }
                else
                {
                    // Free-for-all gives each index its own team; an index outside 0 to 3 keeps
                    // the orange default.
                    MovePlayer.Team assignTeam = MovePlayer.Team.orange;
                    switch (p)
                    {
                        case 0: assignTeam = MovePlayer.Team.blue; break;
                        case 1: assignTeam = MovePlayer.Team.orange; break;
                        case 2: assignTeam = MovePlayer.Team.orangetwo; break;
                        case 3: assignTeam = MovePlayer.Team.bluetwo; break;
                    }
                    moveScript.myTeam = assignTeam;
                }

                //Flip characters right depending on spawn location.
                if (playerSpawnPoints[p].transform.position.x > 0.0f)
                {
                    playerInstance.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                    imageActive.playerNumberImage.transform.localScale = playerInstance.transform.localScale;
                }
                else if (playerSpawnPoints[p].transform.position.x <= 0.0f)
                {
                    playerInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    imageActive.playerNumberImage.transform.localScale = playerInstance.transform.localScale;
                }

                //Assigns correct controller.
                foreach (ConnectControllers cc in GlobalVars.playerControllers)
                {
                    // playerNum is 1-based while p is 0-based; if several controllers match, the
                    // last one in the list wins.
                    if (cc.playerNum == p + 1)
                    {
                        moveScript.controller = cc;
                    }
                }

                // Every spawned player needs a matching controller; with none, controller is null
                // here.
                moveScript.controller.fishingIcon = playerInstance.GetComponentInChildren<ImageActive>().GetComponent<Image>();
                moveScript.controller.SetInteractIcon();
                // The health component keeps its spawn point, and this is set for every spawned
                // player.
                playerInstance.GetComponentInChildren<PlayerHealth>().spawnPoint = playerSpawnPoints[p];

                playerInstance.GetComponent<LeafWhenKO>().leafParticles = levelLeafParticles;

                //Special animations if sudden death.
                if (GlobalVars.suddenDeath)
                {
                    // In sudden death, every player starts already holding a swordfish.
                    playerInstance.GetComponent<PlayerHasFishManager>().playerHasFish = true;
                    playerInstance.GetComponent<PlayerHasFishManager>().fishType = PlayerHasFishManager.Fish.swordFish;
                    sdPlayers++;
                }

                // This list feeds IgnoreCollisions and the last-player-standing check in Update.
                GlobalVars.players.Add(playerInstance);
            }
        }
   }

   private void IgnoreCollisions()
   {
        //Ignore collision between player box colliders.
      foreach(GameObject p in GlobalVars.players)
      {
            // Every ordered pair is passed, including each player with itself, so four players
            // make 16 calls.
            for (int i = 0; i < GlobalVars.players.Count; i++)
            {
               Physics2D.IgnoreCollision(p.GetComponent<BoxCollider2D>(), GlobalVars.players[i].GetComponent<BoxCollider2D>());
            }
        }
   }

   private void Update()
   {
		// The flag keeps the win setup from running again on every later frame while one player
		// remains.
		if (GlobalVars.players.Count == 1 && !pleaseDontMakeInfiniteStars)
		{
			pleaseDontMakeInfiniteStars = true;
			// The last remaining player's team becomes the free-for-all winning team.
			GlobalVars.winningTeamFFA = GlobalVars.players[0].GetComponent<MovePlayer>().myTeam;
			GlobalVars.WinningPlayer = GlobalVars.players[0];
			GlobalVars.startWinState = true;
            DeathPlane deathPlane = FindObjectOfType<DeathPlane>();
            // The death plane is destroyed only if one is found in the scene.
            if (deathPlane != null) Destroy(deathPlane.gameObject);
		}
    }
}
