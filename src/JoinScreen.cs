/*
 * Each frame it checks the remaining join names and spawns a numbered player for a pressed one
 * whose device is free. It then has SinglePlayerLobbyManager drop that device's other names.
 * Players start in the dying state and show ready on reaching normal. Once at least two have
 * joined and each ReadyText reports ready, the script disables itself and loads nextScene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Join scene: each free join button spawns a player in character select. Once two or more have
/// joined and every one has picked a character, the next scene loads.
/// </summary>
public class JoinScreen : MonoBehaviour
{
    [SerializeField] Transform[] playerSpawnPoints;
    [SerializeField] GameObject playerPrefab;
    [SerializeField] RuntimeAnimatorController[] playerAnimatorController;
    [SerializeField] Sprite[] ps4Icon;
    [SerializeField] Sprite[] xboxIcon;
    [SerializeField] Sprite[] keyboardOneIcon;
    [SerializeField] Sprite[] keyboardTwoIcon;
    [Tooltip("One per player slot, P1 first")]
    [SerializeField] ReadyText[] readyTexts;
    [SerializeField] string nextScene;

    /// <summary>
    /// A copy of the lobby's join names, so removing options here leaves the static list unchanged.
    /// </summary>
    List<string> joinButtons = new List<string>(SinglePlayerLobbyManager.joinButtonNames);
    List<MovePlayer> joinedPlayers = new List<MovePlayer>();

    private void Awake()
    {
        GlobalVars.isJoinScreen = true;
        GlobalVars.Cats = playerAnimatorController.ToList<RuntimeAnimatorController>();
        SinglePlayerLobbyManager.InitListOfChars();
    }

    void Update()
    {
        for (int i = 0; i < joinButtons.Count; i++)
        {
            if (Input.GetButtonDown(joinButtons[i]) && SinglePlayerLobbyManager.JoystickIsAvailableToJoin(joinButtons[i]))
            {
                SpawnPlayer(joinButtons[i]);
                SinglePlayerLobbyManager.RemoveOtherJoinOptionsForJoystick(joinButtons, joinButtons[i]);
            }
        }

        // A player leaves character select (the dying state) for normal once a character is
        // confirmed.
        bool allReady = joinedPlayers.Count >= 2;
        foreach (MovePlayer player in joinedPlayers)
        {
            // playerNum starts at 1, so player 2 reads readyTexts[1], in the P1-first order the
            // tooltip asks for.
            ReadyText readyText = readyTexts[player.controller.playerNum - 1];
            if (player._currentPlayerState == MovePlayer.PlayerState.normal)
            {
                readyText.ShowReady();
            }
            allReady &= readyText.playerIsReady;
        }
        if (allReady)
        {
            // Disabling first stops later frames from asking for the load again while the
            // transition runs.
            enabled = false;
            SceneTransitionController.instance.LoadScene(nextScene);
        }
    }

    void SpawnPlayer(string joinName)
    {
        // Numbers follow the running controller count. With two already joined, the new player is
        // 3, spawns at playerSpawnPoints[2] and marks readyTexts[2] as joined.
        int playerNum = GlobalVars.numOfControllers + 1;
        GameObject playerInstance = Instantiate(playerPrefab, playerSpawnPoints[playerNum - 1].position, playerPrefab.transform.rotation);
        Image image = playerInstance.GetComponentInChildren<ImageActive>().gameObject.GetComponent<Image>();
        MovePlayer moveScript = playerInstance.GetComponent<MovePlayer>();
        moveScript.controller = new ConnectControllers(image, ps4Icon, xboxIcon, keyboardOneIcon, keyboardTwoIcon, playerNum, joinName);
        moveScript._currentPlayerState = MovePlayer.PlayerState.dying;
        GlobalVars.numOfControllers = playerNum;
        GlobalVars.playerControllers.Add(moveScript.controller);
        GlobalVars.playerInts.Add(playerNum);
        readyTexts[playerNum - 1].playerHasJoined = true;
        joinedPlayers.Add(moveScript);
    }
}
