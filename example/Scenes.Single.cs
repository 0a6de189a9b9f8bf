// The single-player scenes: the lobby with its challenge door, and one target challenge.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;

namespace Example
{
    public static partial class Scenes
    {
        public const string ChallengeTitle = "Target Practice";
        public const float DoorX = 0;

        static CinemachineVirtualCamera FollowCamera(GameObject cam) =>
            cam.Child("FollowCam").AddComponent<CinemachineVirtualCamera>();

        static void BuildLobby()
        {
            GameObject cam = Camera();
            CinemachineVirtualCamera follow = FollowCamera(cam);
            Floor();
            Pause();
            Transform spawn = Points("SpawnPoint", -4, -1.5f)[0];

            GameObject doors = Root("Doors");
            GameObject door = doors.Child("Door1", DoorX, -1.5f);
            door.Box(2, 2, true);
            GameObject details = door.Child("DetailPanel", 0, 2);
            details.AddComponent<Canvas>();
            details.AddComponent<Animator>();
            SpriteRenderer placed = door.Child("PlacedTrophy", 0, 1).AddComponent<SpriteRenderer>();
            door.AddComponent<ChallengeDoor>()
                .With("challengeName", ChallengeTitle).With("sceneName_UseProperty", Challenge)
                .With("detailPanelAnimator", details.GetComponent<Animator>())
                .With("stageNameText", details.Text("StageName")).With("recordText", details.Text("Record"))
                .With("trophyImages", new List<Image> { details.Image("Bronze"), details.Image("Silver"), details.Image("Gold") })
                .With("unearnedTrophyColor", Color.black).With("placedTrophy", placed)
                .With("trophySprites", new List<Sprite>(Art.Sprites("BronzeTrophy", "SilverTrophy", "GoldTrophy")))
                .With("trophyParticles", new List<GameObject> { Prefabs.Particle("SilverSparkle"), Prefabs.Particle("GoldSparkle") })
                .With("challengeType", ChallengeManager.ChallengeType.Target);

            GameObject joinPanel = Root("JoinPanel");
            joinPanel.AddComponent<Canvas>();
            joinPanel.Text("JoinText", "Press jump to join");

            Root("LobbyManager").AddComponent<SinglePlayerLobbyManager>()
                .With("playerSpawnPoint", spawn).With("playerPrefab", Prefabs.Player())
                .With("playerAnimatorController", Art.Cats())
                .With("ps4Icon", Art.Icons("Ps4")).With("xboxIcon", Art.Icons("Xbox"))
                .With("keyboardOneIcon", Art.Icons("Keyboard1")).With("keyboardTwoIcon", Art.Icons("Keyboard2"))
                .With("playerNumberSprite", Art.Sprite("P1")).With("joinPanel", joinPanel)
                .With("movingCinemachineCameras", new List<CinemachineVirtualCamera> { follow })
                .With("audioPrefab", Prefabs.AudioManager()).With("doorsParent", doors);
        }

        // Break the three targets as fast as possible; falling dies.
        static void BuildChallenge()
        {
            GameObject cam = Camera();
            CinemachineVirtualCamera follow = FollowCamera(cam);
            Floor();
            Pause();
            Transform spawn = Points("SpawnPoint", -4, -1.5f)[0];
            GameObject deathPlane = Root("DeathPlane", 0, -9);
            deathPlane.Box(40, 2, true);
            deathPlane.AddComponent<DeathPlane>();

            GameObject ui = Root("ChallengeCanvas");
            ui.AddComponent<Canvas>();
            TextMeshProUGUI countText = ui.Text("CountDownText");
            countText.gameObject.AddComponent<AnimateCountdown>();
            countText.gameObject.SetActive(false);
            SinglePlayerCountdown countdown = ui.Child("Countdown").AddComponent<SinglePlayerCountdown>().With("countDownText", countText);
            ChallengeTimer timer = ui.Text("Timer").gameObject.AddComponent<ChallengeTimer>();
            ChallengeScoreBoard score = ui.Text("Score").gameObject.AddComponent<ChallengeScoreBoard>().With("maxScore", 3);
            GameObject prompt = ui.Image("InteractPrompt").gameObject;
            prompt.Text("KeyName");
            prompt.AddComponent<ControlIndicator>()
                .With("xboxButtonUnPressed", Art.Sprite("XboxUp")).With("xboxButtonPressed", Art.Sprite("XboxDown"))
                .With("psButtonUnPressed", Art.Sprite("PsUp")).With("psButtonPressed", Art.Sprite("PsDown"))
                .With("keyboardOneButtonUnPressed", Art.Sprite("Key1Up")).With("keyboardOneButtonPressed", Art.Sprite("Key1Down"))
                .With("keyboardTwoButtonUnPressed", Art.Sprite("Key2Up")).With("keyboardTwoButtonPressed", Art.Sprite("Key2Down"))
                .With("doesKeyNeedTextbox", true).With("keyNameOne", "E").With("keyNameTwo", "O")
                .With("unPressedTextColor", Color.white).With("pressedTextColor", Color.black);

            GameObject result = ui.Child("ResultPanel");
            result.Text("ResultText");
            GameObject trophy = result.Image("ResultTrophy").gameObject;
            trophy.Text("TrophyText");
            GameObject next = result.Image("NextResult").gameObject;
            TextMeshProUGUI nextText = next.Text("NextResultText");
            List<Animator> bombs = new List<Animator>();
            for (int i = 0; i < 5; i++)
            {
                bombs.Add(result.Child("RecordBomb" + (i + 1)).AddComponent<Animator>());
            }
            GameObject active = ui.Image("ActiveTrophy").gameObject;
            active.Text("ActiveTrophyText");

            GameObject targetRoot = Root("Targets");
            ChallengeTargetManager targets = targetRoot.AddComponent<ChallengeTargetManager>()
                .With("targetPrefab", Prefabs.Target()).With("scoreBoard", score)
                .With("targetLocations", new List<Transform>
                {
                    targetRoot.Child("Location1", -1, -1.5f).transform,
                    targetRoot.Child("Location2", 2, -1.5f).transform,
                    targetRoot.Child("Location3", 5, -1.5f).transform,
                })
                .With("activationChallenge", countdown).With("deactivationChallenges", new List<Challenge>());
            timer.With("activationChallenge", countdown).With("deactivationChallenges", new List<Challenge> { targets });
            DeathWatch death = Root("DeathWatch").AddComponent<DeathWatch>();

            ChallengeManager manager = Root("ChallengeManager").AddComponent<ChallengeManager>()
                .With("endingChallenges", new List<Challenge> { targets, death })
                .With("challengeType", ChallengeManager.ChallengeType.Target)
                .With("bestTimeTimer", timer).With("highScoreBoard", score)
                .With("playerSpawnPoint", spawn).With("playerPrefab", Prefabs.Player())
                .With("playerAnimatorControllers", Art.Cats())
                .With("ps4Icon", Art.Sprite("Ps4Interact")).With("xboxIcon", Art.Sprite("XboxInteract"))
                .With("keyboardOneIcon", Art.Sprite("Keyboard1Interact")).With("keyboardTwoIcon", Art.Sprite("Keyboard2Interact"))
                .With("playerNumberSprite", Art.Sprite("P1"))
                .With("movingCinemachineCameras", new List<CinemachineVirtualCamera> { follow })
                .With("audioPrefab", Prefabs.AudioManager()).With("countdown", countdown)
                .With("lobbySceneName", Lobby).With("lobbyDoorNumber", 1)
                .With("trophyGoals", new List<float> { 60, 30, 15 })
                .With("trophySprites", new List<Sprite>(Art.Sprites("BronzeTrophy", "SilverTrophy", "GoldTrophy")))
                .With("resultPanel", result).With("resultTrophyPanel", trophy).With("nextResultPanel", next)
                .With("nextResultText", nextText).With("activeTrophyPanel", active).With("newRecordBombs", bombs);
            result.Button("RetryButton", manager.RetryButton);
            result.Button("QuitButton", manager.QuitButton);
        }
    }
}
