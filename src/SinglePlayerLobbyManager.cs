/*
 * Sets up the single-player lobby. It ensures an AudioManager exists, loads challenge records on a
 * first visit, and fills the shared cat list and the spawn points (the main point first, then each
 * direct child of doorsParent). With no registered controller, it waits for a jump press, spawns
 * one blue player bound to that controller and registers it globally. Otherwise it respawns that
 * player at the stored challenge door with the stored controller and the first cat. Either way the
 * cameras follow the player and its KeepPlayerOnScreen component is removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;

public class SinglePlayerLobbyManager : MonoBehaviour
{
    [Header("Player Information")]
    [SerializeField] Transform playerSpawnPoint;
    [SerializeField] GameObject playerPrefab;
    [SerializeField] RuntimeAnimatorController[] playerAnimatorController;
    [SerializeField] Sprite[] ps4Icon;
    [SerializeField] Sprite[] xboxIcon;
    [SerializeField] Sprite[] keyboardOneIcon;
    [SerializeField] Sprite[] keyboardTwoIcon;
    [SerializeField] Sprite playerNumberSprite;
    [SerializeField] GameObject joinPanel;
    [Header("Cameras")]
    [SerializeField] List<CinemachineVirtualCamera> movingCinemachineCameras;
    [SerializeField] GameObject audioPrefab;
    [SerializeField] Transform doorsParent;

    GameObject playerInstance;
    Image image;
    MovePlayer moveScript;
    int doorNumber;
    List<string> joinButtons = new List<string>();
    // Shared with JoinScreen.
    internal static readonly string[] joinButtonNames = { "XboxJump1", "XboxJump2", "XboxJump3", "XboxJump4",
        "Ps4Jump1", "Ps4Jump2", "Ps4Jump3", "Ps4Jump4", "KeyboardJump1", "KeyboardJump2" };

    public List<Transform> playerSpawnPoints = new List<Transform>();

    private void Awake()
    {
        if (AudioManager.instance == null)
        {
            Instantiate(audioPrefab);
        }

        // An empty controller list marks a first visit here and again in Start.
        if (GlobalVars.playerControllers.Count < 1)
        {
            ChallengeParameters.LoadRecordsFromFile();
        }
        // Runs in Awake so Cats is filled before Start's InitListOfChars indexes it.
        GlobalVars.Cats = playerAnimatorController.ToList<RuntimeAnimatorController>();
    }
    // Start is called before the first frame update
    void Start()
    {
        InitializeSpawnPoints();
        InitListOfChars();

        GlobalVars.isJoinScreen = false;
        GlobalVars.isSinglePlayer = true;
        if (GlobalVars.playerControllers.Count < 1)
        {
            // Index 0 is playerSpawnPoint, because InitializeSpawnPoints adds it first.
            doorNumber = 0;
            joinButtons.AddRange(joinButtonNames);
        }
        else
        {
            // Indexes playerSpawnPoints, so 1 is the first door child of doorsParent, 2 the
            // second, and so on.
            doorNumber = ChallengeParameters.challengeDoorNumber;
            SpawnPlayer();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Join input is polled only until a player exists.
        if (playerInstance == null)
        {
            for (int i = 0; i < joinButtons.Count; i++)
            {
                if (Input.GetButtonDown(joinButtons[i]))
                {
                    if (JoystickIsAvailableToJoin(joinButtons[i]))
                    {
                        SpawnPlayer(joinButtons[i]);
                        RemoveOtherJoinOptionsForJoystick(joinButtons, joinButtons[i]);
                    }
                }
            }
        }
    }

    void InitializeSpawnPoints()
    {
        playerSpawnPoints.Add(playerSpawnPoint);
        foreach (Transform door in doorsParent.GetComponentsInChildren<Transform>())
        {
            // GetComponentsInChildren also returns doorsParent itself and any grandchildren; the
            // parent test keeps direct children only, in hierarchy order.
            if (door.parent == doorsParent)
            {
                playerSpawnPoints.Add(door);
            }
        }
    }
    /// <summary>
    /// Needs at least four animator controllers in playerAnimatorController, or indexing Cats
    /// throws. The list outlives the scene, so a later visit keeps its four entries and the cats
    /// picked in them.
    /// </summary>
    internal static void InitListOfChars()
    {
        if (GlobalVars.cats.Count > 0)
        {
            return;
        }
        GlobalVars.cats.Add(new CatPlayer("P1", GlobalVars.Cats[0]));
        GlobalVars.cats.Add(new CatPlayer("P2", GlobalVars.Cats[1]));
        GlobalVars.cats.Add(new CatPlayer("P3", GlobalVars.Cats[2]));
        GlobalVars.cats.Add(new CatPlayer("P4", GlobalVars.Cats[3]));
    }

    internal static bool JoystickIsAvailableToJoin(string joinName)
    {
        // The last character is the slot digit, so "Ps4Jump3" gives index 2.
        string slotDigit = joinName.Substring(joinName.Length - 1, 1);
        int joystickIndex = int.Parse(slotDigit) - 1;
        if (joinName.Contains("Keyboard"))
        {
            // Keyboard slots return before the joystick list is read.
            return true;
        }
        // Input.GetJoystickNames must hold an entry at this index, or indexing it throws.
        string joystickName = Input.GetJoystickNames()[joystickIndex];

        // A Ps4 button is refused when that joystick's name is exactly 33 characters long, and an
        // Xbox button when it is 19; every other case may join.
        if (joinName.Contains("Ps4") && joystickName.Length == 33)
        {
            return false;
        }
        else if(joinName.Contains("Xbox") && joystickName.Length == 19)
        {
            return false;
        }
        return true;
    }

    internal static void RemoveOtherJoinOptionsForJoystick(List<string> joinButtons, string joinName)
    {
        // Each keyboard slot stands alone, so only the pressed keyboard name is dropped.
        if (joinName.Contains("Keyboard"))
        {
            joinButtons.Remove(joinName);
            return;
        }

        string slotDigit = joinName.Substring(joinName.Length - 1, 1);
        int slotNumber = int.Parse(slotDigit);
        
        for (int i = 0; i < joinButtons.Count; i++)
        {
            if (joinButtons[i].Contains("Keyboard"))
            {
                continue;
            }
            // Matches on the digit anywhere in the name, so slot 2 drops XboxJump2 and Ps4Jump2
            // while the keyboard names are skipped above.
            if (joinButtons[i].Contains(slotNumber.ToString()))
            {
                joinButtons.RemoveAt(i);
            }
        }
    }
    void SpawnPlayer(string joinName)
    {
        playerInstance = Instantiate(playerPrefab, playerSpawnPoints[doorNumber].transform.position, playerPrefab.transform.rotation);
        image = playerInstance.GetComponentInChildren<ImageActive>().gameObject.GetComponent<Image>();
        moveScript = playerInstance.GetComponent<MovePlayer>();
        moveScript.myTeam = MovePlayer.Team.blue;
        moveScript.controller = new ConnectControllers(image, ps4Icon, xboxIcon, keyboardOneIcon, keyboardTwoIcon, 1, joinName);
        playerInstance.GetComponent<Animator>().runtimeAnimatorController = playerAnimatorController[0];
        playerInstance.GetComponentInChildren<ImageActive>().playerNumberImage.sprite = playerNumberSprite;
        moveScript._currentPlayerState = MovePlayer.PlayerState.dying; // forces player to recognize current ability as current
        moveScript.curCharIndex = 0;
        foreach (var vCam in movingCinemachineCameras)
        {
            vCam.Follow = playerInstance.transform;
        }
        Destroy(playerInstance.GetComponent<KeepPlayerOnScreen>());
        // Registering the controller makes the next load of this scene take the return-visit path.
        GlobalVars.numOfControllers = 1;
        GlobalVars.playerControllers.Add(moveScript.controller);
        joinPanel.SetActive(false);
    }

    void SpawnPlayer()
    {
        playerInstance = Instantiate(playerPrefab, playerSpawnPoints[doorNumber].transform.position, playerPrefab.transform.rotation);
        moveScript = playerInstance.GetComponent<MovePlayer>();
        moveScript.myTeam = MovePlayer.Team.blue;
        // The return path relies on the first stored controller and, below, the first cat.
        moveScript.controller = GlobalVars.playerControllers[0];
        // Rebinds the stored controller's icon to this new instance's image, since the image it
        // held belonged to the player spawned earlier.
        moveScript.controller.fishingIcon = playerInstance.GetComponentInChildren<ImageActive>().GetComponent<Image>();
        moveScript.controller.SetInteractIcon();
        playerInstance.GetComponent<Animator>().runtimeAnimatorController = GlobalVars.cats[0].controller;
        playerInstance.GetComponentInChildren<ImageActive>().playerNumberImage.sprite = playerNumberSprite;
        foreach (var vCam in movingCinemachineCameras)
        {
            vCam.Follow = playerInstance.transform;
        }
        Destroy(playerInstance.GetComponent<KeepPlayerOnScreen>());
        joinPanel.SetActive(false);

    }
}
