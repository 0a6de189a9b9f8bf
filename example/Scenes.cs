// The scenes the game loads by name, built in code as their scene files would hold them, and the
// parts several scenes share.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each value is the name RegisterAll hands to Add for one builder. A load must ask for the
        /// string, not the constant's name: Stage is "Stage1" and Lobby is "SinglePlayerLobby".
        /// </summary>
        public const string MainMenu = "MainMenu", Join = "JoinScene", LevelSelect = "LevelSelect", Stage = "Stage1",
            BombStage = "BombStage", EventStage = "EventStage", FfaStage = "FFAStage", SuddenDeath = "SuddenDeathLevel",
            Lobby = "SinglePlayerLobby", Challenge = "Challenge1",
            ScoreChallenge = "Challenge2", SurvivalChallenge = "Challenge3";

        // Build order, which GameEventManager's scene indices follow.
        public static void RegisterAll()
        {
            Add(MainMenu, BuildMainMenu);
            Add(Join, BuildJoinScene);
            Add(LevelSelect, BuildLevelSelect);
            // The five stage scenes share BuildStage and differ only in the StageKind. The lambda
            // defers each build until its scene is loaded.
            Add(Stage, () => BuildStage(StageKind.Classic));
            Add(BombStage, () => BuildStage(StageKind.Bomb));
            Add(EventStage, () => BuildStage(StageKind.Event));
            Add(FfaStage, () => BuildStage(StageKind.FreeForAll));
            Add(SuddenDeath, () => BuildStage(StageKind.SuddenDeath));
            Add(Lobby, BuildLobby);
            Add(Challenge, BuildChallenge);
            Add(ScoreChallenge, () => BuildPartsChallenge(ChallengeManager.ChallengeType.Score));
            Add(SurvivalChallenge, () => BuildPartsChallenge(ChallengeManager.ChallengeType.Survival));
        }

        /// <summary>
        /// These match positions in RegisterAll counted from 0: Join is 1, Stage is 3 after
        /// MainMenu, Join and LevelSelect, and Lobby is 8 after the five stages. Reordering the
        /// Adds shifts them.
        /// </summary>
        public const int JoinIndex = 1, FirstLevelIndex = 3, LobbyIndex = 8;

        /// <summary>
        /// All builders share this list, but it holds only the roots of the build now running,
        /// since Add clears it before and after each build.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        // A scene loads with every object in place before any script wakes, so roots are built
        // inactive and switched on together, in the order made.
        static void Add(string name, Action build)
        {
            SceneManager.AddScene(name, () =>
            {
                roots.Clear();
                build();
                // Creation order decides which root's scripts wake first.
                foreach (GameObject root in roots)
                {
                    root.SetActive(true);
                }
                roots.Clear();
            });
        }

        /// <summary>
        /// Makes a named top-level object at (x, y, 0), inactive and listed in roots so Add
        /// switches it on after the build.
        /// </summary>
        static GameObject Root(string name, float x = 0, float y = 0)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, y, 0);
            roots.Add(go);
            return go;
        }

        // The persistent singletons a scene carries in case none came along from an earlier one.
        static void Persistent<T>(Func<GameObject> prefab) where T : MonoBehaviour
        {
            // FindObjectOfType skips inactive objects, so a T on a root of this same build, still
            // switched off, does not count. The prefab delegate runs only when a copy is needed.
            if (UnityEngine.Object.FindObjectOfType<T>() == null)
            {
                UnityEngine.Object.Instantiate(prefab());
            }
        }

        static GameObject Camera(float size = 5)
        {
            // MainCamera is the tag Camera.main looks for. Root sets z 0, and the next line moves
            // the camera back to z -10 so the scene at z 0 lies in front of it.
            GameObject cam = Root("Main Camera", 0, 0).Tagged("MainCamera");
            cam.transform.position = new Vector3(0, 0, -10);
            cam.AddComponent<Camera>().orthographicSize = size;
            return cam;
        }

        static GameObject Floor(float width = 30)
        {
            GameObject floor = Root("Floor", 0, -3).Tagged("Floor", Layers.Ground);
            floor.Box(width, 2, false);
            return floor;
        }

        static EventSystem Events(GameObject parent, GameObject firstSelected)
        {
            // Made as a child of the given object, not as a root, so it switches on together with
            // that parent.
            EventSystem events = parent.Child("EventSystem").AddComponent<EventSystem>();
            events.firstSelectedGameObject = firstSelected;
            return events;
        }

        // The pause menu, named "pause" for the Steam overlay; it carries the scene's event system.
        static PauseMenuManager Pause()
        {
            GameObject pause = Root("pause");
            GameObject panel = pause.Child("PausePanel");
            // The panel becomes the manager's pausePanel before the two buttons are wired to the
            // manager's handlers.
            PauseMenuManager manager = pause.AddComponent<PauseMenuManager>().With("pausePanel", panel);
            pause.AddComponent<AudioSource>();
            Button resume = panel.Button("ResumeButton", manager.ResumeClicked);
            panel.Button("QuitButton", manager.QuitPressed);
            Events(pause, resume.gameObject);
            return manager;
        }

        // The pond's trigger, where players fish.
        static GameObject Pond(float x, float y, float width)
        {
            GameObject pond = Root("Pond", x, y);
            pond.Box(width, 2, true);
            pond.AddComponent<FishingArea>();
            return pond;
        }

        /// <summary>
        /// xy holds x, y pairs: Points("Spawn", 1, 2, 3, 4) makes Spawn1 with (1, 2) and Spawn2
        /// with (3, 4) under a root named Spawn. An odd trailing value is dropped by the integer
        /// division.
        /// </summary>
        static Transform[] Points(string name, params float[] xy)
        {
            GameObject parent = Root(name);
            Transform[] points = new Transform[xy.Length / 2];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = parent.Child(name + (i + 1), xy[2 * i], xy[2 * i + 1]).transform;
            }
            return points;
        }

        // The fish powerups, named after PlayerHasFishManager.Fish, each starting and ending its
        // PowerupActions pair.
        static PowerupController Powerups()
        {
            // This tag is how BasketCatchFish.Start finds this controller.
            GameObject go = Root("PowerupController").Tagged("PowerupController");
            PowerupActions actions = go.AddComponent<PowerupActions>().With("globalPrefabs", Prefabs.PowerupEffects());
            List<Powerup> powerups = new List<Powerup>
            {
                Buff("normal", Powerup.PowerupType.nonstacking, actions.NormalFishStartAction, actions.NormalFishEndAction),
                Buff("swordFish", Powerup.PowerupType.stacking, actions.SwordFishStartAction, actions.SwordFishEndAction),
                Buff("pufferFish", Powerup.PowerupType.nonstacking, actions.PufferFishStartAction, actions.PufferFishEndAction),
                Buff("icecreamFish", Powerup.PowerupType.nonstacking, actions.IceCreamStartAction, actions.IceCreamEndAction),
                Buff("eel", Powerup.PowerupType.stacking, actions.EelStartAction, actions.EelEndAction),
                Buff("starFish", Powerup.PowerupType.stacking, actions.StarFishStartAction, actions.StarFishEndAction),
            };
            return go.AddComponent<PowerupController>().With("powerups", powerups);
        }

        /// <summary>
        /// Every powerup lasts 10 and takes its sprite from its name plus "Buff", so "eel" loads
        /// "eelBuff". New UnityEvents per powerup keep each one firing only its own listeners.
        /// </summary>
        static Powerup Buff(string name, Powerup.PowerupType type, UnityEngine.Events.UnityAction start, UnityEngine.Events.UnityAction end)
        {
            Powerup powerup = new Powerup
            {
                name = name, duration = 10, Type = type, sprite = Art.Sprite(name + "Buff"),
                startAction = new UnityEngine.Events.UnityEvent(), endAction = new UnityEngine.Events.UnityEvent(),
            };
            powerup.startAction.AddListener(start);
            powerup.endAction.AddListener(end);
            return powerup;
        }
    }
}
