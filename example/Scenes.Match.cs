// The multiplayer scenes: joining, level select, and the stages.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cinemachine;
using UnityEngine.U2D;
using UnityEngine.Tilemaps;

namespace Example
{
    public static partial class Scenes
    {
        // Spawn points P1 to P4: orange (P2, P3) on the left, blue (P1, P4) on the right, as
        // ScoreBoard and BombEndGame map the teams to sides. P1 and P2 start in the pond.
        public static readonly float[] SpawnXY = { 3, -1.5f, -3, -1.5f, -5, -1.5f, 5, -1.5f };
        /// <summary>
        /// These values are shared by the join scene and the pond stages, so every pond sits at x 0
        /// with width 8.
        /// </summary>
        public const float PondX = 0, PondWidth = 8;

        /// <summary>
        /// Of these builders, only the join scene adds the persistent audio manager and scene
        /// transition; the stages hand GameManager an AudioManager prefab instead.
        /// </summary>
        static void BuildJoinScene()
        {
            Camera();
            Persistent<AudioManager>(Prefabs.AudioManager);
            Persistent<SceneTransitionController>(Prefabs.SceneTransition);
            Floor();
            Pause();
            Pond(PondX, -1.5f, PondWidth);
            Powerups();
            // SpawnXY is read here as four x, y pairs, and the stages build their spawns from the
            // same array.
            Transform[] spawns = Points("SpawnPoints", SpawnXY);
            GameObject canvas = Root("ReadyCanvas");
            canvas.AddComponent<Canvas>();
            ReadyText[] ready = new ReadyText[4];
            // There is one slot per possible player, ReadySlot1 to ReadySlot4, each with its own
            // ReadyText at the array's matching index.
            for (int i = 0; i < 4; i++)
            {
                GameObject slot = canvas.Image("ReadySlot" + (i + 1)).gameObject;
                slot.Text("ReadyText", "READY");
                ready[i] = slot.AddComponent<ReadyText>();
            }
            Root("JoinScreen").AddComponent<JoinScreen>()
                .With("playerSpawnPoints", spawns).With("playerPrefab", Prefabs.Player())
                .With("playerAnimatorController", Art.Cats())
                .With("ps4Icon", Art.Icons("Ps4")).With("xboxIcon", Art.Icons("Xbox"))
                .With("keyboardOneIcon", Art.Icons("Keyboard1")).With("keyboardTwoIcon", Art.Icons("Keyboard2"))
                .With("readyTexts", ready).With("nextScene", LevelSelect);
        }

        /// <summary>
        /// These are the offered round counts, handed to the RoundManager as RoundSelectables.
        /// </summary>
        public static readonly int[] RoundChoices = { 1, 3, 5 };

        static void BuildLevelSelect()
        {
            Camera();
            GameObject events = Root("EventSystem");
            GameObject canvas = Root("LevelSelectCanvas");
            canvas.AddComponent<Canvas>();
            GameObject manager = Root("LevelSelectManager");
            manager.AddComponent<AudioSource>();
            // The level and round managers are created before the UI so that their methods can
            // serve as button listeners.
            ToggleLevelSelectManager levels = manager.AddComponent<ToggleLevelSelectManager>();
            GameObject roundObject = Root("RoundManager").Tagged("RoundManager");
            RoundManager rounds = roundObject.AddComponent<RoundManager>();

            GameObject choice = canvas.Child("ChoicePanel");
            // The buttons bind to methods of the level manager before its fields are set further
            // down; the listeners hold the instance, so those later settings still apply when a
            // button is clicked.
            Button team = choice.Button("TeamButton", levels.TeamButton);
            choice.Button("FFAButton", levels.FFAButton);
            choice.Button("EventButton", levels.EventButton);
            Events(events, team.gameObject);

            GameObject select = canvas.Child("LevelSelectPanel");
            GameObject teamPanel = select.Child("TeamPanel");
            GameObject classic = teamPanel.Child("ClassicPanel");
            GameObject party = teamPanel.Child("PartyPanel");
            teamPanel.Button("ScrollLeftButton", levels.ScrollLeftButton);
            teamPanel.Button("ScrollRightButton", levels.ScrollRightButton);
            GameObject ffa = select.Child("FFAPanel");
            GameObject eventPanel = select.Child("EventPanel");
            // Each of the four level panels gets its own toggle group and grid layout.
            foreach (GameObject panel in new[] { classic, party, ffa, eventPanel })
            {
                panel.AddComponent<ToggleGroup>();
                panel.AddComponent<GridLayoutGroup>();
            }
            // Five queue images, QueueImage1 to QueueImage5, are handed to the RoundManager as
            // levelQueueImages.
            Image[] queue = new Image[5];
            for (int i = 0; i < queue.Length; i++)
            {
                queue[i] = select.Image("QueueImage" + (i + 1));
            }
            TextMeshProUGUI roundText = select.Text("RoundText");
            // Decrement and increment call RoundManager methods, and the same buttons are handed
            // to it at the end as decrementBtn and incrementBtn.
            Button down = select.Button("DecrementButton", rounds.DecreaseRound);
            Button up = select.Button("IncrementButton", rounds.IncreaseRound);
            Button start = select.Button("StartButton", levels.OnStartSelect);
            // The start button begins non-interactable, so Program's click command reports it as
            // not interactable until something enables it; RoundManager receives it as
            // startButton.
            start.interactable = false;
            select.Button("BackButton", levels.BackButton);
            // The children are hidden before their parent, leaving only the choice panel visible
            // when the scene loads.
            teamPanel.SetActive(false);
            ffa.SetActive(false);
            eventPanel.SetActive(false);
            select.SetActive(false);

            // Each mode gets one preview, one display name and one scene name, and the three lists
            // of a mode line up by index.
            levels.With("beep", Art.Clip("ButtonHover")).With("click", Art.Clip("ButtonClick"))
                .With("classicLevelPreviews", new List<Sprite> { Art.Sprite("Stage1Preview") })
                .With("classicLevelNames", new List<string> { "Pond Park" })
                .With("classicSceneNames", new List<string> { Stage })
                .With("partyLevelPreviews", new List<Sprite> { Art.Sprite("BombStagePreview") })
                .With("partyLevelNames", new List<string> { "Bomb Bay" })
                .With("partySceneNames", new List<string> { BombStage })
                .With("ffaLevelPreviews", new List<Sprite> { Art.Sprite("FFAStagePreview") })
                .With("ffaLevelNames", new List<string> { "Shrine Square" })
                .With("ffaSceneNames", new List<string> { FfaStage })
                .With("eventLevelPreviews", new List<Sprite> { Art.Sprite("EventStagePreview") })
                .With("eventLevelNames", new List<string> { "Target Time" })
                .With("eventSceneNames", new List<string> { EventStage })
                .With("classicBackgroundPanel", classic).With("partyBackgroundPanel", party)
                .With("ffaBackgroundPanel", ffa).With("eventBackgroundPanel", eventPanel)
                .With("togglePrefab", Prefabs.LevelToggle()).With("levelSelectPanel", select)
                .With("choicePanel", choice).With("teamPanel", teamPanel).With("roundScript", rounds).With("teamButton", team);
            rounds.With("RoundSelectables", RoundChoices).With("levelToggle", levels).With("levelQueueImages", queue)
                .With("roundDisplayText", roundText).With("startButton", start).With("decrementBtn", down).With("incrementBtn", up)
                .With("leftBumper", "KeyboardL1").With("rightBumper", "KeyboardR1");
        }

        /// <summary>
        /// SuddenDeath matches none of the branches in BuildStage, so it gets only the objects
        /// every stage shares.
        /// </summary>
        enum StageKind { Classic, Bomb, Event, FreeForAll, SuddenDeath }

        static void BuildStage(StageKind kind)
        {
            // The camera comes first because BuildMatchCamera adds its parts to this same object
            // after the stage branches.
            GameObject cam = Camera();
            GameObject hud = Root("HUD").Tagged("HUD");
            hud.AddComponent<Canvas>();
            // The HUD canvas lays out its children with a grid; InitializeHuds receives the
            // HudPanel prefab.
            hud.AddComponent<GridLayoutGroup>();
            Floor();
            Transform[] spawns = Points("SpawnPoints", SpawnXY);
            // Below the floor and wide enough to catch a fish that slides or is thrown off its ends.
            GameObject deathPlane = Root("DeathPlane", 0, -5.5f);
            // Centred at y -5.5 with height 2, the trigger spans y -6.5 to -4.5 and x -50 to 50.
            // It carries both DeathPlane and KillTheFish.
            deathPlane.Box(100, 2, true);
            deathPlane.AddComponent<DeathPlane>();
            deathPlane.AddComponent<KillTheFish>();

            // Both stay null outside the Event stage and are passed on that way to
            // BuildMatchCamera and InitializeHuds.
            EventTimer timer = null;
            EventTargetManager targets = null;
            if (kind == StageKind.Classic)
            {
                Pond(PondX, -1.5f, PondWidth);
                // Each basket starts linked to a board, which InitializeHuds swaps for its team's HUD board.
                GameObject boards = Root("SceneScoreBoards");
                // Blue is built on the right, with its basket at 8.5 and its shrine at 7, and
                // orange is mirrored on the left, matching the sides at SpawnXY.
                foreach (MovePlayer.Team team in new[] { MovePlayer.Team.blue, MovePlayer.Team.orange })
                {
                    bool blue = team == MovePlayer.Team.blue;
                    // The enum value's name starts each object name, giving blueBoard, blueBasket
                    // and blueShrine, and the same for orange.
                    GameObject board = boards.Text(team + "Board").gameObject;
                    board.SetActive(false);
                    GameObject basket = Root(team + "Basket", blue ? 8.5f : -8.5f, -1.5f).Tagged("Basket");
                    basket.Box(1.5f, 1.5f, true);
                    BasketCatchFish catcher = basket.AddComponent<BasketCatchFish>();
                    // basketTeam and scoreScript are public fields, set directly rather than
                    // through With.
                    catcher.basketTeam = team;
                    catcher.scoreScript = board.AddComponent<ScoreBoard>();

                    GameObject shrine = Root(team + "Shrine", blue ? 7 : -7, -1.5f);
                    shrine.Box(1.5f, 1.5f, true);
                    shrine.AddComponent<Animator>();
                    shrine.Particles("Confetti");
                    shrine.AddComponent<ShrineDetectFish>().With("shrineTeam", team);
                }
                // A one-way platform players can drop through.
                GameObject platform = Root("Platform", 0, 1).Tagged("Untagged", Layers.Ground);
                // The platform is on the Ground layer (8), so the 1 << 8 masks of MovePlayer,
                // FallThroughPlatforms and the fish ground checks include it. Besides the tilemap
                // collider, a solid 4 by 0.5 box centred at y 1 spans x -2 to 2.
                platform.AddComponent<TilemapCollider2D>();
                platform.Box(4, 0.5f, false);
            }
            else if (kind == StageKind.FreeForAll)
            {
                Pond(PondX, -1.5f, PondWidth);
                // true builds the FFAShrine at x -7 and false builds the OneFishShrine at x 7;
                // only the second gets an AudioSource and a fish type, the sword fish.
                foreach (bool anyone in new[] { true, false })
                {
                    GameObject shrine = Root(anyone ? "FFAShrine" : "OneFishShrine", anyone ? -7 : 7, -1.5f);
                    shrine.Box(1.5f, 1.5f, true);
                    shrine.AddComponent<Animator>();
                    shrine.Particles("Confetti");
                    if (anyone)
                    {
                        shrine.AddComponent<FFAShrine>();
                    }
                    else
                    {
                        shrine.AddComponent<AudioSource>();
                        shrine.AddComponent<OneFishShrine>().With("fishTypeOnShrine", PlayerHasFishManager.Fish.swordFish);
                    }
                }
            }
            else if (kind == StageKind.Bomb)
            {
                Pond(PondX, -1.5f, PondWidth);
                // Layer Bomb (12) is the one that the puffer fish's bombLayer mask selects.
                GameObject boulder = Root("Boulder", 0, -1.5f).Tagged("Boulder", Layers.Bomb);
                // The boulder is kinematic with a solid box, so it blocks movement but isn't
                // pushed by forces.
                boulder.AddComponent<Rigidbody2D>().isKinematic = true;
                boulder.Box(1.5f, 1.5f, false);
                boulder.AddComponent<Animator>();
                // The bomb is a child at the boulder's centre with endDistance 6.
                boulder.Child("Bomb").AddComponent<BombEndGame>().With("endDistance", 6f);
            }
            else if (kind == StageKind.Event)
            {
                GameObject eventCanvas = Root("EventCanvas");
                eventCanvas.AddComponent<Canvas>();
                TextMeshProUGUI overtime = eventCanvas.Text("OvertimeText");
                overtime.gameObject.AddComponent<OvertimeText>();
                // A 60-second timer, not counting up, with 30 seconds of overtime, shares the
                // canvas with its overtime text.
                timer = eventCanvas.Text("EventTimer").gameObject.AddComponent<EventTimer>()
                    .With("maxTime", 60f).With("countingUp", false).With("overTimeDuration", 30f)
                    .With("overtimeText", overtime.GetComponent<OvertimeText>());
                GameObject targetRoot = Root("EventTargets");
                // There are six locations 3 apart, from x -7.5 to 7.5 at y -1.5, against a
                // maxTargetsAtOnce of 3.
                targets = targetRoot.AddComponent<EventTargetManager>()
                    .With("targetPrefab", Prefabs.EventTarget()).With("maxTargetsAtOnce", 3)
                    .With("targetLocations", new List<Transform>
                    {
                        targetRoot.Child("Location1", -7.5f, -1.5f).transform,
                        targetRoot.Child("Location2", -4.5f, -1.5f).transform,
                        targetRoot.Child("Location3", -1.5f, -1.5f).transform,
                        targetRoot.Child("Location4", 1.5f, -1.5f).transform,
                        targetRoot.Child("Location5", 4.5f, -1.5f).transform,
                        targetRoot.Child("Location6", 7.5f, -1.5f).transform,
                    });
            }

            // This runs after the branches so that the Event stage's timer reaches PlayerCam;
            // other stages pass null.
            BuildMatchCamera(cam, timer);
            GameObject time = Root("TimeManager").Tagged("TimeController");
            // Pause returns the pause menu manager, which TimeManager receives as pause.
            PauseMenuManager pause = Pause();
            // TimeManager's settings are set by field name, with 0.05 for both the slowdown
            // multiplier and the freeze time scale.
            time.AddComponent<TimeManager>().With("slowdownMultiplier", 0.05f).With("slowdownLength", 1.5f)
                .With("deltaTimeMultiplier", 0.02f).With("pause", pause).With("freezeTimeScale", 0.05f);
            Powerups();

            GameObject manager = Root("GameManager");
            // The team colours go in player order: cyan for P1 and P4 and orange for P2 and P3,
            // the teams named at SpawnXY. The FFA list gives each player its own colour.
            manager.AddComponent<InitializeHuds>()
                .With("hudPrefab", Prefabs.HudPanel())
                .With("portraits", Art.Sprites("PortraitBlank", "PortraitNekuro", "PortraitHacky", "PortraitNapoleon"))
                .With("scoreColors", new[] { Color.cyan, new Color(1, 0.57f, 0.4f), new Color(1, 0.57f, 0.4f), Color.cyan })
                .With("ffaScoreColors", new[] { Color.cyan, new Color(1, 0.57f, 0.4f), Color.green, Color.white })
                .With("blueStarPrefab", Prefabs.Star("Blue")).With("orangeStarPrefab", Prefabs.Star("Orange"))
                .With("neutralStarPrefab", Prefabs.Star("Neutral"))
                .With("spacingOptions", new[] { 0f, 400f, 200f, 100f })
                .With("eventTimer", timer).With("targetManager", targets).With("maxScoreToWin", 3);
            // Prefabs.Player and Prefabs.AudioManager build fresh objects here, separate from
            // those of the join scene, and both managers are given a max score of 3.
            manager.AddComponent<GameManager>()
                .With("playerPrefab", Prefabs.Player()).With("playerSpawnPoints", spawns)
                .With("teamNumberSprites", Art.Sprites("TeamP1", "TeamP2", "TeamP3", "TeamP4"))
                .With("ffaNumberSprites", Art.Sprites("FfaP1", "FfaP2", "FfaP3", "FfaP4"))
                .With("ps4Icon", Art.Sprite("Ps4Interact")).With("xboxIcon", Art.Sprite("XboxInteract"))
                .With("animatorControllers", Art.Cats()).With("levelLeafParticles", Prefabs.Particle("LeafParticles"))
                .With("audioPrefab", Prefabs.AudioManager()).With("maxScoreToWin", 3);
        }

        // The match camera: the round banner (PlayerCam), the win camera, and the two virtual cameras.
        static void BuildMatchCamera(GameObject cam, EventTimer timer)
        {
            cam.AddComponent<PixelPerfectCamera>();
            CinemachineBrain brain = cam.AddComponent<CinemachineBrain>();
            CinemachineVirtualCamera current = cam.Child("CurrentCam").AddComponent<CinemachineVirtualCamera>();
            GameObject winCamObject = cam.Child("WinCam");
            CinemachineVirtualCamera win = winCamObject.AddComponent<CinemachineVirtualCamera>();
            // WinCam starts inactive; the WinCam component receives both virtual cameras and the
            // brain.
            winCamObject.SetActive(false);

            GameObject banner = cam.Child("PlayerCam");
            banner.AddComponent<Canvas>();
            banner.AddComponent<AudioSource>();
            TextMeshProUGUI countDown = banner.Text("CountDownText");
            countDown.gameObject.AddComponent<AnimateCountdown>();
            // Word starts Right-named words at x 600 and all others at -600, matching the left and
            // right positions given to PlayerCam below.
            TextMeshProUGUI round = Word(banner, "RoundWord", "ROUND"), roundShadow = Word(banner, "RoundShadow", "ROUND"),
                roundNum = Word(banner, "RoundNumWord", "1"), roundNumShadow = Word(banner, "RoundNumShadow", "1");
            TextMeshProUGUI[] fight = { Word(banner, "LeftFightShadow", "FIGHT"), Word(banner, "RightFightShadow", "FIGHT"),
                Word(banner, "LeftFight", "FIGHT"), Word(banner, "RightFight", "FIGHT") };
            // One gradient instance of each colour is shared by PlayerCam and WinCam.
            TMP_ColorGradient orange = new TMP_ColorGradient { name = "OrangeGradient" };
            TMP_ColorGradient blue = new TMP_ColorGradient { name = "BlueGradient" };
            // Positions come in word and shadow pairs: the centre and left shadows sit 10 left and
            // 5 below their word, for example a centre word at (0, 0) with its shadow at (-10,
            // -5), while the right shadow sits 10 further right.
            PlayerCam playerCam = banner.AddComponent<PlayerCam>()
                .With("roundShadow", roundShadow).With("roundWord", round).With("roundNumShadow", roundNumShadow)
                .With("roundNumWord", roundNum).With("lFightShadow", fight[0]).With("rFightShadow", fight[1])
                .With("lFight", fight[2]).With("rFight", fight[3])
                .With("leftRoundWordPos", new Vector2(-600, 0)).With("leftRoundShadowPos", new Vector2(-610, -5))
                .With("centerRoundWordPos", new Vector2(0, 0)).With("centerRoundShadowPos", new Vector2(-10, -5))
                .With("centerRoundNumPos", new Vector2(120, 0)).With("centerRoundNumShadowPos", new Vector2(110, -5))
                .With("rightRoundWordPos", new Vector2(600, 0)).With("rightRoundShadowPos", new Vector2(610, -5))
                .With("victoryShadowPos", new Vector2(-10, -5))
                .With("countDownText", countDown).With("roundText", round).With("roundShadowText", roundShadow)
                .With("roundNumText", roundNum).With("roundNumShadowText", roundNumShadow).With("fightTexts", fight)
                .With("allText", new TextMeshProUGUI[0])
                .With("allPanels", new[] { banner.Image("RoundPanel"), banner.Image("VictoryPanel") })
                .With("timer", timer);
            // The gradients are public fields, set directly after the chain.
            playerCam.orangeGradient = orange;
            playerCam.blueGradient = blue;
            playerCam.overtimeGradient = new TMP_ColorGradient { name = "OvertimeGradient" };

            // WinCam gets empty score texts and the confetti from WinParticles.
            cam.AddComponent<WinCam>().With("myBrain", brain).With("currentCam", current).With("winCam", win)
                .With("scores", new TextMeshProUGUI[0]).With("winParticles", Prefabs.WinParticles())
                .With("orangeGradient", orange).With("blueGradient", blue);
        }

        // A banner word, placed off screen until its tween brings it in.
        static TextMeshProUGUI Word(GameObject parent, string name, string text)
        {
            // For example, "RightFightShadow" starts at x 600, while "LeftFight" and
            // "RoundNumWord" start at -600.
            RectTransform rect = parent.Rect(name, name.StartsWith("Right") ? 600 : -600);
            TextMeshProUGUI word = rect.gameObject.AddComponent<TextMeshProUGUI>();
            word.text = text;
            return word;
        }
    }
}
