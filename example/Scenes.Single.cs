// The single-player scenes: the lobby with its challenge doors, a target challenge, and a challenge
// of parts played for score or for survival.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;
using ActionCode.ColorPalettes;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the single-player lobby and its challenge scenes in code. The lobby gets three
        /// doors, each naming a challenge scene and a ChallengeManager.ChallengeType. Every
        /// challenge starts from ChallengeBase, which builds the shared camera, floor, UI and
        /// manager and returns the countdown, timer and scoreboard through out parameters so the
        /// caller can wire its own pieces to them. The pieces are linked through
        /// activationChallenge, deactivationChallenges and the manager's endingChallenges lists,
        /// with the countdown as the activation source for the targets, the timer and most moving
        /// parts.
        /// </summary>
        public const string ChallengeTitle = "Target Practice";
        /// <summary>
        /// The first door's x position; the other two sit 4 and 8 units to its right.
        /// </summary>
        public const float DoorX = 0;

        /// <summary>
        /// The virtual camera is a child of the camera object from Camera() and is handed to the
        /// managers as the only moving Cinemachine camera.
        /// </summary>
        static CinemachineVirtualCamera FollowCamera(GameObject cam) =>
            cam.Child("FollowCam").AddComponent<CinemachineVirtualCamera>();

        static void BuildLobby()
        {
            GameObject cam = Camera();
            CinemachineVirtualCamera follow = FollowCamera(cam);
            Floor();
            Pause();
            Persistent<SceneTransitionController>(Prefabs.SceneTransition);
            Transform spawn = Points("SpawnPoint", -4, -1.5f)[0];

            GameObject doors = Root("Doors");
            // Door numbers 1, 2 and 3 match the lobbyDoorNumber each challenge passes to
            // ChallengeBase (1 for target, 2 for score, 3 for survival), so they must change
            // together.
            Door(doors, 1, DoorX, ChallengeTitle, Challenge, ChallengeManager.ChallengeType.Target);
            Door(doors, 2, DoorX + 4, "Fish Basket", ScoreChallenge, ChallengeManager.ChallengeType.Score);
            Door(doors, 3, DoorX + 8, "Sword Rain", SurvivalChallenge, ChallengeManager.ChallengeType.Survival);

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

        /// <summary>
        /// Builds one door under the Doors parent at (x, -1.5) with a 2x2 box, a detail panel 2
        /// units above and a trophy sprite 1 unit above. The trophy images and sprites are both
        /// ordered bronze, silver, gold so they line up by index. Only two particle prefabs are
        /// given, for silver and gold, against three trophies.
        /// </summary>
        static void Door(GameObject doors, int number, float x, string title, string scene, ChallengeManager.ChallengeType type)
        {
            GameObject door = doors.Child("Door" + number, x, -1.5f);
            door.Box(2, 2, true);
            GameObject details = door.Child("DetailPanel", 0, 2);
            details.AddComponent<Canvas>();
            details.AddComponent<Animator>();
            SpriteRenderer placed = door.Child("PlacedTrophy", 0, 1).AddComponent<SpriteRenderer>();
            door.AddComponent<ChallengeDoor>()
                .With("challengeName", title).With("sceneName_UseProperty", scene)
                .With("detailPanelAnimator", details.GetComponent<Animator>())
                .With("stageNameText", details.Text("StageName")).With("recordText", details.Text("Record"))
                .With("trophyImages", new List<Image> { details.Image("Bronze"), details.Image("Silver"), details.Image("Gold") })
                .With("unearnedTrophyColor", Color.black).With("placedTrophy", placed)
                .With("trophySprites", new List<Sprite>(Art.Sprites("BronzeTrophy", "SilverTrophy", "GoldTrophy")))
                .With("trophyParticles", new List<GameObject> { Prefabs.Particle("SilverSparkle"), Prefabs.Particle("GoldSparkle") })
                .With("challengeType", type);
        }

        // Break the three targets as fast as possible; falling dies.
        static void BuildChallenge()
        {
            // Door 1, with trophy goals 60, 30 and 15 for bronze, silver and gold; the goals
            // shrink because a faster time is better here.
            ChallengeManager manager = ChallengeBase(ChallengeManager.ChallengeType.Target, 1, 60, 30, 15,
                out SinglePlayerCountdown countdown, out ChallengeTimer timer, out ChallengeScoreBoard score);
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
            // The timer starts with the countdown and stops once the targets challenge is done.
            timer.With("activationChallenge", countdown).With("deactivationChallenges", new List<Challenge> { targets });
            // The challenge ends either when the targets are done or when DeathWatch fires.
            manager.With("endingChallenges", new List<Challenge> { targets, Root("DeathWatch").AddComponent<DeathWatch>() });
        }

        // Put fish in the basket (Score) or keep your health (Survival) until the goal or the end of
        // the 30 s. A dummy holds the fish to steal; slapping the lever opens the gate before the
        // basket and slides the obstacle away, until a full basket locks it; a second lever, far
        // left, keeps the gate where it stands; sword fish fly at the height of a teleporting platform.
        static void BuildPartsChallenge(ChallengeManager.ChallengeType type)
        {
            bool scoring = type == ChallengeManager.ChallengeType.Score;
            // Score uses door 2 with goals 1, 2, 3 (fish count, matching the scoreboard's maxScore
            // of 3); survival uses door 3 with goals 25, 50, 100.
            ChallengeManager manager = ChallengeBase(type, scoring ? 2 : 3, scoring ? 1 : 25, scoring ? 2 : 50, scoring ? 3 : 100,
                out SinglePlayerCountdown countdown, out ChallengeTimer timer, out ChallengeScoreBoard score);
            // The timer counts down from 30 s instead of up, which gives both modes their time
            // limit.
            timer.With("countingUp", false).With("maxTime", 30f).With("survival", true).With("activationChallenge", countdown);
            score.With("activationChallenge", countdown);

            GameObject lever = Root("Lever", -2, -1.5f);
            lever.Box(1, 1, true);
            lever.AddComponent<Animator>();
            // The slap lever stops working once the scoreboard is deactivated, which is how a full
            // basket locks it.
            ChallengeLever flip = lever.AddComponent<ChallengeLever>().With("deactivationChallenges", new List<Challenge> { score });
            GameObject lockLever = Root("LockLever", -12, -1.5f);
            lockLever.Box(1, 1, true);
            lockLever.AddComponent<Animator>();
            GameObject gate = Solid("Gate", 6);
            // The gate opens when the slap lever activates and moves to (6, 2); the lock lever's
            // ChallengeLever is created inline as its only deactivation source.
            gate.AddComponent<ChallengeGate>().With("activationChallenge", flip)
                .With("deactivationChallenges", new List<Challenge> { lockLever.AddComponent<ChallengeLever>() })
                .With("secondLocation", Points("GateOpen", 6, 2)[0]).With("additionalActivationChallenges", new List<Challenge>());
            GameObject obstacle = Solid("Obstacle", 4);
            obstacle.AddComponent<ParticleSystem>();
            // The obstacle starts with the countdown and moves 3 units up in 0.5 s; the slap lever
            // is its deactivation challenge.
            obstacle.AddComponent<Obstacle>().With("activationChallenge", countdown).With("deactivationChallenges", new List<Challenge> { flip })
                .With("shouldMove", true).With("movementDirection", Vector3.up).With("movementDistance", 3f).With("movementTime", 0.5f);

            GameObject basket = Root("Basket", 10, -1.5f);
            basket.Box(2, 2, true);
            basket.Particles("ScoreParticles");
            basket.AddComponent<ChallengeBasket>().With("scoreScript", score).With("activationChallenge", countdown);
            // Sword fish spawn 2 s after activation and then every 4 s, each flying at speed 10
            // and dealing 10 damage.
            Root("FishSpawner", 8, 1.5f).AddComponent<FishSpawner>().With("activationChallenge", countdown)
                .With("fishToSpawn", Prefabs.SwordFish()).With("timeBetweenSpawns", 4f).With("delayBeforeFirstSpawn", 2f)
                .With("swordFishSpeed", 10f).With("fishDamage", 10);
            // The dummy reuses the player prefab, set to the holdingFishIdle state so it holds a
            // fish that can be stolen.
            Root("DummySpawner", 2, -1.5f).AddComponent<DummySpawner>().With("activationChallenge", countdown)
                .With("dummyPrefab", Prefabs.Player()).With("dummyAnimatorController", Art.Cat("Nekuro"))
                .With("nekuroPalette", new ColorPalette { name = "Nekuro" }).With("dummyPalette", new ColorPalette { name = "Dummy" })
                .With("dummyState", PlayerStateManager.State.holdingFishIdle).With("dummyIcon", Art.Sprite("Dummy"));
            GameObject platform = Root("TeleportingPlatform", 0, 1);
            platform.AddComponent<SpriteRenderer>();
            platform.Box(2, 0.5f, false);
            platform.AddComponent<TeleportingObject>().With("activationChallenge", countdown)
                .With("objectPositions", new List<Transform>(Points("PlatformPoints", 0, 1, 4, 2)))
                .With("moveTimer", 2f).With("teleportParticles", Prefabs.Particle("TeleportParticles"));
            GameObject goal = Root("Goal", 13, -1.5f);
            goal.Box(1, 2, true);
            Goal finish = goal.AddComponent<Goal>().With("activationChallenge", countdown);
            DeathWatch death = Root("DeathWatch").AddComponent<DeathWatch>();
            // The countdown timer stops early when the player reaches the goal or dies.
            timer.With("deactivationChallenges", new List<Challenge> { finish, death });
            // The challenge ends when the timer runs out, the goal is reached or DeathWatch fires,
            // whichever comes first.
            manager.With("endingChallenges", new List<Challenge> { timer, finish, death });
        }

        /// <summary>
        /// Builds a 1x2 block at (x, -1) with a sprite; its Box flag is false, unlike the true flag
        /// the doors, levers and basket pass.
        /// </summary>
        static GameObject Solid(string name, float x)
        {
            GameObject go = Root(name, x, -1);
            go.AddComponent<SpriteRenderer>();
            go.Box(1, 2, false);
            return go;
        }

        // What every challenge holds: camera, floor, pause, spawn point, death plane, the canvas with
        // countdown, timer, score, interact prompt, live trophy and result panel, and the manager.
        static ChallengeManager ChallengeBase(ChallengeManager.ChallengeType type, int door, float bronze, float silver, float gold,
            out SinglePlayerCountdown countdown, out ChallengeTimer timer, out ChallengeScoreBoard score)
        {
            GameObject cam = Camera();
            CinemachineVirtualCamera follow = FollowCamera(cam);
            Floor();
            Pause();
            // Every challenge spawns the player at (-4, -1.5), the same place as in the lobby.
            Transform spawn = Points("SpawnPoint", -4, -1.5f)[0];
            GameObject deathPlane = Root("DeathPlane", 0, -9);
            // A 100-unit-wide box at y = -9 catches any fall off the floor.
            deathPlane.Box(100, 2, true);
            deathPlane.AddComponent<DeathPlane>();

            GameObject ui = Root("ChallengeCanvas");
            ui.AddComponent<Canvas>();
            TextMeshProUGUI countText = ui.Text("CountDownText");
            countText.gameObject.AddComponent<AnimateCountdown>();
            // The countdown text starts hidden and is only reachable through the
            // SinglePlayerCountdown it is passed to.
            countText.gameObject.SetActive(false);
            countdown = ui.Child("Countdown").AddComponent<SinglePlayerCountdown>().With("countDownText", countText);
            timer = ui.Text("Timer").gameObject.AddComponent<ChallengeTimer>();
            // maxScore 3 matches both the three targets and the score mode's gold goal of 3.
            score = ui.Text("Score").gameObject.AddComponent<ChallengeScoreBoard>().With("maxScore", 3);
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
            // Five animators, RecordBomb1 to RecordBomb5, are created under the result panel and
            // passed together as newRecordBombs.
            for (int i = 0; i < 5; i++)
            {
                bombs.Add(result.Child("RecordBomb" + (i + 1)).AddComponent<Animator>());
            }
            GameObject active = ui.Image("ActiveTrophy").gameObject;
            active.Text("ActiveTrophyText");

            // trophyGoals and trophySprites are both ordered bronze, silver, gold, so the goal at
            // an index belongs to the sprite at the same index.
            ChallengeManager manager = Root("ChallengeManager").AddComponent<ChallengeManager>()
                .With("challengeType", type)
                .With("bestTimeTimer", timer).With("highScoreBoard", score)
                .With("playerSpawnPoint", spawn).With("playerPrefab", Prefabs.Player())
                .With("playerAnimatorControllers", Art.Cats())
                .With("ps4Icon", Art.Sprite("Ps4Interact")).With("xboxIcon", Art.Sprite("XboxInteract"))
                .With("keyboardOneIcon", Art.Sprite("Keyboard1Interact")).With("keyboardTwoIcon", Art.Sprite("Keyboard2Interact"))
                .With("playerNumberSprite", Art.Sprite("P1"))
                .With("movingCinemachineCameras", new List<CinemachineVirtualCamera> { follow })
                .With("audioPrefab", Prefabs.AudioManager()).With("countdown", countdown)
                .With("lobbySceneName", Lobby).With("lobbyDoorNumber", door)
                .With("trophyGoals", new List<float> { bronze, silver, gold })
                .With("trophySprites", new List<Sprite>(Art.Sprites("BronzeTrophy", "SilverTrophy", "GoldTrophy")))
                .With("resultPanel", result).With("resultTrophyPanel", trophy).With("nextResultPanel", next)
                .With("nextResultText", nextText).With("activeTrophyPanel", active).With("newRecordBombs", bombs);
            // The retry and quit buttons are added after the manager exists because they bind its
            // methods.
            result.Button("RetryButton", manager.RetryButton);
            result.Button("QuitButton", manager.QuitButton);
            return manager;
        }
    }
}
